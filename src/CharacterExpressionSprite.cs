/*
 * Binds one transform's SpriteRenderer to a set of expression frames, so a part such as a pupil
 * can change sprite with the expression and be placed locally.
 */
using UnityEngine;

public class CharacterExpressionSprite
{
    private SpriteRenderer m_sprite;
    private CharacterExpressionSpriteFrames m_expressions;
    private Transform m_transform;
    public Transform Transform
    {
        get
        {
            return m_transform;
        }
    }
        
    public void InitTemplate(Transform trans, SpriteTemplate sprTpl, CharacterExpressionSpriteFrames exp)
    {
        // Fields are cleared first, so a call with a null transform or template leaves the object
        // unbound, and SetExpression and SetLocalPos then do nothing.
        m_transform = null;
        m_sprite = null;
        m_expressions = null;

        if (trans.NotNull() && sprTpl != null)
        {
            m_transform = trans;
            sprTpl.ApplyTo(trans);
            m_expressions = exp;
            m_sprite = trans.GetComponent<SpriteRenderer>();
        }
    }

    public void SetExpression(CharacterDisposition.ExpressionType exp)
    {
        if (m_sprite.NotNull() && m_expressions.NotNull())
        {
            m_sprite.sprite = m_expressions.GetExpression(exp);
        }
    }

    internal void SetLocalPos(Vector2 pupilPos)
    {
        if (m_transform)
        {
            m_transform.localPosition = pupilPos;
        }
    }
}
