/*
 * Tracks progress through a serialized sequence of MapDirection.Id inputs: each input that matches
 * the next expected entry advances a counter, and any mismatch drops it back to zero.
 */
using UnityEngine;
using System;

[Serializable]
public class EasterEggCode
{
    [SerializeField] MapDirection.Id[] m_conditions;

    int m_progress;

    public EasterEggCode()
    {
    }
 
    public bool Test(MapDirection.Id cond)
    {
        // A finished code starts over, so the input after completion is matched against the first
        // entry.
        if (IsComplete()) { Reset(); }

        if (m_conditions.Length > 0 && 
            cond == m_conditions[m_progress])
        {
            m_progress++;
            return true;
        }
        else
        {
            m_progress = 0;
        }
        return false;
    }

    public void Reset()
    {
        m_progress = 0;
    }

    public bool IsComplete()
    {
        return m_progress >= m_conditions.Length;
    }
}
