/*
 * Places one scoreboard marker at the height of a queued leaderboard score and moves it through
 * the queue as scores are passed. InitSession stores the player's best, empties the queue and
 * hides the marker. PushRecord appends a ScoreRec and, while nothing is showing yet, calls
 * SetUpNext to show the first one. Each later SetUpNext moves to the next record, positions the
 * transform at its distance, fills in the label and avatar, and colours it against the best. Once
 * the queue is used up, the marker hides. A marker flagged by SetAsDistanceMarker instead keeps
 * one record and raises its score by a fixed interval on every SetUpNext.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

public class UIScoreboardRecord : MonoBehaviour 
{
    /// <summary>
    /// Pairs a leaderboard row with the vertical distance the marker sits at, plus the label text
    /// built from that row.
    /// </summary>
    class ScoreRec
    {
        StringBuilder m_text;
        public float m_distance;
        GameServicesLeaderboard.GameServicesLeaderboardRow m_record;

        public ScoreRec(GameServicesLeaderboard.GameServicesLeaderboardRow record, float distance)
        {
            m_record = record;
            m_distance = distance;
            // The starting capacity also decides how many times a repeating name is written in
            // SetText.
            m_text = new StringBuilder(64); //should be plenty
            if (record.PlayerName.NotNullOrEmpty())
            {
                SetText(record.PlayerName, true); ;
            }
            else
            {
                m_text.Clear();
            }
        }

        public string Text
        {
            get { return m_text.ToString(); }
        }

        public void SetText(string text, bool repeating)
        {
            m_text.Clear();
            if (text.NotNullOrEmpty())
            {
                // A repeating label writes the text capacity / length times, each copy followed by
                // two spaces. With capacity 64, a 10-character name gives 6 copies. A text longer
                // than the capacity gives 0 copies and an empty label.
                int iLoop = (repeating) ?  m_text.Capacity / text.Length : 1;
                for (int i = 0; i < iLoop; i++)
                {
                    m_text.Append(text);
                    m_text.Append(' ');
                    m_text.Append(' ');
                }
            }
        }


        public int Score
        {
            get { return (int)m_record.Score; }
        }

        public string PlayerId
        {
            get { return m_record.PlayerId; }
        }
        public string PlayerDisplayName
        {
            get { return m_record.PlayerName; }
        }

        public Texture PlayerAvatar
        {
            get { return m_record.Avatar; }

        }


        /// <summary>
        /// Moves a distance marker up one interval by rebuilding its row with score +
        /// UIScoreboard.DISTANCE_MARKER_INTERVAL. If the interval were 100, a marker at 0 would
        /// move to 100 and read "100".
        /// </summary>
        internal void DistanceMarkShiftUp()
        {
            int score = (int)m_record.Score + UIScoreboard.DISTANCE_MARKER_INTERVAL;
            string scoreText = score.ToString();
            // The row is rebuilt rather than edited, so after the first shift the marker's id and
            // avatar are empty and its display name is its score text.
            m_record = new GameServicesLeaderboard.GameServicesLeaderboardRow(0, string.Empty, scoreText, score, null);
            // The placement distance is the score itself, so the marker's height always matches
            // its number.
            m_distance = Score;
            SetText(scoreText, false);
        }
    }



    [SerializeField] private RawImage m_profilePic;
    [SerializeField] private GameObject m_coinsIcon;
    [SerializeField] private RectTransform m_flash;
    [SerializeField] private Text m_text;
    [SerializeField] private Image m_backing;
    [SerializeField] private Color m_colorBackingBeaten = new Color32(0, 111, 56, 161);
    [SerializeField] private Color m_colorTextBeaten = new Color32(207, 216, 124, 161);
    [SerializeField] private Color m_colorTextUnBeaten = new Color32(255, 255, 255, 161);
    [SerializeField] private Color m_colorBackingUnBeaten = new Color32(255, 0, 0, 161);

    /// <summary>
    /// Set only through SetAsDistanceMarker; because it is non-serialized, it starts false on every
    /// instance.
    /// </summary>
    [System.NonSerialized] private bool m_isDistanceMarker;
    /// <summary>
    /// Queue of records consumed in order through m_scoreIndex and cleared at each InitSession.
    /// </summary>
    private List<ScoreRec> m_scores = new List<ScoreRec>(20);
    private bool m_beaten;
    private bool m_inUse;
    /// <summary>
    /// -1 means no record has been shown yet; PushRecord checks for it to show the first record at
    /// once.
    /// </summary>
    private int m_scoreIndex;
    /// <summary>
    /// A record counts as beaten when this best is greater than or equal to its score.
    /// </summary>
    private int m_myBest;

    /// <summary>
    /// Added to a regular record's distance only; distance markers go to their exact score.
    /// </summary>
    private float m_offsetFudge = 1.0f;

    public bool InUse { get { return m_inUse; } }
    public bool Beaten { get { return m_beaten; } }

    /// <summary>
    /// Backing and coin icon are optional, but the text must be assigned. With effects, the flash
    /// fades from alpha 1 to 0 over 0.4 s and is then hidden by HideFlash.
    /// </summary>
    public void SetBeaten(bool beaten, bool effects = false)
    {
        if (beaten)
        {
            m_text.color = m_colorTextBeaten;
            if (m_backing != null)
            {
                m_backing.color = m_colorBackingBeaten;
            }
            if (m_coinsIcon != null)
            {
                m_coinsIcon.SetActive(false);
            }
            if (effects)
            { 
                ShowFlash();
                LeanTween.alpha(m_flash, 0, 0.4f).setFrom(1.0f).setOnComplete(HideFlash);
            }
        }
        else
        {
            m_text.color = m_colorTextUnBeaten;
            if (m_backing != null)
            {
                m_backing.color = m_colorBackingUnBeaten;
            }
            if (m_coinsIcon != null)
            {
                m_coinsIcon.SetActive(true);
            }
        }
        m_beaten = beaten;
    }
    
    /// <summary>
    /// These read the record currently shown, so they need the marker in use: index -1 or an index
    /// past the end is out of range for the list.
    /// </summary>
    public int GetScore()
    {
        return m_scores[m_scoreIndex].Score;
    }

    public string GetPlayerId()
    {
        return m_scores[m_scoreIndex].PlayerId;
    }

    public string GetPlayerDisplayName()
    {
        return m_scores[m_scoreIndex].PlayerDisplayName;
    }

    void Awake()
    {
    }

    /// <summary>
    /// A distance marker gets an empty row with score 0 pushed at once. PushRecord then shows it
    /// through SetUpNext, whose shift lifts it to the first interval.
    /// </summary>
    public void InitSession(int myBest)
    {
        m_myBest = myBest;
        m_scores.Clear();
        m_scoreIndex = -1;
        SetInUse(false);
        if(m_isDistanceMarker)
        {
            PushRecord(new GameServicesLeaderboard.GameServicesLeaderboardRow(0, string.Empty, string.Empty, 0, null), 00.0f);
        }
    }

    public float GetPos()
    {
        return transform.position.y;
    }

    /// <summary>
    /// Only a push made while the index is -1 displays at once; later pushes wait in the queue.
    /// </summary>
    public void PushRecord(GameServicesLeaderboard.GameServicesLeaderboardRow rec, float dist)
    {
        m_scores.Add(new ScoreRec(rec, dist));
        if (m_scoreIndex == -1)
        {
            SetUpNext();
        }
    }

    public void SetUpNext()
    {
        // Distance markers always reuse record 0. The shift changes that record in place, so each
        // call climbs one more interval.
        if (m_isDistanceMarker) //ya, I know it looks dodgy but screw it.
        {
            m_scoreIndex = 0;
            ScoreRec scoreRec = m_scores[m_scoreIndex];
            scoreRec.DistanceMarkShiftUp();
            transform.SetLocalScale(1.0f);
            transform.SetAbsolutePosY(scoreRec.m_distance);
            m_text.text = m_scores[m_scoreIndex].Text;
            SetInUse(true);
        }
        else 
        {
            // When the index reaches Count the marker hides, and it stays past the end until the
            // next InitSession.
            m_scoreIndex++;
            if (m_scoreIndex < m_scores.Count)
            {
                ScoreRec record = m_scores[m_scoreIndex];
                transform.SetLocalScale(1.0f);
                transform.SetAbsolutePosY(record.m_distance + m_offsetFudge);
                m_text.text = m_scores[m_scoreIndex].Text;
                // A missing avatar hides the picture so the previous record's texture is not left
                // showing.
                if (m_profilePic.NotNull())
                {
                    if (m_scores[m_scoreIndex].PlayerAvatar.NotNull())
                    {
                        m_profilePic.texture = m_scores[m_scoreIndex].PlayerAvatar;
                        m_profilePic.gameObject.SetActive(true);
                    }
                    else
                    { 
                        m_profilePic.gameObject.SetActive(false);
                    }
                }
                // Ties count as beaten: with a best of 500, a record of 500 shows as beaten.
                SetBeaten(m_myBest >= record.Score, false);
                SetInUse(true);
            }
            else
            {
                SetInUse(false);
            }
        }
    }

    /// <summary>
    /// Keeps InUse in step with the object's own active flag.
    /// </summary>
    public void SetInUse(bool enabled)
    {
        gameObject.SetActive(enabled);
        m_inUse = enabled;
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    internal void SetAsDistanceMarker()
    {
        m_isDistanceMarker = true;
    }

    private void HideFlash()
    {
        m_flash.gameObject.SetActive(false);
    }

    private void ShowFlash()
    {
        m_flash.gameObject.SetActive(true);
    }
}
