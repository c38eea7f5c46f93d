/*
 * Tests of the menu and the panels around play: the self-playing menu, the HUD with its trio of
 * pieces, pause, settings and their saved flags, the reloads from the pause menu, and rate, delete
 * save and quit. Each test drives the game through Run commands and reads the panels, the globals,
 * the prefs file and the printed output.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void MenuShowsTheBestScoreAndPlaysItselfUntilItOverflows()
    {
        Restart("bestScore=250");
        Run("screen");
        Assert.Contains("BestScore: 250", Printed.ToString());

        // On the menu, pieces land on their own, yet the score stays 0.
        WaitUntil(() => Game.grid.Cast<Transform>().Any(mino => mino != null));
        Assert.Equal(0, Globals.currentScore);

        // Filling rows 0 to 20 but for column 0 overflows the menu's board, after which row 0 is
        // cleared.
        Rows(0, 20, 0);
        WaitUntil(() => !Filled(1, 0), 30);
    }

    [Fact]
    public void PlayShowsTheHudAndOffersThreeDifferentPieces()
    {
        // Pressed while a menu piece is landing, which holds the input until the landing ends.
        // This seed draws the same shape twice before the reroll.
        WaitUntil(() => !Globals.CheckInput, 30);
        Tetronimo piece = Play(10);
        Wait(0.5f);

        Assert.False(Panel("Menu").activeSelf);
        Assert.True(Panel("HUD").activeSelf);
        Assert.Equal("0", Link.Game_.hud_score.text);
        var trio = Pieces().Where(p => p.tag == "Tetronimo").ToList();
        // The trio holds three different shapes even though this seed draws one twice; only the
        // falling one is enabled, and the two waiting ones are shown at 0.7 scale.
        Assert.Equal(3, trio.Select(p => p.name).Distinct().Count());
        Assert.Single(trio, p => p.enabled);
        Assert.All(trio.Where(p => !p.enabled), p => Assert.Equal(0.7f, p.transform.localScale.x, 3));

        // A drag past the right edge stops the piece at column 9.
        Run("touch began 5 20", "touch moved 20 20");
        Assert.Equal(9, Cells(piece).Max(c => c.x));
    }

    [Fact]
    public void PauseStopsTheFallAndResumeGoesOn()
    {
        Tetronimo piece = Play();
        Run("press Pause");
        Wait(0.5f);
        Assert.True(Panel("Pause").activeSelf);
        Assert.Equal("0", Link.CanvasUI_.PauseText.text);

        // While paused, the piece stays put for a whole second.
        float y = piece.transform.position.y;
        Wait(1);
        Assert.Equal(y, piece.transform.position.y);

        Run("press Resume");
        Wait(1);
        Assert.True(piece.transform.position.y < y);
        Assert.True(Link.CanvasUI_.PauseButton.interactable);
    }

    [Fact]
    public void SettingsToggleTheirEffectsAndReturnWhereTheyWereOpened()
    {
        Run("press Settings");
        Wait(0.5f);
        Assert.False(Panel("Menu").activeSelf);
        // Each press turns its setting off; going back saves all three as 0 in the prefs.
        Run("press Fx", "press Music", "press Vibration");
        foreach (string name in new[] { "Fx", "Music", "Vibration" })
            Assert.Equal("ButtonOff", GameScene.Buttons[name].image.sprite.name);
        Run("press SettingsBack");
        Wait(0.5f);
        Assert.True(Panel("Menu").activeSelf);
        Assert.False(Panel("Setting").activeSelf);
        Assert.Contains("FX=0", Prefs);
        Assert.Contains("Music=0", Prefs);
        Assert.Contains("Vibration=0", Prefs);

        // The output is cleared so that a full landing can show that no sound, music or vibration
        // is played.
        Printed.GetStringBuilder().Clear();
        Tetronimo piece = Play();
        WaitUntil(() => !piece.enabled);
        Wait(1);
        Assert.DoesNotContain("sound:", Printed.ToString());
        Assert.DoesNotContain("music:", Printed.ToString());
        Assert.DoesNotContain("vibrate", Printed.ToString());

        // Settings opened from the pause panel return to it.
        Run("press Pause", "wait 0.5", "press PauseSettings", "wait 0.5", "press SettingsBack", "wait 0.5");
        Assert.True(Panel("Pause").activeSelf);
        Assert.False(Panel("Setting").activeSelf);
    }

    [Fact]
    public void SettingsOpenedFromGameOverShowTheSavedSettings()
    {
        Restart("Music=0\nVibration=0");
        Play(2);
        Rows(0, 20, 0);
        WaitUntil(() => Link.CanvasUI_.GameOver.activeSelf);
        // The settings panel reflects the values read from the prefs at start.
        Run("press GameOverSettings");
        Assert.Equal("ButtonOff", GameScene.Buttons["Music"].image.sprite.name);
        Assert.Equal("ButtonOff", GameScene.Buttons["Vibration"].image.sprite.name);
    }

    [Fact]
    public void PauseMenuReloadsToTheMenuAndReplayStraightIntoPlay()
    {
        Play();
        Wait(3);
        Run("press Pause", "wait 0.5", "press PauseMenu", "wait 1");
        Assert.True(Panel("Menu").activeSelf);
        Assert.False(Panel("HUD").activeSelf);
        Assert.True(Globals.OnMenu);

        Play();
        WaitUntil(() => Globals.currentScore > 0);
        // Replay starts a fresh game straight away, with the score back to 0 and a piece falling
        // within two seconds.
        Run("press Pause", "wait 0.5", "press PauseReplay", "wait 1");
        Assert.False(Panel("Menu").activeSelf);
        Assert.True(Panel("HUD").activeSelf);
        Assert.False(Globals.OnMenu);
        Assert.Equal(0, Globals.currentScore);
        WaitUntil(() => Falling != null, 2);
    }

    [Fact]
    public void RateOpensTheStoreDeleteSaveWipesAndQuitSaves()
    {
        Restart("bestScore=250\nFX=0\nMusic=0\nVibration=0");
        Run("press Rate");
        Assert.Contains("open url: " + Link.CanvasUI_.url, Printed.ToString());

        // Delete save resets the best to 0 and the three settings to 1 and empties the prefs file;
        // quit then writes those values back.
        Run("press DeleteSave");
        Assert.Equal(0, Globals.bestScore);
        Assert.Equal(1, Globals.FX);
        Assert.Equal(1, Globals.Music);
        Assert.Equal(1, Globals.Vibration);
        Assert.Equal("", Prefs);

        Run("quit");
        Assert.Contains("bestScore=0", Prefs);
        Assert.Contains("FX=1", Prefs);
        Assert.Contains("Vibration=1", Prefs);
    }
}
