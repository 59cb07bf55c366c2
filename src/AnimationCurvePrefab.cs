/*
 * Holds an AnimationCurve set in the Inspector so other code can sample it through Evaluate.
 */
using UnityEngine;

public class AnimationCurvePrefab : MonoBehaviour {

    [SerializeField]
    AnimationCurve m_curve;

	public float Evaluate(float input)
    {
        return m_curve.Evaluate(input);
    }
}
