/*
 * Gives a squash-and-stretch wobble as a damped spring on this transform's scale. Squash sets the
 * axis angle and the starting displacement. Each FixedUpdate scales x by 1/(s+1) and y by s+1, so
 * area holds, then steps the spring. The child is set to the parent's rotation so it keeps that
 * orientation while this transform squashes.
 */
using UnityEngine;

public class SquashAndStretch : MonoBehaviour {

    Transform m_parent;
    Transform m_child;

    private float m_squashVel = 0.0f;
    private float m_squash;
    private float m_dampening;
    private float m_wobbleSpeed;
    private Quaternion m_rotation;
	
    // Use this for initialization
    void Awake()
    {
        // Expects a parent and at least one child; Squash and Reset both use them.
        m_parent = this.transform.parent;
        m_child = this.transform.GetChild(0);
	}

    void FixedUpdate()
    {
        // With s = 0.5 the scale is about (0.667, 1.5). s at or below -1 would make the x scale
        // infinite or negative.
        this.transform.localScale = new Vector3(1.0f/(m_squash + 1.0f), m_squash + 1.0f, 1.0f);

        // One spring step. With s = 0.5, wobble 0.5 and damping 0.9: the velocity becomes -0.25, s
        // becomes 0.25 and then 0.225.
        m_squashVel += -m_squash * m_wobbleSpeed;
        m_squash += m_squashVel;
        m_squash *= m_dampening;
    }

    /// <summary>
    /// Restarts the wobble from rest at the given amount. The transform is rotated to the angle so
    /// the squash runs along that axis.
    /// </summary>
    public void Squash(float angle, float amount, float wobbleSpeed = 0.5f, float dampening = 0.9f)
    {
        m_wobbleSpeed = wobbleSpeed;
        m_dampening = dampening;

        m_rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        this.transform.rotation = m_rotation;
        m_child.rotation = m_parent.rotation;

        m_squash = amount;
        m_squashVel = 0.0f;
    }

    /// <summary>
    /// Stops the wobble and clears the rotation; the next FixedUpdate returns the scale to (1,1,1).
    /// </summary>
    public void Reset()
    {
        m_rotation = Quaternion.AngleAxis(0.0f, Vector3.forward);
        this.transform.rotation = m_rotation;
        m_child.rotation = m_parent.rotation;
        m_squash = 0.0f;
        m_squashVel = 0.0f;
    }
}
