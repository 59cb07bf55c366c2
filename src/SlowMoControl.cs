/*
 * Drives a slow-motion effect by evaluating a curve over a real-time duration and writing the
 * result into Unity's time scale and fixed timestep. Init must run first, because both values are
 * multiplied by the base values it captures. UpdateTimeScale is then called each frame.
 */
using UnityEngine;

[System.Serializable]
public class SlowMoParams {
	[SerializeField]
	public AnimationCurve m_curve;
	[SerializeField]
	public float m_duration = 0.1f;
}

[System.Serializable]
public class SlowMoControl : MonoBehaviour {
	[SerializeField] private SlowMoParams[]		m_standardEffects;
	private SlowMoParams						m_currentEffect = null;
	private float								m_realTime = 0;
	
	float m_timeScaleBase;
	float m_fixedTimestepBase;
	
	public void Init() {
		m_timeScaleBase = Time.timeScale;
		m_fixedTimestepBase = Time.fixedDeltaTime;
	}
	
	public void DoSloMo(SlowMoDefines standardEffect) {
		DoSloMo(m_standardEffects[m_standardEffects.ClampRange((int)standardEffect)]);
	}
	
	public void DoSloMo(SlowMoParams param) {
		m_currentEffect = param;
		m_realTime = 0;
	}
	
	public void UpdateTimeScale() {
		float __timeScale = 1.0f;
		
		if (m_currentEffect.NotNull()) {
			// Unscaled time is used, so the effect's own slowdown does not stretch its duration.
			// Example: duration 0.1, after 0.05 real seconds the curve is sampled at 0.5.
			m_realTime += Time.unscaledDeltaTime;
			float __tp = m_realTime / m_currentEffect.m_duration;
			if (__tp < 1.0f) {
				__timeScale = m_currentEffect.m_curve.Evaluate(__tp);
			}
			else {
				m_currentEffect = null;
			}
		}
		
		// A debug speed override above zero replaces the curve value. Both the time scale and the
		// fixed timestep are scaled by the same factor.
		__timeScale = __timeScale.ClampToFloor(0);
		
		if (Game.Debug.NotNull() && Game.Debug.m_gameSpeedOverride > 0) {
			__timeScale = Game.Debug.m_gameSpeedOverride;
		}
		
		Time.timeScale = __timeScale * m_timeScaleBase;
		Time.fixedDeltaTime = __timeScale * m_fixedTimestepBase;
		
		return;
	}
}
