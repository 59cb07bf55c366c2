/*
 * A modal dialog with a title, a body and up to three buttons, which slides in from below and back
 * out. ShowDialog packs its arguments into a UIDialogSetup. If the dialog object is already
 * active, the setup is queued; otherwise it is applied at once. A button press runs the stored
 * callback with the button's index and slides the box out. When that finishes, the oldest queued
 * setup is shown, or the object is deactivated. Init must run first to hook up the buttons and
 * cache their labels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDialog : MonoBehaviour
{
	public enum ButtonPressed
	{
		BUTTON_0,
		BUTTON_1,
		BUTTON_2,
	}

	#region public methods
	#endregion

	#region monobehaviour methods

	private void Update()
	{
	}

	#endregion

	#region Implementation

	#region inspector values

	[SerializeField]
	private RectTransform m_dialogBox = null;

	[SerializeField]
	private UIButton m_button0 = null;

	[SerializeField]
	private UIButton m_button1 = null;

	[SerializeField]
	private UIButton m_button2 = null;

	[SerializeField]
	private Text m_title = null;

	[SerializeField]
	private Text m_body = null;

	#endregion

	#region private variables
	private Text m_txtButton0;
	private Text m_txtButton1;
	private Text m_txtButton2;
	/// <summary>
	/// The resting position. Show and hide animate between this point and a point 1200 units below
	/// it.
	/// </summary>
	private Vector2 m_originalPosition;
	private Action<ButtonPressed> m_action;
	/// <summary>
	/// Set by the first click and cleared only when a new setup is applied.
	/// </summary>
	private bool m_dismissing;

	[System.NonSerialized]
	private List<UIDialogSetup> m_dialogStack = new List<UIDialogSetup>();

	private const string STR_OK = "UI/OK";
	private const string STR_NO = "UI/NO";
	private const string STR_LATER = "UI/LATER";
	#endregion

	#region Custom methods

	protected void Awake()
	{
		m_originalPosition = m_dialogBox.anchoredPosition;
	}

	public bool IsShowingDialog()
	{
		// The object stays active through the dismiss animation, so a dialog requested during it
		// is queued rather than shown over it.
		return gameObject.activeSelf;
	}

	public void Init()
	{
		// Calling Init again adds a second set of listeners. The m_dismissing guard then drops the
		// repeated call.
		m_button0.onClick.AddListener(() => { OnClick(ButtonPressed.BUTTON_0); });
		m_button1.onClick.AddListener(() => { OnClick(ButtonPressed.BUTTON_1); });
		m_button2.onClick.AddListener(() => { OnClick(ButtonPressed.BUTTON_2); });

		// SetUpButton writes to these cached labels, so it needs Init to have run.
		m_txtButton0 = m_button0.transform.GetComponentInChildrenPrefab<Text>();
		m_txtButton1 = m_button1.transform.GetComponentInChildrenPrefab<Text>();
		m_txtButton2 = m_button2.transform.GetComponentInChildrenPrefab<Text>();
	}

	private void OnClick(ButtonPressed button)
	{
		// A tap during the dismiss animation is ignored, so the callback and OnScaleOut run once.
		if (m_dismissing)
		{
			return;
		}
		m_dismissing = true;

		if (m_action != null)
		{
			// The callback runs before the slide-out starts, so it can queue a follow-up dialog.
			m_action(button);
		}
		
		Dismiss();
	}

	[Flags]
	public enum LocaliseFlags
	{
		TITLE		= 1 << 0,
		MESSAGE		= 1 << 1,
		BUTTONS		= 1 << 2,
		/// <summary>
		/// ALL is 7. Passing TITLE | BUTTONS (5) localises the title and the buttons but shows the
		/// body text as given.
		/// </summary>
		ALL			= TITLE | MESSAGE | BUTTONS,
	}

	public void ShowDialogOk(string title, string body, Action<ButtonPressed> action, LocaliseFlags localise = LocaliseFlags.ALL)
	{
		ShowDialog(title, body, action, STR_OK, null, null, localise);
	}

	public void ShowDialogYesNo(string title, string body, Action<ButtonPressed> action, LocaliseFlags localise = LocaliseFlags.ALL)
	{
		// The confirm answer arrives as BUTTON_0 and the no answer as BUTTON_1.
		ShowDialog(title, body, action, STR_OK, STR_NO, null, localise);
	}

	/// <summary>
	/// Shows the dialog.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="body">Body.</param>
	/// <param name="action">Action.</param>
	/// <param name="button0">Button0.</param>
	/// <param name="button1">Button1.</param>
	/// <param name="button2">Button2.</param>

	public void ShowDialog(string title, string body, Action<ButtonPressed> action, 
		string button0, string button1, string button2,

		LocaliseFlags localise = LocaliseFlags.ALL)
	{
		UIDialogSetup info;
		info = new UIDialogSetup();
		info.title = title;
		info.body = body;
		info.button0 = button0;
		info.button1 = button1;
		info.button2 = button2;
		info.m_localiseFlags = localise;
		info.action = action;

		//Check if we are already showing a dialog, if so then put this on the stack.
		if (IsShowingDialog())
		{
			m_dialogStack.Add(info);
		}
		else
		{
			SetUpButton(info);
		}
	}


	private void SetUpButton(UIDialogSetup info)
	{
		// Each part is either looked up as a localisation term or shown as raw text, depending on
		// its flag.
		if ((info.m_localiseFlags & LocaliseFlags.TITLE) > 0)
		{
			m_title.SetLocalisionTerm(info.title);
		}
		else
		{
			m_title.SetTextNonLocalised(info.title);
		}

		if ((info.m_localiseFlags & LocaliseFlags.MESSAGE) > 0)
		{
			m_body.SetLocalisionTerm(info.body);
		}
		else
		{
			m_body.SetTextNonLocalised(info.body);
		}

		if ((info.m_localiseFlags & LocaliseFlags.BUTTONS) > 0)
		{
			m_txtButton0.SetLocalisionTerm(info.button0);
			m_txtButton1.SetLocalisionTerm(info.button1);
			m_txtButton2.SetLocalisionTerm(info.button2);
		}
		else
		{
			m_txtButton0.SetTextNonLocalised(info.button0);
			m_txtButton1.SetTextNonLocalised(info.button1);
			m_txtButton2.SetTextNonLocalised(info.button2);
		}

		// A button's parent is hidden when its label is null or empty. For example, ShowDialogOk
		// leaves only button 0 visible.
		m_button0.transform.parent.gameObject.SetActive(info.button0.NotNullOrEmpty());
		m_button1.transform.parent.gameObject.SetActive(info.button1.NotNullOrEmpty());
		m_button2.transform.parent.gameObject.SetActive(info.button2.NotNullOrEmpty());


		m_action = info.action;
		// Re-arms clicks for the new setup, including one taken from the queue.
		m_dismissing = false;

		gameObject.SetActive(true);

		//Animate that this thing...
		m_dialogBox.anchoredPosition = new Vector2(m_originalPosition.x, m_originalPosition.y - 1200f);
		LeanTween.move(m_dialogBox, m_originalPosition, 1f).setEase(LeanTweenType.easeOutElastic).setDelay(0.25f);
		LeanTween.alpha(GetComponent<RectTransform>(), 0.5f, 0.5f).setFrom(0);

		//Yes - this is a late sound but it's coincidentally in time...
		LeanTween.delayedCall(0.3f, Game.UI.PlayWhooshSound);
	}

	private void Dismiss()
	{	
		// Slides down over 0.6 s. OnScaleOut runs when the slide completes.
		LeanTween.move(m_dialogBox, new Vector2(m_originalPosition.x, m_originalPosition.y - 1200f), 0.6f).setEase(LeanTweenType.easeInQuint).setOnComplete(OnScaleOut);
		LeanTween.alpha(GetComponent<RectTransform>(), 0f, 0.5f);
		Game.UI.PlayWhooshOutSound();
	}

	private void OnScaleOut()
	{
		if (m_dialogStack.Count > 0)
		{
			// Applying the setup reactivates the object and replays the entry animation before the
			// entry leaves the queue.
			SetUpButton(m_dialogStack[0]);
			m_dialogStack.RemoveAt(0);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	#endregion

	#region Events

	#endregion
	#endregion
}
