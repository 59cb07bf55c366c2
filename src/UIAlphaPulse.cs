/*
 * Pulses an Image's alpha along a sine wave between the min and max values, restarting the cycle
 * whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAlphaPulse : MonoBehaviour 
{
    private Image m_image;
	
	[SerializeField] float m_speed = 2;
	[SerializeField] float m_minAlpha;
	[SerializeField] float m_maxAlpha = 1;
	
	private float m_timer;
	
	void Start()
	{
		m_image = GetComponent<Image>();
	}
	
	void OnEnable()
	{
		m_timer = 0f;
	}

	void Update()
	{
		// The sine is mapped to 0..1 and then scaled; with speed 2 a full cycle lasts π seconds,
		// about 3.14 s.
		float a = (Mathf.Sin(m_timer * m_speed) * 0.5f + 0.5f) * (m_maxAlpha - m_minAlpha) + m_minAlpha;
		// RGB is forced to white, so any tint set on the Image is overwritten.
		m_image.color = new Color(1f, 1f, 1f, a);
		m_timer += Time.deltaTime;
	}
}
