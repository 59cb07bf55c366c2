/*
 * Tests that boot the game against a save file of their own, drive it through the Play helpers
 * (fling, pull, fall off, climb) and Host (advance time, click buttons, dump the screen as text,
 * collect errors), then check the game's state and the dumped screen. Each test must call
 * Play.Boot before it touches Game or Host, and it checks the screen by searching for text
 * fragments in the dump.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start's jobs: boot to the title, a run from the drop to the results, retry and revive,
/// and the save, driven through the start's scene as the program runs it.
/// </summary>
public class StartTests : IDisposable
{
    /// <summary>
    /// xUnit builds a fresh instance for every fact, so every test gets its own save path here.
    /// </summary>
    readonly string m_save = Play.NewSave();

    public void Dispose()
    {
        // Runs after each test, so a save written by one test never carries into another.
        File.Delete(m_save);
    }

    [Fact]
    public void Boot_ShowsTheTitleWithTheCoins_AndTheCharacterOnTheStartNode()
    {
        Play.Boot(m_save);

        string screen = Host.Show();
        Assert.Contains("screen title", screen);
        // The tests take 200 as the starting bank: 201 after banking one coin, 150 after a 50-coin
        // revive.
        Assert.Contains("\"200\"", screen);
        Assert.Equal(CharacterDefines.STARTING_CHARACTER, Game.Player.Template.Id);
        Assert.Equal(GrabNode.Templates.START, Game.Player.Node.Template.Id);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FlingFromTheStartNode_OntoANode_StartsTheRun_AndACoinOnTheWayAddsToTheSessionCoins()
    {
        Play.Boot(m_save);

        Play.FlingTo(Play.NodeAbove().Position);

        Assert.Equal(GrabNode.Templates.REGULAR, Game.Player.Node.Template.Id);
        Assert.True(Game.Session.Playing);
        Assert.Contains("screen inGame", Host.Show());
        // A coin on the way adds to the session's coins, not yet to the bank.
        Assert.Equal(1, Game.Inventory.SessionCoins);
        // The bank stays at 200 while the run's coin sits only in SessionCoins.
        Assert.Equal(200, Game.Inventory.TotalCoins);
    }

    [Fact]
    public void ATapTooShort_DoesNotFling()
    {
        Play.Boot(m_save);

        // A pull of 0.3 below the node, followed by a second of time, leaves the character on the
        // start node and no run begun.
        Play.Pull(Game.Player.Node.Position - new Vector2(0f, 0.3f));
        Host.Advance(1f);

        Assert.Equal(GrabNode.Templates.START, Game.Player.Node.Template.Id);
        Assert.False(Game.Session.Playing);
    }

    [Fact]
    public void Climbing_SpawnsTheLevelAbove_CountsDownTheDistance_AndTheClosingNodeCompletesTheLevel()
    {
        // The setup action stores the current time under LAST_WHEEL_UPDATE_TIME before the boot
        // reads the save.
        Play.Boot(m_save, () => PlayerPrefs.SetString(GameSave.KeyString.LAST_WHEEL_UPDATE_TIME.ToString(), DateTime.Now.ToString()));
        // A death that is offered the revive first: its revive point is not offered to the completed run.
        Play.ClimbPastFortyAndFall();
        Assert.Contains("reviveCost: \"50\"", Host.Show());
        Assert.True(Host.Click("continueButton"));
        Host.Advance(4f);
        // Continuing from the death leaves the level number at 0.
        Assert.Contains("levelNumber: \"0\"", Host.Show());

        Play.FlingTo(Play.NodeAbove().Position);
        float total = Game.Level.LevelTotalDistance;
        // In a level the score shows the distance still left, truncated by the int cast: a total
        // of 40.5 with 12 climbed shows "28".
        Assert.Contains("score: \"" + (int)(total - Game.Session.Score.Distance) + "\"", Host.Show());

        Play.ClimbTo(GrabNode.Templates.LEVEL_COMPLETE);
        Host.Advance(4f);

        // Reaching the closing node gives a distance of at least the level's total, a SUCCESS
        // result and progress of 1.
        Assert.True(Game.Session.Score.Distance >= total);
        Assert.Equal(LevelResult.SUCCESS, Game.Session.CurrentLevelResult);
        Assert.Equal(1, Game.Level.LevelProgress);
        Assert.Contains("resultText: \"COMPLETED!\"", Host.Show());
        // The results for a completed level hold no revive offer, although a revive was offered
        // for the death earlier in this test.
        Assert.DoesNotContain("reviveCost", Host.Show());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FallingBelowTheCamera_KillsTheCharacter_AndShowsTheResultsWithTheSessionCoins()
    {
        Play.Boot(m_save);
        Play.FlingTo(Play.NodeAbove().Position);

        Play.FallOff();

        Assert.Equal(Session.SessionState.DEAD, Game.Session.State);
        string screen = Host.Show();
        Assert.Contains("screen results", screen);
        Assert.Contains("resultText: \"TRY AGAIN?\"", screen);
        // The results list the one coin picked up this session.
        Assert.Contains("text: \"1\"", screen);
    }

    [Fact]
    public void TheChunkAboveTheStart_SpendsItsBudgetInAShuffledOrder_SoEitherOfItsNodesMayBeTheFastOne()
    {
        // Level 0 lays the same chunk above the start each time, with points for one fast node.
        float first = -1f;
        bool varies = false;
        // Boots up to 20 times on the same save and stops once the fast node's height differs by
        // more than 1 from the last boot. The -1 start marks that no earlier height exists yet.
        for (int i = 0; i < 20 && !varies; i++)
        {
            Play.Boot(m_save);
            Play.FlingTo(Play.NodeAbove().Position);
            GrabNode fast = Array.Find((GrabNode[])UnityEngine.Object.FindObjectsOfType(typeof(GrabNode)), n => n.Template.Id == GrabNode.Templates.FAST);
            varies = first >= 0f && Mathf.Abs(fast.Position.y - first) > 1f;
            first = fast.Position.y;
        }
        Assert.True(varies);
    }

    [Fact]
    public void TouchingAHazard_KillsTheCharacter()
    {
        Play.Boot(m_save);
        Play.FlingTo(Play.NodeAbove().Position);
        GrabNode next = Play.NodeAbove();
        // The spikes are spawned halfway between the character and the next node, so the fling to
        // that node crosses them.
        Game.Entities.Spawn(EntityDefines.OBSTACLE, "tplSpikes", (Game.Player.Position + next.Position) * 0.5f);

        Play.FlingTo(next.Position, 0.5f);

        Assert.Equal(Session.SessionState.DEAD, Game.Session.State);
        // After the death Game.Player is null.
        Assert.Null(Game.Player);
    }

    [Fact]
    public void Retry_BanksTheCoins_AndStartsAgainFromTheTitle()
    {
        Play.Boot(m_save);
        Play.FlingTo(Play.NodeAbove().Position);
        Play.FallOff();

        Assert.True(Host.Click("continueButton"));
        Host.Advance(4f);

        // Retry banks the session coin, giving 200 + 1, and writes that total to the save under
        // COINS.
        Assert.Equal(201, Game.Inventory.TotalCoins);
        Assert.Equal(201, Game.Save.GetIntValue(GameSave.KeyInt.COINS));
        Assert.False(Game.Session.Playing);
        Assert.Equal(GrabNode.Templates.START, Game.Player.Node.Template.Id);
        Assert.DoesNotContain("screen results", Host.Show());
    }

    [Fact]
    public void ReviveForCoins_SpendsTheCoins_AndPutsTheCharacterBackOnTheReviveNode()
    {
        Play.Boot(m_save);
        Play.ClimbPastFortyAndFall();
        Assert.Contains("reviveCost: \"50\"", Host.Show());

        // The revive is bought with "button", not "continueButton".
        Assert.True(Host.Click("button"));
        Host.Advance(5f);

        Assert.Equal(200 - 50, Game.Inventory.TotalCoins);
        Assert.True(Game.Session.HasRevived);
        Assert.True(Game.Player.IsAttached);
        // The character is back on a node above 30, not on the start node.
        Assert.True(Game.Player.Position.y > 30f);
    }

    [Fact]
    public void TheSave_KeepsCoinsAndLevelProgress_ForTheNextStart()
    {
        Play.Boot(m_save);
        Play.ClimbTo(GrabNode.Templates.LEVEL_COMPLETE);
        Host.Advance(4f);
        Assert.True(Host.Click("continueButton"));
        Host.Advance(4f);
        int coins = Game.Inventory.TotalCoins;
        // Quitting and booting again on the same path checks what the save carried over.
        Host.Quit();

        Play.Boot(m_save);

        Assert.Equal(coins, Game.Inventory.TotalCoins);
        Assert.Equal(1, Game.Level.LevelProgress);
        Assert.Contains("levelNumber: \"1\"", Host.Show());
        Assert.Equal(GrabNode.Templates.START, Game.Player.Node.Template.Id);
    }

    [Fact]
    public void Endless_CountsTheDistanceUp_SavesANewBestWithItsBonus_AndTheNextRunPassesIt()
    {
        // The third argument switches to the mode where the score counts up and has no level end.
        Play.Boot(m_save, null, true);
        Play.FlingTo(Play.NodeAbove().Position);
        // Here the score shows the distance climbed itself, not the distance left.
        Assert.Contains("score: \"" + Game.Session.Score.Distance + "\"", Host.Show());
        Play.FlingTo(Play.NodeAbove().Position);
        int best = Game.Session.Score.Distance;
        Play.FallOff(8f);

        string results = Host.Show();
        Assert.Contains("newBestAmount: \"" + best + "\"", results);
        Assert.Contains("newBestIncrease: \"+" + Game.Scoreboard.GetNewBestBonus() + "\"", results);
        // The new best is stored in PlayerPrefs under BEST_SCORE.
        Assert.Equal(best, PlayerPrefs.GetInt("BEST_SCORE"));
        Assert.True(Host.Click("continueButton"));
        Host.Advance(4f);
        Play.FlingTo(Play.NodeAbove().Position);
        Assert.Contains("scoreBest: \"" + best + "\"", Host.Show());
        Play.ClimbPast(best);
        // Climbing past the best marks the "myScore" record as beaten.
        Assert.Contains((UIScoreboardRecord[])UnityEngine.Object.FindObjectsOfType(typeof(UIScoreboardRecord)), r => r.name == "myScore" && r.Beaten);
        // Past the first level's length, the run goes on with no closing node.
        while (Game.Session.Score.Distance <= 60)
        {
            Play.FlingTo(Play.NodeAbove().Position);
            Assert.NotEqual(GrabNode.Templates.LEVEL_COMPLETE, Game.Player.Node.Template.Id);
        }
        Assert.Empty(Host.Errors);
    }
}
