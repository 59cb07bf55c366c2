/*
 * Credits scene. Show spawns two grab nodes at marker positions and drops two characters from
 * their own markers at a downward velocity of 10. Awake calls Show, so the scene starts filled.
 * Release despawns whatever characters and nodes still pass the check, clears the references and
 * hides the object.
 */
using UnityEngine;

public class CreditsRender : MonoBehaviour {

  public Transform m_nodePos;
  public Transform m_charPos;

  public Transform m_nodePos2;
  public Transform m_charPos2;

  Character m_char;
  GrabNode m_node;

  Character m_char2;
  GrabNode m_node2;

  public void Awake() {
    Show();
  }

  public void Show() {
    gameObject.SetActive(true);

    m_node = Game.Entities.Spawn(EntityDefines.GRAB_NODE, "tplCredits", m_nodePos.position, null)
                    as GrabNode;

    m_node2 = Game.Entities.Spawn(EntityDefines.GRAB_NODE, "tplCredits", m_nodePos2.position, null)
                    as GrabNode;

    Drop();

  }

  /// <summary>
  /// Spawns only the characters. The nodes must already exist from Show for the characters to have
  /// something to land on.
  /// </summary>
  public void Drop() {
    m_char = (Game.Entities.Spawn(EntityDefines.CHARACTER, CharacterDefines.MATT, m_charPos.position, null) as Character);
    if (m_char.NotNullOrDespawned()) {
      m_char.SetVelocity(new Vector2(0, -10));
    }

    m_char2 = (Game.Entities.Spawn(EntityDefines.CHARACTER, CharacterDefines.DEAN, m_charPos2.position, null) as Character);
    if (m_char2.NotNullOrDespawned()) {
      m_char2.SetVelocity(new Vector2(0, -10));
    }

  }

  void Update()
  {
    

  }

  /// <summary>
  /// Each reference is despawned only if it passes the check, and is then cleared. A partly spawned
  /// scene can therefore be released.
  /// </summary>
  public void Release() {

    if (m_char.NotNullOrDespawned()) {
      m_char.Despawn();
      m_char = null;
    }

    if (m_node.NotNullOrDespawned()) {
      m_node.Despawn();
      m_node = null;
    }

    if (m_char2.NotNullOrDespawned()) {
      m_char2.Despawn();
      m_char2 = null;
    }

    if (m_node2.NotNullOrDespawned()) {
      m_node2.Despawn();
      m_node2 = null;
    }

    gameObject.SetActive(false);

  }
}
