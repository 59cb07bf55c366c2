/*
 * Places friends' leaderboard scores and the player's own best as markers along the run, using a
 * pool of ten friend records. Init builds the pool and subscribes to score updates; InitSession
 * lays records out from the scoreboard's scores. Update recycles records that scroll below the
 * camera, celebrates passing friends and the player's own best, and toggles each record's
 * visibility by camera bounds. Init must run before InitSession or Update, since both index the
 * pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime;
using System.Collections.Generic;
using System.Text;
using DarkTonic.MasterAudio;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class UIScoreboard : MonoBehaviour
{
	/// <summary>
	/// Pool size; Init creates nine clones plus the serialized template to fill it.
	/// </summary>
	private const int NUM_FRIEND_SCORES = 10;
	public const int DISTANCE_MARKER_INTERVAL = 50;
	
	private const int MIN_SCORE_FOR_LEADERBOARD = 30;
	
	private const float MIN_SPACING = 0.8f;
	
	[SerializeField] private UIScoreboardRecord m_myScore;
	
	[SerializeField] private UIScoreboardRecord m_friendScore;
	
	[SerializeField] private UIScoreboardRecord m_distanceMarker;
	
	[SerializeField][SoundGroup] private string m_soundBeatFriendNew = "uiNewPrizes";
	[SerializeField][SoundGroup] private string m_soundBeatSelf = "uiNewBest";
	
	[SerializeField] private string m_beatSelfParticle;
	[SerializeField] private string m_beatFriendParticle;
	
	/// <summary>
	/// Used as a ring: m_indexBottom is the next record to recycle once it is below the camera, and
	/// m_indexLowestUnPassed is the next one the player may pass.
	/// </summary>
	private List<UIScoreboardRecord> m_friendScores = new List<UIScoreboardRecord>(NUM_FRIEND_SCORES);
	
	private int m_indexBottom = 0;
	
	private int m_indexLowestUnPassed = 0;
	
	private bool m_beatenMyBest = false;
	
	private Scoreboard m_scoreboard;
	
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Init(Scoreboard scoreb)
	{
		gameObject.SetActive(true);
		
		m_scoreboard = scoreb;		
		
		m_myScore.SetInUse(false);
		
		RectTransform rectT = GetComponent<RectTransform>();
		
		for (int i = 0; i < NUM_FRIEND_SCORES - 1; i++)
		{
			UIScoreboardRecord score = Instantiate(m_friendScore);
			score.transform.SetParent(rectT, true);
			
			m_friendScores.Add(score);
			
			score.SetInUse(false);
		}
		
		m_friendScores.Add(m_friendScore);
		m_friendScore.SetInUse(false);
		
		m_distanceMarker.SetInUse(false);
		m_distanceMarker.SetAsDistanceMarker();
		
		m_scoreboard.OnScoresUpdated += OnScoresUpdated;
		
		Hide();
	}
	
	public void InitSession()
	{
		m_beatenMyBest = false;

		for (int i = 0; i < NUM_FRIEND_SCORES; i++)
		{
			m_friendScores[i].InitSession(m_scoreboard.GetMyBest());
		}

		m_distanceMarker.InitSession(m_scoreboard.GetMyBest());

		m_scoreboard.InitSession();
		
		m_indexBottom = 0;
		m_indexLowestUnPassed = 0;
		
		GameServicesLeaderboard.GameServicesLeaderboardRow score = new GameServicesLeaderboard.GameServicesLeaderboardRow();

		int friendSlotIndex = m_indexBottom;

		int myBest = Game.Scoreboard.GetMyBest();

		int myScoreValue  = myBest + 1;
		float myScoreLocation = myScoreValue;

		float previousScoreLocation = 0;
		
		// Lays scores into the pool in order, wrapping back to slot 0 after the tenth.
		while(m_scoreboard.GetNextScore(ref score))
		{
			int actualScoreValue = (int)score.Score;

		  // Scores under 30 are not shown.
		  if(actualScoreValue < MIN_SCORE_FOR_LEADERBOARD)
			{
				Debug.Log("Skipped");
				continue;
			}

			// Integer division floors to a multiple of 50, e.g. 137 gives 100; this value only
			// feeds the spacing check below.
			float scoreLocation = (actualScoreValue / DISTANCE_MARKER_INTERVAL) * DISTANCE_MARKER_INTERVAL;
			
			// If that floored position sits within 0.8 of the last placed record, the previous
			// position is pushed up by 0.8 to keep records apart.
			if(scoreLocation >= previousScoreLocation && scoreLocation < previousScoreLocation + MIN_SPACING)
			{
				previousScoreLocation += MIN_SPACING;
			}

			// The player's marker starts at best + 1; if a friend's score reaches it and it would
			// overlap the last record, it moves 0.8 past that record.
			if(actualScoreValue >= myScoreLocation && myScoreLocation >= previousScoreLocation && myScoreLocation < previousScoreLocation + MIN_SPACING)
			{
				myScoreLocation = previousScoreLocation + MIN_SPACING;
				previousScoreLocation = myScoreLocation;
			}
			
			// The placed position becomes previousScoreLocation, so each following record is
			// spaced from it.
			float clampedScore = actualScoreValue.ClampToFloor(previousScoreLocation + MIN_SPACING);
			
			m_friendScores[friendSlotIndex].PushRecord(score, clampedScore);
			
			previousScoreLocation = clampedScore;
			
			friendSlotIndex ++;
			if(friendSlotIndex >= NUM_FRIEND_SCORES)
			{
				friendSlotIndex = 0;
			}
		}
		
		// With no best yet, the own marker is hidden and m_beatenMyBest is preset, so PassMyBest
		// never fires this session.
		if(m_scoreboard.GetMyBest() > 0)
		{
			m_myScore.InitSession(m_scoreboard.GetMyBest());
		
			string name = Game.GameServices.PlayerDisplayName;

			// Falls back to a localized label when the game services give no name.
			if(name.IsNullOrEmpty())
			{
				name = StringTable.GetString("ME");
			}

			m_myScore.PushRecord(new GameServicesLeaderboard.GameServicesLeaderboardRow(0, name, name, myScoreValue, Game.GameServices.GetCurrentPlayerAvatar()), myScoreLocation);
			
		}
		else
		{
			m_myScore.SetInUse(false);
			m_beatenMyBest = true;
		}
	}
	
	private void Update()
	{
		UIScoreboardRecord currentFriendScore = m_friendScores[m_indexBottom];
		
		// A record 10 units below the camera's south bound is recycled, and the bottom index
		// advances, wrapping at 10.
		if(currentFriendScore.IsActive() && currentFriendScore.GetPos() <= Game.Camera.BoundSouth - 10.0f)
		{
			currentFriendScore.SetUpNext();
			
			m_indexBottom++;
			if(m_indexBottom >= NUM_FRIEND_SCORES){
				m_indexBottom = 0;
			}
		}
		
		if(m_distanceMarker.IsActive() && m_distanceMarker.GetPos() <= Game.Camera.BoundSouth - 10.0f)
		{		
			m_distanceMarker.SetUpNext();
		}
		
		UIScoreboardRecord friendScore = m_friendScores[m_indexLowestUnPassed];
		// At most one friend is passed per frame; this index wraps the same way as the bottom
		// index.
		if(friendScore.IsActive() && Game.Session.Score.Distance > friendScore.GetScore())
		{
			OnPassFriendScore(friendScore);
			
			m_indexLowestUnPassed++;
			if(m_indexLowestUnPassed >= NUM_FRIEND_SCORES){
				m_indexLowestUnPassed = 0;
			}
		}
		
		// Fires once per session, and only when a previous best exists.
		if(!m_beatenMyBest && Game.Session.Score.Distance > m_scoreboard.GetMyBest() && m_scoreboard.GetMyBest() != 0)
		{
			PassMyBest();
		}

		for(int i = 0; i < m_friendScores.Count; i++)
		{
			if(m_friendScores[i].InUse)
			{
				// Only in-use records are toggled; each is shown while it is within MIN_SPACING
				// padding of the camera's vertical bounds.
				m_friendScores[i].gameObject.SetActive(Game.Camera.InBoundsPadded2DVertical(m_friendScores[i].transform.position.y, MIN_SPACING)); 
			}
		}

		if(m_myScore.InUse)
		{
			m_myScore.gameObject.SetActive(Game.Camera.InBoundsPadded2DVertical(m_myScore.transform.position.y, MIN_SPACING)); 
		}
	}
	
	private void PassMyBest()
	{		
		m_beatenMyBest = true;
		
		Sound.Play(m_soundBeatSelf);
		m_myScore.SetBeaten(true, true);

		Game.Entities.SpawnParticle(m_beatSelfParticle, m_myScore.transform.position);
	}
	
	private void OnPassFriendScore(UIScoreboardRecord unpassed)
	{
		// Only friends above the player's previous best get the sound, the particle and the
		// scoreboard notification.
		if(unpassed.GetScore() > m_scoreboard.GetMyBest())
		{
			Sound.Play(m_soundBeatFriendNew);
			
			unpassed.SetBeaten(true, true);
			
			Game.Entities.SpawnParticle(m_beatFriendParticle, unpassed.transform.position);
			
			m_scoreboard.OnPassedFriend(unpassed.GetPlayerId(), unpassed.GetPlayerDisplayName());
		}
	}
	
	private void OnScoresUpdated()
	{
		// Re-lays out the records only between runs, so markers do not move under the player
		// mid-run.
		if(!Game.Session.Playing)
		{
			InitSession();
		}
	}	
}
