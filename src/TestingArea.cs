/*
 * Holds developer timing checks; RandomVsMTRandom times 100,000 draws each from Unity's Random and
 * from MTRandom and logs the elapsed ticks.
 */
using UnityEngine;
using System;

public static class TestingArea
{
	public static bool m_hasRunTests = false;
	
	public static void RunTests()
	{
	}
	
	static void TestLeaderboards()
	{
	}
	
	static void RandomVsMTRandom()
	{
		System.DateTime begin = System.DateTime.Now;
		for(int i=0; i<100000; i++){
			float val = UnityEngine.Random.value;
			val++;
		}
		// Ticks are 100-nanosecond units of DateTime elapsed time.
		Debug.Log("Test Random " + (System.DateTime.Now - begin).Ticks);
		
		MTRandom r = new MTRandom();
		
		begin = System.DateTime.Now;
		for(int i=0; i<100000; i++){
			float val = r.value();
			val++;
		}
		Debug.Log("Test MTRandom " + (System.DateTime.Now - begin).Ticks);
	}
}
