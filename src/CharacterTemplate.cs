/*
 * Holds a character's template data: sprites, physics, gibs, expressions, disposition, sounds,
 * particle names and whether the character is playable. Init must run before the limb, eye or
 * sprite accessors are used. It collects the CharacterTemplateLimb and CharacterTemplateEye
 * components under the template and initialises each one. It then binds the body sprite to the
 * template's own transform and binds the face, mouth and eye-backing sprites to children found by
 * name. Afterwards the template is read through the getters, indexed by limb or eye number.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// Static info about the physical properties.
/// </summary>
public class CharacterTemplate : EntityTemplateBase {

  public Sprite m_spriteGrabbingArmLeft;
  public Sprite m_spriteGrabbingArmRight;

  [SerializeField]
  private CharacterPhysicsTemplate m_physics;
  public GibTemplate m_gibs;

  [SerializeField]
  private CharacterExpressionSpriteFrames m_mouthExpressions;

  [SerializeField]
  private CharacterDisposition m_disposition;

  /// <summary>
  /// Magnitude range only. GetFaceTilt chooses the sign at random.
  /// </summary>
  [SerializeField]
  private RandomRange faceTilt;

  [SerializeField]
  public CharacterExpressionSounds m_expressionSounds;

  [SerializeField]
  public string m_characterSet = "simian";

  [SerializeField]
  public string m_name = "CHAR/";

  [SerializeField]
  [HeavyDutyInspector.Comment("set to false for coin bags. Means it wont ever enter the char lists for char select / character prizes")]
  private bool m_isPlayable = true;

  [SerializeField]
  public float m_collisionRadius = 0.8f;

  /// <summary>
  /// Not serialized, so the list is empty until Init fills it and is never saved with the asset.
  /// </summary>
  [System.NonSerialized]
  private List<CharacterTemplateLimb> m_limbMarkers = new List<CharacterTemplateLimb>();
  public const string CHAR_COINBAG = "coinbag";
  
  [System.NonSerialized]
  private List<CharacterTemplateEye> m_eyeTemplates = new List<CharacterTemplateEye>();

  public Color m_shadowColour = Color.white;

  public float m_shadowScale = 1f;

  public string m_particleDeath = "explosion";
  public string m_particlePersistent = string.Empty;

  public string m_particleImpactBig = ParticleDefines.LEVEL_BUMP_BIG;
  public string m_particleImpactSmall = ParticleDefines.LEVEL_BUMP_SMALL;
  public string m_particleSling = string.Empty;
  public string m_particleGrabNode = "grabNodeSnap";

  [DarkTonic.MasterAudio.SoundGroup]
  public string m_soundGrab = "gameGrab";

  [DarkTonic.MasterAudio.SoundGroup]
  public string m_soundGrabClick = "gameGrabClick";

  [DarkTonic.MasterAudio.SoundGroup]
  public string m_soundSling = "gameSling";

  [DarkTonic.MasterAudio.SoundGroup]
  public string m_soundImpact = "gameImpact";

  [DarkTonic.MasterAudio.SoundGroup]
  public string m_soundDie = string.Empty;

  public string DisplayName {
    get {
      return m_name;
    }
  }

  public CharacterPhysicsTemplate Physics {
    get {
      return m_physics;
    }
  }

  /// <summary>
  /// i must be in the range 0 to GetNumEyeTemplates() - 1. A List indexer throws outside that
  /// range.
  /// </summary>
  public CharacterTemplateEye GetEyeTemplate(int i) {
    return m_eyeTemplates[i];
  }

  public int GetNumEyeTemplates() {
    return m_eyeTemplates.Count;
  }

  public const string OBJ_NAME_FACE = "face";

  /// <summary>
  /// Created empty when the template is constructed and bound to transforms only in Init.
  /// </summary>
  private SpriteTemplate m_body = new SpriteTemplate();
  private SpriteTemplate m_face = new SpriteTemplate();

  const string OBJ_NAME_MOUTH = "mouth";
  private SpriteTemplate m_mouth = new SpriteTemplate();
  const string OBJ_NAME_EYEBACKING = "eyeBacking";
  private SpriteTemplate m_eyeBacking = new SpriteTemplate();

  public CharacterExpressionSpriteFrames MouthExpressions {
    get {
      return m_mouthExpressions;
    }
  }

  /// <summary>
  /// For example, if faceTilt yields 0.3, the method returns 0.3 or -0.3, each with about even
  /// chance.
  /// </summary>
  public float GetFaceTilt() {
    float val = faceTilt.GetValue();
    val *= (Random.Range(0f, 1f) < 0.5f ? 1f : -1f);
    return val;
  }

  [SerializeField]
  float m_faceMoveRange = 0.06f;

  public float FaceMoveRange {
    get {
      return m_faceMoveRange;
    }
  }

  public SpriteTemplate Body {
    get {
      return m_body;
    }
  }

  public SpriteTemplate Face {
    get {
      return m_face;
    }
  }

  public SpriteTemplate Mouth {
    get {
      return m_mouth;
    }
  }

  public SpriteTemplate EyeBacking {
    get {
      return m_eyeBacking;
    }
  }

  public CharacterDisposition Disposition {
    get {
      return m_disposition;
    }
  }

  public override void Init() {

    // A non-empty limb list means Init has already run. This is logged but does not stop the
    // method.
    if (m_limbMarkers.Count != 0) {
      Debug.LogError("CharacterTemplate Init, may be initing twice " + name);
    }

    transform.GetComponentsInChildrenPrefab(m_limbMarkers);
    transform.GetComponentsInChildrenPrefab(m_eyeTemplates);

    for (int i = 0; i < m_limbMarkers.Count; ++i) {
      m_limbMarkers[i].Init();
    }

    for (int i=0; i<m_eyeTemplates.Count; ++i) {
      m_eyeTemplates[i].Init();
    }

    // The body uses the template root, while face, mouth and eye backing are found among the
    // children by the name constants.
    m_body.Init(this.transform);

    m_face.Init(transform.FindChildRecursive(OBJ_NAME_FACE));

    m_mouth.Init(transform.FindChildRecursive(OBJ_NAME_MOUTH));
    m_eyeBacking.Init(transform.FindChildRecursive(OBJ_NAME_EYEBACKING));

    // A disposition is optional and is initialised only when one is assigned.
    if (m_disposition.NotNull()) {
      m_disposition.Init();
    }

  }

  public bool IsPlayable {
    get {
      return m_isPlayable;
    }
  }

  /// <summary>
  /// Zero until Init has collected the limbs. GetLimb takes indices from 0 to NumLimbs - 1.
  /// </summary>
  public int NumLimbs {
    get {
      return m_limbMarkers.Count;
    }
  }

  public CharacterTemplateLimb GetLimb(int i) {
    return m_limbMarkers[i];
  }
}
