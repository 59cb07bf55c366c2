using UnityEngine;
using DarkTonic.MasterAudio;


public class UIButtonFlash : MonoBehaviour
{
    [SerializeField]
    private float alpha = 1f;

    [SerializeField]
    private RectTransform m_rectTrans = null;

    private LTDescr m_tweenGlow;

    // Hints for first time users
    [SerializeField]
    private bool isHintFlash = false;
    [SerializeField]
    private string hintName;

    [SoundGroupAttribute]
    [SerializeField]
    private string m_soundNewPrizes = "uiNewPrizes";
    
    public void CheckHint()
    {
        // Inactive objects are skipped; a hint already registered is hidden instead of glowing.
        if (isHintFlash && gameObject.activeInHierarchy)
        {
            if(Game.Save.FirstTimeEvents.IsTutorialEventRegistered(hintName)){
                
                gameObject.SetActive(false);
            }
            else
            {
                StartGlow();
            }
        }
    }
    
    /// <summary>
    /// Records the hint as seen so CheckHint hides it from then on.
    /// </summary>
    public void RegisterHint()
    {
        Game.Save.FirstTimeEvents.RegisterTutorialEvent(hintName);
        gameObject.SetActive(false);
    }

    public void StartGlow()
    {
        // The short flash or the looping pulse, whichever runs, is kept in m_tweenGlow and
        // cancelled here.
        if (m_tweenGlow != null)
        {
            m_tweenGlow.cancel();
        }
        
        // Eight fast ping-pong flashes of 0.033 s each, then LoopGlow starts an endless slow
        // pulse.
        m_tweenGlow = LeanTween.alpha(m_rectTrans, 0f, 0.033f).setLoopPingPong().setLoopCount(8).setFrom(alpha).setEase(LeanTweenType.easeInOutExpo).setOnComplete(LoopGlow);
        
        Sound.Play(m_soundNewPrizes);
    }

    public void LoopGlow()
    {
        // The title calls this each time it settles; a pulse already running is cancelled first.
        if (m_tweenGlow != null)
        {
            m_tweenGlow.cancel();
        }
        m_tweenGlow = LeanTween.alpha(m_rectTrans, 0f, 0.75f).setLoopPingPong().setFrom(alpha).setEase(LeanTweenType.easeInOutSine);
    }
}
