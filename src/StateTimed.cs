/*
 * Keeps an integer state plus a timer that SetState resets to zero while recording the previous
 * state. The owner must call Update every frame to add scaled frame time.
 */
using UnityEngine;

public class StateTimed {
	protected int m_state; // current state timer category
	protected int m_statePrev;
	private float m_stateTime; // timer for a given state insance, resets on state change

	//---------------------------------------------------------------------
	public StateTimed() {
		m_stateTime = 0;
		m_statePrev = m_state = 0;
	}

	//---------------------------------------------------------------------
	public float Time { get { return m_stateTime; } }
	
	//---------------------------------------------------------------------
	public float GetTimeScaled(float period) {
		// Fraction of the period elapsed, capped at 1. Example: 1.5 s into a 2 s period gives
		// 0.75, and 3 s gives 1.
		return (m_stateTime / period).ClampToCeiling(1);
	}
	
	//---------------------------------------------------------------------
	public bool IsFinished(float statePeriod) {
		// The comparison is strict, so exactly reaching the period does not yet count as finished.
		return m_stateTime > statePeriod;
	}
	
	//---------------------------------------------------------------------
	protected void SetState(int newState) {
		m_statePrev = m_state;
		m_state = newState;
		m_stateTime = 0;
	}
	
	//---------------------------------------------------------------------
	public void Update() {
		m_stateTime += UnityEngine.Time.deltaTime;
	}
}
