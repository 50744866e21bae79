/*
 * Drives the main menu: browsing levels with buttons and swipes, spending a crystal on Go,
 * crystals growing back over time and the help tip on the first start. Each test begins on
 * Spring's menu page with GameTest's fresh start of 15 crystals and 100 coins.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void LeftRightAndSwipesBrowseTheLevelsUpToAnUnknownOne()
    {
        // Spring is the first page, so the Left button is hidden.
        Assert.False(Active("Canvas/ViewMainMenu/ButtonLeft"));
        string screen = Do("click Canvas/ViewMainMenu/ButtonRight", "wait 1", "show");
        Assert.Contains("TextTitle: Cold Sea", screen);
        Assert.Contains("sounds: Level_ColdSea", screen);
        Assert.Equal(new Color(0.55f, 0.75f, 0.95f), Camera.main.backgroundColor);
        Assert.True(Active("Canvas/ViewMainMenu/ButtonLeft"));

        // Cold Sea's slot 1 is filled in directly; the -300 swipe then moves to the unknown level,
        // whose page hides Go, GetCrystal and Right.
        GamePlayerProfile.LevelProgress[1] = 40;
        GamePlayerProfile.LevelDiamondCollectCount[1] = 5;
        screen = Do("swipe -300", "wait 3", "show");
        Assert.Contains("TextTitle: Coming Soon", screen);
        Assert.Contains("TextLevelPercent: Not started", screen);
        Assert.False(Active("Canvas/ViewMainMenu/ButtonGo"));
        Assert.False(Active("Canvas/ViewMainMenu/ButtonGetCrystal"));
        Assert.False(Active("Canvas/ViewMainMenu/ButtonRight"));

        // A swipe of +100 is expected to be too short to change the page.
        screen = Do("swipe 100", "wait 3", "show");
        Assert.Contains("TextTitle: Coming Soon", screen);
        screen = Do("click Canvas/ViewMainMenu/ButtonLeft", "wait 1", "show");
        Assert.Contains("TextLevelPercent: 40%", screen);
        Assert.Contains("TextDiamondCount: 5/12", screen);
        Assert.Contains("sounds: Level_ColdSea", screen);
    }

    [Fact]
    public void GoSpendsACrystalAndFadesIntoTheLevelAndWithoutOneGetCrystalOpensTheShop()
    {
        Do("click Canvas/ViewMainMenu/ButtonGo");
        Assert.Equal(14, GamePlayerProfile.CrystalCount);
        Assert.Equal("Main Menu", Engine.SceneName);
        Do("wait 1");
        Assert.Equal("Level_Spring", Engine.SceneName);

        Do("key escape", "wait 1");
        // With no crystals Go is hidden and the counter shows 0/15 in red.
        GamePlayerProfile.CrystalCount = 0;
        Do("wait 0.1");
        Assert.False(Active("Canvas/ViewMainMenu/ButtonGo"));
        Assert.Equal("0/15 (red)", Line("Canvas/ViewMainMenu/ButtonAddCrystal/Text"));
        Do("click Canvas/ViewMainMenu/ButtonGetCrystal");
        Assert.True(Active("Canvas/ViewCrystalShop"));
    }

    [Fact]
    public void CrystalsGrowBackOneEveryTwoMinutesUpToFifteen()
    {
        Do("click Canvas/ViewMainMenu/ButtonGo", "wait 2", "key escape", "wait 1");
        Assert.Equal("14/15", Line("Canvas/ViewMainMenu/ButtonAddCrystal/Text"));
        // At 60 s the fill is half of one 120 s refill; after 121 s in all, the 15th crystal is
        // back.
        Do("wait 60");
        Assert.Equal(0.5f, GameObject.Find("Canvas/ViewMainMenu/ButtonAddCrystal/ImageProgress").GetComponent<Image>().fillAmount, 1);
        Do("wait 61");
        Assert.Equal("15/15", Line("Canvas/ViewMainMenu/ButtonAddCrystal/Text"));

        // From 12, 241 s gives two refills (14) and 240 s more gives the 15th; 481 s would be four
        // refills, so 15 shows the cap.
        GamePlayerProfile.CrystalCount = 12;
        Do("wait 241");
        Assert.Equal(14, GamePlayerProfile.CrystalCount);
        Do("wait 240");
        Assert.Equal(15, GamePlayerProfile.CrystalCount);
    }

    [Fact]
    public void TheHelpTipShowsOnTheFirstStartOnly()
    {
        Assert.True(Active("Canvas/HelpTip"));
        Do("click Canvas/HelpTip/ButtonClose");
        Assert.False(Active("Canvas/HelpTip"));

        // Restart keeps the same PlayerPrefs file, so the record that the tip was seen carries
        // over.
        Restart();
        Assert.False(Active("Canvas/HelpTip"));
    }
}
