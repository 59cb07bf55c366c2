/*
 * Spawner that hands out waves on a randomised timer. Update adds frame time, and GetWave returns
 * null until the timer passes the interval times the modifier. It then resets the timer, rerolls
 * the interval, gives out the start waves in order, and after those picks from m_waves through a
 * RegrowthSelector.
 */
using UnityEngine;

public class SpawnControllerGeneral : SpawnControllerBase {
	[SerializeField] 	private SpawnWaveGeneral[]	m_startWaves;
	private int m_startSequence;
	
	[SerializeField] 	private SpawnWaveGeneral[]	m_waves;
	
	[SerializeField] 	private float m_baseSpawnInterval = 4.0f;
	[SerializeField] 	private float m_baseSpawnIntervalRand;
	private float m_spawnInterval;
	private float m_spawnIntervalTimer;
	private float m_spawnIntervalMod = 1.0f;
	
	RegrowthSelector<int> m_selector;
	
	//---------------------------------------------------------------------
	void Update () {
		m_spawnIntervalTimer += Time.deltaTime;
	}
	
	//---------------------------------------------------------------------
	public bool IsWaveReady() {
		return (m_spawnIntervalTimer > m_spawnInterval * m_spawnIntervalMod);
	}
	
	//---------------------------------------------------------------------
	public override SpawnWaveBase GetWave() {
		if (IsWaveReady()) {
			m_spawnIntervalTimer = 0;
			// The new interval is between base and base times one plus the random factor. Example:
			// base 4 with factor 0.5 gives 4 to 6 seconds. The first interval is 0, so the first
			// call after any elapsed frame time gets a wave.
			m_spawnInterval = Random.Range(m_baseSpawnInterval, m_baseSpawnInterval + m_baseSpawnIntervalRand * m_baseSpawnInterval);
			
			if (m_startWaves != null && m_startSequence < m_startWaves.Length) {
				SpawnWaveBase __sp = m_startWaves[m_startSequence];
				m_startSequence++;
				return __sp;
			}
			
			if (m_selector == null) {
				// Built on first use with default parameters, so a picked wave regains its full
				// chance on the next Update. The effect is an even pick among all the waves.
				m_selector = new RegrowthSelector<int>(m_waves.Length);
				for (int __i = 0; __i < m_waves.Length; ++__i) {
					m_selector.AddSelection(__i, new RegrowthSelectionParams());
				}
			}
			m_selector.Update();
			
			return m_waves[m_selector.Select()];
		}
		
		return null;
	}
	
	//---------------------------------------------------------------------
	public void SetIntevalMod(float rampMod) {
		// Scales the wait between waves: 0.5 halves it, 2 doubles it.
		m_spawnIntervalMod = rampMod;
	}
}
