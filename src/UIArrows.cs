/*
 * Drives a row of arrow images that light one at a time in sequence over a set cycle, and can fade
 * or hide the whole group. StartFlashing activates the object and restarts the cycle. Update
 * advances the cycle and stops it once the player is on the start node. Show resets every arrow to
 * unlit and full opacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArrows : MonoBehaviour
{
	[SerializeField] private Sprite		m_unlitArrow;
	[SerializeField] private Sprite		m_litArrow;
	[SerializeField] private Image[]	m_arrows;
	
	private CanvasGroup canvasGroup;
	
	private float m_timer			= 0f;
	private float m_cycleTime		= 2;
	private bool m_isFlashing		= false;
	private int m_extraSteps		= 0;
	
	void Awake(){
		canvasGroup = GetComponent<CanvasGroup>();
	}
	
	public void StartFlashing(float cycleTime, bool includeOffStep)
	{
		gameObject.SetActive(true);
		if(includeOffStep){
			// The off step adds one extra slot in each cycle during which no arrow is lit.
			m_extraSteps = 1;
		}else{
			m_extraSteps = 0;
		}
		m_cycleTime = cycleTime;
		m_timer = 0f;
		m_isFlashing = true;
	}
	
	public void StopFlashing()
	{
		m_isFlashing = false;
		for(int i=0; i<m_arrows.Length; i++)
		{
			m_arrows[i].sprite = m_unlitArrow;
		}
	}
	
	void Update()
	{
		if(m_isFlashing)
		{
			// For example, with 3 arrows, an off step and a 2 s cycle, at 1.5 s the step is
			// (int)(0.75 × 4) = 3, which matches no arrow, so all are unlit.
			int colourStep = (int)(((m_timer / m_cycleTime) % 1) * (m_arrows.Length + m_extraSteps));
			for(int i=0; i<m_arrows.Length; i++)
			{
				if(colourStep == i)
				{
					m_arrows[i].sprite = m_litArrow;
				}
				else
				{
					m_arrows[i].sprite = m_unlitArrow;
				}
			}
			
			m_timer += Time.deltaTime;
			
			if(Game.Player != null && Game.Player.IsOnStartNode()){
				StopFlashing();
			}
		}
	}
	
	public void FadeOut(){
		// Fades the group's alpha from 1 to 0 over 0.2 s, then deactivates it; Show restores the
		// alpha to 1.
		LeanTween.value(gameObject, 1, 0, 0.2f).setOnUpdate((float alpha) => {
																	canvasGroup.alpha = alpha;
																}).setOnComplete(Hide);
	}
	
	public void Hide(){
		gameObject.SetActive(false);
	}
	
	public void Show(){
		gameObject.SetActive(true);
		StopFlashing();
		canvasGroup.alpha = 1;
	}
}
