/*
 * Serialized float range that gives a random value inside it, or a linear interpolation of it by a
 * progress value.
 */
using UnityEngine;

[System.Serializable]
public class RandomRange 
{
	[SerializeField] float min;
	[SerializeField] float max;
	
	public float Min { get { return min; } }
	public float Max { get { return max; } }
	
	public float GetValue() { return Random.Range(min, max); }
	public float GetValue(float prog) { return min + (max - min) * prog; }
}
