/*
 * Weighted random picker where each pick drops that entry's chance to zero and locks it out for
 * some ticks, then lets the chance regrow on later updates. Update must run before Select, because
 * Update advances every entry and rebuilds the total chance of selectable entries that Select
 * draws against. Select then walks the entries in list order and adds up their chances until the
 * running sum reaches the random draw. Masked or locked entries still regrow but are left out of
 * both the total and the walk.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RegrowthSelector<T>  {
	public class Selection<T1> {
		public T1							Item { get { return m_item; } }
		public float						CurrentChance { get { return m_currentChance; } }
		
		//---------------------------------------------------------------------
		public Selection(RegrowthSelectionParams param, T1 item) {
			m_item = item;
			InitParams(param);
		}

		//---------------------------------------------------------------------
		public bool IsSelectable() {
			// The tick count must be below zero, so an entry that has just been initialised (ticks
			// 0) only becomes selectable after one Update.
			return (m_masked == false && m_nonSelectionTicks < 0);
		}
		
		//---------------------------------------------------------------------
		public void InitParams(RegrowthSelectionParams param) {
			m_params = param;
			Init();
		}
		
		//---------------------------------------------------------------------
		public void Init() {
			m_masked = false;
			m_currentChance = m_params.m_maxChance;
			m_nonSelectionTicks = 0;
		}
		
		//---------------------------------------------------------------------
		public void Update() {
			// The tick count stops at -1 once it gets there. Example with nonSelectTicks 2,
			// regrowth 0.25 and maxChance 1: Selected sets ticks 2 and chance 0. Update 1 gives
			// ticks 1. Update 2 gives ticks 0 and chance 0.25. Update 3 gives ticks -1 and chance
			// 0.5, and the entry is selectable again.
			if (m_nonSelectionTicks >= 0) {
				--m_nonSelectionTicks;
			}
			
			if (m_nonSelectionTicks <= 0) {
				// The chance regrows by a fixed fraction of the maximum on each update and is
				// capped at the maximum.
				m_currentChance += m_params.m_maxChance * m_params.m_regrowth;
				if (m_currentChance > m_params.m_maxChance) {
					m_currentChance = m_params.m_maxChance;
				}
			}
		}
		
		//---------------------------------------------------------------------
		public void Selected() {
			m_nonSelectionTicks = m_params.m_nonSelectTicks;
			m_currentChance = 0;
		}
		
		//---------------------------------------------------------------------
		internal void SetMasked(bool masked) {
			m_masked = masked;
		}
		
		RegrowthSelectionParams m_params;
		float m_currentChance;
		bool m_masked;
		int m_nonSelectionTicks;
		
		T1 m_item = default(T1);
	}
	

	List<Selection<T>> 							m_selections;

	float 										m_totalChance;
	int											m_validSelections;
	
	MTRandom 									m_randomGenny;

	//---------------------------------------------------------------------
	public RegrowthSelector() {
		m_selections = new List<Selection<T>>();
	}
	
	//---------------------------------------------------------------------
	public RegrowthSelector(int capacity) {
		m_selections = new List<Selection<T>>(capacity);
	}
	
	//---------------------------------------------------------------------
	public void SetGenny(MTRandom genny) {
		m_randomGenny = genny;
	}

	//---------------------------------------------------------------------
	public void AddSelection(T item, RegrowthSelectionParams param) {
		m_selections.Add(new Selection<T>(param, item));
	}
	
	//---------------------------------------------------------------------
	public void Update() {
		// The total and the count are rebuilt from scratch, so they reflect only the state as of
		// the latest Update.
		m_totalChance = 0;
		m_validSelections = 0;
		
		for(int __i = 0 ; __i < m_selections.Count; ++__i) {
			Selection<T> __s = m_selections[__i];
			
			__s.Update();
				
			if (__s.IsSelectable()) {
				m_validSelections++;
				m_totalChance += __s.CurrentChance;
			}
		}
	}
	
	//---------------------------------------------------------------------
	float GetRandom(float total) {
		if (m_randomGenny != null) {
			// The seeded generator's value is scaled by the total. Without a generator,
			// Random.Range is used over the same total, which includes its upper end for floats.
			return (m_randomGenny.value(false) * total);
		}
		
		return UnityEngine.Random.Range(0, m_totalChance);
	}
	
	//---------------------------------------------------------------------
	public int Select() {
		// The draw lies between 0 and the total cached by the last Update.
		float __r = GetRandom(m_totalChance);
		
		float __total = 0;
		for(int __i = 0 ; __i < m_selections.Count; ++__i) {
			Selection<T> __s = m_selections[__i];
			
			if (__s.IsSelectable()) {
				__total += __s.CurrentChance;
				
				// The first selectable entry whose running sum reaches the draw wins. Example:
				// chances 1, 0.5 and 1 with a draw of 1.2: the sum is 1 after the first entry and
				// 1.5 after the second, so index 1 is picked.
				if (__r <= __total) {
					__s.Selected();
					return __i;
				}
			}
		}
		
		// When no entry is reached, index 0 is returned and it is not marked as selected.
		return 0;
	}
	
	
	//---------------------------------------------------------------------
	public void SetMaskedByIndex(int index, bool masked) {
		if (m_selections.InRange(index)) {
			m_selections[index].SetMasked(masked);
		}
	}

	//---------------------------------------------------------------------
	public void ClearMasks() {
		for(int __i = 0 ; __i < m_selections.Count; ++__i) {
			m_selections[__i].SetMasked(false);
		}
	}
	
	//---------------------------------------------------------------------
	public T SelectObject() {
		if (m_selections.Count == 0) {
			// An empty list gives default(T). In every other case Select's index, including its
			// fallback of 0, picks the item.
			return default(T);
		}

		return m_selections[Select()].Item;
	}
	
	//---------------------------------------------------------------------
	internal int GetNumValidSelections() {
		return m_validSelections;
	}
	
	//---------------------------------------------------------------------
	internal int GetNumSelections() {
		return m_selections.Count;	
	}

	//---------------------------------------------------------------------
	internal void Init() {
		for(int __i = 0 ; __i < m_selections.Count; ++__i) {
			m_selections[__i].Init();
		}
	}

	//---------------------------------------------------------------------
	internal Selection<T> GetSelection(int i) {
		return m_selections[i];
	}
}
