/*
 * A Unity UI Button subclass that shows a pressed or an unpressed image, darkens and shrinks a
 * sticker image while pressed, and plays a short scale bounce. Awake, or Init for an object that
 * has never been active, computes two shrink factors from the rect size, and the press-state
 * methods apply them. RetractButton and ProtrudeButton start a bounce that Update drives along
 * curves from Game.UI. When the button is flagged as a back button, Escape sends it a submit
 * event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIButton : UnityEngine.UI.Button
{
    [SerializeField]
    private UnityEngine.UI.Image m_unpressedButton = null;

    [SerializeField]
    private UnityEngine.UI.Image m_pressedButton = null;
    
    [SerializeField]
    private UnityEngine.UI.Image m_sticker = null;

    /// <summary>
    /// Length of a bounce in seconds. Update samples the curves at m_timer / m_bounceTime.
    /// </summary>
    private float m_bounceTime = 0.2f;
    
    [SerializeField]
    private bool m_isBackButton = false;
    
    private RectTransform m_rectTrans = null;
    /// <summary>
    /// Starts at 0, so for the first 0.2 s Update only advances it, because neither bounce flag is
    /// set yet. RetractButton and ProtrudeButton reset it to start a bounce.
    /// </summary>
    private float m_timer;
    private bool m_bouncingUp = false;
    private bool m_bouncingDown = false;
    private Vector2 m_halfDownScale;
    private Vector2 m_fullDownScale;
    /// <summary>
    /// Pixel amounts taken off both the width and the height to get the half-press and full-press
    /// scales.
    /// </summary>
    private float m_halfDownReduction = 6f;
    private float m_fullDownReduction = 10f;
    private Sprite m_originalSticker = null;
    
    /// <summary>
    /// Lets Awake's setup run once even though Init calls Awake again. base.Awake still runs on
    /// each call.
    /// </summary>
    private bool m_buttonInitialized = false;

    protected override void Awake()
    {
        base.Awake();

        if (!m_buttonInitialized)
        {
            m_rectTrans = GetComponent<RectTransform>();
            // Example: a 200×100 rect gives a half scale of (194/200, 94/100) = (0.97, 0.94) and a
            // full scale of (0.95, 0.90). The rect is read only here, so a later resize does not
            // change these values.
            m_halfDownScale = new Vector2((m_rectTrans.rect.width - m_halfDownReduction)/m_rectTrans.rect.width, (m_rectTrans.rect.height - m_halfDownReduction)/m_rectTrans.rect.height);
            m_fullDownScale = new Vector2((m_rectTrans.rect.width - m_fullDownReduction)/m_rectTrans.rect.width, (m_rectTrans.rect.height - m_fullDownReduction)/m_rectTrans.rect.height);

            if (m_sticker.NotNull())
            {
                // Keeps the authored sprite so EnableButton can restore it after DisableButton
                // swaps it.
                m_originalSticker = m_sticker.sprite;
            }

            m_buttonInitialized = true;
        }
    }

    /// <summary>
    /// Unity calls Awake only on activation, so an owner calls this to set up a button that may
    /// still be inactive.
    /// </summary>
    public void Init()
    {
        this.Awake();
    }

    private void Update()
    {
        // The timer is advanced before sampling, so the last frame can pass 1. For example, 0.19 +
        // 0.02 = 0.21 gives 1.05.
        if (m_timer < m_bounceTime)
        {
            m_timer += Time.deltaTime;

            if (m_bouncingUp)
            {
                m_rectTrans.SetLocalScale(Game.UI.BounceUp.Evaluate(m_timer/m_bounceTime));
            }
            else if (m_bouncingDown)
            {
                m_rectTrans.SetLocalScale(Game.UI.BounceDown.Evaluate(m_timer/m_bounceTime));
            }
        }
        
        if (m_isBackButton)
        {
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            // Escape reaches the button through the event system's submit handler. Button's submit
            // only presses while the button is active and interactable.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ExecuteEvents.Execute(gameObject, pointerEventData, ExecuteEvents.submitHandler);
            }
        }
    }
    
    public void Click()
    {
        if (IsInteractable())
        {
            Sound.Play("uiButtonClick");
        }
    }

    public void ButtonUp()
    {
        if (IsInteractable())
        {
            SetButtonUnpressed();
            Sound.Play("uiButtonUp");
        }
    }

    public void ButtonDown()
    {
        if (IsInteractable())
        {
            SetButtonFullPressed();
            Sound.Play("uiButtonDown");
        }
    }

    /// <summary>
    /// Shows the pressed image, starts the downward bounce, darkens the sticker and shrinks it
    /// fully, then blocks interaction. ProtrudeButton reverses each of these steps. Both methods
    /// use m_sticker directly, so it must be assigned.
    /// </summary>
    public void RetractButton()
    {
        m_unpressedButton.color = Color.clear;
        m_pressedButton.color = Color.white;
        m_bouncingDown = true;
        m_bouncingUp = false;
        m_timer = 0f;
        m_sticker.color = UIDefines.DARKENED;
        m_sticker.transform.SetLocalScale2D(m_fullDownScale);
        interactable = false;
    }

    /// <summary>
    /// The setter acts only when the value changes, so setting the current value again keeps
    /// whatever sticker is showing.
    /// </summary>
    public bool ButtonEnabled {
        set { 
            if(value != interactable)
            {
                if (value) {
                    EnableButton();
                } else {
                    DisableButton();
                }
            }
        }
        get { return interactable; }
   }

    public void DisableButton(Sprite disabledSprite = null)
    {
        if (disabledSprite != null)
        {
            m_sticker.sprite = disabledSprite;
        }
        else
        {
            // Falls back to the shared disabled sticker when no sprite is passed.
            m_sticker.sprite = Game.UI.DisabledSticker;
        }

        interactable = false;
    }

    public void EnableButton(Sprite enabledSprite = null)
    {
        if (enabledSprite != null)
        {
            m_sticker.sprite = enabledSprite;
        }
        else if (m_originalSticker != null)
        {
            m_sticker.sprite = m_originalSticker;
        }

        interactable = true;
    }
    
    public void ProtrudeButton()
    {
        m_unpressedButton.color = Color.white;
        m_pressedButton.color = Color.clear;
        m_bouncingUp = true;
        m_bouncingDown = false;
        m_timer = 0f;
        m_sticker.color = Color.white;
        m_sticker.transform.localScale = Vector3.one;
        interactable = true;
    }
    
    private void SetButtonUnpressed()
    {
        m_unpressedButton.color = Color.white;
        m_pressedButton.color = Color.clear;
        // Also resets the pressed image's scale, which the half-press and full-press states
        // shrink.
        m_pressedButton.transform.SetLocalScale2D(Vector2.one);
        m_sticker.color = Color.white;
        m_sticker.transform.localScale = Vector3.one;
    }

    private void SetButtonHalfPressed()
    {
        m_unpressedButton.color = Color.clear;
        m_pressedButton.color = Color.white;
        // The intermediate state uses the smaller half reduction instead of the full one.
        m_pressedButton.transform.SetLocalScale2D(m_halfDownScale);
        m_sticker.color = UIDefines.DARKENED;
        m_sticker.transform.SetLocalScale2D(m_halfDownScale);
    }

    private void SetButtonFullPressed()
    {
        m_unpressedButton.color = Color.clear;
        m_pressedButton.color = Color.white;
        m_pressedButton.transform.SetLocalScale2D(m_fullDownScale);
        m_sticker.color = UIDefines.DARKENED;
        m_sticker.transform.SetLocalScale2D(m_fullDownScale);
    }
}
