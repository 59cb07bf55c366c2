/*
 * Abstract spawner base whose subclasses provide the next wave through GetWave.
 */
using UnityEngine;

public abstract class SpawnControllerBase : MonoBehaviour {
	public abstract SpawnWaveBase		GetWave();
	
	void Start () {
	
	}
	void Update () {
	
	}
}
