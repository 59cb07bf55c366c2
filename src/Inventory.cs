/*
 * Tracks coin balances and which playable characters are locked or unlocked, and groups the
 * characters into display sets. Init builds the character lists from the character templates and
 * saved values, then loads the coin total. Coins earned in a run build up as session coins and
 * reach the saved total only through ApplySessionCoins. Spending and purchases change the total
 * directly through ChangeCoins, which also records the previous total.
 */
using UnityEngine;
using System;
using HeavyDutyInspector;
using System.Collections.Generic;

/// <summary>
/// Wraps a string key with implicit conversions in both directions, so it can be passed or assigned
/// wherever a string is expected.
/// </summary>
[System.Serializable]
public class CharacterSetKey : Keyword
{
	public CharacterSetKey() : base() { }

	private CharacterSetKey(string key) : base(key) { }

	public static implicit operator string(CharacterSetKey word) { return word._key; }

	public static implicit operator CharacterSetKey(string key) { return new CharacterSetKey(key); }

}


[System.Serializable]
public class CharacterSet
{
	[SerializeField]
	private string m_id;
	[SerializeField]
	private string m_displayName;
	[SerializeField]
	private Sprite m_bgTex;
	[SerializeField]
	private Sprite m_bgDetail;
	[SerializeField]
	private Color m_color = Color.gray;
	[SerializeField]
	private Color m_textColor = Color.gray;
	[SerializeField]
	private Color m_textOutlineColor = Color.gray;
	[SerializeField]
	private Color m_vignetteColor = Color.gray;
	/// <summary>
	/// Filled at runtime by Inventory.AddToSet rather than loaded with the asset, and cleared on
	/// each rebuild.
	/// </summary>
	[NonSerialized]
	private List<string> m_characters = new List<string>();

	public string Id {  get { return m_id; } }
	public Sprite BgDetail {  get { return m_bgDetail; } }
	public Sprite BgTex {  get { return m_bgTex; } }
	public string DisplayName{  get { return m_displayName; } }
	public Color Color
	{
		get{ return m_color; }
		set{m_color = value;}
	}
	public Color TextColor
	{
		get { return m_textColor; }
		set { m_textColor = value; }
	}
	public Color TextOutlineColor
	{
		get { return m_textOutlineColor; }
		set { m_textOutlineColor = value; }
	}

	public Color VignetteColor
	{
		get { return m_vignetteColor; }
		set { m_vignetteColor = value; }
	}
		
	public void AddCharacter(string charId)
	{
		m_characters.Add(charId);
	}

	public string GetCharacter(int index)
	{
		// An index outside the list returns null instead of throwing.
		if (m_characters.InRange(index))
		{
			return m_characters[index];
		}
		return null;
 	}

	public void ClearCharacters()
	{
		m_characters.Clear();
	}

	internal bool HasCharacter(string selected)
	{
		for (int i = 0; i < m_characters.Count; ++i)
		{
			if (m_characters[i] == selected)
			{
				return true;
			}
		}
		return false;
	}

	internal int GetNumCharacters()
	{
		return m_characters.Count;
	}

	internal bool HasUnlockedCharacters()
	{
		for (int i = 0; i < m_characters.Count; ++i)
		{
			if (Game.Inventory.IsCharacterUnlocked(m_characters[i]))
			{
				return true;
			}
		}
		return false;

	}

	internal int NumUnlockedCharacters()
	{
		int numUnlocked = 0;
		for (int i = 0; i < m_characters.Count; ++i)
		{
			if(Game.Inventory.IsCharacterUnlocked(m_characters[i]))
			{
				++numUnlocked;
			}
		}
		return numUnlocked;
	}
}

public class Inventory : MonoBehaviour
{
	[SerializeField]
	[ReorderableList(false)]
	private List<CharacterSet> m_characterSets;
	[SerializeField]
	[DarkTonic.MasterAudio.SoundGroup]
	private string m_soundSpend = "uiCoinSpend";

	private int m_sessionCoins = 0;
	/// <summary>
	/// Total before the most recent ChangeCoins call; Init sets it equal to the loaded total.
	/// </summary>
	private int m_totalCoinsPrev = 0;
	private int m_totalCoins = 0;

	[NonSerialized]
	private List<string> m_unlockedCharacters = new List<string>();
	[NonSerialized]
	private List<string> m_lockedCharacters = new List<string>();



	public List<CharacterSet> CharacterSets
	{
		get{return m_characterSets;}
	}
	public int TotalCoinsPrev { get{ return m_totalCoinsPrev; } }

	public int SessionCoins { get { return m_sessionCoins; } }

	public int TotalCoins { get { return m_totalCoins; } }

	public int GetNumCharacterSets()
	{
		return m_characterSets.Count;
	}

	public CharacterSet GetCharacterSet(int i)
	{
		if (m_characterSets.InRange(i))
		{
			return m_characterSets[i];
		}
		return null;
	}

	public CharacterSet GetCharacterSet(string id)
	{
		for (int i = 0; i < m_characterSets.Count; ++i)
		{
			if (m_characterSets[i].Id == id)
			{
				return m_characterSets[i];
			}
		}
		return null;
	}

	public List<string> UnlockedCharacters
	{
		get{return m_unlockedCharacters;}
	}

	public List<string> LockedCharacters
	{
		get{return m_lockedCharacters;}
	}

	public bool IsCharacterInLockedList(string charId)
	{
		for (int i = 0; i < m_lockedCharacters.Count; ++i)
		{
			if (m_lockedCharacters[i] == charId)
			{
				return true;
			}
		}
		return false;
	}

	public bool AllPrizesWon()
	{
		return LockedCharacters.Count == 0;
	}

	internal void InitSession()
	{
		m_sessionCoins = 0;
	}

	public void DebugInitCharacterLists()
	{
		 InitCharacterLists();
	}

	/// <summary>
	/// Rebuilds both lists and every set's membership from scratch, so it can be run again without
	/// duplicating entries. Non-playable templates are skipped. A debug override puts every
	/// character into one list; otherwise a saved value above 0 under the character id, or the id
	/// monkey, means unlocked.
	/// </summary>
	private void InitCharacterLists()
	{
		m_lockedCharacters.Clear();
		m_unlockedCharacters.Clear();
		for (int i = 0; i < m_characterSets.Count; ++i)
		{
			m_characterSets[i].ClearCharacters();
		}

		// Get Characters
		List<EntityTemplateBase> templates = Game.Entities.GetTemplateList("character");
		foreach (EntityTemplateBase template in templates)
		{
			CharacterTemplate charTemplate = template as CharacterTemplate;
			if(!charTemplate.IsPlayable)
			{
				continue;
			}
			if (Game.Debug.NotNull() && Game.Debug.m_charUnlockOverride == DebugOptions.CharacterUnlockOverride.UNLOCK)
			{
				m_unlockedCharacters.Add(template.Id);
			}
			else if (Game.Debug.NotNull() && Game.Debug.m_charUnlockOverride == DebugOptions.CharacterUnlockOverride.LOCK)
			{
				m_lockedCharacters.Add(template.Id);
			}
			else if (Game.Save.GetIntValue(template.Id) > 0 || template.Id == "monkey")
			{
				m_unlockedCharacters.Add(template.Id);
			}
			else
			{
				m_lockedCharacters.Add(template.Id);
			}
			// Characters are added to their set whatever their lock state, so sets hold locked
			// characters too.
			AddToSet(charTemplate);

		}
	}

	public void Init()
	{
		InitCharacterLists();
		// Both totals start equal to the saved coin count.
		m_totalCoinsPrev = m_totalCoins = Game.Save.GetIntValue(GameSave.KeyInt.COINS);
	}

	public bool IsCharacterUnlocked(string charId)
	{
		// monkey counts as unlocked even when it is not in the unlocked list.
		if (charId == "monkey")
		{
			return true;
		}
		for (int i = 0; i < m_unlockedCharacters.Count; ++i)
		{
			if (m_unlockedCharacters[i] == charId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns false with no side effects if the character is already unlocked. Otherwise it stores
	/// 1 under the character id and moves the id between the lists. It then submits the new
	/// unlocked count to the characters leaderboard when game services exist, and saves.
	/// </summary>
	public bool UnlockCharacter(string charId)
	{
		if (!IsCharacterUnlocked(charId))
		{
			Game.Save.SetIntValue(charId, 1);
			m_lockedCharacters.Remove(charId);
			m_unlockedCharacters.Add(charId);
			if (Game.GameServices.NotNull())
			{
				Game.GameServices.SubmitScore(m_unlockedCharacters.Count, Scoreboard.GetLeaderboardIdCharacters(), true);
			}
			Game.Instance.SaveData();
			return true;
		}
		return false;
	}

	private void AddToSet(CharacterTemplate tpl)
	{
		CharacterSet set = GetCharacterSet(tpl.m_characterSet);
		// Each set holds at most five characters. Any extra character, or one whose set id matches
		// no set, is logged and left out of every set.
		if (set.NotNull() && (set.GetNumCharacters() < 5))
		{
			set.AddCharacter(tpl.Id);
		}
		else if (set.NotNull())
		{
			Debug.Log("Cant add " + tpl.Id + " Set " + set.Id + " is full! ");
		}
		else
		{
			Debug.Log("Cant add " + tpl.Id + " Set " + tpl.m_characterSet + " nonexistent! ");
		}
	}

	public void AddSessionCoins(int toAdd)
	{
		m_sessionCoins += toAdd;
	}
	/// <summary>
	/// Moves the run's coins into the total, zeroes them and saves. ChangeCoins on its own only
	/// sets the save value, which is all SpendCoins and CoinsPurchased do.
	/// </summary>
	public void ApplySessionCoins()
	{
		ChangeCoins(m_sessionCoins);
		m_sessionCoins = 0;
		Game.Instance.SaveData();
	}

	/// <summary>
	/// Does nothing when the cost can't be afforded. The callback is only invoked, with true, when
	/// the spend succeeds.
	/// </summary>
	public void SpendCoins(int coins, System.Action<bool> completeCallback = null)
	{
		 if(CanAfford(coins))
		 {
			ChangeCoins(-coins);
			 if(completeCallback != null)
			 {
				 completeCallback(true);
			 }
			 Sound.Play(m_soundSpend);
		 }

	}

	public void DebugStealCoins()
	{
		ChangeCoins(-m_totalCoins);
	}

	/// <summary>
	/// In free-stuff debug mode, reductions are ignored. Otherwise the old total is kept in
	/// m_totalCoinsPrev and the new total is clamped at 0; for example, 30 minus 50 gives 0.
	/// </summary>
	private void ChangeCoins(int coinDiff)
	{
		if (coinDiff < 0 && Game.Debug.NotNull() && Game.Debug.m_freeStuff)
		{
			return;
		}
		m_totalCoinsPrev = m_totalCoins;
		m_totalCoins += coinDiff;
		if(m_totalCoins < 0)
		{
			Debug.LogError("Inventory: Hitting negative money. Shouldnt happen.");
			m_totalCoins = 0;
		}
		Game.Save.SetIntValue(GameSave.KeyInt.COINS, m_totalCoins);
	}

	internal bool CanAfford(int cost)
	{

		if (Game.Debug.NotNull() && Game.Debug.m_freeStuff)
		{
			return true;
		}
		// The check uses the absolute cost, so -20 and 20 need the same balance.
		return m_totalCoins >= cost.Abs();
	}

	internal int RewardMultiplySessionCoins(int multBy)
	{
		// Adds enough to make the session total multBy times larger. For example, 100 session
		// coins with multBy 3 adds 200 for a total of 300, and 200 is returned.
		int reward = m_sessionCoins * (multBy - 1);
		AddSessionCoins(reward);
		return reward;
	}

	internal void RewardCoins(int coins)
	{
		AddSessionCoins(coins);
	}

	internal void CoinsPurchased(int p)
	{
		ChangeCoins(p);
	}
}
