using UnityEngine;

[System.Serializable]
public class PeriodicMovement {
	[System.Serializable] public class Wave {
		public enum CoordinateSystem {
			CARTESIAN =0,
			POLAR
		}

		public enum ApplyToType {
			POSITION =0,
			ROTATION
		}
		
		[SerializeField] 	ApplyToType			m_applyTo;
		[SerializeField]	float				m_periodOffset;
		[SerializeField]	CoordinateSystem	m_coordinates;
		[SerializeField] 	int					m_steps = 1;			// number of jumps to perform during this oscillation, will match sine wave at num different times
		[SerializeField]	float				m_stepTransition = 1.0f;// how much of the time is spent transitioning between jumps, 1 = smoothed jump .... 0 = instant jump
		
		[SerializeField]	LeanTweenType		m_stepEase = LeanTweenType.linear;
		[SerializeField]	float				m_period = 4.0f;		// how long it takes to do a full up and down cycle in seconds
		[SerializeField]	[HeavyDutyInspector.Comment("x,y for cartesian r,theta for polar")]
		Vector2				m_offset = new Vector2(6.0f,0);				// maximum distance that the object should be shifted in this wave
		[SerializeField]	bool				m_centered = true;		// if true, position shift will oscillate above and below origin, if false will only oscillate above
		[SerializeField]	bool				m_flipFlopped = true;	// if true, the positional shift will progress up to the offset then back to origin, else it will just return to origin instantly
		
		public ApplyToType ApplyTo { get { return m_applyTo; } }
		public Vector2 		Offset { get { return m_offset; } }
		public CoordinateSystem Coordinates { get { return m_coordinates; } }
		public bool Centered { get { return m_centered; } }

		//---------------------------------------------------------------------
		public float GetFinalProg(float time) {
			// A zero period gives no movement instead of dividing by zero.
			if (m_period != 0) {
				// get time scale for the wave in the local point cycle,0~1
				float __prog = time / m_period + m_periodOffset;
				
				// Only values above 1 wrap, so a progress of exactly 1 stays 1.
				if (__prog > 1) {
					__prog %= 1;
				}
				
				float __finalProg = __prog;
				// calculates the interpolation value based off the discrete stepping of the wave form
				if (m_steps < 1) { 
					// Writes back to the serialized field, so a step count below 1 stays
					// corrected.
					m_steps = 1;
				}
				
				// Example: progress 0.7 with 4 steps gives step 2 and an in-step progress of
				// (0.7-0.5)*4 = 0.8.
				int __progFloor = (int)(__prog * m_steps);
	
				float __timeStateProg = (__prog - (((float)(__progFloor)) / ((float)m_steps))) * m_steps;
				
				int __progFloorNext = __progFloor + 1;
				// This wraps to 0 only when progress is exactly 1.
				if (__progFloorNext > m_steps) {
					__progFloorNext = 0;
				}
				
				// With a transition of 0.5, the first half of each step eases toward the next
				// position and the second half holds there.
				if (m_stepTransition > 0 && __timeStateProg < m_stepTransition) {
					// time 0~1 is a transition period between steps
					float __finalProgRange = LeanTween.EvaluateTween(m_stepEase, __progFloor, __progFloorNext, __timeStateProg / m_stepTransition);
					__finalProg = (__finalProgRange) / ((float)m_steps);
				}
				else {
					// time is at logical sin position for step time
					__finalProg = ((float)(__progFloorNext))/ ((float)(m_steps));
				}
				
				if (m_flipFlopped) {
					// Folds 0..1 into a triangle: 0.25 becomes 0.5, 0.5 becomes 1, and 0.75
					// becomes 0.5.
					__finalProg = (-((__finalProg - 0.5f).Abs()) + 0.5f) * 2.0f;
				}
				
				if (m_centered) {
					// Shifts the range to -0.5..0.5 so the motion swings either side of the
					// origin.
					__finalProg -= 0.5f;	
				}
				return  __finalProg;
			}		
		
			return 0;
		}
		
		//---------------------------------------------------------------------
		public Vector2 GetOffset(float time) {
			float __finalProg = GetFinalProg(time);
			
			if (m_coordinates == CoordinateSystem.CARTESIAN) {
				return m_offset * __finalProg;
			}
			else {
				// In polar mode, offset.y scales the angle and offset.x is the radius.
				return (__finalProg * m_offset.y).DegreesToVector() * m_offset.x;
			}
		}
		
		internal float GetOffsetMag() {
			return Offset.magnitude;
		}
		
		internal bool IsCircularMoving() {
			return ApplyTo == ApplyToType.POSITION && m_coordinates == CoordinateSystem.POLAR;
		}
	
		internal bool IsLinearMoving() {
			return ApplyTo == ApplyToType.POSITION && m_coordinates == CoordinateSystem.CARTESIAN;
		}

		internal float GetPolarRot(float time) {
			if (m_coordinates == CoordinateSystem.POLAR) {
				float __finalProg = GetFinalProg(time);
				return(__finalProg * Offset.y);
			}
			return 0;
		}
	}
	
	[SerializeField] Wave[] 			m_waves;
	
	public bool HasMovement() {
		return (m_waves != null && m_waves.Length > 0);
	}
	
	public bool HasCircularMovement() {
		if (m_waves != null) {
			for(int __i = 0; __i < m_waves.Length; ++__i) {
				if (m_waves[__i].Coordinates == Wave.CoordinateSystem.POLAR) {
					return true;
				}
			}
		}
		
		return false;
	}
	
	public bool HasPositionalMovement() {
		if (m_waves != null) {
			for(int __i = 0; __i < m_waves.Length; ++__i) {
				if (m_waves[__i].ApplyTo == Wave.ApplyToType.POSITION) {
					return true;
				}
			}
		}
		
		return false;
	}
	
	public Vector2 GetOffset(float time, ref float rotation) {
		// Vector3.zero converts implicitly to Vector2.
		Vector2 __offset = Vector3.zero;
		Vector2 __rotation = Vector3.zero;
		
		// m_waves must be non-null here. HasMovement checks that.
		for(int __i = 0; __i < m_waves.Length; ++__i) {
			if (m_waves[__i].ApplyTo == Wave.ApplyToType.POSITION) {
				__offset += m_waves[__i].GetOffset(time);
			}
			else if (m_waves[__i].ApplyTo == Wave.ApplyToType.ROTATION) {
				__rotation += m_waves[__i].GetOffset(time);
			}
		}
		
		// Only the x of the summed rotation waves is used as the rotation.
		rotation = __rotation.x;
		
		return __offset;
	}
	
	public Wave GetMovement(int movementIndex) {
		if (m_waves.InRange(movementIndex)) {
			return m_waves[movementIndex];
		}
		
		return null;
	}
}
