/*
 * Turns an angle into a unit direction vector (cos, sin), in degrees or radians. Example: 90
 * degrees gives about (0, 1).
 */
using UnityEngine;

public static class UtilAngles {
	/// <summary>
	/// These are 180/π and π/180 as floats.
	/// </summary>
	public const float RAD_TO_DEG = 57.295776f;
	public const float DEG_TO_RAD = 0.017453292f;
	
	//--------------------------------------------------------------------
	public static Vector2 AngleVector(float angleDegrees) {
		angleDegrees *= DEG_TO_RAD;
		return new Vector2(Mathf.Cos(angleDegrees), Mathf.Sin(angleDegrees));
	}	
	
	//--------------------------------------------------------------------
	public static Vector2 AngleRadiansVector(float angleRadians) {
		return new Vector2(Mathf.Cos(angleRadians), Mathf.Sin(angleRadians));
	}
}
