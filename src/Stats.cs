/*
 * Keeps named float statistics in two sets. The persistent set is built from a JSON save string
 * and written back by GetSaveString; the session set is emptied by InitSession. Writes go to both
 * sets unless persistent is false, and reads here come only from the persistent set. Init must run
 * first, as both sets are created there.
 */
using System.Collections.Generic;

public class Stats {
    #region Class Variables
    private StatsSet m_session;
    private StatsSet m_persistent;
    #endregion

    #region Public Interface

    public void Init(string savedInfo) {
		m_persistent = new StatsSet(savedInfo);
        m_session = new StatsSet(null);
	}

    public void InitSession() {
        m_session.Clear();
    }

    public string GetSaveString() {
        return m_persistent.GetString();
    }

    /// <summary>
    /// With persistent = false only the session set changes.
    /// </summary>
    public void SetStat(string key, float val, bool persistent=true) {
        if (persistent) {
			m_persistent.SetStat(key, val);
        }
        m_session.SetStat(key, val);
    }

    public void AdjustStat(string key, float delta, bool persistent=true) {
        if (persistent) {
			m_persistent.AdjustStat(key, delta);
        }
        m_session.AdjustStat(key, delta);
    }

	public float GetStatPersistent(string key) {
        return m_persistent.GetStat(key);
    }
    #endregion
    
    #region Helper Classes
    /// <summary>
    /// A dictionary of float stats. Missing keys read as 0, and adjusting a missing key stores the
    /// delta, so two AdjustStat("sessions", 1) calls on an empty set give 2.
    /// </summary>
    public class StatsSet {
        private Dictionary<string, float> m_stats;

        public StatsSet(string savedInfo) {
            // A null or empty save string starts an empty set; otherwise the JSON is parsed into a
            // numeric dictionary.
            if (savedInfo.NotNullOrEmpty()) {
                JSONObject jPersistent = JSONObject.Create(savedInfo, -2, false, false);
                m_stats = jPersistent.ToDictionaryNumeric();
            } else {
                m_stats = new Dictionary<string, float>();
            }
        }

        public void SetStat(string key, float val) {
            m_stats[key] = val;
        }

        public void AdjustStat(string key, float delta) {
            float val = 0;
            if (m_stats.TryGetValue(key, out val)) {
                m_stats[key] = val+delta;
            }
            else {
                m_stats[key] = delta;
            }
        }

        internal void Clear()
        {
            m_stats.Clear();
        }

        internal string GetString()
        {
            // The whole dictionary is written back as one JSON object.
            JSONObject json = JSONObject.Create(m_stats);
            return json.ToString();
        }

        internal float GetStat(string key)
        {
            float val = 0;
            m_stats.TryGetValue(key, out val);
            return val;
        }
    }
    #endregion
}
