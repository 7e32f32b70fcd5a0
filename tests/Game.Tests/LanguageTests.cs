/*
 * Checks CSV_Parser's lookups per language and the GUI menu built by Scenes.GuiMenu. The flags
 * switch the drawn texts, Controls and Credits fill the menu's GUIText, a mouse click leaves them,
 * and New game loads the cutscene.
 */
using UnityEngine;
using Xunit;

public class LanguageTests : EngineTest
{
    [Fact]
    public void ParserGivesEachLanguagesTextForATag()
    {
        MenuScript menu = null;
        Host.Build(() => menu = Scenes.GuiMenu());
        CSV_Parser parser = GameObject.FindGameObjectWithTag("LanguageManager").GetComponent<CSV_Parser>();
        // English is read before any language is set, and the entry keeps its newline.
        Assert.Equal("New\ngame", parser.LookUpWord("Start"));
        parser.GetComponent<LanguageManager>().gameLanguage = LanguageManager.Language.Danish;
        parser.LoadLanguage();
        Assert.Equal("Nyt\nspil", parser.LookUpWord("Start"));
        // An unknown tag gives this fixed text rather than an error.
        Assert.Equal("TAG NOT FOUND IN THE DICTIONARY!", parser.LookUpWord("Nothing"));
    }

    [Fact]
    public void GuiMenuSwitchesLanguageAndShowsCreditsAndControls()
    {
        MenuScript menu = null;
        Host.Build(() => menu = Scenes.GuiMenu());
        GUIText text = menu.GetComponent<GUIText>();
        Host.Step(1);
        Host.ClickButton("DanishFlag");
        Host.Step(2);
        Assert.Contains("Rulletekster", Host.Drawn);
        Host.ClickButton("Styring");
        Host.Step(1);
        Assert.Equal("W - gå frem", text.text);

        // A left click clears the controls text and brings the main buttons back, still in Danish.
        Host.SetMouseButton(0, true);
        Host.Step(1);
        Host.SetMouseButton(0, false);
        Host.Step(1);
        Assert.Equal("", text.text);
        Assert.Contains("Nyt\nspil", Host.Drawn);
    }

    [Fact]
    public void GuiMenuCreditsScrollAndStartLoadsTheCutscene()
    {
        MenuScript menu = null;
        Host.Build(() => menu = Scenes.GuiMenu());
        Host.Step(1);
        Host.ClickButton("EnglishFlag");
        Host.Step(1);
        Host.ClickButton("Credits");
        Host.Step(1);
        Assert.StartsWith("Game Director", menu.GetComponent<GUIText>().text);
        Host.Step(100);
        Assert.True(menu.transform.position.y > -1f);

        // A right click leaves the credits here.
        Host.SetMouseButton(1, true);
        Host.Step(1);
        Host.SetMouseButton(1, false);
        Host.Step(1);
        Host.ClickButton("New\ngame");
        Host.Step(1);
        Assert.Equal("First_Cutscene", Application.loadedLevelName);
        // The flag object outlives the level load.
        Assert.NotNull(GameObject.Find("EnglishFlag"));
    }
}
