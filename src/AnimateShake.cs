/*
 * Shakes the object along one random direction picked in Awake, sliding its local 2D position back
 * and forth through the origin by up to half of m_amount each way.
 */
using UnityEngine;

public class AnimateShake : MonoBehaviour
{
    public float m_speed;
    public float m_amount;

    float m_value;
    Vector2 m_axis;
    Transform m_trans;

    private void Awake()
    {
        m_trans = transform;
        // Normalized so that m_amount alone sets how far the object travels.
        m_axis = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)).normalized;
    }

    void Update()
    {
        m_value += m_speed * Time.deltaTime;
        float val = Mathf.PingPong(m_value, m_amount);
        val -= m_amount * 0.5f;
        // The offset replaces the local position rather than adding to it, so any starting local
        // position is not kept.
        m_trans.SetLocalPos2D(m_axis * val);
    }
}
