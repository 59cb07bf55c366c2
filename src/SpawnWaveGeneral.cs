/*
 * Wave component that holds a serialized list of enemy name strings. Its Spawn override returns
 * true whatever position it is given.
 */
using UnityEngine;

public class SpawnWaveGeneral : SpawnWaveBase {
	public string[] 	m_enemies;
	
	//---------------------------------------------------------------------
	void Start () {}
	
	//---------------------------------------------------------------------
	void Update () {}
	
	//---------------------------------------------------------------------
	public override bool Spawn(Vector3 pos) {
		for(int __i = 0; __i < m_enemies.Length; ++__i) {
		}
		
		return true;
	}
}
