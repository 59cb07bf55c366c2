/*
 * Holds per-character physics tuning as public serialized fields set in the Unity inspector. It
 * has no methods, so these values only take effect through whatever reads them.
 */
using UnityEngine;

public class CharacterPhysicsTemplate : MonoBehaviour
{
    [SerializeField]
    [HeavyDutyInspector.Comment("Not implemented")]
    public float m_dragFlight = 0.0f;
    [SerializeField]
    public PhysicsMaterial2D m_physicsMat;
    [SerializeField]
    public float m_gravity = 1.0f;
    [SerializeField]
    public float m_dragConnected = 1.0f;
    [SerializeField]
    public float m_dragGrabbing = 1.0f;
    [SerializeField]
    public float m_jumpPower = 1.0f;
    [SerializeField]
    public float m_inertia = 1.0f;
    [SerializeField]
    public float m_stretchInFlight = 1.0f;
    [SerializeField]
    public float m_stretchGrabbed = 1.0f;
    [SerializeField]
    public float m_squashImpact = 1.0f;
    /// <summary>
    /// The wobble pair defaults to 0.5 and 0.9, while most other multipliers here default to 1.0.
    /// </summary>
    [SerializeField]
    public float m_wobbleSpeed = 0.5f;
    [SerializeField]
    public float m_wobbleDampening = 0.9f;
    [SerializeField]
    public float m_mass = 1.0f;
}
