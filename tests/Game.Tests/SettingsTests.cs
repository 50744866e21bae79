/*
 * Checks the settings view: the music and sound toggles, the language buttons, the team and help
 * views, and that coins, crystals, language, sound and level records survive Restart through the
 * PlayerPrefs file GameTest keeps across it.
 */
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
    [Fact]
    public void MusicAndSoundTogglesMuteAndAreSaved()
    {
        // The first music click is expected to mute it, dropping the Spring track from the sounds
        // line.
        Do("click Canvas/ViewMainMenu/ButtonSettings", "click Canvas/ViewSettings/ToggleMusic");
        Assert.DoesNotContain("Level_Spring", Do("show"));
        Assert.Equal(1, PlayerPrefs.GetInt("MusicOn"));

        // Two clicks with a wait between them bring the sound effects back to on.
        Do("click Canvas/ViewSettings/ToggleSoundEffect", "wait 1", "click Canvas/ViewSettings/ToggleSoundEffect");
        Assert.Equal("on", Line("Canvas/ViewSettings/ToggleSoundEffect"));
        Do("click Canvas/ViewSettings/ToggleSoundEffect", "wait 1", "click Canvas/ViewSettings/ButtonClose", "wait 1");
        // Carriage returns are removed so that an empty sounds line matches with either kind of
        // line ending.
        Assert.Contains("sounds: \n", Do("show").Replace("\r", ""));
        Assert.Equal(1, PlayerPrefs.GetInt("SoundEffectOn"));

        // A second music click brings the Spring track back.
        Do("click Canvas/ViewMainMenu/ButtonSettings", "click Canvas/ViewSettings/ToggleMusic");
        Assert.Contains("sounds: Level_Spring", Do("show"));
    }

    [Fact]
    public void ALanguageButtonTranslatesTheTextsAndIsHighlighted()
    {
        Do("click Canvas/ViewMainMenu/ButtonSettings", "click Canvas/ViewSettings/ButtonLangChineseTraditional");

        // The main menu title behind the settings is translated at once.
        Assert.Equal("春天", Line("Canvas/ViewMainMenu/TextTitle"));
        Assert.True(Active("Canvas/ViewSettings/ButtonLangChineseTraditional/RawImage"));
        Assert.False(Active("Canvas/ViewSettings/ButtonLangEnglish/RawImage"));
        Assert.Equal("ChineseTraditional", PlayerPrefs.GetString("UILanguage"));
    }

    [Fact]
    public void TeamAndHelpOpenInsteadOfTheSettingsAndClose()
    {
        // The team view replaces the settings, and its content is expected to scroll by itself
        // during the 2 s wait.
        Do("click Canvas/ViewMainMenu/ButtonSettings", "click Canvas/ViewSettings/ButtonTeam", "wait 1");
        Assert.False(Active("Canvas/ViewSettings"));
        Assert.True(Active("Canvas/ViewTeam"));
        float scrolled = GameObject.Find("Canvas/ViewTeam/TeamContent").GetComponent<RectTransform>().anchoredPosition.y;
        Do("wait 2");
        Assert.NotEqual(scrolled, GameObject.Find("Canvas/ViewTeam/TeamContent").GetComponent<RectTransform>().anchoredPosition.y);
        Do("click Canvas/ViewTeam/ButtonClose", "wait 1");
        Assert.False(Active("Canvas/ViewTeam"));

        Do("click Canvas/ViewMainMenu/ButtonSettings", "click Canvas/ViewSettings/ButtonHelp", "wait 1");
        Assert.True(Active("Canvas/ViewHelp"));
        Do("click Canvas/ViewHelp/ButtonClose", "wait 1");
        Assert.False(Active("Canvas/ViewHelp"));
        // After the help view closes, Go still works and spends one crystal, 15 to 14.
        Do("click Canvas/ViewMainMenu/ButtonGo");
        Assert.Equal(14, GamePlayerProfile.CrystalCount);
    }

    [Fact]
    public void TheProfileSurvivesARestart()
    {
        Assert.Equal("100", Line("Canvas/ViewMainMenu/ButtonAddCoin/Text"));
        Assert.Equal("15/15", Line("Canvas/ViewMainMenu/ButtonAddCrystal/Text"));
        // Buying the 50-crystal pack with coins takes the coins from 100 to 0 and the crystals to
        // 65, above the cap of 15.
        Do("click Canvas/ViewMainMenu/ButtonCrystalShop", "click Canvas/ViewCrystalShop/PanelContent/PanelRight/PanelItem2/PanelCrystal50/ButtonCoin");
        Do("click Canvas/MessageBox/PanelContent/ButtonOK", "wait 1");
        Do("click Canvas/ViewMainMenu/ButtonSettings", "click Canvas/ViewSettings/ButtonLangJapanese", "click Canvas/ViewSettings/ToggleMusic",
            "click Canvas/ViewSettings/ToggleSoundEffect", "click Canvas/ViewSettings/ButtonClose", "wait 1");
        // Save writes these directly set Cold Sea values to the prefs file before Restart reads
        // them.
        GamePlayerProfile.LevelProgress[1] = 50;
        GamePlayerProfile.LevelCrownCollectCount[1] = 2;
        GamePlayerProfile.Save();

        string screen = Restart() + Do("click Canvas/ViewMainMenu/ButtonRight", "wait 1", "show");

        Assert.Equal(0, GamePlayerProfile.CoinsCount);
        Assert.Contains("ButtonAddCrystal/Text: 65/15", screen);
        // Cold Sea's title is in Japanese, the language chosen before the restart.
        Assert.Contains("TextTitle: 冷たい海", screen);
        Assert.Contains("TextLevelPercent: 50%", screen);
        Assert.Contains("TextCrownCount: 2/3", screen);
        Assert.Contains("sounds: \n", screen.Replace("\r", ""));
        Assert.False(GamePlayerProfile.SoundEffectOn);
        Do("click Canvas/ViewMainMenu/ButtonSettings");
        // The music toggle reads off after the restart, matching the empty sounds line.
        Assert.Equal("off", Line("Canvas/ViewSettings/ToggleMusic"));
    }
}
