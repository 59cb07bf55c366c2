/*
 * Rocks the object's Z rotation back and forth between minus and plus half of m_amount, sweeping
 * at m_speed per second.
 */
using UnityEngine;

public class AnimateRotationJitter : MonoBehaviour {

    public float m_speed;
    public float m_amount;

    float m_value;
    Transform m_trans;

	private void Awake ()
    {
        m_trans = transform;
    }

	// Update is called once per frame
	void Update ()
    {
        m_value += m_speed*Time.deltaTime;
        float val = Mathf.PingPong(m_value, m_amount);
        // Centres the ping-pong range on zero; with m_amount 10, the angle swings from -5 to 5.
        val -= m_amount*0.5f;
        m_trans.SetAbsoluteRotZ(val);
    }
}
