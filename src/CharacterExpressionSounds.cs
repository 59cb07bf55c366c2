/*
 * Maps expression types to sound group names that are set in the inspector. GetExpression returns
 * the sound of the first entry matching the expression, or null when no entry matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DarkTonic.MasterAudio;

[Serializable]
public class CharacterExpressionSounds
{
    public List<ExpressionMap> m_expressions;

    internal string GetExpression(CharacterDisposition.ExpressionType expression)
    {
        for (int i = 0; i < m_expressions.Count; ++i)
        {
            if (expression == m_expressions[i].m_expression)
            {
                return m_expressions[i].m_sound;
            }
        }
        return null;
    }

    [Serializable]
    public class ExpressionMap
    {
        [SerializeField]
        public CharacterDisposition.ExpressionType m_expression;
        [SoundGroup]
        [SerializeField]
        public string m_sound;
    }
}
