// Stands in for the LeanTween tweening plug-in: a small tween engine ticked on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInQuad,
    easeInOutQuart,
    easeInQuint,
    easeInOutSine,
    easeInExpo,
    easeInOutExpo,
    easeOutBounce,
    easeOutElastic
}

public static class LeanTween
{
    private static LeanTweenTicker s_ticker;
    private static readonly List<LTDescr> s_tweens = new List<LTDescr>();

    public static void init()
    {
        // The ticker object is not kept across scene loads here, unlike the plug-in's, which is
        // marked DontDestroyOnLoad. Once a scene change destroys it, Unity's null check makes this
        // test true again. The next tween then builds a new ticker and clears every pending tween.
        if (s_ticker == null)
        {
            s_tweens.Clear();
            GameObject go = new GameObject("~LeanTween");
            s_ticker = go.AddComponent<LeanTweenTicker>();
        }
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        LTDescr d = Add(null, delayTime, 0f, 0f, null, null);
        d.onComplete = callback;
        return d;
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        CanvasGroup group = rectTrans.GetComponent<CanvasGroup>();
        if (group != null)
        {
            return Add(rectTrans.gameObject, time, 0f, to, () => group.alpha, v => group.alpha = v);
        }
        Graphic graphic = rectTrans.GetComponent<Graphic>();
        return Add(rectTrans.gameObject, time, 0f, to, () => graphic.color.a, v => graphic.color = WithAlpha(graphic.color, v));
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            return Add(gameObject, time, 0f, to, () => sprite.color.a, v => sprite.color = WithAlpha(sprite.color, v));
        }
        Graphic graphic = gameObject.GetComponent<Graphic>();
        return Add(gameObject, time, 0f, to, () => graphic.color.a, v => graphic.color = WithAlpha(graphic.color, v));
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        LTDescr d = Add(rectTrans.gameObject, time, 0f, 0f, null, null);
        d.m_to = to;
        d.m_readVector = () => rectTrans.anchoredPosition;
        d.m_writeVector = v => rectTrans.anchoredPosition = v;
        return d;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        LTDescr d = Add(gameObject, time, 0f, 0f, null, null);
        d.m_to = to;
        d.m_readVector = () => t.localScale;
        d.m_writeVector = v => t.localScale = v;
        return d;
    }

    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        Graphic graphic = rectTrans.GetComponent<Graphic>();
        Color from = graphic.color;
        return Add(rectTrans.gameObject, time, 0f, 1f, () => { from = graphic.color; return 0f; }, v => graphic.color = new Color(
            from.r + (to.r - from.r) * v, from.g + (to.g - from.g) * v, from.b + (to.b - from.b) * v, from.a + (to.a - from.a) * v));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, 0f, to, () => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z));
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = Add(gameObject, time, 0f, to, null, null);
        d.setFrom(from);
        return d;
    }

    public static float EvaluateTween(LeanTweenType ease, float start, float end, float t)
    {
        float e;
        switch (ease)
        {
            case LeanTweenType.easeOutQuad:
                e = t * (2f - t);
                break;
            case LeanTweenType.easeInQuad:
                e = t * t;
                break;
            case LeanTweenType.easeInOutQuart:
                e = t < 0.5f ? 8f * t * t * t * t : 1f - 8f * Mathf.Pow(1f - t, 4f);
                break;
            case LeanTweenType.easeInQuint:
                e = t * t * t * t * t;
                break;
            case LeanTweenType.easeInOutSine:
                e = -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                break;
            case LeanTweenType.easeInExpo:
                e = t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                break;
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f)
                {
                    e = t <= 0f ? 0f : 1f;
                }
                else
                {
                    e = t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, 10f - 20f * t);
                }
                break;
            case LeanTweenType.easeOutBounce:
                e = Bounce(t);
                break;
            case LeanTweenType.easeOutElastic:
                // Period 0.3 of the unit interval, no amplitude overshoot beyond the curve's own.
                e = (t <= 0f || t >= 1f) ? (t <= 0f ? 0f : 1f) : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f;
                break;
            default:
                e = t;
                break;
        }
        return start + (end - start) * e;
    }

    private static float Bounce(float t)
    {
        const float k = 7.5625f;
        if (t < 1f / 2.75f)
        {
            return k * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return k * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return k * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return k * t * t + 0.984375f;
    }

    private static Color WithAlpha(Color c, float a)
    {
        c.a = a;
        return c;
    }

    /// <summary>
    /// Each call adds a new entry to the list, with no limit on how many tweens run at once. The
    /// plug-in instead has a fixed maximum number of simultaneous tweens, set through init.
    /// </summary>
    private static LTDescr Add(GameObject target, float time, float from, float to, Func<float> read, Action<float> write)
    {
        init();
        LTDescr d = new LTDescr();
        d.m_target = target;
        d.m_hasTarget = target != null;
        d.m_time = time;
        d.m_from = new Vector3(from, 0f, 0f);
        d.m_to = new Vector3(to, 0f, 0f);
        d.m_readFloat = read;
        d.m_writeFloat = write;
        s_tweens.Add(d);
        return d;
    }

    internal static void Remove(LTDescr d)
    {
        s_tweens.Remove(d);
    }

    internal static void Tick(float dt)
    {
        LTDescr[] tweens = s_tweens.ToArray();
        for (int i = 0; i < tweens.Length; i++)
        {
            LTDescr d = tweens[i];
            if (!s_tweens.Contains(d))
            {
                continue;
            }
            if (d.m_hasTarget && d.m_target == null)
            {
                s_tweens.Remove(d);
                continue;
            }
            // A tween whose callback throws is dropped, so it cannot stop the others on later frames.
            try
            {
                if (d.Advance(dt))
                {
                    s_tweens.Remove(d);
                    if (d.onComplete != null)
                    {
                        d.onComplete();
                    }
                }
            }
            catch (Exception e)
            {
                s_tweens.Remove(d);
                Debug.LogException(e);
            }
        }
    }
}

// Advances every tween by the scaled frame time.
internal class LeanTweenTicker : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Tick(Time.deltaTime);
    }
}
