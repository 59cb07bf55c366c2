/*
 * Maps an input from a serialized input range onto an output range: Normalise turns the input into
 * a 0-1 fraction, and the output methods scale that fraction between the output bounds.
 */
using UnityEngine;

[System.Serializable]
public class RangeNormaliser {
	[SerializeField] 	private float m_inputLower;
	[SerializeField] 	private float m_outputLower;		
	[SerializeField] 	private float m_inputUpper = 1.0f;
	[SerializeField] 	private float m_outputUpper = 1.0f;
	
	//---------------------------------------------------------------------
	public float InputLower { get { return m_inputLower; } }
	public float InputUpper { get { return m_inputUpper; } }
	public float OutputLower { get { return m_outputLower; } }
	public float OutputUpper { get { return m_outputUpper; } }

	//---------------------------------------------------------------------
	public float Normalise(float input) {
		input = input.ClampToCeiling(m_inputUpper);
		// The input is clamped down to the upper bound first and then floored at zero after the
		// lower bound is subtracted, so the result stays within 0-1 whenever upper is above lower.
		// Example: lower 2, upper 6: input 4 gives 0.5, and input 10 is clamped to 6 and gives 1.
		return (input - m_inputLower).ClampToFloor(0) / (m_inputUpper - m_inputLower);
	}
	
	//---------------------------------------------------------------------
	public float GetOutput(float input) {
		return m_outputLower + (m_outputUpper - m_outputLower) * Normalise( input );
	}

	public float GetOutputFromNormalised(float input) {
		// No clamping is done here, so an input outside 0-1 extrapolates beyond the output bounds.
		return m_outputLower + (m_outputUpper - m_outputLower) * input;
	}
}
