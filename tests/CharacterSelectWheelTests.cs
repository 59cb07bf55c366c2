/*
 * Drives the game through its scene from the title. Each test boots its own save file, acts
 * through named clicks, flings and advancing time, then checks the screen text from Host.Show, the
 * player, the session mode and the save. OpenCharacterSelect hands Boot a setup step that sets the
 * gorilla's PlayerPrefs flag, then opens character select. OnPage finds a character on a
 * character-select node that is in view. The wheel tests play a session, fall off and continue,
 * then fling through the wheel's launch node onto its prize node. Dispose deletes the save file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Character select (pages of characters, equipping one by flinging it onto the start node) and
/// the lucky sling (the prize wheel and its payout), driven through the start's scene.
/// </summary>
public class CharacterSelectWheelTests : IDisposable
{
    /// <summary>
    /// Template ids of the first set, in the order the first test walks them. Only monkey and
    /// gorilla are unlocked there, so the other three must show silhouetted on locked nodes.
    /// </summary>
    static readonly string[] Set = { "monkey", "gorilla", "lemur", "baboon", "gibbon" };

    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a fresh save path, and Dispose
    /// removes that path after the test.
    /// </summary>
    readonly string m_save = Play.NewSave();

    public void Dispose()
    {
        File.Delete(m_save);
    }

    /// <summary>
    /// Boots with the gorilla unlocked, as a won prize leaves the save, and opens character select.
    /// </summary>
    void OpenCharacterSelect()
    {
        Play.Boot(m_save, () => PlayerPrefs.SetInt("gorilla", 1));
        // Click reports whether the named button was there and pressed; the monkey-only test
        // expects false. Asserting true keeps a missing button from passing silently.
        Assert.True(Host.Click("characters"));
        Host.Advance(3f);
    }

    /// <summary>
    /// The character of that template hanging on a character-select node in view.
    /// </summary>
    static Character OnPage(string id)
    {
        // Walks every active character entity. A match must be attached to a node, that node must
        // be a character-select one, and the character must sit within 4 units of x = 0. A
        // character of the right template on a page scrolled aside therefore gives null.
        List<EntityBase>.Enumerator it;
        Game.Entities.GetActiveEntities(EntityDefines.CHARACTER, out it);
        while (it.MoveNext())
        {
            Character c = (Character)it.Current;
            if (c.Template.Id == id && c.IsAttached && c.Node.Template.m_isCharSelectNode && Mathf.Abs(c.Position.x) < 4f)
            {
                return c;
            }
        }
        return null;
    }

    [Fact]
    public void CharacterSelect_ShowsTheSetWithLockedOnesSilhouetted_AndFlingingOneOntoTheStartNodeEquipsIt()
    {
        OpenCharacterSelect();

        string screen = Host.Show();
        Assert.Contains("screen characterSelect", screen);
        Assert.Contains("pageTitle: \"Simians\"", screen);
        // No player exists while character select is open. One is expected only after a character
        // lands on the start node.
        Assert.Null(Game.Player);
        foreach (string id in Set)
        {
            Character c = OnPage(id);
            bool unlocked = id == "monkey" || id == "gorilla";
            Assert.Equal(unlocked ? Character.SpecialModeType.NORMAL : Character.SpecialModeType.SILLOUETTE, c.SpecialMode);
            Assert.Equal(unlocked ? GrabNode.Templates.CHAR_SELECT : GrabNode.Templates.CHAR_SELECT_LOCKED, c.Node.Template.Id);
        }

        Play.Fling(OnPage("gorilla"), Game.Level.GetStartNode().Position, 2f);

        // Flinging an unlocked character onto the start node must make it the player on the START
        // node, store it as SELECTED_CHAR and close the select screen.
        Assert.Equal("gorilla", Game.Player.Template.Id);
        Assert.Equal(GrabNode.Templates.START, Game.Player.Node.Template.Id);
        Assert.Equal("gorilla", Game.Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR));
        screen = Host.Show();
        Assert.Contains("characterName: \"Gorilla\"", screen);
        Assert.DoesNotContain("screen characterSelect", screen);
        Assert.Empty(Host.Errors);

        Host.Quit();
        // Booting the same save again, without the setup step, checks that the choice was written
        // and is read back on start.
        Play.Boot(m_save);
        Assert.Equal("gorilla", Game.Player.Template.Id);
    }

    [Fact]
    public void ALockedCharacter_CannotBeFlung()
    {
        OpenCharacterSelect();
        Character lemur = OnPage("lemur");
        GrabNode node = lemur.Node;

        Play.Fling(lemur, Game.Level.GetStartNode().Position, 2f);

        // A silhouetted lemur must stay on its own node. No player is made, the session stays in
        // character-select mode and SELECTED_CHAR stays empty.
        Assert.Same(node, lemur.Node);
        Assert.Null(Game.Player);
        Assert.True(Game.Session.CharSelectMode);
        Assert.Equal("", Game.Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR));
    }

    [Fact]
    public void TheRightButton_ScrollsToTheNextSetWithAnUnlockedCharacter()
    {
        Play.Boot(m_save, () => PlayerPrefs.SetInt("gorilla", 1));
        // Set 1 follows the Simians. Unlocking its first character gives that set an unlocked
        // member, which the right button is expected to scroll to.
        CharacterSet next = Game.Inventory.GetCharacterSet(1);
        Assert.True(Game.Inventory.UnlockCharacter(next.GetCharacter(0)));
        Assert.True(Host.Click("characters"));
        Host.Advance(3f);
        Assert.Contains("pageTitle: \"Simians\"", Host.Show());

        Assert.True(Host.Click("buttonRight"));
        Host.Advance(2f);

        Assert.Contains("pageTitle: \"Marsupials\"", Host.Show());
        Assert.Equal(Character.SpecialModeType.NORMAL, OnPage(next.GetCharacter(0)).SpecialMode);
        Assert.Equal(Character.SpecialModeType.SILLOUETTE, OnPage(next.GetCharacter(1)).SpecialMode);
        // The Simians page is now out of view, so OnPage's x test drops the gorilla.
        Assert.Null(OnPage("gorilla"));
    }

    [Fact]
    public void WithOnlyTheMonkeyUnlocked_TheTitleHasNoCharactersButton()
    {
        Play.Boot(m_save);

        // With only the default monkey, the title has no characters button, so Click gives false
        // and the title screen stays.
        Assert.False(Host.Click("characters"));
        Assert.Contains("screen title", Host.Show());
    }

    [Fact]
    public void ASavedCharacterThatIsLocked_GivesTheMonkey()
    {
        // A saved choice of the locked baboon must fall back to the monkey on boot.
        Play.Boot(m_save, () => PlayerPrefs.SetString(GameSave.KeyString.SELECTED_CHAR.ToString(), "baboon"));

        Assert.Equal("monkey", Game.Player.Template.Id);
    }

    [Fact]
    public void AfterTwoSessions_TheLuckySlingSpins_AndTheNodeLandedOnPaysItsCoins()
    {
        Play.Boot(m_save);
        // Setting the sessions stat to 1 before this session makes this the second one, which the
        // test name ties to the lucky sling appearing.
        Game.Stats.SetStat("sessions", 1, true);
        Play.FlingTo(Play.NodeAbove().Position);
        Play.FallOff();
        Assert.True(Host.Click("continueButton"));
        Host.Advance(4f);
        Assert.True(Game.Session.PrizeWheelMode);
        Assert.Contains("screen prizeWheel", Host.Show());
        LevelPrizeSpinner wheel = Game.Level.PrizeSpinner;

        Play.FlingTo(Play.NodeAbove().Position);
        Assert.Equal(GrabNode.Templates.PRIZE_WHEEL_LAUNCH, Game.Player.Node.Template.Id);
        Assert.False(wheel.IsIdle);

        // The second fling aims 3 units below the wheel's centre. The player must end on a
        // GAME_PRIZE node.
        Play.FlingTo(wheel.Position + new Vector2(0f, -3f), 0.5f);
        Assert.Equal(GrabNode.Templates.GAME_PRIZE, Game.Player.Node.Template.Id);
        // The won prize's name is COINS_ followed by the amount. For example, COINS_50 gives 50
        // once the prefix is cut.
        int prize = int.Parse(wheel.GetWonPrize().ToString().Substring("COINS_".Length));
        int coins = Game.Inventory.TotalCoins;
        Host.Advance(3f);

        // After three seconds the payout must show both in the inventory total and in the saved
        // COINS value.
        Assert.Equal(coins + prize, Game.Inventory.TotalCoins);
        Assert.Equal(coins + prize, Game.Save.GetIntValue(GameSave.KeyInt.COINS));
        Assert.True(Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.FIRST_PRIZE_WHEEL));
        // LAST_WHEEL_UPDATE_TIME holds a DateTime string; parsed, it must be under a minute old.
        DateTime played = DateTime.Parse(Game.Save.GetStringValue(GameSave.KeyString.LAST_WHEEL_UPDATE_TIME));
        Assert.True((DateTime.Now - played).TotalMinutes < 1);
        Assert.Equal(1f, Game.Stats.GetStatPersistent("luckySessions"));

        // Five more seconds must return the session to normal mode, with the player back on the
        // start node.
        Host.Advance(5f);
        Assert.True(Game.Session.NormalMode);
        Assert.Equal(GrabNode.Templates.START, Game.Player.Node.Template.Id);
        Assert.DoesNotContain("screen prizeWheel", Host.Show());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AfterTheFirstSpin_TheLuckySlingIsDueAgainFiveMinutesLater()
    {
        Play.Boot(m_save, () =>
        {
            // Marks the first wheel as seen and places the last spin six minutes back, past the
            // five-minute wait, so the wheel is due as soon as the game boots.
            PlayerPrefs.SetString(GameSave.KeyString.FIRST_TIME_EVENTS.ToString(), "{\"" + HintDefines.FIRST_PRIZE_WHEEL + "\":1}");
            PlayerPrefs.SetString(GameSave.KeyString.LAST_WHEEL_UPDATE_TIME.ToString(), DateTime.Now.AddMinutes(-6).ToString());
        });

        Assert.True(Game.Session.PrizeWheelMode);
        Assert.Contains("screen prizeWheel", Host.Show());
    }
}
