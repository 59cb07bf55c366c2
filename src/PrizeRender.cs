using UnityEngine;

/// <summary>
/// The rig that shows a won character away from the level: a prize-won grab node catches the
/// dropped character, both in render mode, seen by the rig's own camera (whose texture the prize
/// screen shows) and by a ScreenshotCamera for photos.
/// </summary>
public class PrizeRender : MonoBehaviour
{
    [SerializeField] private Transform m_nodePos;
    [SerializeField] private Transform m_charPos;
    [SerializeField] private ScreenshotCamera m_screenieCam;

    private GrabNode m_node;
    private Character m_char;

    public Character Character
    {
        get { return m_char; }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        if (m_node.IsNullOrDespawned())
        {
            m_node = Game.Entities.Spawn(EntityDefines.GRAB_NODE, GrabNode.Templates.PRIZE_WON, m_nodePos.position, null) as GrabNode;
            m_node.SetRenderMode(true);
        }
    }

    /// <summary>
    /// Despawns what Show and Drop made and frees the last photo.
    /// </summary>
    public void Hide()
    {
        if (m_char.NotNullOrDespawned())
        {
            m_char.Despawn();
        }
        m_char = null;

        if (m_node.NotNullOrDespawned())
        {
            m_node.Despawn();
        }
        m_node = null;

        m_screenieCam.Release();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The character falls onto the node; a second drop replaces the first character.
    /// </summary>
    public void Drop(string characterId)
    {
        if (m_char.NotNullOrDespawned())
        {
            m_char.Despawn();
        }

        m_char = Game.Entities.Spawn(EntityDefines.CHARACTER, characterId, m_charPos.position, null) as Character;
        if (m_char.NotNullOrDespawned())
        {
            m_char.SetRenderMode(true);
            m_char.SetVelocity(new Vector2(0, -10));
        }
    }

    public void OnTakePhoto()
    {
        if (m_char.NotNullOrDespawned())
        {
            m_char.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_PHOTO);
        }
    }

    public RenderTexture TakeScreenie()
    {
        m_screenieCam.TakeScreenie(null);
        return m_screenieCam.GetImage();
    }
}
