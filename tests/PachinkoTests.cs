/*
 * Exercises the prize machine from the title: each test boots a save that has already had its
 * first prize wheel, opens the machine, pays for a play, launches the character and reads the
 * result, the coins and the prize rack. Launch steps frames one at a time so it can record the
 * slowest time scale, and RackCharacters reads the prize slots sorted by x so results compare by
 * position. The rotation tests move the stored last-update time back before booting, which makes
 * hours appear to have passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The pachinko prize machine and the daily prizes with their timers, driven through the start's
/// scene as the program runs it.
/// </summary>
public class PachinkoTests : IDisposable
{
    /// <summary>
    /// Each test instance has its own save, which Dispose deletes.
    /// </summary>
    readonly string m_save = Play.NewSave();

    public void Dispose()
    {
        File.Delete(m_save);
    }

    /// <summary>
    /// A player who has had the first prize wheel, so the title offers the prizes button.
    /// </summary>
    void Boot(Action setup = null)
    {
        // The prize wheel is marked as played on a first boot, and the game is quit and booted
        // again so the title is built from the saved flag and offers the prizes button; setup goes
        // to the second boot, where tests use it to edit saved values.
        Play.Boot(m_save);
        Game.Offers.RegisterPrizeWheelPlayed();
        Host.Quit();
        Play.Boot(m_save, setup);
    }

    void ToPachinko()
    {
        // One second after the click lets the machine screen show before it is read.
        Assert.True(Host.Click("prizes"));
        Host.Advance(1f);
    }

    /// <summary>
    /// Pulls the character down from the start node, dx to the side, lets go and waits for the
    /// drop to end; returns the lowest time scale seen.
    /// </summary>
    static float Launch(float dx)
    {
        // The pull ends 3.75 units below the start node and dx to the side, measured from the
        // node, so every launch with the same dx has the same strength.
        Play.Drag(Game.Player.Position, Game.Player.Node.Position + new Vector2(dx, -3.75f));
        float lowest = 1f;
        // Stepping 300 single frames, rather than one long advance, samples the time scale on
        // every frame so the slow motion on landing is not skipped over.
        for (int i = 0; i < 300; i++)
        {
            Host.Frame();
            // lowest starts at 1, normal speed, and any slow motion pulls it lower.
            lowest = Mathf.Min(lowest, Time.timeScale);
        }
        return lowest;
    }

    /// <summary>
    /// The characters hanging on the prize slots, left to right ("" for an empty slot).
    /// </summary>
    static List<string> RackCharacters()
    {
        List<GrabNode> slots = new List<GrabNode>();
        List<EntityBase>.Enumerator it;
        Game.Entities.GetActiveEntities(EntityDefines.GRAB_NODE, out it);
        while (it.MoveNext())
        {
            GrabNode node = (GrabNode)it.Current;
            // Only nodes with the PRIZE template are slots; the start node and other grab nodes
            // are skipped.
            if (node.Template.Id == GrabNode.Templates.PRIZE)
            {
                slots.Add(node);
            }
        }
        // Sorting by x gives left-to-right order whatever order the entities come in.
        slots.Sort((a, b) => a.Position.x.CompareTo(b.Position.x));
        // An empty slot maps to "", so the list keeps one entry per slot.
        return slots.ConvertAll(s => s.Grabber == null ? "" : s.Grabber.Template.Id);
    }

    [Fact]
    public void APlay_CostsCoins_AndLandingInAPrizeSlot_WinsThatCharacter_InSlowMotion()
    {
        Boot();
        ToPachinko();
        // A play costs 30 coins here.
        Assert.Contains("pachinkoCost: \"30\"", Host.Show());

        Assert.True(Host.Click("playButton"));
        // Three seconds lets the play begin and put the player on the start node before the
        // launch.
        Host.Advance(3f);
        Assert.Equal(200 - 30, Game.Inventory.TotalCoins);
        Assert.Equal(GrabNode.Templates.START, Game.Player.Node.Template.Id);

        // A pull straight down, with no sideways offset, lands in the middle slot, which holds
        // baboon in the first set.
        float lowestTimeScale = Launch(0f);

        // A time scale below half shows that the landing ran in slow motion.
        Assert.True(lowestTimeScale < 0.5f);
        Assert.True(Game.Inventory.IsCharacterUnlocked("baboon"));
        // The win is also written to the save under the character's id.
        Assert.Equal(1, Game.Save.GetIntValue("baboon"));
        string screen = Host.Show();
        Assert.Contains("resultText: \"You won!\"", screen);
        Assert.Contains("resultCharacterText: \"Baboon\"", screen);
        Assert.Contains("button equipButton", screen);
        Assert.Equal("baboon", Game.UI.PrizeRender.Character.Template.Id);
        Assert.Equal(GrabNode.Templates.PRIZE_WON, Game.UI.PrizeRender.Character.Node.Template.Id);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TooFewCoins_OpensTheCoinStore_AndStartsNoPlay()
    {
        Boot();
        // Leaves 29 coins, one short of the 30 a play costs.
        Game.Inventory.SpendCoins(Game.Inventory.TotalCoins - 29);
        ToPachinko();

        Assert.True(Host.Click("playButton"));
        Host.Advance(1f);

        Assert.Contains("screen purchases", Host.Show());
        Assert.Equal(29, Game.Inventory.TotalCoins);
        // No player was created, so no play started.
        Assert.Null(Game.Player);
    }

    [Fact]
    public void MissingTheSlots_IsBadLuck_AndUnlocksNothing()
    {
        Boot();
        ToPachinko();
        Host.Click("playButton");
        Host.Advance(3f);

        // A pull offset by 1 unit to the side misses every slot.
        Launch(1f);

        string screen = Host.Show();
        Assert.Contains("resultText: \"Bad luck!\"", screen);
        Assert.DoesNotContain("equipButton", screen);
        Assert.Null(Game.Offers.RecentPrizeUnlock);
        // Only the starting character stays unlocked.
        Assert.Single(Game.Inventory.UnlockedCharacters);
    }

    [Fact]
    public void Continue_BanksTheCoins_AndTheWonSlotStaysEmptyForTheNextRound()
    {
        Boot();
        ToPachinko();
        Host.Click("playButton");
        Host.Advance(3f);
        Launch(0f);
        // The winning play also earns session coins, which continue must bank into the total and
        // the save.
        int coins = Game.Inventory.TotalCoins + Game.Inventory.SessionCoins;
        Assert.True(Game.Inventory.SessionCoins > 0);

        Assert.True(Host.Click("continueButton"));
        Host.Advance(4f);

        Assert.Equal(coins, Game.Inventory.TotalCoins);
        Assert.Equal(coins, Game.Save.GetIntValue(GameSave.KeyInt.COINS));
        Assert.Contains("button playButton", Host.Show());
        // The middle slot stays empty, so the same straight launch next round finds no prize.
        Assert.Equal(new List<string> { "gorilla", "lemur", "", "gibbon", "koala" }, RackCharacters());

        Host.Click("playButton");
        Host.Advance(3f);
        Launch(0f);

        Assert.Contains("resultText: \"Bad luck!\"", Host.Show());
    }

    [Fact]
    public void EquippingTheWonCharacter_SelectsIt_AndReturnsToTheTitle()
    {
        Boot();
        ToPachinko();
        Host.Click("playButton");
        Host.Advance(3f);
        Launch(0f);

        Assert.True(Host.Click("equipButton"));
        Host.Advance(5f);

        // Equipping stores the selection and returns to normal mode on the title with that
        // character.
        Assert.Equal("baboon", Game.Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR));
        Assert.True(Game.Session.NormalMode);
        Assert.Equal("baboon", Game.Player.Template.Id);
        Assert.Contains("characterName: \"Baboon\"", Host.Show());
    }

    [Fact]
    public void Back_ReturnsToTheTitle_WithoutAPlay()
    {
        Boot();
        ToPachinko();

        Assert.True(Host.Click("backButton"));
        Host.Advance(4f);

        string screen = Host.Show();
        Assert.Contains("screen title", screen);
        Assert.DoesNotContain("screen pachinko", screen);
        Assert.Equal(200, Game.Inventory.TotalCoins);
        Assert.Equal(GrabNode.Templates.START, Game.Player.Node.Template.Id);
    }

    [Fact]
    public void WithEveryPrizeWon_PlayBecomesHurry_WhichBuysANewSet()
    {
        // A player who has saved more than the starting coins, enough for a new set.
        Boot(() => PlayerPrefs.SetInt(GameSave.KeyInt.COINS.ToString(), 600));
        // Winning all five prizes directly empties the rack without a play.
        for (int i = 0; i < 5; i++)
        {
            Game.Offers.WinPrize(Game.Offers.GetPrize(i));
        }
        ToPachinko();
        string screen = Host.Show();
        // With the rack empty, Play becomes Hurry and costs 500 instead of 30.
        Assert.Contains("playButtonText: \"Hurry\"", screen);
        Assert.Contains("pachinkoCost: \"500\"", screen);

        Host.Click("playButton");
        Host.Advance(3f);

        // 600 - 500 = 100 coins remain, and the new set fills four slots and leaves the fifth
        // empty.
        Assert.Equal(600 - 500, Game.Inventory.TotalCoins);
        Assert.Contains("playButtonText: \"Play\"", Host.Show());
        Assert.Equal(new List<string> { "kangaroo", "wombat", "possum", "quokka", "" }, RackCharacters());
    }

    [Fact]
    public void TheRackShowsTheDaysPrizes_AndTheyRotateWhenTheIntervalPasses()
    {
        Boot();
        ToPachinko();
        Assert.Equal(new List<string> { "gorilla", "lemur", "baboon", "gibbon", "koala" }, RackCharacters());
        // A fresh set's timer reads just under six hours.
        Assert.Contains("timer: \"5:59:", Host.Show());
        Host.Quit();
        string key = GameSave.KeyString.LAST_PRIZE_UPDATE_TIME.ToString();

        // Six and a half hours pass: the first interval is six.
        Play.Boot(m_save, () => PlayerPrefs.SetString(key, DateTime.Parse(PlayerPrefs.GetString(key)).AddHours(-6.5).ToString()));
        ToPachinko();

        // The next four in the order, and one of the first day's refilling the fifth slot.
        List<string> prizes = RackCharacters();
        Assert.Equal(new List<string> { "kangaroo", "wombat", "possum", "quokka" }, prizes.GetRange(0, 4));
        Assert.Contains(prizes[4], new[] { "gorilla", "lemur", "baboon", "gibbon", "koala" });
        // A refresh count of 2 is the first set plus this rotation.
        Assert.Equal(2f, Game.Stats.GetStatPersistent("prizeRefreshCount"));
        // After the first two sets, a day apart.
        Assert.Contains("timer: \"17:29:", Host.Show());
    }

    [Fact]
    public void WithNoPrizesLeft_TheTitleCountsDownToTheNextSet()
    {
        Boot();
        for (int i = 0; i < 5; i++)
        {
            Game.Offers.WinPrize(Game.Offers.GetPrize(i));
        }
        // Restarting rebuilds the title from the save, which has no prizes left, so the title
        // shows the countdown.
        Host.Quit();
        Play.Boot(m_save);

        string screen = Host.Show();
        Assert.Contains("newPrizes: \"New prizes in\"", screen);
        Assert.Contains("newPrizesTimer: \"5:59:", screen);
    }

    [Fact]
    public void AfterTheFirstLuckySling_TheRunsOfferCountsDownToTheNext()
    {
        Boot();
        // Three sessions and one lucky session put the player past the first lucky sling, so the
        // run's end shows a countdown to the next.
        Game.Stats.SetStat("sessions", 3, true);
        Game.Stats.SetStat("luckySessions", 1, true);
        // A fling to the node above and a fall end the run and bring up that screen.
        Play.FlingTo(Play.NodeAbove().Position);
        Play.FallOff(6f);

        string screen = Host.Show();
        Assert.Contains("textOfferText: \"Next lucky sling in\"", screen);
        Assert.Contains("timerText: \"4:", screen);
    }
}
