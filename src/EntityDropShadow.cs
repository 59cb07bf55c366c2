/*
 * Each frame places this shadow under the parent Character, offset and scaled to match it. When no
 * live character exists, it sits under m_object instead, and it always copies m_object's rotation.
 */
using UnityEngine;

public class EntityDropShadow : MonoBehaviour
{
    [SerializeField] private Transform m_object;
    private Character m_player;

    void Awake()
    {
        m_player = GetComponentInParent<Character>();
    }

    void Update()
    {
        if (m_player.NotNullOrDespawned())
        {
            // With a character, the shared offset is stretched by 1.6 before it is added.
            transform.SetAbsolutePos2D(m_player.Position + (ShadowDefines.SHADOW_OFFSET * 1.6f));
            transform.SetLocalScale2D(m_player.GetShadowScale());
        }
        else
        {
            transform.SetAbsolutePos2D(m_object.position.ToVector2() + ShadowDefines.SHADOW_OFFSET);
        }
        transform.rotation = m_object.rotation;
    }
}
