using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ScoreNewsAdsTests : IDisposable
{
    readonly string m_prefs = Path.Combine(Path.GetTempPath(), "part2-tests-" + Guid.NewGuid().ToString("N") + ".json");

    public void Dispose()
    {
        File.Delete(m_prefs);
    }

    void Load()
    {
        Host.Reset(m_prefs);
        Scene.Load();
        Host.Frame();
    }

    [Fact]
    public void NewBest_RaisesTheBestAndPaysTheBonus_OnlyWhenBeaten()
    {
        Load();
        Game.Save.SetIntValue(GameSave.KeyInt.BEST_SCORE, 100);

        Game.Scoreboard.SubmitScore(150);
        Assert.True(Game.Scoreboard.IsNewBest());
        Assert.Equal(100, Game.Scoreboard.GetMyBestPrevious());
        Assert.Equal(150, Game.Scoreboard.GetMyBest());
        Assert.True(Game.Scoreboard.GetNewBestBonus() > 0);

        Game.Scoreboard.SubmitScore(120);
        Assert.False(Game.Scoreboard.IsNewBest());
        Assert.Equal(150, Game.Scoreboard.GetMyBest());
        Assert.Equal(0, Game.Scoreboard.GetNewBestBonus());
    }

    [Fact]
    public void Friends_ComeLowestFirst_AndTheHighestPassedIsKeptUntilTheNextRun()
    {
        Load();
        string low = "low" + Guid.NewGuid().ToString("N"), high = "high" + Guid.NewGuid().ToString("N");
        GooglePlayManager.instance.AddTestScore(Scoreboard.GetLeaderboardIdScore(), high, "High", 80);
        GooglePlayManager.instance.AddTestScore(Scoreboard.GetLeaderboardIdScore(), low, "Low", 40);
        Host.Advance(10f);

        Game.Scoreboard.InitSession();
        GameServicesLeaderboard.GameServicesLeaderboardRow row = new GameServicesLeaderboard.GameServicesLeaderboardRow();
        List<string> ids = new List<string>();
        long previous = long.MinValue;
        while (Game.Scoreboard.GetNextScore(ref row))
        {
            Assert.True(row.Score >= previous);
            previous = row.Score;
            ids.Add(row.PlayerId);
        }
        Assert.True(ids.IndexOf(low) >= 0 && ids.IndexOf(low) < ids.IndexOf(high));
        Assert.DoesNotContain(Game.GameServices.PlayerId, ids);

        Game.Scoreboard.OnPassedFriend(low, "Low");
        Game.Scoreboard.OnPassedFriend(high, "High");
        Assert.Equal(high, Game.Scoreboard.TopFriendBeatenId);
        Assert.Equal("High", Game.Scoreboard.TopFriendBeatenDisplay);

        Game.Session.Score.InitSession();
        Assert.Null(Game.Scoreboard.TopFriendBeatenId);
    }

    [Fact]
    public void News_IsNewUntilSeen_AndStaysSeenAfterARestart()
    {
        Load();
        string feed = Path.Combine(Path.GetTempPath(), "part2-news-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(feed, "seq=7\ntext=Hello\nurl=http://studio.example/a\n");

        NewsClient news = NewClient(feed);
        news.RequestUpdate();
        Host.Frame();
        news.Update();
        Assert.Equal("Hello", news.GetNews());
        Assert.True(news.IsNewNews());

        news.Acknowledge();
        Assert.False(news.IsNewNews());

        NewsClient restarted = NewClient(feed);
        Assert.Equal("Hello", restarted.GetNews());
        Assert.False(restarted.IsNewNews());

        File.WriteAllText(feed, "seq=8\ntext=Again\n");
        restarted.RequestUpdate();
        Host.Frame();
        restarted.Update();
        Assert.True(restarted.IsNewNews());
        File.Delete(feed);
    }

    static NewsClient NewClient(string feedUrl)
    {
        NewsClient news = new NewsClient();
        typeof(NewsClient).GetField("m_feedUrl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(news, feedUrl);
        news.Init();
        return news;
    }

    [Fact]
    public void RateUs_IsDueAfterTheIntervalOfSessions_AndWaitsAgainOnceAsked()
    {
        Load();
        int interval = Game.Instance.RateUsStrings.requestInterval;

        NativeUtils.SetRateUsReminder();
        Game.Stats.AdjustStat(StatDefines.SESSIONS_PLAYED, interval - 1);
        Assert.False(NativeUtils.IsTimeForRateUs());

        Game.Stats.AdjustStat(StatDefines.SESSIONS_PLAYED, 1);
        Assert.True(NativeUtils.IsTimeForRateUs());

        NativeUtils.ShowRateAppDialog(Game.Instance.RateUsStrings);
        Assert.False(NativeUtils.IsTimeForRateUs());
    }

    [Fact]
    public void Interstitials_WaitForTheIntervalSinceTheLastOne()
    {
        Load();
        // As after a restart, 5 s short of the interval since the last interstitial.
        float interval = (float)typeof(ProtostarAdManager).GetField("m_interstitialInterval", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.AdManager);
        Game.Save.SetFloatValue(GameSave.KeyFloat.AD_INTERVAL, interval - 5f);
        Game.AdManager.Init();
        Host.Advance(3f);
        Assert.False(Game.AdManager.IsReadyToShowInterstitial());

        Host.Advance(3f);
        Assert.True(Game.AdManager.IsReadyToShowInterstitial());

        bool rewarded = false;
        Game.AdManager.OnRewardedVideoComplete += () => rewarded = true;
        Game.AdManager.ShowInterstitial();
        Host.Advance(3f);

        Assert.True(rewarded);
        Assert.False(Game.AdManager.IsShowingInterstitial());
        Assert.False(Game.AdManager.IsReadyToShowInterstitial());
        Assert.True(Game.AdManager.GetTimeSinceLastInterstitial() < 3f);
    }
}
