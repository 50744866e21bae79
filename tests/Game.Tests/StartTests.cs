/*
 * Checks startup: the loading object is gone, the persistent managers survive into the main menu,
 * and the Spring title and Level_Spring sound are active.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void LoadingKeepsTheManagersAndOpensTheMainMenu()
    {
        string screen = Do("show");

        Assert.Contains("scene: Main Menu", screen);
        foreach (string kept in new[] { "AudioManager", "LeanLocalization", "LeanLocalizationLoaders", "StoreManager", "AdsManager" })
        {
            Assert.NotNull(GameObject.Find(kept));
        }
        Assert.Null(GameObject.Find("Loading"));
        Assert.Equal("Spring", Line("Canvas/ViewMainMenu/TextTitle"));
        Assert.Contains("sounds: Level_Spring", screen);
    }
}
