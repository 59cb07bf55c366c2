/*
 * Holds the sprite to show for each expression, set in the inspector, and finds one by linear
 * search.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class CharacterExpressionSpriteFrames : MonoBehaviour
{
    public Sprite m_default;

    public List<ExpressionSpriteMap> m_expressions;

    internal Sprite GetExpression(CharacterDisposition.ExpressionType expression)
    {
        for (int i = 0; i < m_expressions.Count; ++i)
        {
            if (expression == m_expressions[i].m_expression)
            {
                return m_expressions[i].m_sprite;
            }
        }
        // The first matching entry wins; expressions with no entry, and an empty list, fall back
        // to m_default.
        return m_default;
    }

    [Serializable]
    public class ExpressionSpriteMap
    {
        [SerializeField]
        public CharacterDisposition.ExpressionType m_expression;
        [SerializeField]
        public Sprite m_sprite;
    }
}
