using System;
using UnityEngine;

/// <summary>
/// The news line shown in the options screen and flagged on the title. The feed at m_feedUrl is
/// one item in "name=value" lines: seq (rises with each new item), text, url and fallback. The last
/// feed read is kept in the save's NEWS, and the seq the player has seen in NEWS_SEQ.
/// </summary>
[Serializable]
public class NewsClient
{
    [SerializeField] private string m_feedUrl;

    private WWW m_request = null;
    private int m_seq = 0;
    private string m_text = string.Empty;
    private string m_url = string.Empty;
    private string m_urlFallback = string.Empty;

    public void Init()
    {
        Read(Game.Save.GetStringValue(GameSave.KeyString.NEWS));
    }

    /// <summary>
    /// Does nothing while a request is still running.
    /// </summary>
    public void RequestUpdate()
    {
        if (m_request == null && m_feedUrl.NotNullOrEmpty())
        {
            m_request = new WWW(m_feedUrl);
        }
    }

    public void Update()
    {
        if (m_request != null && m_request.isDone)
        {
            if (m_request.error.NotNullOrEmpty())
            {
                Debug.Log("News request failed: " + m_request.error);
            }
            else if (Read(m_request.text))
            {
                Game.Save.SetStringValue(GameSave.KeyString.NEWS, m_request.text);
            }
            m_request = null;
        }
    }

    public string GetNews()
    {
        return m_text;
    }

    public string GetUrl()
    {
        return m_url;
    }

    public string GetUrlFallback()
    {
        return m_urlFallback;
    }

    public bool IsNewNews()
    {
        return m_text.NotNullOrEmpty() && m_seq > Game.Save.GetIntValue(GameSave.KeyInt.NEWS_SEQ);
    }

    public void Acknowledge()
    {
        if (IsNewNews())
        {
            Game.Save.SetIntValue(GameSave.KeyInt.NEWS_SEQ, m_seq);
        }
    }

    /// <summary>
    /// A feed with no text is refused and the current news kept.
    /// </summary>
    private bool Read(string feed)
    {
        int seq = 0;
        string text = string.Empty, url = string.Empty, urlFallback = string.Empty;
        foreach (string line in feed.Split('\n'))
        {
            int split = line.IndexOf('=');
            if (split < 0)
            {
                continue;
            }
            string value = line.Substring(split + 1).Trim();
            switch (line.Substring(0, split).Trim())
            {
                case "seq": int.TryParse(value, out seq); break;
                case "text": text = value; break;
                case "url": url = value; break;
                case "fallback": urlFallback = value; break;
            }
        }

        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        m_seq = seq;
        m_text = text;
        m_url = url;
        m_urlFallback = urlFallback;
        return true;
    }
}
