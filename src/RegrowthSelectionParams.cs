/*
 * Settings for one RegrowthSelector entry: its full chance, the share of that chance it regains on
 * each update, and how many updates it stays locked after being picked.
 */
using UnityEngine;

[System.Serializable]
public class RegrowthSelectionParams {
	[SerializeField] public int m_nonSelectTicks;
	[SerializeField] public float m_maxChance = 1;
	[SerializeField] public float m_regrowth = 1;
	
	//---------------------------------------------------------------------
	public RegrowthSelectionParams() {
		m_maxChance = 1;
		m_regrowth = 1;
		m_nonSelectTicks = 0;
	}
	
	//---------------------------------------------------------------------
	public RegrowthSelectionParams(float maxChance, float regrowth, int nonSelectTicks) {
		m_maxChance = maxChance;
		m_regrowth = regrowth;
		m_nonSelectTicks = nonSelectTicks;
	}
}
