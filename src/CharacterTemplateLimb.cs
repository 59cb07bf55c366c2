/*
 * Marks one limb of a character template. It holds whether the limb grabs, how it moves (PHYSICS
 * or STIFF), its length and the stiffness tuning values. The inspector visibility of the stiffness
 * fields depends on m_motionType. CharacterTemplate.Init calls Init, which binds the limb's
 * SpriteTemplate to the first child SpriteRenderer.
 */
using UnityEngine;

/// <summary>
/// Static info about the physical properties.
/// </summary>
public class CharacterTemplateLimb : MonoBehaviour {

  public bool m_isGrabbing;

  private SpriteRenderer m_spriteRen;

  public enum MotionType {
    PHYSICS,
    STIFF,
  }

  public MotionType m_motionType;

  [HeavyDutyInspector.HideConditional("m_motionType", (int) MotionType.STIFF)]
  public float m_stiffnessPositionOffsetMag;

  public float m_length = 0.4f;

  [HeavyDutyInspector.HideConditional("m_motionType", (int) MotionType.STIFF)]
  public float m_stiffnessTargetDistance = 1.5f;

  [HeavyDutyInspector.HideConditional("m_motionType", (int) MotionType.STIFF)]
  public float m_stiffnessTargetRadius = 1.3f;

  [HeavyDutyInspector.HideConditional("m_motionType", (int) MotionType.STIFF)]
  public float m_stiffnessTargetAccel = 800f;

  [HeavyDutyInspector.HideConditional("m_motionType", (int) MotionType.STIFF)]
  public float m_stiffnessTargetDampening = 0.95f;

  [HeavyDutyInspector.HideConditional("m_motionType", (int) MotionType.STIFF)]
  public float m_stiffnessRotationMult = 1f;

  /// <summary>
  /// Local position relative to the parent. The z component is dropped by the Vector2 conversion.
  /// </summary>
  public Vector2 PositionJoint {
    get
    {
      return transform.localPosition;
    }
  }

  SpriteTemplate m_sprite = new SpriteTemplate();

  public SpriteTemplate Sprite {
    get
    {
      return m_sprite;
    }
  }

  /// <summary>
  /// Must run before Sprite is used, because the template is bound here.
  /// </summary>
  public void Init() {
    m_spriteRen = transform.GetComponentInChildrenPrefab<SpriteRenderer>();
    m_sprite.Init(m_spriteRen.transform);
  }

  /// <summary>
  /// A PHYSICS limb draws a line of m_length straight down in world space that ignores the limb's
  /// rotation. A STIFF limb rotates its target offset by the limb's rotation. For example, an
  /// unrotated limb with distance 1.5 and radius 1.3 draws a circle of radius 1.3 centred 1.5 units
  /// below the joint.
  /// </summary>
  public void OnDrawGizmos() {

    if (m_motionType == MotionType.PHYSICS) {
      Gizmos.color = new Color32(200, 200, 255, 255);
      Gizmos.DrawLine(transform.position, transform.position + new Vector3(0, -m_length));
    } else if (m_motionType == MotionType.STIFF) {
      Gizmos.color = new Color32(200, 200, 255, 255);
      Gizmos.DrawLine(transform.position, transform.position + transform.rotation*new Vector2(0, -m_stiffnessTargetDistance));
      Gizmos.DrawWireSphere(transform.position + transform.rotation*new Vector2(0, -m_stiffnessTargetDistance), m_stiffnessTargetRadius);
    }


  }

}
