using UnityEngine;

using DarkTonic.MasterAudio;

/// <summary>
/// One eye of a character. This transform is the centre of the pupil's roaming circle, and the
/// pupil transform gives its idle look position.
/// </summary>
public class CharacterTemplateEye : MonoBehaviour {

  [SerializeField]
  [HeavyDutyInspector.Comment("Position of this Transform determines the center of the eye's range, while the transform of the pupil defines the eye's forward looking idle position")]
  Transform m_pupil;

  [SerializeField]
  Transform m_pupilShine;

  SpriteTemplate m_eyeSprite = new SpriteTemplate();

  SpriteTemplate m_pupilSprite = new SpriteTemplate();

  SpriteTemplate m_pupilShineSprite = new SpriteTemplate();

  [SerializeField]
  CharacterExpressionSpriteFrames m_pupilTemplate;

  [SerializeField]
  CharacterExpressionSpriteFrames m_pupilShineTemplate;

  [SerializeField]
  float m_pupilRange = 0.1f;

  [SerializeField]
  public float m_pupilScaleYRange = 1f;

  [SerializeField]
  public float m_pupilClampYRangeMax = 5f;

  /// <summary>
  /// Fixed extra offset for this eye, letting one eye sit off from its pair.
  /// </summary>
  [SerializeField]
  Vector2 m_lazyEyeOffset = Vector2.zero;

  public Vector2 LazyEyeOffset {
    get {
      return m_lazyEyeOffset;
    }
  }

  public CharacterExpressionSpriteFrames PupilTemplate {
    get {
      return m_pupilTemplate;
    }
  }

  public CharacterExpressionSpriteFrames PupilShineTemplate {
    get {
      return m_pupilShineTemplate;
    }
  }


  /// <summary>
  /// Gets the range that the pupil can roam.  this is calculated by having the eye sprite as the center, and this limit defining the size of the eye's range
  /// </summary>
  /// <value>The pupil range.</value>
  public float PupilRange {
    get {
      return m_pupilRange;
    }
  }

  /// <summary>
  /// Gets the pupil shine sprite.
  /// </summary>
  /// <value>The pupil shine sprite.</value>
  public SpriteTemplate PupilShineSprite {
    get {
      return m_pupilShineSprite;
    }
  }


  /// <summary>
  /// Gets the pupil sprite.
  /// </summary>
  /// <value>The pupil.</value>
  public SpriteTemplate SpritePupil {
    get { return m_pupilSprite; }
  }


  /// <summary>
  /// Gets the eye sprite.
  /// </summary>
  /// <value>The eye.</value>
  public SpriteTemplate SpriteEye {
    get { return m_eyeSprite; }
  }

  /// <summary>
  /// m_pupil and m_pupilShine must be assigned in the inspector before the template's Init runs.
  /// </summary>
  public void Init() {

    m_pupilSprite.Init(m_pupil);
    m_eyeSprite.Init(transform);
    m_pupilShineSprite.Init(m_pupilShine);

  }

  /// <summary>
  /// Draws the roaming circle, plus a line at the Y clamp whenever it is below the default of 5,
  /// which counts as no clamp.
  /// </summary>
  public void OnDrawGizmosSelected() {
    Gizmos.color = new Color32(200, 200, 255, 255);
    Gizmos.DrawWireSphere(transform.position, m_pupilRange);

    if (m_pupilClampYRangeMax < 5f) {
      Gizmos.DrawLine(transform.position + new Vector3(-0.2f, m_pupilClampYRangeMax), transform.position + new Vector3(0.2f, m_pupilClampYRangeMax));
    }
  }
}
