/*
 * Places one limb from a CharacterTemplateLimb and animates its sprite each frame. Awake caches
 * the child sprite, rigidbody and joint, and must run before InitTemplate, which sets the joint, a
 * randomized length and the sprite, or hides the limb when given no template. For PHYSICS limbs,
 * Update turns the sprite along the joint-to-rigidbody line. For STIFF limbs, FixedUpdate moves a
 * simulated point, which Update then uses to rotate and offset the sprite.
 */
using UnityEngine;

/// <summary>
/// Moves one character limb: PHYSICS limbs hang on a distance joint, STIFF limbs follow a sprung point
/// that trails a target below the joint.
/// </summary>
public class Limb : MonoBehaviour
{
    /// <summary>
    /// Its distance is the randomized limb length and its connected anchor is the limb's local
    /// joint position.
    /// </summary>
    private DistanceJoint2D m_joint;

    private SpriteRenderer m_spriteRenderer = null;
    private Rigidbody2D m_rigidbody = null;

    private Transform m_transform;
    private Transform m_transformRigidbody;
    private Transform m_transformSprite = null;

    /// <summary>
    /// Captured right after the template's sprite is applied, so STIFF offsets are added to this
    /// base each frame rather than piling up.
    /// </summary>
    private Vector2 m_baseSpriteLocalPos = Vector2.zero;
    private float m_baseSpriteAngle = 0f;

    private CharacterTemplateLimb m_template = null;

    /// <summary>
    /// World-space point for STIFF limbs, moved only in FixedUpdate and read in Update.
    /// </summary>
    private Vector2 m_stiffLimbMoverPos = Vector2.zero;
    private Vector2 m_stiffLimbMoverVel = Vector2.zero;

    public DistanceJoint2D Joint
    {
        get { return m_joint; }
    }

    public bool IsGrabbingLimb
    {
        get { return m_template.NotNull() && m_template.m_isGrabbing; }
    }

    /// <summary>
    /// True from the first non-null template until a null one is passed to InitTemplate.
    /// </summary>
    public bool IsInUse
    {
        get { return m_template.NotNull(); }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The sprite renderer may be absent, but the transform of the rigidbody is read straight away.
    /// </summary>
    public void Awake()
    {
        m_spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        if (m_spriteRenderer.NotNull())
        {
            m_transformSprite = m_spriteRenderer.transform;
        }

        m_rigidbody = GetComponentInChildren<Rigidbody2D>();
        m_joint = GetComponentInChildren<DistanceJoint2D>();

        m_transformRigidbody = m_rigidbody.transform;
        m_transform = transform;
    }

    public void InitTemplate(CharacterTemplateLimb limbTemplate, CharacterTemplate template)
    {
        m_template = limbTemplate;
        if (limbTemplate.NotNull())
        {
            gameObject.SetActive(true);

            m_transform.localPosition = limbTemplate.PositionJoint;
            m_transform.localRotation = limbTemplate.transform.localRotation;
            m_transform.SetLocalScale(1f);

            // A template length of 2 gives a length between 1.6 and 2.4.
            float length = (limbTemplate.m_length) * Random.Range(0.8f, 1.2f);

            // The body hangs straight down in local space; with the joint at (0,0) and a length of
            // 2, it sits at (0,-2).
            m_transformRigidbody.localPosition = (limbTemplate.PositionJoint + new Vector2(0f, -length)).ToVector3();
            // The limb's local position was just set to PositionJoint, so the anchor matches the
            // joint.
            m_joint.connectedAnchor = transform.localPosition;
            m_joint.distance = length;

            limbTemplate.Sprite.ApplyTo(m_transformSprite, false);
            m_baseSpriteLocalPos = m_transformSprite.localPosition;

            if (m_template.m_motionType == CharacterTemplateLimb.MotionType.PHYSICS)
            {
                m_rigidbody.gameObject.SetActive(true);
            }
            else if (m_template.m_motionType == CharacterTemplateLimb.MotionType.STIFF)
            {
                // The point starts on its target, so it begins with no offset.
                m_stiffLimbMoverPos = GetStiffLimbTarget();
            }
        }
        else
        {
            gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// For STIFF limbs this draws the target, its radius and the moving point; otherwise it draws
    /// the line from joint to body.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (m_template.NotNull())
        {
            if (m_template.NotNull() && m_template.m_motionType == CharacterTemplateLimb.MotionType.STIFF)
            {
                Gizmos.color = new Color32(200, 200, 255, 255);

                Gizmos.DrawLine(m_transform.position, GetStiffLimbTarget());
                Gizmos.DrawWireSphere(GetStiffLimbTarget(), m_template.m_stiffnessTargetRadius);

                Gizmos.DrawSphere(m_stiffLimbMoverPos, 0.1f);
            }
            else
            {
                Gizmos.DrawLine(m_transform.position, m_transformRigidbody.position);
            }
        }
    }

    /// <summary>
    /// A point m_stiffnessTargetDistance below the joint along the limb's own rotated down axis; an
    /// unrotated limb at (0,0) with distance 1 gives (0,-1).
    /// </summary>
    private Vector2 GetStiffLimbTarget()
    {
        return (m_transform.position + m_transform.rotation * new Vector2(0f, -m_template.m_stiffnessTargetDistance));
    }

    /// <summary>
    /// Unity returns the fixed timestep from Time.deltaTime inside FixedUpdate, so this step is
    /// frame-rate independent.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_template.NotNull() && m_template.m_motionType == CharacterTemplateLimb.MotionType.STIFF)
        {
            Vector2 targetPos = GetStiffLimbTarget();
            Vector2 offset = targetPos - m_stiffLimbMoverPos;
            float offsetMag = offset.magnitude;
            // A point outside the radius is dragged toward the target until it sits on the edge:
            // with radius 0.5 and an offset of 2, it moves 1.5 and the offset becomes 0.5.
            if (offsetMag > m_template.m_stiffnessTargetRadius)
            {
                Vector2 offsetBefore = offset;

                offset = offset * m_template.m_stiffnessTargetRadius / offsetMag;
                offsetMag = m_template.m_stiffnessTargetRadius;

                m_stiffLimbMoverPos += (offsetBefore - offset);
            }

            // The two magnitudes cancel, so the push is offset / radius times the accel: full at
            // the edge, nothing at the target; the threshold avoids dividing by a near-zero
            // length.
            if (offsetMag > 0.001f)
            {
                m_stiffLimbMoverVel += offset / offsetMag * (offsetMag / m_template.m_stiffnessTargetRadius) * m_template.m_stiffnessTargetAccel * Time.deltaTime;
            }

            // The velocity is multiplied by this every fixed step, so a value below 1 makes it die
            // away.
            m_stiffLimbMoverVel *= m_template.m_stiffnessTargetDampening;
            m_stiffLimbMoverPos += m_stiffLimbMoverVel * Time.deltaTime;
        }
    }

    /// <summary>
    /// Angle of the joint-to-body direction from ToDegrees2D, shifted by 90 degrees.
    /// </summary>
    private float GetAngleToBody()
    {
        return (m_transformRigidbody.position - m_transform.position).ToDegrees2D() + 90f;
    }

    private void Update()
    {
        if (m_template.m_motionType == CharacterTemplateLimb.MotionType.PHYSICS)
        {
            m_transformSprite.SetAbsoluteRotZ(GetAngleToBody());
        }
        else if (m_template.m_motionType == CharacterTemplateLimb.MotionType.STIFF)
        {
            if (m_template.m_stiffnessRotationMult > 0f)
            {
                float angle = ExtensionsVector.ToDegrees(m_stiffLimbMoverPos - m_transform.position.ToVector2()) + 90f;
                // The blend starts from the limb transform's angle, not the sprite's, so it does
                // not pile up from frame to frame.
                float angleLast = m_transform.rotation.eulerAngles.z;
                m_transformSprite.SetAbsoluteRotZ(ExtensionsFloat.DegreesLerpToward(angleLast, angle, m_template.m_stiffnessRotationMult));
            }

            if (m_template.m_stiffnessPositionOffsetMag > 0f)
            {
                // The sprite shifts by the point's lag behind its target, scaled by
                // m_stiffnessPositionOffsetMag.
                m_transformSprite.SetLocalPos2D(m_baseSpriteLocalPos + (m_stiffLimbMoverPos - GetStiffLimbTarget()) * m_template.m_stiffnessPositionOffsetMag);
            }
        }
    }


}
