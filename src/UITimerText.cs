/*
 * Shows a TimeSpan in a UI Text. Awake caches the Text component and shows zero. Set formats the
 * span into a reused builder with ExtensionsStringBuilder.FormatTimer, limited to the serialized
 * smallest and largest components.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UITimerText : MonoBehaviour 
{
	Text 									m_text;
	//---------------------------------------------------------------------
	[SerializeField] ExtensionsStringBuilder.TimerComponent	m_componentMax = ExtensionsStringBuilder.TimerComponent.DAYS;
	[SerializeField] ExtensionsStringBuilder.TimerComponent m_componentMin = ExtensionsStringBuilder.TimerComponent.MINS;
	//---------------------------------------------------------------------
	StringBuilder							m_builder = new StringBuilder(8);


	//---------------------------------------------------------------------
	void Awake () {
		// Set writes to this cached Text, so Awake must run before any call to Set.
		m_text = transform.GetComponent<Text>();
		Set(new TimeSpan(0));
	}
	
	//---------------------------------------------------------------------
	public void Set(TimeSpan span) {
		ExtensionsStringBuilder.FormatTimer(m_builder, span, m_componentMin, m_componentMax);
		m_text.text = m_builder.ToString();
	}
}
