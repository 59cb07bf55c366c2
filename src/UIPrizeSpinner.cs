/*
 * Animates a coin-prize label that counts up over m_spinTime seconds in m_ticks steps. It then
 * shows the level prize spinner's final amount with a scale bounce and passes that amount to the
 * callback given to Spin. A m_spinTimer of -1 means idle.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class UIPrizeSpinner : MonoBehaviour
{
    #region Properties
    [SerializeField] private Text m_text;

    #region Sounds
    [SerializeField, SoundGroup]
    private string m_soundTick;

    [SerializeField, SoundGroup]
    private string m_soundComplete;
    #endregion

    private System.Action<int> OnComplete;

    private int m_currentTick;
    private float m_spinTimer = -1f;
    private float m_spinTime = 0.3f; 
    private int m_ticks = 20;
	#endregion

    #region Button Handling
    private void OnEnable()
    {
        m_text.transform.SetLocalScale(1);
    }

    private void Update()
    {
        if(m_spinTimer >= 0)
        {
            m_spinTimer += Time.deltaTime;

            // A click after the first 0.1 seconds jumps the timer to the end, skipping the rest of
            // the count.
            if(Input.GetMouseButtonDown(0) && m_spinTimer > 0.1f)
            {
                m_spinTimer = m_spinTime;
            }

            float fTick = m_spinTimer / m_spinTime;

            if(fTick < 1f)
            {
                // The power of 0.3 makes the steps fast at first and slow near the end. For
                // example, 0.15 seconds gives 0.5, then about 0.812, then step 16 of 20.
                fTick = Mathf.Pow(fTick, 0.3f);

                int iTick = (int) (fTick * m_ticks);

                if(iTick != m_currentTick)
                {
                    m_currentTick = iTick;
                    UpdateText();

                    Sound.Play(m_soundTick);
                }
            }
            else
            {
                m_spinTimer = -1f;

                UpdateText();
                Sound.Play(m_soundComplete);

                m_text.transform.SetLocalScale(1.4f);
                LeanTween.scale(m_text.gameObject, new Vector3(1,1,1), 0.2f).setEase(LeanTweenType.easeOutBounce);

                if (OnComplete != null)
                {
                    OnComplete(GetCurrentValue());
                }
            }
        }
    }

    private int GetCurrentValue()
    {
        return Game.Level.PrizeSpinner.GetPrizeCoinsAmount();
    }

    private void UpdateText()
    {
        // Counts up with the ticks from 0; once the spin has stopped (timer -1) the prize shows.
        int num = m_spinTimer < 0 ? GetCurrentValue() : GetCurrentValue() * m_currentTick / m_ticks;

        m_text.text = "+" + num;
    }

    internal void Spin(System.Action<int> onComplete = null)
    {
        OnComplete = onComplete;
        m_spinTimer = 0;

        m_currentTick = 0;

        UpdateText();
    }
    #endregion
}
