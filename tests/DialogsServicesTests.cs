/*
 * Exercises the dialog queue, the notification and rate-us prompts, photo sharing, the back key
 * and the Google Play game services through the booted scene. Each test boots its own save, often
 * seeding PlayerPrefs through Returning so that first-run prompts are settled. Tests click buttons
 * by name, advance time and read the screen text. Effects outside the game, such as phone dialogs,
 * shares, achievement unlocks and Application.Quit, are checked in the text that Play.Logged
 * captures around an action. Leaderboard rows are seeded with AddTestScore before sign-in and read
 * back through GooglePlayManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Dialogs, the notifications and rate-us prompts, photos and sharing, the back key, and the game
/// services: sign-in, submits and the in-world scoreboard.
/// </summary>
public class DialogsServicesTests : IDisposable
{
    readonly string m_save = Play.NewSave();

    public void Dispose()
    {
        File.Delete(m_save);
    }

    /// <summary>
    /// A player back after the first prize wheel (played four minutes ago, so the next is not yet
    /// due) and the pachinko hint.
    /// </summary>
    static void Returning(string stats)
    {
        // Writes raw PlayerPrefs keys. The four-minute-old spin is one minute short of the
        // five-minute wait, so no wheel is due. The stats argument is stored whole as the STATS
        // JSON, so callers pass {} for none.
        PlayerPrefs.SetString("FIRST_TIME_EVENTS", "{\"mainTutorial\":1,\"firstPrizeWheel\":1,\"seenPachinko\":1}");
        PlayerPrefs.SetString("LAST_WHEEL_UPDATE_TIME", DateTime.Now.AddMinutes(-4).ToString());
        PlayerPrefs.SetString("STATS", stats);
    }

    static string Escape()
    {
        // Returns the text logged while Escape is pressed and one second passes, so callers can
        // check for Application.Quit.
        return Play.Logged(() =>
        {
            Host.Key(KeyCode.Escape);
            Host.Advance(1f);
        });
    }

    static int CharactersBoardScore()
    {
        string id = Scoreboard.GetLeaderboardIdCharacters();
        // Loads the player-centred slice of the characters board, waits half a second for it, then
        // reads the score at the player's rank. A rank of 0 or less gives 0.
        GooglePlayManager.instance.LoadPlayerCenteredScores(id, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 25);
        Host.Advance(0.5f);
        GPLeaderBoard board = GooglePlayManager.instance.GetLeaderBoard(id);
        int rank = board.GetCurrentPlayerRank(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
        return rank > 0 ? (int)board.GetScoreList(GPCollectionType.GLOBAL, GPBoardTimeSpan.ALL_TIME)[rank].score : 0;
    }

    [Fact]
    public void NotificationsRequest_IsAnsweredInTheDialog_ThenEscapeOnTheTitleQuits()
    {
        Play.Boot(m_save, () => Returning("{\"luckySessions\":2}"));
        string screen = Host.Show();
        Assert.Contains("title: \"Stay in touch?\"", screen);
        Assert.Contains("label: \"No thanks\"", screen);
        // Escape while the notifications dialog is up must not quit.
        Assert.DoesNotContain("Application.Quit", Escape());

        // button0 is the accepting answer: the state becomes ACCEPTED and the dialog closes.
        Assert.True(Host.Click("button0"));
        Host.Advance(1f);

        Assert.Equal(GameSave.NotificationState.ACCEPTED, Game.Save.GetNotificationState());
        Assert.DoesNotContain("screen dialog", Host.Show());
        StringWriter output = new StringWriter();
        // With the dialog gone, Escape on the bare title quits, so the following show command is
        // expected never to be echoed.
        Host.Run(new StringReader("key Escape\nshow\n"), output);
        Assert.DoesNotContain("> show", output.ToString());
    }

    [Fact]
    public void Dialogs_WaitInTurn_AndEachHearsItsOwnButton()
    {
        Play.Boot(m_save);
        List<string> pressed = new List<string>();
        // Two dialogs are queued at once. Only the first shows until it is answered, and each
        // callback hears its own button as BUTTON_n.
        Game.UI.Dialog.ShowDialog("FIRST", "ASK", b => pressed.Add("first " + b), "YES", "NO", "LATER");
        Game.UI.Dialog.ShowDialogOk("SECOND", "TELL", b => pressed.Add("second " + b));
        Host.Advance(1.5f);
        Assert.Contains("title: \"FIRST\"", Host.Show());

        Assert.True(Host.Click("button2"));
        Host.Advance(1.5f);
        string screen = Host.Show();
        Assert.Contains("title: \"SECOND\"", screen);
        // ShowDialogOk has a single button, so button1 must be absent.
        Assert.DoesNotContain("button button1", screen);
        Assert.True(Host.Click("button0"));
        Host.Advance(1.5f);

        Assert.Equal(new[] { "first BUTTON_2", "second BUTTON_0" }, pressed);
        Assert.DoesNotContain("screen dialog", Host.Show());
    }

    [Fact]
    public void ATapTwiceOnADialog_AnswersItOnce_AndTheNextStillShows()
    {
        Play.Boot(m_save);
        List<string> pressed = new List<string>();
        Game.UI.Dialog.ShowDialogOk("FIRST", "TELL", b => pressed.Add("first " + b));
        Game.UI.Dialog.ShowDialogOk("SECOND", "TELL", b => pressed.Add("second " + b));
        Host.Advance(1.5f);

        // Two clicks before any time passes must answer the first dialog once. The second click
        // must neither answer nor skip the dialog queued next.
        Host.Click("button0");
        Host.Click("button0");
        Host.Advance(1.5f);

        Assert.Contains("title: \"SECOND\"", Host.Show());
        Assert.Equal(new[] { "first BUTTON_0" }, pressed);
    }

    [Fact]
    public void DecliningNotifications_IsNotAskedAgain()
    {
        Play.Boot(m_save, () => Returning("{\"luckySessions\":2}"));
        // button1 is the decline answer.
        Assert.True(Host.Click("button1"));
        Host.Advance(1f);
        Assert.Equal(GameSave.NotificationState.DECLINED_NEVER_REQUESTED, Game.Save.GetNotificationState());
        Host.Quit();

        // Rebooting the same save without Returning must show no dialog, so the declined state is
        // kept in the save.
        Play.Boot(m_save);

        Assert.DoesNotContain("screen dialog", Host.Show());
    }

    [Fact]
    public void RateUs_IsAskedBackOnTheTitle_OnceTheSessionsReachTheInterval()
    {
        // The seeded 39 sessions put this run at the rate-us prompt. Once asked,
        // NEXT_RATE_US_PROMPT must hold 80.
        Play.Boot(m_save, () => Returning("{\"sessions\":39}"));
        Play.FlingTo(Play.NodeAbove().Position);
        Play.FallOff();

        string log = Play.Logged(() =>
        {
            Host.Click("continueButton");
            Host.Advance(4f);
        });

        Assert.Contains("Phone: rate dialog \"Rate our game\"", log);
        Assert.Equal(80, Game.Save.GetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT));
    }

    [Fact]
    public void CharacterSelectPhoto_IsShownAndShared_AndEscapeClosesIt()
    {
        Play.Boot(m_save, () => PlayerPrefs.SetInt("gorilla", 1));
        Host.Click("characters");
        Host.Advance(3f);

        Assert.True(Host.Click("photoButton"));
        Host.Advance(1f);
        Assert.Contains("screen photoDialog", Host.Show());
        string log = Play.Logged(() => Host.Click("sharePhotoButton"));

        // 2 of the 5 counts the default monkey and the seeded gorilla out of the Simians. The
        // shared image must be 640x1136.
        Assert.Contains("Phone: share \"I have 2 of the 5 Simians!\" with a 640x1136 image", log);
        Escape();
        string screen = Host.Show();
        Assert.DoesNotContain("screen photoDialog", screen);
        Assert.Contains("screen characterSelect", screen);
    }

    /// <summary>
    /// From the title to a pachinko drop pulled dx to the side of straight down, to its end.
    /// </summary>
    static void PachinkoDrop(float dx)
    {
        Host.Click("prizes");
        Host.Advance(1f);
        Host.Click("playButton");
        Host.Advance(3f);
        // Pulls to 3.75 units below the player's node, shifted dx sideways. dx 0 wins the Baboon
        // in the share test, and dx 1 loses the round in the achievement test.
        Play.Pull(Game.Player.Node.Position + new Vector2(dx, -3.75f));
        Host.Advance(5f);
    }

    [Fact]
    public void APachinkoWin_IsPhotographedAndShared()
    {
        Play.Boot(m_save, () => Returning("{}"));
        PachinkoDrop(0f);

        Assert.True(Host.Click("shareButton"));
        Host.Advance(1f);
        Assert.Contains("screen photoDialog", Host.Show());
        string log = Play.Logged(() => Host.Click("sharePhotoButton"));

        Assert.Contains("Phone: share \"I just won Baboon!\" with a 640x1136 image", log);
    }

    [Fact]
    public void Escape_PressesTheBackButton_OnEachScreenThatHasOne()
    {
        Play.Boot(m_save, () => Returning("{}"));
        Host.Click("options");
        Host.Advance(1f);
        // Credits and language must each close on Escape back onto options. The Escape after the
        // loop leaves options for the title.
        foreach ((string button, string screen) in new[] { ("creditsButton", "screen credits"), ("languageButton", "screen languageSelect") })
        {
            Host.Click(button);
            Host.Advance(1f);
            Assert.Contains(screen, Host.Show());
            Escape();
            Assert.DoesNotContain(screen, Host.Show());
            Assert.Contains("screen options", Host.Show());
        }
        Escape();
        Assert.False(Game.UI.InOptions);
        Assert.Contains("screen title", Host.Show());

        Host.Click("purchases");
        Host.Advance(1f);
        // Escape on purchases must close that screen without quitting.
        Assert.DoesNotContain("Application.Quit", Escape());
        Assert.DoesNotContain("screen purchases", Host.Show());

        Host.Click("prizes");
        Host.Advance(2f);
        Assert.Contains("screen pachinko", Host.Show());
        Escape();
        Assert.DoesNotContain("screen pachinko", Host.Show());
        Assert.True(Game.Session.NormalMode);
    }

    [Fact]
    public void SignedIn_TheScoreboardShowsTheBestAndARival_AndPassingTheRivalCountsInEachRun()
    {
        Play.Boot(m_save, () =>
        {
            Returning("{\"sessions\":1}");
            PlayerPrefs.SetInt("BEST_SCORE", 32);
        });
        // The rival's 40 is above the seeded best of 32, so climbing past 40 must count as passing
        // them.
        GooglePlayManager.instance.AddTestScore(Scoreboard.GetLeaderboardIdScore(), "rival", "Rival", 40);
        // The player's own row on the board is not a rival.
        GooglePlayManager.instance.AddTestScore(Scoreboard.GetLeaderboardIdScore(), "local_player", "Player", 32);
        Host.Advance(3f);
        // Sign-in is expected within three seconds of boot, before the climb starts.
        Assert.True(Game.GameServices.IsLoggedIn());

        Play.ClimbPast(30);
        string screen = Host.Show();
        Assert.Contains("myScore: \"Player  Player", screen);
        Assert.Contains("friendScore: \"Rival  Rival", screen);
        Assert.DoesNotContain("friendScore: \"Player", screen);
        Assert.Contains("scoreBest: \"32\"", screen);
        // At 30 the rival is still ahead, so no rival is marked as beaten yet.
        Assert.Null(Game.Scoreboard.TopFriendBeatenId);

        Play.ClimbPast(40);

        Assert.Equal("rival", Game.Scoreboard.TopFriendBeatenId);

        // The level's run does not raise the best, so the next run passes the rival anew.
        Play.FallOff(6f);
        Host.Click("continueButton");
        Host.Advance(4f);
        Play.ClimbPast(40);

        // The new run passes the rival again, so the beaten id is set once more.
        Assert.Equal("rival", Game.Scoreboard.TopFriendBeatenId);
    }

    [Fact]
    public void ARivalAtOrBelowTheBest_IsPassedWithoutCounting()
    {
        Play.Boot(m_save, () =>
        {
            PlayerPrefs.SetInt("BEST_SCORE", 38);
            PlayerPrefs.SetString("STATS", "{\"sessions\":1}");
        });
        // The rival's 35 is at or below the best of 38, so passing them at 36 must leave the
        // beaten id null.
        GooglePlayManager.instance.AddTestScore(Scoreboard.GetLeaderboardIdScore(), "rival", "Rival", 35);
        Host.Advance(3f);

        Play.ClimbPast(36);

        Assert.Null(Game.Scoreboard.TopFriendBeatenId);
    }

    [Fact]
    public void CompletingASet_SubmitsTheUnlockedCount_AndUnlocksTheAchievement()
    {
        Play.Boot(m_save);
        Host.Advance(1f);

        string log = Play.Logged(() =>
        {
            // Winning the four other Simians completes the set with the monkey. The unlock must
            // appear in the log, and the characters board must hold 5.
            foreach (string id in new[] { "gorilla", "lemur", "baboon", "gibbon" })
            {
                Game.Offers.WinPrize(id);
            }
            Host.Advance(0.5f);
        });

        Assert.Contains("UnlockAchievementById " + GooglePlayAchievementIds.COLLECT_COMPLETE_SET, log);
        Assert.Equal(5, CharactersBoardScore());
    }

    [Fact]
    public void LosingAPachinkoRound_UnlocksItsAchievement()
    {
        Play.Boot(m_save, () => Returning("{}"));

        // A pull 1 unit to the side makes the drop lose.
        string log = Play.Logged(() => PachinkoDrop(1f));

        Assert.Contains("UnlockAchievementById " + GooglePlayAchievementIds.NO_PRIZE, log);
    }

    [Fact]
    public void AScoreSubmittedBeforeSignIn_IsSentOnceSignedIn()
    {
        Play.Boot(m_save);
        Assert.False(Game.GameServices.IsLoggedIn());

        // The unlock happens before sign-in. Once signed in, the board must show 2 (monkey and
        // gorilla), so the earlier submit was sent.
        Game.Inventory.UnlockCharacter("gorilla");
        Host.Advance(3f);

        Assert.True(Game.GameServices.IsLoggedIn());
        Assert.Equal(2, CharactersBoardScore());
    }
}
