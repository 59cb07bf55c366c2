/*
 * Spins the object around Z by adding m_speed per second to a stored angle and applying it as the
 * absolute Z rotation.
 */
using UnityEngine;

public class AnimateRotation : MonoBehaviour {

    public float m_speed;

    float m_rot;
    Transform m_trans;

	private void Awake ()
    {
        m_trans = transform;
    }

	// Update is called once per frame
	void Update ()
    {
        m_rot += m_speed * Time.deltaTime;
        m_trans.SetAbsoluteRotZ(m_rot);
	}
}
