/*
 * Runs one level of a hopping game along the +x axis. It lays out four milestones, adds steps one
 * at a time ahead of the player, and moves leaves, islands and water glow effects forward in two
 * alternating groups as the player advances. ChangeSteps is called on every landing: it records
 * the jump, keeps the last two Steps entries as the current and next step, and calls the
 * decoration setups. CollectCrown saves a checkpoint snapshot, and GameOver and the revive
 * handlers use it to either restore play at that milestone or rebuild the whole course through
 * ResetGame. Results are written to GamePlayerProfile through LevelRecord and shown in the win,
 * game-over and revive views that Start wires up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelColdSeaManager : MonoBehaviour, ILevelManager
{
    /// <summary>
    /// Length along x covered by each of the two water glow effects; SetupWaterBrightFxs leapfrogs
    /// one of them forward by twice this, 1000, so together they cover a moving 1000-unit band.
    /// </summary>
    static float WaterBrightFXLong = 500;
    /// <summary>
    /// Milestones sit at start.x + 300, 600, 900 and 1200, so reaching each milestone is worth 25%
    /// of progress.
    /// </summary>
    static float MileStoneDistance = 300;
    static int MileStoneCount = 4;
    /// <summary>
    /// Total course length, 300 * 4 = 1200, used by UpdateLevelUI as the divisor for progress.
    /// </summary>
    static float LevelDistance = MileStoneDistance * MileStoneCount;

    /// <summary>
    /// Diamonds per segment; CreateStep places them when a step passes 75, 150 and 225 units beyond
    /// the stored checkpoint position, that is 300 * k / 4.
    /// </summary>
    static int SegmentDiamondNum = 3;

    /// <summary>
    /// Leaves fill a band 150 long in x and 100 wide in z centered on the path; LeafAvoidDistance
    /// leaves a strip of ±2 around the path's z empty.
    /// </summary>
    static float LeafDistributeWidth = 100;
    static float LeafDistributeLong = 150;
    /// <summary>
    /// These are attempt counts: leaves that would land in the avoided strip are skipped, so fewer
    /// may be created.
    /// </summary>
    static int LeafDistributeCount = 10;
    static int LeafDistributeCount2 = 15;
    static float LeafAvoidDistance = 2;

    /// <summary>
    /// Island rows run 500 in x, with one island roughly every 100 units, jittered by up to ±5, at
    /// z between 100 and 300 on one side of the path.
    /// </summary>
    static float IslandDistributeWidth = 200;
    static float IslandDistributeLong = 500;
    static float IslandStepLength = 100;
    static float IslandStepLengthVoice = 10;
    static float IslandMinDistance = 100;

    /// <summary>
    /// Clouds are placed once in Start: 6 segments of 1000 starting at x = -500, with 3 clouds
    /// each, at y 50 to 200 and z 300 to 600. They are never moved or recreated.
    /// </summary>
    static float CloudMinZ = 300;
    static float CloudMinY = 50;
    static float CloudMinX = -500;
    static float CloudDistributeWidth = 300;
    static float CloudDistributeLong = 1000;
    static float CloudDistributeHeight = 150;
    static int CloudDistributeSegments = 6;
    static int CloudDistributeCount = 3;

    public GameObject StepObj;
    public List<GameObject> MileStoneObjs;
    public GameObject UpDownStepObj;
    public GameObject SwingStepObj;
    public GameObject SpikeweedStepObj;
    public GameObject LeafObj;
    public GameObject Leaf2Obj;
    public GameObject[] IslandObjs;
    public GameObject CloudObj;
    public GameObject CrownObj;
    public GameObject DiamondObj;
    public Transform StartPoint;
    public GameState state;

    public LevelProgressBar ProgressBar;
    public Text ProgressText;

    public GameObject ViewGameOver;
    GameObject ViewWaitToRevive;
    GameObject ViewGameWin;

    public GameObject CanvasFadeEffect;

    /// <summary>
    /// Overwritten with 12 by SetGameSegmentPara; the value 8 only applies to the first CreateStep
    /// in Start, which runs before SetGameSegmentPara.
    /// </summary>
    private float StepDistanceAverage = 8;
    /// <summary>
    /// New steps are instantiated at this y and given their real height through
    /// StepManager.NewPosition.
    /// </summary>
    private float StepBirthHeight = -4;
    private ParticleSystem snowFX;

    /// <summary>
    /// Exactly two elements are expected, indexed 0 and 1 directly in ResetGame and
    /// RestoreGameInCheckpoint.
    /// </summary>
    public ParticleSystem[] WaterBrightFXs;

    /// <summary>
    /// Index of the glow effect that lies ahead of the player; SetupWaterBrightFxs flips it between
    /// 0 and 1.
    /// </summary>
    private int currentWaterBrightFXIndex;

    /// <summary>
    /// Two groups used in turn: new leaves go into currentLeafGroupIndex, and the other group is
    /// destroyed just before the index flips onto it.
    /// </summary>
    List<GameObject>[] leafGroups = new List<GameObject>[2];
    private int currentLeafGroupIndex;
    /// <summary>
    /// The x of this point marks where the latest leaf band starts; SetupLeaves moves it forward by
    /// 150 at a time.
    /// </summary>
    private Vector3 LastLeavesCreatePoint;

    /// <summary>
    /// Same two-group scheme as leafGroups, applied to island rows.
    /// </summary>
    List<GameObject>[] islandGroups = new List<GameObject>[2];
    private int currentIslandGroupIndex;
    private Vector3 LastIslandsCreatePoint;

    /// <summary>
    /// The Voice values are the full width of the random spread around each average: a value is
    /// average - voice/2 + random * voice.
    /// </summary>
    private float StepDistanceVoice;
    private float StepHeightAverage;
    private float StepHeightVoice;
    private bool haveUpDownStep;
    private float upDownStepChance;
    private bool haveSwingStep;
    private float swingStepChance;
    private bool haveSpikeweedStep;
    private float spikeweedStepChance;


    private float StartPositionX;
    private Vector3 StartPosition;
    /// <summary>
    /// Entry i is milestone i. Entries before a restored checkpoint are null placeholders, and
    /// entries that RemoveOldStep has destroyed compare equal to null.
    /// </summary>
    List<GameObject> MileStones = new List<GameObject>();
    /// <summary>
    /// Ordered oldest to newest; the last entry is NextStep and the one before it is CurrentStep.
    /// It may also hold the start point and milestones, which have no StepManager.
    /// </summary>
    List<GameObject> Steps = new List<GameObject>();
    private GameObject CurrentStep;
    private GameObject NextStep;
    private GameObject player;
    /// <summary>
    /// Index of the next milestone that has not yet been appended to Steps. CreateStep reads
    /// MileStones at this index, and SetGameSegmentPara picks snow and fog by it.
    /// </summary>
    private int NextMileStoneIndex;
    /// <summary>
    /// Whole percent from 0 to 100 that is shown in the UI and saved as the best progress.
    /// </summary>
    private int LevelProgressInt;
    private LevelRecord levelRecord;
    /// <summary>
    /// Number of diamonds already placed in the current segment; SetGameSegmentPara resets it to 0.
    /// </summary>
    private int diamondCounter;

    /// <summary>
    /// A MileStoneIndex of -1 means no crown has been collected since the start or the last reset.
    /// </summary>
    private LevelSnapshoot checkpointSnapshoot;
    /// <summary>
    /// One slot per crown checkpoint, 0 to 2. Reviving at a checkpoint sets its slot to -1, and on
    /// a win the sum of all slots is added to the crown count, so each checkpoint used costs one
    /// crown at most once.
    /// </summary>
    private int[] crownConsumeRecord = new int[3];

    /// <summary>
    /// Countdowns until the next interstitial or revive ad; both start at the profile's period and
    /// reset to it when an ad is shown.
    /// </summary>
    private int ShowInterAdsPeriodCounter;
    private int ShowReviveAdsPeriodCounter;

    // ILevelMananger
    public GameState State
    {
        get { return state; }
        set { state = value; }
    }

    public void Awake()
    {
        // Runs Unity's scaled time, and therefore physics and animation, at double speed for the
        // whole level.
        Time.timeScale = 2;

        leafGroups[0] = new List<GameObject>();
        leafGroups[1] = new List<GameObject>();
        currentLeafGroupIndex = 0;

        islandGroups[0] = new List<GameObject>();
        islandGroups[1] = new List<GameObject>();
        currentIslandGroupIndex = 0;

        currentWaterBrightFXIndex = 0;
    }

    /// <summary>
    /// Music is keyed by the current level name from the profile, both here and in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        AudioManager.PlayLevelMusic(GamePlayerProfile.CurrentLevelName);
    }

    private void OnDisable()
    {
        AudioManager.StopLevelMusic(GamePlayerProfile.CurrentLevelName);

        // Removes the listeners that Start added. ViewWaitToRevive and ViewGameWin are only
        // assigned in Start, so they can still be null here.
        if (ViewGameOver != null)
        {
            ViewGameOver.GetComponent<ViewGameOverManager>().OnHome.RemoveListener(ViewGameOverOnHome);
            ViewGameOver.GetComponent<ViewGameOverManager>().OnRestart.RemoveListener(ViewGameOverOnRestart);
        }

        if (ViewGameWin != null)
        {
            ViewGameWin.GetComponent<ViewGameWinManager>().OnHome.RemoveListener(ViewGameWinOnHome);
            ViewGameWin.GetComponent<ViewGameWinManager>().OnNext.RemoveListener(ViewGameWinOnNext);
        }

        if (ViewWaitToRevive != null)
        {
            ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnFreeReviveEvent.RemoveListener(ViewReviveFreeRevive);
            ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnCoinReviveEvent.RemoveListener(ViewReviveCoinRevive);
            ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnGameOverEvent.RemoveListener(ShowViewGameOver);
            ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnRewardReviveEvent.RemoveListener(ViewReviveRewardRevive);

        }
    }

    void SetMainCameraRotation()
    {
        // Sets both the live rotation and CameraMove's target so the two stay in step.
        Camera.main.transform.rotation = Quaternion.Euler(5, 45, 0.5f);
        Camera.main.GetComponent<CameraMove>().TargetRotation = new Vector3(5, 45, 0.5f);
    }

    void Start()
    {
        // Registers this instance with GameManager as the active level manager.
        GameManager.SetLevelManager(this);

        LevelProgressInt = 0;
        levelRecord.IsNewRecord = false;
        levelRecord.AddCoinNum = 0;
        levelRecord.CrownCollectionNum = 0;
        levelRecord.DiamondCollectionNum = 0;

        SetMainCameraRotation();

        crownConsumeRecord[0] = crownConsumeRecord[1] = crownConsumeRecord[2] = 0;

        // CreateMileStones has to run before CreateStep, because CreateStep measures the distance
        // to MileStones[NextMileStoneIndex].
        StartPosition = StartPoint.position;
        StartPositionX = StartPoint.position.x;
        CreateMileStones(StartPoint.position);
        // The start point becomes the first step and CreateStep appends one more, so CurrentStep
        // is the start point and NextStep is the new step. Since SetGameSegmentPara has not run
        // yet, this first step uses distance 8 with no spread, height 0 and the plain step type.
        Steps.Add(StartPoint.gameObject);
        CreateStep();
        CurrentStep = Steps[Steps.Count - 2];
        NextStep = Steps[Steps.Count - 1];

        CreateLeaves(StartPoint.position);
        LastLeavesCreatePoint = StartPoint.position;
        CreateIslands(StartPoint.position);
        LastIslandsCreatePoint = StartPoint.position;
        CreateClouds();

        // snowFX has to be assigned before SetGameSegmentPara below, which turns it on or off.
        snowFX = transform.Find("SnowFX").GetComponent<ParticleSystem>();
        snowFX.gameObject.SetActive(false);
        RenderSettings.fogDensity = 0.0001f;

        NextMileStoneIndex = 0;
        levelRecord.JumpingCount = 0;
        levelRecord.PlayerPosition = StartPoint.position;
        SetGameSegmentPara();

        // -1 means no checkpoint, so a death now goes straight to the game-over view.
        checkpointSnapshoot.MileStoneIndex = -1;
        checkpointSnapshoot.MileStonePosition = StartPoint.position;

        // GameObject.Find only returns active objects, so these views must be active in the scene
        // when the level starts; they are looked up here and then hidden.
        GameObject.Find("Canvas/ViewCoinShop").SetActive(false);
        GameObject.Find("Canvas/ViewCrystalShop").SetActive(false);
        ViewWaitToRevive = GameObject.Find("Canvas/ViewWaitToRevive");
        ViewWaitToRevive.SetActive(false);
        ViewGameWin = GameObject.Find("Canvas/ViewGameWin");
        ViewGameWin.SetActive(false);
        ViewGameOver.SetActive(false);

        ProgressText.text = "0.0%";
        // The bar starts from the stored best progress for this level, and UpdateLevelUI later
        // supplies the new value.
        ProgressBar.OldProgressValue = GamePlayerProfile.LevelProgress[GamePlayerProfile.CurrentLevelIndex];

        ShowInterAdsPeriodCounter = GamePlayerProfile.ShowInterAdsPeriod;
        ShowReviveAdsPeriodCounter = GamePlayerProfile.ShowReviveAdsPeriod;


        if (ViewGameOver != null)
        {
            ViewGameOver.GetComponent<ViewGameOverManager>().OnHome.AddListener(ViewGameOverOnHome);
            ViewGameOver.GetComponent<ViewGameOverManager>().OnRestart.AddListener(ViewGameOverOnRestart);
        }

        if (ViewGameWin != null)
        {
            ViewGameWin.GetComponent<ViewGameWinManager>().OnHome.AddListener(ViewGameWinOnHome);
            ViewGameWin.GetComponent<ViewGameWinManager>().OnNext.AddListener(ViewGameWinOnNext);
        }

        if (ViewWaitToRevive != null)
        {
            ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnFreeReviveEvent.AddListener(ViewReviveFreeRevive);
            ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnCoinReviveEvent.AddListener(ViewReviveCoinRevive);
            ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnGameOverEvent.AddListener(ShowViewGameOver);
            ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnRewardReviveEvent.AddListener(ViewReviveRewardRevive);

        }

        // Until this point ChangeSteps ignores landings.
        State = GameState.Running;
    }


    // ILevelMananger
    public void GameWin()
    {
        AudioManager.PlayAudioWin();
        State = GameState.GameWin;
        // Stops the player's rigidbody where it is.
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.GetComponent<Rigidbody>().Sleep();
        // State is set to GameWin before this call, so UpdateLevelUI forces progress to 100 before
        // LevelRecord saves it.
        UpdateLevelUI();
        LevelRecord(true);
        ShowViewGameWin();
    }

    // ILevelMananger
    public void GameOver()
    {
        State = GameState.WaitForRevive;
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.GetComponent<Rigidbody>().Sleep();
        // A revive is offered only while the saved checkpoint is 0, 1 or 2. With no crown
        // collected (-1), the game-over view is shown at once.
        if (checkpointSnapshoot.MileStoneIndex <= -1 || checkpointSnapshoot.MileStoneIndex >= 3)
        {
            ShowViewGameOver();
        }
        else
        {
            ShowViewRevive();
        }
    }

    public void ShowViewGameOver()
    {
        State = GameState.GameOver;
        // Saves the result as a loss, so crowns are not counted toward the profile.
        LevelRecord(false);
        ViewGameOver.SetActive(true);
        ViewGameOver.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        ViewGameOverManager viewGameOverManager = ViewGameOver.GetComponent<ViewGameOverManager>();
        viewGameOverManager.SetTitle(GamePlayerProfile.CurrentLevelTitle);
        viewGameOverManager.SetProgress(LevelProgressInt);
        viewGameOverManager.SetNewRecordFlag(levelRecord.IsNewRecord);
        viewGameOverManager.SetCoinAddNum(levelRecord.AddCoinNum);
        // The crown count in the game-over view is always shown as 0.
        viewGameOverManager.SetCrownNum(0);
        viewGameOverManager.SetDiamondNum(levelRecord.DiamondCollectionNum);
    }

    private void ShowViewRevive()
    {
        // Reward ads are never offered with NoAds set; otherwise IsTimeShowReviveAds decides, and
        // that call also counts down its period.
        bool showRewardAds;
        if (GamePlayerProfile.NoAds)
        {
            showRewardAds = false;
        }
        else
        {
            showRewardAds = IsTimeShowReviveAds();
        }

        ViewWaitToRevive.SetActive(true);
        ViewWaitToRevive.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        ViewWaitToReviveManager viewWaitToReviveManager = ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>();
        viewWaitToReviveManager.SetShowRewardAds(showRewardAds);
        // The localized title is formatted with the remaining percentage; for example, at 50%
        // progress it receives 50.
        string title = string.Format(Lean.Localization.LeanLocalization.GetTranslationText("GameUI_ReviveTitle"), 100 - LevelProgressInt);
        viewWaitToReviveManager.SetTitle(title);
    }

    public void ViewReviveFreeRevive()
    {
        // Free revive may show an interstitial, subject to the countdown, and takes one crystal
        // without checking the balance, unlike the other two revive paths.
        ShowInterstitialAds();
        GamePlayerProfile.CrystalCount--;
        GamePlayerProfile.Save();
        // Falls back to a full reset when no valid checkpoint exists; otherwise the course is
        // rebuilt from the saved milestone.
        if (checkpointSnapshoot.MileStoneIndex <= -1 || checkpointSnapshoot.MileStoneIndex >= 3)
        {
            ResetGame();
        }
        else
        {
            RestoreGameInCheckpoint(checkpointSnapshoot);
        }
        // Forces a collection after the many objects destroyed by the reset or restore.
        GC.Collect();
    }

    public void ViewReviveRewardRevive()
    {
        // A crystal is taken only when there is one; the rest matches the free revive path.
        if (GamePlayerProfile.CrystalCount > 0)
        {
            GamePlayerProfile.CrystalCount--;
        }
        GamePlayerProfile.Save();
        if (checkpointSnapshoot.MileStoneIndex <= -1 || checkpointSnapshoot.MileStoneIndex >= 3)
        {
            ResetGame();
        }
        else
        {
            RestoreGameInCheckpoint(checkpointSnapshoot);
        }
        GC.Collect();
    }

    public void ViewReviveCoinRevive()
    {
        // Deducts the revive price in coins from the profile before saving.
        GamePlayerProfile.CoinsCount -= GamePlayerProfile.ReviveCoinPrice;
        if (GamePlayerProfile.CrystalCount > 0)
        {
            GamePlayerProfile.CrystalCount--;
        }
        GamePlayerProfile.Save();
        if (checkpointSnapshoot.MileStoneIndex <= -1 || checkpointSnapshoot.MileStoneIndex >= 3)
        {
            ResetGame();
        }
        else
        {
            RestoreGameInCheckpoint(checkpointSnapshoot);
        }
        GC.Collect();
    }

    public void ViewGameOverOnHome()
    {
        // Returns to the main menu by handing the scene name and the level's color to a new
        // FadeEffect instance.
        GameObject fadeEffect = Instantiate(CanvasFadeEffect);
        fadeEffect.GetComponent<FadeEffect>().SceneName = "Main Menu";
        fadeEffect.GetComponent<FadeEffect>().FadeColor = GamePlayerProfile.CurrentLevelColor;
        GC.Collect();
    }

    public void ViewGameOverOnRestart()
    {
        // Triggers the view's "Out" animation rather than hiding it directly, then charges one
        // crystal and resets the level.
        ViewGameOver.GetComponent<Animator>().SetTrigger("Out");
        ShowInterstitialAds();
        GC.Collect();
        GamePlayerProfile.CrystalCount--;
        GamePlayerProfile.Save();
        ResetGame();
    }

    void ShowViewGameWin()
    {
        ViewGameWin.SetActive(true);
        ViewGameWin.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        ViewGameWinManager viewGameWinManager = ViewGameWin.GetComponent<ViewGameWinManager>();
        viewGameWinManager.SetTitle(GamePlayerProfile.CurrentLevelTitle);
        viewGameWinManager.SetProgress(LevelProgressInt);
        viewGameWinManager.SetCoinAddNum(levelRecord.AddCoinNum);
        // Unlike the game-over view, the real crown count is shown, which already includes the
        // revive adjustments made by LevelRecord(true).
        viewGameWinManager.SetCrownNum(levelRecord.CrownCollectionNum);
        viewGameWinManager.SetDiamondNum(levelRecord.DiamondCollectionNum);
    }

    public void ViewGameWinOnHome()
    {
        GameObject fadeEffect = Instantiate(CanvasFadeEffect);
        fadeEffect.GetComponent<FadeEffect>().SceneName = "Main Menu";
        fadeEffect.GetComponent<FadeEffect>().FadeColor = GamePlayerProfile.CurrentLevelColor;
        GC.Collect();
    }

    public void ViewGameWinOnNext()
    {
        // Advances the profile's level index before going back to the main menu with a fade.
        GamePlayerProfile.CurrentLevelIndex++;
        GameObject fadeEffect = Instantiate(CanvasFadeEffect);
        fadeEffect.GetComponent<FadeEffect>().SceneName = "Main Menu";
        fadeEffect.GetComponent<FadeEffect>().FadeColor = GamePlayerProfile.CurrentLevelColor;
        GC.Collect();
    }

    private void ShowInterstitialAds()
    {
        if (GamePlayerProfile.NoAds)
        {
            return;
        }
        if (AdsManager.Instance != null)
        {
            // The counter drops by one on each call that shows no ad. With a period of 3 it goes
            // 3, 2, 1, 0, so the fourth call shows the ad if one is ready. If none is ready, the
            // counter keeps going below zero and an ad is shown as soon as one is ready.
            if (ShowInterAdsPeriodCounter <= 0 && AdsManager.Instance.InterstitialIsReady())
            {
                ShowInterAdsPeriodCounter = GamePlayerProfile.ShowInterAdsPeriod;
                AdsManager.Instance.ShowInterstitial();
            }
            else
            {
                AdsManager.Instance.PrepareInterstitial();
                ShowInterAdsPeriodCounter--;
            }
        }
    }

    /// <summary>
    /// Same countdown as interstitials but for revive ads, and a rewarded video is prepared on
    /// every call. Without an AdsManager it returns false and leaves the counter unchanged.
    /// </summary>
    private bool IsTimeShowReviveAds()
    {
        bool showReviveAds = false;
        if (AdsManager.Instance != null)
        {
            AdsManager.Instance.PrepareRewardBasedVideo();
            if (ShowReviveAdsPeriodCounter <= 0)
            {
                ShowReviveAdsPeriodCounter = GamePlayerProfile.ShowReviveAdsPeriod;
                showReviveAds = true;
            }
            else
            {
                ShowReviveAdsPeriodCounter--;
            }
        }
        return showReviveAds;
    }

    private void ResetGame()
    {
        // Clears everything earned in this run, including the checkpoint crown slots.
        levelRecord.AddCoinNum = 0;
        levelRecord.DiamondCollectionNum = 0;
        levelRecord.CrownCollectionNum = 0;
        levelRecord.JumpingCount = 0;
        levelRecord.LevelProgress = 0;
        levelRecord.IsNewRecord = false;
        levelRecord.PlayerPosition.x = StartPositionX;
        diamondCounter = 0;
        crownConsumeRecord[0] = crownConsumeRecord[1] = crownConsumeRecord[2] = 0;

        GameObject[] crowns = GameObject.FindGameObjectsWithTag("Crown");
        foreach (GameObject t in crowns)
        {
            Destroy(t);
        }

        // Milestones already destroyed by RemoveOldStep compare equal to null under Unity's
        // overloaded equality, so they are skipped.
        foreach (GameObject t in MileStones)
        {
            if (t != null)
            {
                Destroy(t);
            }
        }
        MileStones.Clear();

        CreateMileStones(StartPosition);
        // NextMileStoneIndex is reset before SetGameSegmentPara so the first segment's settings
        // apply: snow off and the lowest fog.
        NextMileStoneIndex = 0;
        SetGameSegmentPara();

        // The player is put back at the start x, 3 units up, with velocity cleared and the trail
        // disabled so it does not streak across the jump.
        Vector3 playerStartPosition = player.transform.position;
        playerStartPosition.y = 3;
        playerStartPosition.x = StartPositionX;
        player.transform.position = playerStartPosition;
        player.GetComponent<PlayerManager>().State = PlayerState.Nothing;
        player.GetComponent<Rigidbody>().WakeUp();
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.GetComponent<TrailRenderer>().enabled = false;

        Camera camera = Camera.main;
        Vector3 cameraInitialPosition = camera.transform.position;
        // The camera follows 10 units behind the player in x, and its target is set to the same
        // place so it does not glide back.
        cameraInitialPosition.x = player.transform.position.x - 10;
        camera.transform.position = cameraInitialPosition;
        camera.GetComponent<CameraMove>().TargetPosition = cameraInitialPosition;

        SetMainCameraRotation();

        GameObject[] diamonds = GameObject.FindGameObjectsWithTag("Diamond");
        foreach (GameObject t in diamonds)
        {
            Destroy(t);
        }

        GameObject[] ripples = GameObject.FindGameObjectsWithTag("Ripples");
        foreach (GameObject t in ripples)
        {
            Destroy(t);
        }

        // Only objects with a StepManager are destroyed here. The start point from Start is left
        // in the scene, and milestones were already destroyed above.
        foreach (GameObject t in Steps)
        {
            if (t.GetComponent<StepManager>() != null)
            {
                Destroy(t);
            }
        }
        Steps.Clear();

        // A new plain step at the start position replaces the start point as the first entry in
        // Steps.
        GameObject firstStep = Instantiate(StepObj, StartPosition, Quaternion.identity);
        firstStep.GetComponent<StepManager>().NewPosition = StartPosition;
        Steps.Add(firstStep);
        CreateStep();
        CurrentStep = Steps[Steps.Count - 2];
        NextStep = Steps[Steps.Count - 1];

        // Centers the two glow effects at player.x - 250 and player.x + 250, so together they
        // cover player.x ± 500. Index 1 is the one ahead.
        Vector3 waterBrightFxposition = WaterBrightFXs[0].transform.position;
        waterBrightFxposition.x = player.transform.position.x - WaterBrightFXLong * 0.5f;
        WaterBrightFXs[0].transform.position = waterBrightFxposition;
        waterBrightFxposition.x = player.transform.position.x + WaterBrightFXLong * 0.5f;
        WaterBrightFXs[1].transform.position = waterBrightFxposition;
        currentWaterBrightFXIndex = 1;

        foreach (GameObject t in islandGroups[0])
        {
            Destroy(t);
        }
        islandGroups[0].Clear();

        foreach (GameObject t in islandGroups[1])
        {
            Destroy(t);
        }
        islandGroups[1].Clear();

        currentIslandGroupIndex = 0;
        CreateIslands(player.transform.position);
        LastIslandsCreatePoint = player.transform.position;

        foreach (GameObject t in leafGroups[0])
        {
            Destroy(t);
        }
        leafGroups[0].Clear();

        foreach (GameObject t in leafGroups[1])
        {
            Destroy(t);
        }
        leafGroups[1].Clear();

        currentLeafGroupIndex = 0;
        CreateLeaves(player.transform.position);
        LastLeavesCreatePoint = player.transform.position;

        levelRecord.JumpingCount = 0;
        levelRecord.PlayerPosition = StartPosition;

        checkpointSnapshoot.MileStoneIndex = -1;
        checkpointSnapshoot.MileStonePosition = StartPosition;

        ProgressText.text = "0.0%";
        ProgressBar.OldProgressValue = GamePlayerProfile.LevelProgress[GamePlayerProfile.CurrentLevelIndex];

        UpdateLevelUI();

        State = GameState.Running;
    }

    /// <summary>
    /// Only improvements over the stored best are saved or rewarded. For example, with 2 diamonds
    /// on record, 5 collected now and a rate of 10, the profile stores 5 and the player gets (5 -
    /// 2) * 10 = 30 coins.
    /// </summary>
    private void LevelRecord(bool isWin)
    {
        // 保存 LevelProgress
        int oldLevelProgress = GamePlayerProfile.LevelProgress[GamePlayerProfile.CurrentLevelIndex];
        if (LevelProgressInt > oldLevelProgress)
        {
            GamePlayerProfile.LevelProgress[GamePlayerProfile.CurrentLevelIndex] = LevelProgressInt;
            levelRecord.IsNewRecord = true;
        }

        // 保存 LevelDiamondCollectCount
        int oldLevelDiamondCollectCount = GamePlayerProfile.LevelDiamondCollectCount[GamePlayerProfile.CurrentLevelIndex];
        if (levelRecord.DiamondCollectionNum > oldLevelDiamondCollectCount)
        {
            GamePlayerProfile.LevelDiamondCollectCount[GamePlayerProfile.CurrentLevelIndex] = levelRecord.DiamondCollectionNum;
            int addCoinNum = (levelRecord.DiamondCollectionNum - oldLevelDiamondCollectCount) * GamePlayerProfile.Diamond2CoinRate;
            GamePlayerProfile.CoinsCount += addCoinNum;
            levelRecord.AddCoinNum += addCoinNum;
        }

        if (isWin)
        {
            // Each slot is 0 or -1. For example, with 3 crowns collected and a revive at
            // checkpoint 1, the total is 3 - 1 = 2; the result is clamped at 0.
            int currLevelCrownCollectCount = crownConsumeRecord[0] + crownConsumeRecord[1] + crownConsumeRecord[2];
            levelRecord.CrownCollectionNum += currLevelCrownCollectCount;
            if (levelRecord.CrownCollectionNum < 0)
            {
                levelRecord.CrownCollectionNum = 0;
            }

            int oldLevelCrownCollectCount = GamePlayerProfile.LevelCrownCollectCount[GamePlayerProfile.CurrentLevelIndex];
            if (levelRecord.CrownCollectionNum > oldLevelCrownCollectCount)
            {
                GamePlayerProfile.LevelCrownCollectCount[GamePlayerProfile.CurrentLevelIndex] = levelRecord.CrownCollectionNum;
                int addCoinNum = (levelRecord.CrownCollectionNum - oldLevelCrownCollectCount) * GamePlayerProfile.Crown2CoinRate;
                GamePlayerProfile.CoinsCount += addCoinNum;
                levelRecord.AddCoinNum += addCoinNum;
            }
        }

        GamePlayerProfile.Save();
    }

    public void CollectDiamond()
    {
        levelRecord.DiamondCollectionNum++;
        // Clamped to the level's total diamond count from the profile.
        if (levelRecord.DiamondCollectionNum > GamePlayerProfile.DiamondTotalCount)
        {
            levelRecord.DiamondCollectionNum = GamePlayerProfile.DiamondTotalCount;
        }
    }

    public void CollectCrown(int checkpointIndex)
    {
        levelRecord.CrownCollectionNum++;
        if (levelRecord.CrownCollectionNum > GamePlayerProfile.CrownTotalCount)
        {
            levelRecord.CrownCollectionNum = GamePlayerProfile.CrownTotalCount;
        }
        // Saves the checkpoint before progress is raised to (index + 1) * 25, for example 50 for
        // index 1. UpdateLevelUI then recomputes the progress from the player's position, with
        // this value as a floor.
        SaveCheckpoint(checkpointIndex);
        LevelProgressInt = (checkpointIndex + 1) * 25;
        UpdateLevelUI();
    }

    public void ChangeSteps(GameObject theStep)
    {
        // Landings are ignored while a win, a game over or a revive wait is in progress.
        if (State != GameState.Running)
        {
            return;
        }

        AudioManager.PlayAudioLand();

        // The player is found by name on first use; UpdateLevelUI and the code below depend on it.
        if (player == null)
        {
            player = GameObject.Find("Player");
        }

        // LevelRecord
        levelRecord.JumpingCount++;
        levelRecord.PlayerPosition = player.transform.position;
        UpdateLevelUI();

        if (IsCurrentStep(theStep))
        {
            return;
        }

        // Handles a landing on a milestone that is not NextStep or inside it: the milestone is
        // appended and made current so the new steps continue from it.
        if (theStep.tag == "MileStone" && !theStep.transform.IsChildOf(NextStep.transform))
        {
            Steps.Add(MileStones[NextMileStoneIndex]);
            NextMileStoneIndex++;
            CurrentStep = Steps[Steps.Count - 1];
        }

        if (theStep.tag == "Destination")
        {
            GameWin();
            return;
        }

        // Adds the step after the new current one, then trims Steps to four entries.
        CreateStep();
        RemoveOldStep();

        // Reaching a milestone starts a new segment, which resets the diamond count and updates
        // snow and fog.
        if (theStep.tag == "MileStone")
        {
            SetGameSegmentPara();
        }
        else if (theStep.tag == "SwingStep")
        {
            // On swing steps the tagged collider sits two levels below the object that carries the
            // StepManager.
            theStep.transform.parent.parent.GetComponent<StepManager>().Idel();
        }
        // Since CreateStep has just appended one step, the landed step is now the second to last
        // entry.
        CurrentStep = Steps[Steps.Count - 2];
        NextStep = Steps[Steps.Count - 1];

        SetupLeaves();

        SetupIslands();

        SetupWaterBrightFxs();
    }

    private void UpdateLevelUI()
    {

        // For example, 450 units past the start gives 450 / 1200 = 0.375, shown as "37.5%", with
        // 37 as the whole percent.
        float playerTraveledDistance = player.transform.position.x - StartPositionX;
        float progress = playerTraveledDistance / LevelDistance;
        if (progress > 1 || State == GameState.GameWin)
        {
            progress = 1;
        }
        ProgressText.text = string.Format("{0:F1}%", progress * 100);

        int tempProgress = Mathf.FloorToInt(progress * 100);
        // Progress never drops below the last checkpoint's percentage. In the example above, a
        // checkpoint at index 1 raises 37 to 50. When the player is behind the start x, the -1
        // checkpoint gives a floor of 0.
        if ((checkpointSnapshoot.MileStoneIndex + 1) * 25 > progress * 100)
        {
            tempProgress = (checkpointSnapshoot.MileStoneIndex + 1) * 25;
        }

        ProgressBar.NewProgressValue = tempProgress;
        LevelProgressInt = tempProgress > 100 ? 100 : tempProgress;
        // Stores the fraction, clamped only above 1.
        levelRecord.LevelProgress = progress;
    }

    private void UpdateSnowFX()
    {
        // Scales snow from 1 to 200 particles per second and fog from 0.0001 to 0.02 as progress
        // goes from 25 to 100. For example, at 62 the fraction is 37/75 ≈ 0.49, giving about 99
        // particles per second.
        if (LevelProgressInt > 25)
        {
            var emission = snowFX.emission;
            float newRateOverTime = Mathf.Lerp(1, 200, (LevelProgressInt - 25) / (75f));
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(newRateOverTime);

            float newFogDensity = Mathf.Lerp(0.0001f, 0.02f, (LevelProgressInt - 25) / 75f);
            RenderSettings.fogDensity = newFogDensity;
        }
    }

    private void SaveCheckpoint(int checkpointIndex)
    {
        checkpointSnapshoot.MileStoneIndex = checkpointIndex;
        // The milestone position also serves as the origin for diamond spacing in CreateStep.
        checkpointSnapshoot.MileStonePosition = MileStones[checkpointIndex].transform.position;
        checkpointSnapshoot.LevelRecord = levelRecord;
        checkpointSnapshoot.LastIslandsCreatePoint = LastIslandsCreatePoint;
        checkpointSnapshoot.LastLeavesCreatePoint = LastLeavesCreatePoint;
    }

    private void RestoreGameInCheckpoint(LevelSnapshoot checkpointSnapshoot)
    {

        crownConsumeRecord[checkpointSnapshoot.MileStoneIndex] = -1; // remove this row if you want crown can be consume infinity

        // Brings back the record as it was when the crown was collected, discarding diamonds and
        // jumps since then.
        levelRecord = checkpointSnapshoot.LevelRecord;
        diamondCounter = 0;

        GameObject[] crowns = GameObject.FindGameObjectsWithTag("Crown");
        foreach (GameObject t in crowns)
        {
            t.SetActive(false);
            Destroy(t);
        }

        foreach (GameObject t in MileStones)
        {
            if (t != null)
            {
                Destroy(t);
            }
        }
        MileStones.Clear();

        int restoreIndex = checkpointSnapshoot.MileStoneIndex;
        // Rebuilds the milestones with null placeholders before the checkpoint, and without a
        // crown at the checkpoint, since that crown was already taken.
        CreateMileStonesFromIndex(StartPosition, restoreIndex, true);
        // Set before SetGameSegmentPara so snow and fog follow the segment after the checkpoint
        // milestone.
        NextMileStoneIndex = restoreIndex + 1;
        SetGameSegmentPara();

        // The player is placed 1 unit above the checkpoint milestone.
        Vector3 playerStartPosition = MileStones[restoreIndex].transform.position;
        playerStartPosition.y += 1;
        player.transform.position = playerStartPosition;
        player.GetComponent<PlayerManager>().State = PlayerState.Nothing;
        player.GetComponent<Rigidbody>().WakeUp();
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.GetComponent<TrailRenderer>().enabled = false;

        Camera camera = Camera.main;
        Vector3 cameraInitialPosition = camera.transform.position;
        cameraInitialPosition.x = player.transform.position.x - 10;
        camera.transform.position = cameraInitialPosition;
        camera.GetComponent<CameraMove>().TargetPosition = cameraInitialPosition;

        SetMainCameraRotation();

        GameObject[] diamonds = GameObject.FindGameObjectsWithTag("Diamond");
        foreach (GameObject t in diamonds)
        {
            Destroy(t);
        }

        GameObject[] ripples = GameObject.FindGameObjectsWithTag("Ripples");
        foreach (GameObject t in ripples)
        {
            Destroy(t);
        }

        foreach (GameObject t in Steps)
        {
            if (t.GetComponent<StepManager>() != null)
            {
                Destroy(t);
            }
        }
        Steps.Clear();

        // The restored milestone becomes the first entry in Steps, so it is CurrentStep after
        // CreateStep appends the next step.
        Steps.Add(MileStones[restoreIndex]);
        CreateStep();
        CurrentStep = Steps[Steps.Count - 2];
        NextStep = Steps[Steps.Count - 1];

        Vector3 waterBrightFxposition = WaterBrightFXs[0].transform.position;
        waterBrightFxposition.x = player.transform.position.x - WaterBrightFXLong * 0.5f;
        WaterBrightFXs[0].transform.position = waterBrightFxposition;
        waterBrightFxposition.x = player.transform.position.x + WaterBrightFXLong * 0.5f;
        WaterBrightFXs[1].transform.position = waterBrightFxposition;
        currentWaterBrightFXIndex = 1;

        foreach (GameObject t in islandGroups[0])
        {
            Destroy(t);
        }
        islandGroups[0].Clear();

        foreach (GameObject t in islandGroups[1])
        {
            Destroy(t);
        }
        islandGroups[1].Clear();

        currentIslandGroupIndex = 0;
        CreateIslands(player.transform.position);
        LastIslandsCreatePoint = player.transform.position;

        foreach (GameObject t in leafGroups[0])
        {
            Destroy(t);
        }
        leafGroups[0].Clear();

        foreach (GameObject t in leafGroups[1])
        {
            Destroy(t);
        }
        leafGroups[1].Clear();

        currentLeafGroupIndex = 0;
        CreateLeaves(player.transform.position);
        LastLeavesCreatePoint = player.transform.position;

        UpdateLevelUI();

        State = GameState.Running;
    }

    private bool IsCurrentStep(GameObject theStep)
    {
        bool isCurrentStep = false;
        // A landing on any descendant of the current step, such as a child collider, also counts.
        if (theStep == CurrentStep || theStep.transform.IsChildOf(CurrentStep.transform))
        {
            isCurrentStep = true;
        }
        return isCurrentStep;
    }

    public bool IsDestination(GameObject theStep)
    {
        if (theStep.tag == "Destination")
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsWrongStep(GameObject theStep)
    {
        bool isWrongStep = true;
        // Landings on the current or next step, on their children, or on any milestone are
        // allowed; everything else is wrong.
        if (theStep == CurrentStep
            || theStep.transform.IsChildOf(CurrentStep.transform)
            || theStep == NextStep
            || theStep.transform.IsChildOf(NextStep.transform)
            || theStep.tag == "MileStone")
        {
            isWrongStep = false;
        }

        if (player == null)
        {
            player = GameObject.Find("Player");
        }
        // A spikeweed counts as wrong while the player is jumping, even when it belongs to an
        // allowed step.
        if (theStep.tag == "Spikeweed" && player.GetComponent<PlayerManager>().State == PlayerState.Jump)
        {
            isWrongStep = true;
        }

        return isWrongStep;
    }

    public bool IsCollectionObject(GameObject theStep)
    {
        bool isCollectionObject = false;
        if (theStep.tag == "Crown" || theStep.tag == "Diamond")
        {
            isCollectionObject = true;
        }
        return isCollectionObject;
    }

    private void CreateClouds()
    {
        Vector3 cloudPosition = new Vector3();
        for (int segNo = 0; segNo < CloudDistributeSegments; segNo++)
        {
            for (int cloudNo = 0; cloudNo < CloudDistributeCount; cloudNo++)
            {
                cloudPosition.y = UnityEngine.Random.value * CloudDistributeHeight;
                // x stays within the first 90% of each 1000-unit segment. For example, segment 2
                // covers 1500 to 2400 after the -500 offset.
                cloudPosition.x = UnityEngine.Random.value * CloudDistributeLong * 0.9f;
                cloudPosition.z = UnityEngine.Random.value * CloudDistributeWidth;

                cloudPosition.x += CloudMinX + CloudDistributeLong * segNo;
                cloudPosition.y += CloudMinY;
                cloudPosition.z += CloudMinZ;

                Instantiate(CloudObj, cloudPosition, Quaternion.identity);
            }
        }
    }

    private void SetupWaterBrightFxs()
    {
        // Triggers when the player passes the start of the effect ahead plus 50. That effect's
        // partner then moves forward 1000. Starting from player x = P after a reset, the swap
        // happens past P + 50 and moves index 0 to P + 750, then the next swap comes past P + 550.
        if (player.transform.position.x > WaterBrightFXs[currentWaterBrightFXIndex].transform.position.x - WaterBrightFXLong * 0.5f + 50)
        {
            currentWaterBrightFXIndex = 1 - currentWaterBrightFXIndex;
            Vector3 position = WaterBrightFXs[currentWaterBrightFXIndex].transform.position;
            position.x += WaterBrightFXLong * 2;
            WaterBrightFXs[currentWaterBrightFXIndex].transform.position = position;
        }
    }

    private void SetupIslands()
    {
        // A new row is created once the player is 100 units (0.2 * 500) past the last row's start.
        // For example, passing x = 100 with the last start at 0 creates a row starting at 500.
        if (player.transform.position.x > LastIslandsCreatePoint.x + IslandDistributeLong * 0.2f)
        {
            LastIslandsCreatePoint.x += IslandDistributeLong;
            // Destroys the group that is not current, which holds the older row, then flips onto
            // it so that group receives the new row. Two rows remain alive.
            RemoveOldIslands();
            currentIslandGroupIndex = 1 - currentIslandGroupIndex;
            CreateIslands(LastIslandsCreatePoint);
        }
    }

    private void RemoveOldIslands()
    {
        int oldIslandIndex = 1 - currentIslandGroupIndex;
        foreach (GameObject t in islandGroups[oldIslandIndex])
        {
            Destroy(t);
        }
        islandGroups[oldIslandIndex].Clear();
    }

    private void CreateIslands(Vector3 position)
    {
        Vector3 islandPosition = position;
        // 不能放在起点
        islandPosition.x += 50;
        // 生成一排
        while (islandPosition.x - position.x < IslandDistributeLong)
        {
            // Jitter builds up from island to island because islandPosition.x carries over between
            // iterations.
            islandPosition.x += (UnityEngine.Random.value - 0.5f) * IslandStepLengthVoice;
            islandPosition.y = -3;
            islandPosition.z = IslandMinDistance + UnityEngine.Random.value * IslandDistributeWidth;
            int islandID = UnityEngine.Random.Range(0, IslandObjs.Length);
            GameObject island = Instantiate(IslandObjs[islandID], islandPosition, Quaternion.Euler(0, UnityEngine.Random.value * 360, 0));
            islandGroups[currentIslandGroupIndex].Add(island);
            islandPosition.x += IslandStepLength;
        }
    }

    private void SetupLeaves()
    {
        // Same scheme as the islands, but the band is 150 long and the trigger is half a band, 75
        // units, past the last start.
        if (player.transform.position.x > LastLeavesCreatePoint.x + LeafDistributeLong * 0.5f)
        {
            LastLeavesCreatePoint.x += LeafDistributeLong;
            RemoveOldLeaves();
            currentLeafGroupIndex = 1 - currentLeafGroupIndex;
            CreateLeaves(LastLeavesCreatePoint);
        }
    }

    private void RemoveOldLeaves()
    {
        int oldLeafIndex = 1 - currentLeafGroupIndex;
        foreach (GameObject t in leafGroups[oldLeafIndex])
        {
            Destroy(t);
        }
        leafGroups[oldLeafIndex].Clear();
    }

    private void CreateLeaves(Vector3 position)
    {
        Vector3 leafPosition = new Vector3();
        for (int i = 0; i < LeafDistributeCount; i++)
        {
            leafPosition.y = -2.99f;
            leafPosition.x = UnityEngine.Random.value * LeafDistributeLong;
            leafPosition.z = UnityEngine.Random.value * LeafDistributeWidth;
            leafPosition.x += position.x;
            leafPosition.z += position.z - LeafDistributeWidth * 0.5f;

            // Skips leaves within 2 units of the given z so the path the player travels stays
            // clear.
            if (Mathf.Abs(leafPosition.z - position.z) > LeafAvoidDistance)
            {
                GameObject leaf = Instantiate(LeafObj, leafPosition, Quaternion.Euler(0, UnityEngine.Random.value * 360, 0));
                leafGroups[currentLeafGroupIndex].Add(leaf);
            }
        }
        for (int i = 0; i < LeafDistributeCount2; i++)
        {
            // Second leaf type, placed slightly higher at -2.9 against -2.99.
            leafPosition.y = -2.9f;
            leafPosition.x = UnityEngine.Random.value * LeafDistributeLong;
            leafPosition.z = UnityEngine.Random.value * LeafDistributeWidth;
            leafPosition.x += position.x;
            leafPosition.z += position.z - LeafDistributeWidth * 0.5f;

            if (Mathf.Abs(leafPosition.z - position.z) > LeafAvoidDistance)
            {
                GameObject leaf = Instantiate(Leaf2Obj, leafPosition, Quaternion.Euler(0, UnityEngine.Random.value * 360, 0));
                leafGroups[currentLeafGroupIndex].Add(leaf);
            }
        }
    }

    private void CreateStep()
    {
        // The distance from the newest step to the next milestone decides whether to add a random
        // step or the milestone itself.
        float distanceToCheckpoint = MileStones[NextMileStoneIndex].transform.position.x - Steps[Steps.Count - 1].transform.position.x;

        // Below 1.5 times the average (18 with an average of 12), the milestone is appended
        // directly, with no random step in between.
        if (distanceToCheckpoint < StepDistanceAverage * 1.5f)
        {
            Steps.Add(MileStones[NextMileStoneIndex]);
            NextMileStoneIndex++;
            return;
        }

        float voiceDistance = UnityEngine.Random.value * StepDistanceVoice;
        // With average 12 and spread 6, the distance falls between 9 and 15.
        float newStepDistance = StepDistanceAverage - StepDistanceVoice * 0.5f + voiceDistance;
        // When less than 2 * 12 - 1 = 23 remains, the step goes halfway. For example, 20 remaining
        // gives a step at 10, and the next call then finds 10 < 18 and appends the milestone.
        if (distanceToCheckpoint < StepDistanceAverage * 2 - 1)
        {
            newStepDistance = distanceToCheckpoint * 0.5f;
        }

        float voiceHeight = UnityEngine.Random.value * StepHeightVoice;
        float newStepHeight = StepHeightAverage - StepHeightVoice * 0.5f + voiceHeight;

        Vector3 newStepPosition = Steps[Steps.Count - 1].transform.position;
        newStepPosition.x += newStepDistance;
        newStepPosition.y = newStepHeight;
        Vector3 birthPosition = newStepPosition;
        Vector3 targetPosition = newStepPosition;

        birthPosition.y = StepBirthHeight;
        targetPosition.y = newStepHeight;


        GameObject step;
        float percent = UnityEngine.Random.value;
        // The chances are cumulative: with 0.2 each, a roll below 0.2 gives up-down, below 0.4
        // swing, below 0.6 spikeweed, and the remaining 40% a plain step. When a type is disabled,
        // its band falls through to the next enabled branch.
        if (haveUpDownStep && percent < upDownStepChance)
        {
            step = Instantiate(UpDownStepObj, birthPosition, Quaternion.identity);
        }
        else if (haveSwingStep && percent < swingStepChance + upDownStepChance)
        {
            step = Instantiate(SwingStepObj, birthPosition, Quaternion.identity);
        }
        else if (haveSpikeweedStep && percent < spikeweedStepChance + swingStepChance + upDownStepChance)
        {
            step = Instantiate(SpikeweedStepObj, birthPosition, Quaternion.identity);
        }
        else
        {
            step = Instantiate(StepObj, birthPosition, Quaternion.identity);
        }

        // StepManager receives the target height while the step itself appears at the birth
        // height.
        step.GetComponent<StepManager>().NewPosition = targetPosition;
        Steps.Add(step);

        // 添加钻石,钻石均匀分布在里程碑间
        if (diamondCounter < SegmentDiamondNum && MileStoneDistance * (diamondCounter + 1) / (SegmentDiamondNum + 1) < birthPosition.x - checkpointSnapshoot.MileStonePosition.x)
        {
            Vector3 diamondPosition = step.GetComponent<StepManager>().GetDiamondPosition();
            Instantiate(DiamondObj, diamondPosition, DiamondObj.transform.rotation);
            diamondCounter++;
        }
    }

    private void RemoveOldStep()
    {
        // Keeps at most four entries; the oldest is destroyed even when it is the start point or a
        // milestone.
        if (Steps.Count > 4)
        {
            Destroy(Steps[0]);
            Steps.RemoveAt(0);
        }
    }

    private void CreateMileStones(Vector3 startPosition)
    {
        CreateMileStonesFromIndex(startPosition, 0, false);
    }

    private void CreateMileStonesFromIndex(Vector3 startPosition, int fromIndex, bool noStartCrown)
    {
        Vector3 pos = startPosition;
        // Milestones sit at y = 4 and z = 0 every 300 in x; the last one is lowered to -2.8 and
        // gets no crown.
        pos.y = 4;
        pos.z = 0;
        for (int i = 0; i < MileStoneCount; i++)
        {
            pos.x += MileStoneDistance;
            if (i == MileStoneCount - 1)
            {
                pos.y = -2.8f;
            }
            // Null placeholders keep MileStones[i] matched to milestone i when the rebuild starts
            // past index 0.
            if (i < fromIndex)
            {
                MileStones.Add(null);
            }
            else
            {
                GameObject mileStone = Instantiate(MileStoneObjs[i], pos, Quaternion.identity);
                MileStones.Add(mileStone);

                if (noStartCrown && i == fromIndex)
                {
                    continue;
                }

                if (i != MileStoneCount - 1)
                {
                    Vector3 crownPos = pos;
                    // Each crown, except the one at the final milestone, sits at y = -0.3 under
                    // its milestone and carries the milestone's index as its checkpoint.
                    crownPos.y = -0.3f;
                    GameObject crown = Instantiate(CrownObj, crownPos, CrownObj.transform.rotation);
                    crown.GetComponent<Crown>().CheckpointIndex = i;
                }
            }
        }
    }

    private void SetGameSegmentPara()
    {
        // Step parameters are the same for every segment; only snow and fog change with
        // NextMileStoneIndex.
        diamondCounter = 0;
        StepDistanceAverage = 12;
        StepDistanceVoice = 6;
        StepHeightAverage = 0;
        StepHeightVoice = 0;

        haveUpDownStep = true;
        upDownStepChance = 0.2f;
        haveSwingStep = true;
        swingStepChance = 0.2f;
        haveSpikeweedStep = true;
        spikeweedStepChance = 0.2f;

        // Index 0 turns snow off with the lowest fog; 1 turns snow on at 20 per second with fog
        // 0.001; 2 and 3 raise snow to 80 and 150 and fog to 0.003 and 0.005 without activating
        // the snow object; higher indices change nothing.
        if (NextMileStoneIndex == 0)
        {
            snowFX.gameObject.SetActive(false);
            RenderSettings.fogDensity = 0.0001f;
        }
        else if (NextMileStoneIndex == 1)
        {
            var emission = snowFX.emission;
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(20);
            snowFX.gameObject.SetActive(true);
            RenderSettings.fogDensity = 0.001f;
        }
        else if (NextMileStoneIndex == 2)
        {
            var emission = snowFX.emission;
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(80);
            RenderSettings.fogDensity = 0.003f;
        }
        else if (NextMileStoneIndex == 3)
        {
            var emission = snowFX.emission;
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(150);
            RenderSettings.fogDensity = 0.005f;
        }
    }
}
