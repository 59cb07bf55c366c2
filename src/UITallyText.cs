/*
 * Animates a number in a UI Text from a start value to a target, with tick and completion sounds,
 * a scale pop and an optional callback. SetTargetValue stores the start and target and shows the
 * start. It, or a caller's StartTally, then picks a duration from the size of the change and
 * enters TALLYING. Update eases the shown value along a square-root curve, limits text changes and
 * ticks to about one per 1/30 s, and lets a click skip ahead. FinalUpdate shows the target and
 * enters END_DELAY, after which Complete runs the callback and returns to NONE.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System;


public class UITallyText : MonoBehaviour 
{
    #region Data Members
    //----------
    // Serialised
    //----------
    [SerializeField] private Transform m_icon;
    [SerializeField] private Text m_text;
    [SerializeField] private bool m_autoTally;
    [SerializeField] [HeavyDutyInspector.Comment("If the difference is less than this, dont do tally sound")]private int m_autoTallyMinimumForEffects;
    [SerializeField] private CoinTallyProps m_defaultProps;
    //----------
    // STATE
    //----------
    //This deals with the current or future tally.  Once we have setTallyTarget its ready to roll

    public enum State
    {
        /// <summary>
        /// Idle: no tally is pending or running.
        /// </summary>
        NONE,
        TALLYING,
        /// <summary>
        /// The target is shown; after m_endingDelay seconds, Complete runs.
        /// </summary>
        END_DELAY
    }

    /// <summary>
    /// Progress is raised to this power, so counting starts fast and slows down: at a quarter of
    /// the period the value is already halfway (0.25^0.5 = 0.5).
    /// </summary>
    private const float m_powerCurve = 0.5f;
    private const float MIN_UPDATE_PERIOD = 1.0f / 30.0f;

    private int m_startValue;
    private int m_targetValue;
    private Action OnComplete;
    private State m_state;
    
    private float m_updatePeriodTimer;

    private StringBuilder m_text_builder = new StringBuilder(8);
    /// <summary>
    /// Starts at -1 so the first UpdateText always writes. In Awake, -1 is clamped to 0, which
    /// differs from -1, so the text becomes "0".
    /// </summary>
    private int m_currentValue = -1;
    private float m_tallyTimer = 1.0f;
    private float m_tallyPeriod = 1.0f;
    private Vector3 m_iconScaleBase = Vector3.one;
    private Vector3 m_scaleBase = Vector3.one;

    private CoinTallyProps m_tallyProps;


    #endregion

    #region Setup and Update
    /// <summary>
    /// Stores the icon's scale before any pop so the tween in FinalUpdate returns to it.
    /// </summary>
    void Awake()
    {
        if(m_icon)
        {
            m_iconScaleBase = m_icon.transform.localScale;
        }
        UpdateText(m_currentValue);
    }

    /// <summary>
    /// FinalUpdate sets start equal to target, so this turns false once a tally has finished.
    /// </summary>
    public bool NeedsToTally()
    {
        return m_targetValue != m_startValue;
    }

    /// <summary>
    /// With no startValue, counting starts from the value currently shown. Sending the same target
    /// again with no new start does nothing, so a running tally is not restarted.
    /// </summary>
    public void SetTargetValue(int targetValue, int? startValue = null)
    {
        if(targetValue != m_targetValue || (startValue.HasValue && (startValue.Value != m_startValue || !startValue.HasValue)))//we dont want to retrigger
        {
            // Cancels any running tally or end delay without calling Complete.
            m_state = State.NONE;
            if (startValue.HasValue)
            {
                m_startValue = startValue.Value;
            }
            else
            {
                m_startValue = m_currentValue;
            }
            m_targetValue = targetValue;
            UpdateText(m_startValue);
            // Under auto tally, small changes skip the animation. For example, with a minimum of
            // 10, 0 to 5 jumps silently, while 0 to 50 counts. m_tallyProps is set first because
            // END_DELAY reads its m_endingDelay.
            if(m_autoTally && NeedsToTally())
            {
                if((m_targetValue - m_startValue).Abs() < m_autoTallyMinimumForEffects)
                {
                    m_tallyProps = m_defaultProps;
                    FinalUpdate(false);
                }
                else 
                { 
                    StartTally(m_defaultProps);
                }
            }
        }
    }

    public void SkipToCompletion()
    {
        // A running tally shows its target first; completing early also cuts the END_DELAY short.
        if(m_state == State.TALLYING)
        {
            FinalUpdate();
        }
        if(m_state == State.END_DELAY)
        {
            Complete();
        }
    }

    void Complete()
    { 
        if(OnComplete != null)
        {
            OnComplete();
        }
        m_state = State.NONE;
    }

    void FinalUpdate(bool withSound = true)
    {
        UpdateText(m_targetValue);
        if(withSound)
        { 
            Sound.Play(m_tallyProps.m_soundComplete);
        }
        if (m_icon != null)
        {
            m_icon.transform.localScale = m_iconScaleBase * 1.2f;
            LeanTween.scale(m_icon.gameObject, m_iconScaleBase, 0.2f);
            transform.localScale = m_scaleBase * 1.2f;
            LeanTween.scale( gameObject, m_scaleBase, 0.2f);
        }
        m_startValue = m_targetValue;
        m_tallyTimer = 0.0f;
        m_state = State.END_DELAY;
    }

    /// <summary>
    /// The duration comes from the props' timing curve, given the absolute size of the change. The
    /// update timer starts at 0, so the first changed value can show on the first frame.
    /// </summary>
    public void StartTally(CoinTallyProps props, Action onComplete = null)
    {
        m_tallyProps = props;
        m_currentValue = m_startValue; // just update to start value
        m_tallyTimer = 0;
        m_tallyPeriod = props.m_coinTallyTiming.GetOutput((m_targetValue - m_startValue).Abs());
        m_state = State.TALLYING;
        OnComplete = onComplete;
        m_updatePeriodTimer = 0.0f;
    }
  
    void Update() 
    {
        if (m_state == State.TALLYING && m_tallyTimer < m_tallyPeriod)
        { 
            m_tallyTimer += Time.deltaTime;
            m_updatePeriodTimer -= Time.deltaTime;// MIN_UPDATE_PERIOD will be added before every time we call updatetext
            // Clicks in the first 0.1 s are ignored so the click that opened the screen does not
            // skip the tally.
            if(Input.GetMouseButtonDown(0) && m_tallyTimer > 0.1f)//so we don't carry the click down in
            {
                m_tallyTimer = m_tallyPeriod;
            }
            if (m_tallyTimer < m_tallyPeriod)
            {
                float lerp = m_tallyTimer / m_tallyPeriod;
                lerp = Mathf.Pow(lerp, m_powerCurve);
                // Truncates toward the start value. From 0 to 100 at half the period, 0.5^0.5 ≈
                // 0.707 gives 70.
                int value = (int)(m_startValue + ((m_targetValue - m_startValue) * lerp));
                if (m_updatePeriodTimer <= 0.0f)
                {
                    // A tick sounds only when the shown number actually changes, and then the next
                    // change must wait one more update period.
                    if (UpdateText(value) == true)//i.e we actually did change it
                    {
                        m_updatePeriodTimer += MIN_UPDATE_PERIOD;
                        Sound.Play(m_tallyProps.m_soundTick);
                    }
                }
            }
            else
            {
                // Reached when the timer hits the period, either by running out or from a click.
                FinalUpdate();
            }
        }
        else if(m_state == State.END_DELAY)
        {
            // The same timer, reset to 0 by FinalUpdate, now measures the end delay.
            m_tallyTimer += Time.deltaTime;
            if(m_tallyTimer >= m_tallyProps.m_endingDelay)
            {
                Complete();
            }
        }
    }

    #endregion

    #region Public Functions
    /// <summary>
    /// Negative values clamp to 0. Returns true only when the text was rewritten.
    /// </summary>
    bool UpdateText(int newValue)
    {
        if(newValue < 0)
        {
            newValue = 0;
        }
        if (m_currentValue != newValue)//we only want to change it if it has changed.
        { 
            m_text_builder.Clear();
            m_text_builder.AppendPositiveInt(newValue);
            m_text.text = m_text_builder.ToString();
            m_currentValue = newValue;
            return true;
        }
        return false;
    }
    #endregion
}
