/*
 * Drives the pause menu through the simulated host. It builds the tutorial player with a PauseGame
 * whose textures carry names, then presses Menu and clicks GUI buttons a few frames at a time, and
 * checks which names Host.Drawn records. AssertPaused holds the full list of effects a pause must
 * have, so every toggle is checked against time, audio, cursor, camera look, blur and drawing
 * together.
 */
using UnityEngine;
using System.Linq;
using Xunit;

public class PauseTests : EngineTest
{
    /// <summary>
    /// Only the name matters to the assertions, which find drawn textures in Host.Drawn by name.
    /// </summary>
    static Texture2D Tex(string name) { return new Texture2D(2, 2) { name = name }; }

    /// <summary>The tutorial level's player with its pause menu.</summary>
    static PauseGame Level(bool english)
    {
        PauseGame pause = null;
        Host.Build(() =>
        {
            pause = TutorialTests.Player(english).AddComponent<PauseGame>();
            pause.Style = new GUIStyle();
            pause.resume = "Genoptag"; pause.high = "Høj";
            pause.webEnglishTexture = Tex("WebEnglish"); pause.webDanishTexture = Tex("WebDansk");
            pause.englishTexture = Tex("Controls"); pause.danishTexture = Tex("Styring");
            pause.exitTextureEnglish = Tex("Exit"); pause.exitTextureDanish = Tex("Afslut");
            pause.settingTextureEnglish = Tex("Settings"); pause.settingTextureDanish = Tex("Indstillinger");
        });
        // One frame is stepped after building, so the menu has updated once before any input.
        Host.Step(1);
        return pause;
    }

    /// <summary>
    /// Holds Menu for one frame, then releases it and steps again, so each call is a full press and
    /// release. Two calls in a row open and then close the menu.
    /// </summary>
    static void PressMenu()
    {
        Host.SetButton("Menu", true);
        Host.Step(1);
        Host.SetButton("Menu", false);
        Host.Step(1);
    }

    static void Click(string button) { Host.ClickButton(button); Host.Step(2); }

    static void AssertPaused(bool paused)
    {
        Assert.Equal(paused, Object.FindObjectOfType<PauseGame>().pauseGame);
        // Pausing sets both the time scale and the listener volume to 0, and resuming restores
        // both to 1.
        Assert.Equal(paused ? 0f : 1f, Time.timeScale);
        Assert.Equal(paused ? 0f : 1f, AudioListener.volume);
        Assert.Equal(!paused, Screen.lockCursor);
        Assert.Equal(!paused, Camera.main.GetComponent<CameraController>().enabled);
        Assert.Equal(paused, Camera.main.GetComponent<BlurEffect>().enabled);
        // Controls is the name given to englishTexture, so the paused case only holds while the
        // English textures are in use.
        Assert.Equal(paused, Host.Drawn.Contains("Controls"));
    }

    [Fact]
    public void MenuPausesAndResumeRunsTwice()
    {
        Level(true);
        AssertPaused(false);
        // Two rounds check that Resume leaves the menu able to pause again.
        for (int i = 0; i < 2; i++)
        {
            PressMenu();
            AssertPaused(true);
            Click("Resume");
            AssertPaused(false);
        }
        // Without Resume, a second Menu press on its own must unpause.
        PressMenu();
        PressMenu();
        AssertPaused(false);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SettingsPickQualityAndLanguageForTheTutorialAndCloseWithTheMenu()
    {
        PauseGame pause = Level(true);
        TutorialController tutorial = pause.GetComponent<TutorialController>();
        PressMenu();
        Click("Setting");
        Assert.Contains("Quality:", Host.Drawn);
        Click("Low");
        Assert.Equal(QualityLevel.Fastest, QualitySettings.currentLevel);
        Click("Dansk");
        // After choosing Dansk, one more frame passes before the labels are checked.
        Host.Step(1);
        Assert.Contains("Kvalitet:", Host.Drawn);
        // The language choice reaches the TutorialController on the same player, not only the
        // menu.
        Assert.Equal("Hold Ctrl for at snige", tutorial.Sneak);
        Click("Tilbage");
        Assert.Contains("Styring", Host.Drawn);

        // Pressing Menu with the settings page open must close the menu entirely, and reopening
        // must start on the main page rather than on the settings page.
        Click("Indstillinger");
        PressMenu();
        AssertPaused(false);
        Assert.DoesNotContain("Kvalitet:", Host.Drawn);
        PressMenu();
        Assert.DoesNotContain("Kvalitet:", Host.Drawn);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ExitAsksFirstAndYesQuits()
    {
        Level(false);
        PressMenu();
        Click("Afslut");
        // The exit texture is still drawn on the confirmation page that follows the click.
        Assert.Contains("Afslut", Host.Drawn);
        // NEJ returns to the main page without a quit request. JA, after a second Afslut, requests
        // the quit.
        Click("NEJ");
        Assert.Contains("Styring", Host.Drawn);
        Assert.False(Host.QuitRequested);
        Click("Afslut");
        Click("JA");
        Assert.True(Host.QuitRequested);
    }
}
