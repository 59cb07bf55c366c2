/*
 * Displays an integer score with a configurable prefix and postfix, rebuilding the text through a
 * reused StringBuilder only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class UIScore : MonoBehaviour
{
	[SerializeField] private string m_prefix = string.Empty;
	[SerializeField] private string m_postfix = string.Empty;

	private Text m_text;

	private int m_lastScore = 0;
	private StringBuilder m_textBuild = new StringBuilder(16);

	/// <summary>
	/// Must run before SetScore, which writes to the Text found here; forcing makes 0 display even
	/// though m_lastScore already starts at 0.
	/// </summary>
	public void Init()
	{
		m_text = GetComponent<Text>();
		SetScore(0, true);
	}

	public void SetScore(int score, bool force = false)
	{
		if(score != m_lastScore || force)
		{
			m_lastScore = score;
			
			UpdateText();
		}
	}

	private void UpdateText()
	{
		m_textBuild.Clear();
		m_textBuild.Append(m_prefix);
		m_textBuild.AppendPositiveInt(m_lastScore);
		m_textBuild.Append(m_postfix);
		
		m_text.text = m_textBuild.ToString();
	}
}
