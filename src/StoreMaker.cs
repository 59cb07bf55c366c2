/*
 * Picks the store backend: the PC test store when a debug object exists and forces it, otherwise
 * the Google Play store.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class StoreMaker
{
	public static StoreManager CreateStoreManager() {
        if (Game.Debug && Game.Debug.m_forceDebugStore) {
            return new StoreManagerPC();
        }
		return new StoreManagerGooglePlay();
    }
}
