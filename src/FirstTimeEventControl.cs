/*
 * Records one-off event ids as fields of a JSON object built from a saved string, and writes the
 * object back to a GameSave only after a change. Init must run first, because it creates the
 * object that every other call uses.
 */
using UnityEngine;

public class FirstTimeEventControl
{
    JSONObject m_tutorialIds;
    private bool m_tutorialIdsDirty;

    public FirstTimeEventControl()
    {
    }

    public void Init(string saved)
    {
        m_tutorialIds = new JSONObject(saved);
    }

    public void RegisterTutorialEvent(string tutEventId)
    {
        if (!IsTutorialEventRegistered(tutEventId))
        {
            // The value 1 only marks the key; callers test whether the key is present, not its
            // value.
            m_tutorialIds.AddField(tutEventId, 1);
            m_tutorialIdsDirty = true;
        }
    }

    public bool IsTutorialEventRegistered(string tutEventId)
    {
        return m_tutorialIds.HasField(tutEventId);
    }

    public void SaveTutorialEvents(GameSave save)
    {
        // A clean flag skips the write, and a write clears the flag until the next register or
        // clear.
        if (m_tutorialIdsDirty)
        {
            save.SetStringValue(GameSave.KeyString.FIRST_TIME_EVENTS, m_tutorialIds.ToString());
            m_tutorialIdsDirty = false;
        }
    }

    public void ClearTutorialEvents()
    {
        m_tutorialIds.Clear();
        m_tutorialIdsDirty = true;
    }
}
