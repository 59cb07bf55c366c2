using UnityEngine;

/// <summary>
/// Abstract wave component whose Spawn takes a world position and returns a bool.
/// </summary>
public abstract class SpawnWaveBase : MonoBehaviour {
	public abstract bool Spawn(Vector3 pos);
}
