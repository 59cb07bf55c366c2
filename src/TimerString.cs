/*
 * Formats a time in seconds as a clock string in a reused StringBuilder and rebuilds it only when
 * the shown text can change. ToString returns the cached text.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class TimerString 
{
	public enum Accuracy {
		MINUTES = 0, 
		SECONDS, 
		HUNDREDTHS
	}
	
	float							m_seconds;
	StringBuilder					m_timeBuilder = new StringBuilder(12);
	
	Accuracy						m_acc = Accuracy.SECONDS;
	
	//---------------------------------------------------------------------
	public TimerString () 
	{
		m_seconds = 0;
		UpdateString();
	}
	
	//---------------------------------------------------------------------
	public void SetAccuracy(Accuracy acc) {
		m_acc = acc;
		UpdateString();
	}
	
	//---------------------------------------------------------------------
	public void SetTime(float seconds) {
		// Unless hundredths are shown, a new time in the same whole second is neither stored nor
		// formatted.
		if (((int)seconds) != ((int)m_seconds) || m_acc == Accuracy.HUNDREDTHS) {
			m_seconds = seconds;
			UpdateString();
		}
	}
	
	//---------------------------------------------------------------------
	void UpdateString() {
		m_timeBuilder.Clear();
		
		// Example: 3725.5 s gives 1 hour, 62 total minutes, 2 extra minutes, 5 seconds and 50
		// hundredths, which prints as "1:02:05.50" at HUNDREDTHS accuracy.
		int __hrs = (int)(m_seconds / 3600f);
		int __min = (int)(m_seconds / 60f);
		int __extraMins = __min - (__hrs * 60);
		int __sec = ((int)m_seconds) - (__min * 60);
		int __hundr = ((int)(m_seconds * 100)) % 100;
		
		if (__hrs > 0) {
			m_timeBuilder.Append(__hrs);
			m_timeBuilder.Append(':');
			
			// Minutes are zero-padded only after an hour field, so 65 s at SECONDS accuracy prints
			// "1:05".
			if (__extraMins < 10) {
				m_timeBuilder.Append('0');
			}
		}
		
		m_timeBuilder.Append(__extraMins);
	
		// These checks depend on the enum order MINUTES < SECONDS < HUNDREDTHS, with each level
		// adding one more field.
		if (m_acc > Accuracy.MINUTES) {
			m_timeBuilder.Append(':');
			if (__sec < 10) {
				m_timeBuilder.Append('0');
			}
			
			m_timeBuilder.Append(__sec);
		
			if (m_acc > Accuracy.SECONDS ) {
				m_timeBuilder.Append('.');
				if (__hundr < 10) {
					m_timeBuilder.Append('0');
				}
				
				m_timeBuilder.Append(__hundr);
			}
		}
	}

	//---------------------------------------------------------------------
	public override string ToString() {
		return m_timeBuilder.ToString();
	}
}
