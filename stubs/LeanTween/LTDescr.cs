// Stands in for LeanTween's LTDescr: one running tween, configured through its fluent setters.
using System;
using UnityEngine;

public class LTDescr
{
    public Action onComplete;

    internal GameObject m_target;
    internal bool m_hasTarget;
    internal float m_time;
    internal Vector3 m_from;
    internal Vector3 m_to;
    internal Func<float> m_readFloat;
    internal Action<float> m_writeFloat;
    internal Func<Vector3> m_readVector;
    internal Action<Vector3> m_writeVector;

    private float m_delay;
    private float m_passed;
    private bool m_hasFrom;
    private bool m_started;
    private bool m_reverse;
    private bool m_pingPong;
    // 0 plays once, -1 forever, otherwise the number of legs (a ping-pong leg is one direction).
    private int m_loopCount;
    private LeanTweenType m_ease = LeanTweenType.linear;
    private Action<float> m_onUpdate;

    public LTDescr setEase(LeanTweenType ease)
    {
        m_ease = ease;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setFrom(float from)
    {
        m_from = new Vector3(from, 0f, 0f);
        m_hasFrom = true;
        return this;
    }

    public LTDescr setFrom(Vector3 from)
    {
        m_from = from;
        m_hasFrom = true;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        m_delay = delay;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        m_pingPong = true;
        if (m_loopCount == 0)
        {
            m_loopCount = -1;
        }
        return this;
    }

    public LTDescr setLoopCount(int loopCount)
    {
        m_loopCount = loopCount;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        m_onUpdate = onUpdate;
        return this;
    }

    public void cancel()
    {
        LeanTween.Remove(this);
    }

    // Moves the tween on by dt seconds; true once its last leg has finished.
    internal bool Advance(float dt)
    {
        if (m_delay > 0f)
        {
            m_delay -= dt;
            if (m_delay > 0f)
            {
                return false;
            }
            dt = -m_delay;
            m_delay = 0f;
        }
        if (!m_started)
        {
            m_started = true;
            if (!m_hasFrom && m_readVector != null)
            {
                m_from = m_readVector();
            }
            else if (!m_hasFrom && m_readFloat != null)
            {
                m_from = new Vector3(m_readFloat(), 0f, 0f);
            }
        }

        m_passed += dt;
        float ratio = m_time > 0f ? Mathf.Min(m_passed / m_time, 1f) : 1f;
        Apply(m_reverse ? 1f - ratio : ratio);
        if (m_passed < m_time)
        {
            return false;
        }

        if (m_loopCount > 0)
        {
            m_loopCount--;
        }
        if (m_loopCount == 0)
        {
            return true;
        }
        m_passed = m_time > 0f ? m_passed - m_time : 0f;
        if (m_pingPong)
        {
            m_reverse = !m_reverse;
        }
        return false;
    }

    private void Apply(float ratio)
    {
        float e = LeanTween.EvaluateTween(m_ease, 0f, 1f, ratio);
        if (m_writeVector != null)
        {
            m_writeVector(m_from + (m_to - m_from) * e);
            return;
        }
        float v = m_from.x + (m_to.x - m_from.x) * e;
        if (m_writeFloat != null)
        {
            m_writeFloat(v);
        }
        if (m_onUpdate != null)
        {
            m_onUpdate(v);
        }
    }
}
