/*
 * Plays each level job from the main menu through Host commands and checks the result in the
 * screen lines, the live scene objects and the static profile and manager state. Most tests are
 * theories run once for Level_Spring and once for Level_ColdSea. Each starts from GameTest's fresh
 * statics with the random seed fixed at 7. The commands in one Do call run in order. Later checks
 * rely on earlier steps having left the player standing or a game-over or revive view open.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// the level jobs, each in Spring and in Cold Sea (two level managers)
/// </summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Counts live objects that carry a StepManager: the tests expect 1 at the start and 2 after
    /// the first good landing.
    /// </summary>
    static int Steps
    {
        get { return Engine.SceneObjects.Count(go => go.GetComponent<StepManager>() != null); }
    }

    /// <summary>
    /// Read afresh on each call, so a loop condition that compares against it sees the player's
    /// latest position.
    /// </summary>
    static float PlayerX
    {
        get { return PlayerManager.Instance.transform.position.x; }
    }

    [Theory, InlineData("Level_Spring"), InlineData("Level_ColdSea")]
    public void HoldingChargesAJumpAndLandingMakesTheNextStep(string level)
    {
        OpenLevel(level);
        Assert.Equal("0.0%", Line("Canvas/ProgressText"));

        Do("press 1");
        Assert.Equal(PlayerState.Jump, Player);
        // Compared to two decimals: about one second of charging is expected to fill the energy
        // slider to 0.3.
        Assert.Equal(0.3f, GameObject.Find("EnergyInstrument(Clone)/Slider").GetComponent<Slider>().value, 2);
        Do("land");

        Assert.Equal(PlayerState.Idle, Player);
        Assert.NotEqual("0.0%", Line("Canvas/ProgressText"));
        Assert.Equal(2, Steps);
        // After a landing, the camera's target is expected to sit exactly 10 behind the player on
        // x.
        Assert.Equal(PlayerX - 10f, Camera.main.GetComponent<CameraMove>().TargetPosition.x);
    }

    [Theory, InlineData("Level_Spring"), InlineData("Level_ColdSea")]
    public void JumpRules(string level)
    {
        OpenLevel(level);
        // A press of 0.1 is expected to be too short to start a jump.
        Do("press 0.1");
        Assert.Equal(PlayerState.Idle, Player);

        // A land 0 is expected to add no step and no progress, so only the first step is left.
        Do("press 1", "land 0");
        Assert.Equal(1, Steps);
        Assert.Equal("0.0%", Line("Canvas/ProgressText"));

        // Six more landings leave only 4 step objects, where 7 would exist if none were taken
        // away, so older steps are expected to go as new ones come.
        for (int i = 0; i < 6; i++)
        {
            Do("press 1", "land");
        }
        Assert.Equal(4, Steps);
    }

    [Theory, InlineData("Level_Spring"), InlineData("Level_ColdSea")]
    public void DiamondsCountAndANewRecordPaysCoins(string level)
    {
        OpenLevel(level);
        while (!Engine.SceneObjects.Any(go => go.name == "Diamond(Clone)" && go.transform.position.x > PlayerX))
        {
            Do("press 1", "land");
        }
        // The diamond is touched mid-jump, and the fall then ends the run on the game-over view.
        Do("press 1", "touch Diamond", "land", "fall");

        Assert.True(Active("Canvas/ViewGameOver"));
        // One of the level's 12 diamonds is a new record worth 25 coins, taking the starting 100
        // coins to 125.
        Assert.Equal("1/12", Line("Canvas/ViewGameOver/TextDiamondNum"));
        Assert.Equal("+25", Line("Canvas/ViewGameOver/TextCoinNum"));
        Assert.Equal(125, GamePlayerProfile.CoinsCount);
        Assert.True(Active("Canvas/ViewGameOver/SliderProgress/NewRecordFlag"));

        // A second run that takes no diamond is no new record, so it pays +0 and hides the flag.
        Do("click Canvas/ViewGameOver/ButtonRestart", "wait 1", "land", "fall");
        Assert.Equal("+0", Line("Canvas/ViewGameOver/TextCoinNum"));
        Assert.False(Active("Canvas/ViewGameOver/SliderProgress/NewRecordFlag"));
    }

    [Theory, InlineData("Level_Spring"), InlineData("Level_ColdSea")]
    public void FailingBeforeACheckpointIsGameOverAndAfterOneOffersARevive(string level)
    {
        OpenLevel(level);
        // The run ends on the third land command, which takes -1; no checkpoint has been reached
        // yet, so the state is GameOver rather than a revive.
        Do("press 1", "land", "press 1", "land", "land -1");
        Assert.True(Active("Canvas/ViewGameOver"));
        Assert.Equal(GameState.GameOver, GameManager.Instance.State);

        Do("click Canvas/ViewGameOver/ButtonRestart", "wait 1", "land");
        ReachCheckpoint();
        // One checkpoint is expected to put progress at 25.0%.
        Assert.Equal("25.0%", Line("Canvas/ProgressText"));
        Do("press 1");
        // Lifting the player to y = 21 mid-jump and letting 0.1 s pass is expected to count as a
        // failure; after a checkpoint this opens the revive view, whose title names the 75% left
        // of 100 - 25.
        Vector3 high = PlayerManager.Instance.transform.position;
        high.y = 21f;
        PlayerManager.Instance.transform.position = high;
        Do("wait 0.1");

        Assert.True(Active("Canvas/ViewWaitToRevive"));
        Assert.Equal("Only 75% to go!", Line("Canvas/ViewWaitToRevive/Panel/TextTitle"));
        Assert.Equal(GameState.WaitForRevive, GameManager.Instance.State);
    }

    [Theory, InlineData("Level_Spring"), InlineData("Level_ColdSea")]
    public void TouchingASpikeweedWhileJumpingFails(string level)
    {
        OpenLevel(level);
        // Spring gets three extra jumps before the search starts; Cold Sea searches at once.
        if (level == "Level_Spring")
        {
            Do("press 1", "land 2", "press 1", "land 2", "press 1", "land 2");
        }
        while (!Engine.SceneObjects.Any(go => go.name == "Spikeweed" && go.transform.position.x > PlayerX))
        {
            Do("press 1", "land");
        }
        // Here the spikeweed is touched after landing, not mid-jump, and the game is expected to
        // keep Running.
        Do("press 1", "land", "touch Spikeweed");
        Assert.Equal(GameState.Running, GameManager.Instance.State);

        Do("press 1", "land", "wait 0.1");
        while (!Engine.SceneObjects.Any(go => go.name == "Spikeweed" && go.transform.position.x > PlayerX))
        {
            Do("press 1", "land");
        }
        // This time the touch comes between press and land, while jumping, and the game must leave
        // Running.
        Do("press 1", "touch Spikeweed");
        Assert.NotEqual(GameState.Running, GameManager.Instance.State);
    }

    [Theory, InlineData("Level_Spring"), InlineData("Level_ColdSea")]
    public void ReviveResumesOnTheCheckpointWithItsRecord(string level)
    {
        OpenLevel(level);
        ReachCheckpoint();
        // The player's x after taking the crown is kept to check where the revive puts the player
        // back.
        float mileStoneX = PlayerX;
        // The free revive spends a crystal: 15 at start, minus 1 for Go and 1 for the revive,
        // gives 13.
        Do("press 1", "land", "fall", "click Canvas/ViewWaitToRevive/Panel/PanelButtons/ButtonReviveFree");

        Assert.Equal(13, GamePlayerProfile.CrystalCount);
        // A revived player stays in Nothing until the next land turns it to Idle.
        Assert.Equal(PlayerState.Nothing, Player);
        Assert.Equal(mileStoneX, PlayerX);
        Assert.Equal("25.0%", Line("Canvas/ProgressText"));
        // The crown already taken at this checkpoint must not be placed there again.
        Assert.DoesNotContain(Engine.SceneObjects, go => go.name == "Crown(Clone)" && go.transform.position.x == mileStoneX);
        Do("land");
        Assert.Equal(PlayerState.Idle, Player);

        // Closing the revive view turns the run into game over, and the progress shown keeps at
        // least the checkpoint's 25%.
        Do("press 1", "land", "fall", "click Canvas/ViewWaitToRevive/ButtonClose");
        Assert.True(Active("Canvas/ViewGameOver"));
        Assert.True(int.Parse(Line("Canvas/ViewGameOver/SliderProgress/TextProgress").TrimEnd('%')) >= 25);
    }

    [Theory, InlineData("Level_Spring"), InlineData("Level_ColdSea")]
    public void EveryFewFailuresTheReviveOffersCoinsOrARewardVideo(string level)
    {
        OpenLevel(level);
        ReachCheckpoint();
        // For ShowReviveAdsPeriod falls in a row only the free revive is offered; the next fall is
        // expected to mark the free button with the ad image and show a coin revive.
        for (int i = 0; i < GamePlayerProfile.ShowReviveAdsPeriod; i++)
        {
            Do("fall");
            Assert.False(Active("Canvas/ViewWaitToRevive/Panel/PanelButtons/ButtonReviveCoin"));
            Do("click Canvas/ViewWaitToRevive/Panel/PanelButtons/ButtonReviveFree", "land");
        }
        Do("fall");
        Assert.True(Active("Canvas/ViewWaitToRevive/Panel/PanelButtons/ButtonReviveFree/ImageAds"));
        // The coin revive takes the coins from 100 to 0.
        Do("click Canvas/ViewWaitToRevive/Panel/PanelButtons/ButtonReviveCoin", "land");
        Assert.Equal(0, GamePlayerProfile.CoinsCount);
        Assert.Equal(PlayerState.Idle, Player);

        // With 0 coins, the next period ends with the ad mark shown but no coin button.
        for (int i = 0; i < GamePlayerProfile.ShowReviveAdsPeriod; i++)
        {
            Do("fall", "click Canvas/ViewWaitToRevive/Panel/PanelButtons/ButtonReviveFree", "land");
        }
        Do("fall");
        Assert.True(Active("Canvas/ViewWaitToRevive/Panel/PanelButtons/ButtonReviveFree/ImageAds"));
        Assert.False(Active("Canvas/ViewWaitToRevive/Panel/PanelButtons/ButtonReviveCoin"));
        Do("click Canvas/ViewWaitToRevive/Panel/PanelButtons/ButtonReviveFree", "land");
        Assert.False(Active("Canvas/ViewWaitToRevive"));
        Assert.Equal(PlayerState.Idle, Player);
        // Starting from 14 after Go, each of the 2 × ShowReviveAdsPeriod free revives, the coin
        // revive and the last ad revive costs one crystal; a period of 3 would leave 14 - 6 - 2 =
        // 6.
        Assert.Equal(14 - 2 * GamePlayerProfile.ShowReviveAdsPeriod - 2, GamePlayerProfile.CrystalCount);
    }

    [Theory, InlineData("Level_Spring"), InlineData("Level_ColdSea")]
    public void GameOverRestartsForACrystalOrGoesHome(string level)
    {
        OpenLevel(level);
        Do("press 1", "land", "fall");
        Assert.True(Active("Canvas/ViewGameOver/ButtonRestart"));

        // A restart from game over costs a crystal (14 to 13), sets progress back to 0.0% and puts
        // the player at x = 0.
        Do("click Canvas/ViewGameOver/ButtonRestart", "wait 1");
        Assert.Equal(13, GamePlayerProfile.CrystalCount);
        Assert.False(Active("Canvas/ViewGameOver"));
        Assert.Equal("0.0%", Line("Canvas/ProgressText"));
        Assert.Equal(0f, PlayerX);
        Do("land", "fall", "click Canvas/ViewGameOver/ButtonHome", "wait 1");
        Assert.Equal("Main Menu", Engine.SceneName);
    }

    [Theory, InlineData("Level_Spring"), InlineData("Level_ColdSea")]
    public void ReachingTheDestinationWinsCrownsAndCoins(string level)
    {
        OpenLevel(level);
        // Two checkpoints give the first two crowns; the third is not taken, which is why the win
        // shows 2/3 below.
        ReachCheckpoint();
        ReachCheckpoint();
        Do("press 1", "land 2");
        // the player comes down on the destination a little before its centre
        Do("press 1");
        GameObject destination = GameObject.FindGameObjectsWithTag("Destination")[0];
        PlayerManager.Instance.transform.position = destination.transform.position + new Vector3(-0.5f, 1f, 0f);
        // SendMessage calls the player's OnCollisionEnter handlers with the destination, so the
        // landing is detected without a physics step.
        PlayerManager.Instance.gameObject.SendMessage("OnCollisionEnter", new Collision(destination));
        Do("wait 0.2");

        Assert.True(Active("Canvas/ViewGameWin"));
        Assert.Equal("100%", Line("Canvas/ViewGameWin/SliderProgress/TextProgress"));
        // Two of three crowns: the second crown image is lit and the third stays gray.
        Assert.Equal("2/3", Line("Canvas/ViewGameWin/TextCrownNum"));
        Assert.True(Active("Canvas/ViewGameWin/RawImage (2)/Crown2"));
        Assert.True(Active("Canvas/ViewGameWin/RawImage (2)/GrayCrown3"));
        // The win pays 300, taking coins from 100 to 400, while the on-screen counter starts below
        // 400 and counts up to it within 6 seconds.
        Assert.Equal("+300", Line("Canvas/ViewGameWin/TextCoinNum"));
        Assert.Equal(400, GamePlayerProfile.CoinsCount);
        Assert.True(int.Parse(Line("Canvas/ViewGameWin/ButtonAddCoin/Text")) < 400);
        Do("wait 6");
        Assert.Equal("400", Line("Canvas/ViewGameWin/ButtonAddCoin/Text"));

        Do("click Canvas/ViewGameWin/ButtonNext", "wait 2");
        Assert.Equal("Main Menu", Engine.SceneName);
        // Winning stores 100% and 2 crowns in the level's slot (0 Spring, 1 Cold Sea), and the
        // menu then shows the next page: Cold Sea after Spring, Coming Soon after Cold Sea.
        Assert.Equal(100, GamePlayerProfile.LevelProgress[level == "Level_Spring" ? 0 : 1]);
        Assert.Equal(level == "Level_Spring" ? "Cold Sea" : "Coming Soon", Line("Canvas/ViewMainMenu/TextTitle"));
        Assert.Equal("2/3", level == "Level_Spring" ? GamePlayerProfile.LevelCrownCollectCount[0] + "/3" : GamePlayerProfile.LevelCrownCollectCount[1] + "/3");
    }

    [Theory, InlineData("Level_Spring"), InlineData("Level_ColdSea")]
    public void EscapeReturnsToTheMainMenu(string level)
    {
        OpenLevel(level);
        Do("key escape", "wait 1");
        Assert.Equal("Main Menu", Engine.SceneName);
    }

    [Fact]
    public void ColdSeaSnowsAndFogsBySegmentAndShowsAnInterstitialEveryFewRestarts()
    {
        OpenLevel("Level_ColdSea");
        // Cold Sea starts with no snow and fog at 0.0001; the first press 1, land 2 jump turns the
        // snow on with fog at 0.001, and the next raises the fog to 0.003.
        Assert.False(Active("LevelManager/SnowFX"));
        Assert.Equal(0.0001f, RenderSettings.fogDensity);
        Do("press 1", "land 2");
        Assert.True(Active("LevelManager/SnowFX"));
        Assert.Equal(0.001f, RenderSettings.fogDensity);
        Do("press 1", "land 2");
        Assert.Equal(0.003f, RenderSettings.fogDensity);

        // For the first ShowInterAdsPeriod restarts the interstitial is expected to stay ready;
        // after the next restart it is no longer ready.
        for (int restart = 1; restart <= GamePlayerProfile.ShowInterAdsPeriod; restart++)
        {
            Do("fall", "click Canvas/ViewGameOver/ButtonRestart", "wait 1", "land");
            Assert.True(AdsManager.Instance.InterstitialIsReady());
        }
        Do("fall", "click Canvas/ViewGameOver/ButtonRestart", "wait 1");
        Assert.False(AdsManager.Instance.InterstitialIsReady());
    }
}
