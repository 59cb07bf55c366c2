using UnityEngine;

/// <summary>
/// Settings for the game's own online services (ProtoNet).
/// </summary>
[System.Serializable]
public class ProtoNetSettings
{
    /// <summary>
    /// Longer names are cut to this length.
    /// </summary>
    [SerializeField]
    public int m_maxUsernameLength = 12;
}
