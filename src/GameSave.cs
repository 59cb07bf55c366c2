/*
 * Wraps Unity PlayerPrefs for typed game settings and progress. Each enum member's name is its
 * storage key: the three static tables hold Enum.GetNames output and are indexed by the member's
 * int value. Notification state is stored as an int, and the first-time event control is filled
 * from one stored string when Init runs. Writes go to PlayerPrefs at once but reach disk only
 * through ForceWrite or Unity's own save.
 */
using System;
using UnityEngine;

public class GameSave
{
    /// <summary>
    /// Exists from construction but holds no stored events until Init passes it the
    /// FIRST_TIME_EVENTS string.
    /// </summary>
    private FirstTimeEventControl m_firstTimeEvents = new FirstTimeEventControl();

    public FirstTimeEventControl FirstTimeEvents
    {
        get
        {
            return this.m_firstTimeEvents;
        }
    }

    public void Init()
    {
        this.m_firstTimeEvents.Init(this.GetStringValue(KeyString.FIRST_TIME_EVENTS));
    }

    public void SetNotificationState(NotificationState state)
    {
        this.SetIntValue(KeyInt.NOTIFICATION_STATE, (int) state);
    }

    public NotificationState GetNotificationState()
    {
        // An absent key reads as 0, so a fresh install reports UNREQUESTED.
        return (NotificationState) this.GetIntValue(KeyInt.NOTIFICATION_STATE);
    }

    public int GetIntValue(KeyInt key)
    {
        // Indexing by the enum value works because Enum.GetNames lists names in value order and
        // these enums use default 0-based values; renaming a member changes its key, so values
        // saved under the old name are no longer read.
        return PlayerPrefs.GetInt(m_keyStringsInt[(int) key]);
    }

    public void SetIntValue(KeyInt key, int val)
    {
        PlayerPrefs.SetInt(m_keyStringsInt[(int) key], val);
    }

    /// <summary>
    /// Takes a raw key and bypasses the enum tables.
    /// </summary>
    public int GetIntValue(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public void SetIntValue(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
    }

    public float GetFloatValue(KeyFloat key)
    {
        return PlayerPrefs.GetFloat(m_keyStringsFloat[(int) key]);
    }

    public void SetFloatValue(KeyFloat key, float val)
    {
        PlayerPrefs.SetFloat(m_keyStringsFloat[(int) key], val);
    }

    public string GetStringValue(KeyString key)
    {
        return PlayerPrefs.GetString(m_keyStringsString[(int) key]);
    }

    public void SetStringValue(KeyString key, string val)
    {
        PlayerPrefs.SetString(m_keyStringsString[(int) key], val);
    }

    public void SaveFirstTimeEvents()
    {
        this.m_firstTimeEvents.SaveTutorialEvents(this);
    }

    internal void ForceWrite()
    {
        // PlayerPrefs.Save flushes pending writes to disk.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Built once for the type; KeyInt.NOTIFICATION_STATE, for example, is stored under the key
    /// "NOTIFICATION_STATE".
    /// </summary>
    private static readonly string[] m_keyStringsInt = Enum.GetNames(typeof(KeyInt));
    private static readonly string[] m_keyStringsString = Enum.GetNames(typeof(KeyString));
    private static readonly string[] m_keyStringsFloat = Enum.GetNames(typeof(KeyFloat));
    public enum KeyString
    {
        SELECTED_CHAR,
        DAILY_WINNABLE,
        DAILY_WINNABLE_NEXT,
        LAST_PRIZE_UPDATE_TIME,
        USERNAME,
        FIRST_TIME_EVENTS,
        LAST_WHEEL_UPDATE_TIME,
        STATS,
        LAST_PLAYED_VERSION,
        NEWS,
        DEFERRED_PURCHASES
    }

    public enum KeyInt
    {
        COINS,
        HAS_FREE_PACHINKO,
        BEST_SCORE,
        LEVEL_PROGRESS,
        NOTIFICATION_STATE,
        OPTION_ENABLED_MUSIC,
        OPTION_ENABLED_SFX,
        RATE_US_STATUS,
        NEXT_RATE_US_PROMPT,
        NEWS_SEQ
    }

    public enum KeyFloat
    {
        COINS,
        AD_INTERVAL
    }

    /// <summary>
    /// Saved as its int value, so the order of these members must stay fixed for stored states to
    /// read back as the same state.
    /// </summary>
    public enum NotificationState
    {
        UNREQUESTED,
        ACCEPTED,
        DECLINED_NEVER_REQUESTED,
        DECLINED_REQUESTED,
        UNSUPPORTED
    }
}
