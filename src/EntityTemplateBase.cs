using UnityEngine;

/// <summary>
/// Data for one look or behaviour of an entity type. Templates live as inactive children of the
/// EntityManager; the template's GameObject name is its Id.
/// </summary>
public class EntityTemplateBase : MonoBehaviour
{
    public string Id
    {
        get { return gameObject.name; }
    }

    /// <summary>
    /// Called once per template by EntityManager.Init.
    /// </summary>
    public virtual void Init()
    {
    }
}
