/*
 * Builds and runs one level laid out along the X axis: four milestone objects are placed 200 units
 * apart, and player steps are generated one at a time between them as the player lands. Each
 * landing goes through ChangeSteps, which updates the HUD, adds the next step, drops old ones and
 * moves the scenery forward. Leaves, hills and islands are each kept in two alternating buffers
 * that are recycled as the player's X passes set thresholds. Collecting a crown saves a checkpoint
 * snapshot, which decides whether GameOver offers a revive. The UI listeners wired up in Start are
 * removed again in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Lean.Localization;

/// <summary>
/// 場景類型為AngryBirds
/// </summary>
public class LevelSpringManager : MonoBehaviour, ILevelManager
{

    /// <summary>
    /// Plain step prefab. CreateStep falls back to it when no special step type is rolled, and
    /// ResetGame instantiates it at the start position as the first step.
    /// </summary>
    public GameObject StepObj;
    /// <summary>
    /// Indexed by milestone number, so CreateMileStonesFromIndex needs at least MileStoneCount (4)
    /// entries here.
    /// </summary>
    public List<GameObject> MileStoneObjs;
    public GameObject UpDownStepObj; //上下速動的Step物件
    public GameObject SwingStepObj; //擺動速動的Step物件
    public GameObject SpikeweedStepObj; //帶雜草速動的Step物件
    public GameObject LeafObj; //樹葉物件
    public GameObject Leaf2Obj; //金鍊樹葉物件
    /// <summary>
    /// Prefabs picked at random by CreateHills; these are separate from the private hillGroups
    /// lists that hold the spawned instances.
    /// </summary>
    public GameObject[] HillGroups; //山丘物件群組 
    public GameObject[] IslandObjs; //浮島物件群組 
    public GameObject CloudObj; //雲塊物件
    public GameObject CrownObj; //皇冠物件
    public GameObject DiamondObj; //寶石物件

    /// <summary>
    /// Its position is the level origin used for milestones, progress and resets, and Start puts
    /// its GameObject into Steps as the first standing place.
    /// </summary>
    public Transform StartPoint; //遊戲開始的測試點
    public GameState state; //遊戲狀態
    public LevelProgressBar ProgressBar;
    public Text ProgressText;
    public GameObject ViewGameOver;
    /// <summary>
    /// Looked up by path in Start rather than assigned in the inspector.
    /// </summary>
    private GameObject ViewWaitToRevive;
    private GameObject ViewGameWin;
    public GameObject CanvasFadeEffect;

    /// <summary>
    /// Only indices 0 and 1 are used; SetupWaterBrightFxs moves them forward in turn.
    /// </summary>
    public ParticleSystem[] WaterBrightFXs; //水面閃亮特效
    /// <summary>
    /// Index of the effect that SetupWaterBrightFxs compares the player against; it flips between 0
    /// and 1.
    /// </summary>
    private int currentWaterBrightFXIndex; //目前選用的水面閃亮特效索引

    /// <summary>
    /// Span of one water effect. ResetGame places the two effects half this length on either side
    /// of the player, 500 units apart.
    /// </summary>
    private static float WaterBrightFXLong = 500f; //閃亮特效的長度

    //生成段落中的任務段落參數
    private static float MileStoneDistance = 200f; //任務段落的距離均值
    /// <summary>
    /// Besides the milestone count, this also fixes the checkpoint indices. The last milestone
    /// (index 3) has no crown, so checkpoints run 0 to 2, and each one is worth 25 percent of
    /// progress.
    /// </summary>
    private static int MileStoneCount = 4;
    /// <summary>
    /// 200 × 4 = 800; UpdateLevelUI divides the player's distance from the start by this to get
    /// progress.
    /// </summary>
    private static float LevelDistance = MileStoneDistance * MileStoneCount; //關卡距離等於所有任務段落距離和
    /// <summary>
    /// With 3 diamonds per segment, CreateStep spawns them once a new step passes 50, 100 and 150
    /// units beyond the saved checkpoint position (200 × k / 4).
    /// </summary>
    private static int SegmentDiamondNum = 3; //每段落寶石的數量
    //生成段落中的任務段落參數

    //生成段落中的樹葉參數
    private static float LeafDistributeWidth = 40f; //樹葉散佈寬度
    /// <summary>
    /// Each leaf batch covers this much X, and SetupLeaves advances the spawn point by the same
    /// amount.
    /// </summary>
    private static float LeafDistributeLong = 100f; //樹葉散佈長度
    private static int LeafDistributeCount = 20; //每群樹葉散佈數量
    private static int LeafDistributeCount2 = 5; //每群金鏈樹葉散佈數量
    /// <summary>
    /// Leaves whose Z lies within 2 units of the spawn centre's Z are skipped, so a batch can hold
    /// fewer than the counts above.
    /// </summary>
    private static float LeafAvoidDistance = 2f; //避開Player防止碰撞重疊
    //生成段落中的樹葉參數

    //生成段落中的山丘參數
    private static float HillDistributeWidth = 5f; //山丘散佈寬度
    /// <summary>
    /// One hill batch spans 200 × 8 = 1600 units of X, starting 70 units ahead of the spawn point.
    /// </summary>
    private static float HillDistributeLong = 200f; //山丘散佈長度
    private static int HillDistributeSegments = 8; //山丘散佈段落數
    private static float HillDistributeLead = 70f; //山丘領先客戶端距離
    private static int HillDistributeCount = 1; //每群的數量
    //生成段落中的山丘參數

    //生成段落中的浮島參數
    private static float IslandDistributeWidth = 10f; //浮島散佈寬度
    /// <summary>
    /// Islands are spawned over 500 units of X at about 100-unit spacing, which gives roughly five
    /// per batch.
    /// </summary>
    private static float IslandDistributeLong = 500f; //浮島散佈長度
    private static float IslandStepLength = 100f; //浮島步長
    private static float IslandStepLengthVoice = 10f; //浮島步長抖動
    private static float IslandMinDistance = 100f; //前方最小距離
    //生成段落中的浮島參數

    //生成段落中的雲團參數
    private static float CloudMinZ = 300f; //雲的段落起點
    private static float CloudMinY = 50f; //雲的最小高度
    private static float CloudMinX = -500f;//雲的最小前方
    private static float CloudDistributeWidth = 300f; //雲的散佈寬度
    private static float CloudDistributeLong = 1000f; //雲的散佈長度
    private static float CloudDistributeHeight = 150f; //雲的散佈高度
    private static int CloudDistributeSegments = 6; //雲團散佈段落數
    private static int CloudDistributeCount = 3; //每群的數量
    //生成段落中的雲團參數


    private float StepDistanceAverage = 8f;
    /// <summary>
    /// New steps are instantiated at this height, and their intended height is handed to
    /// StepManager.NewPosition.
    /// </summary>
    private float StepBirthHeight = -4f;
    /// <summary>
    /// Double buffer: index currentLeafGroupIndex holds the newest batch and the other index holds
    /// the previous one, which is destroyed on the next refresh.
    /// </summary>
    private List<GameObject>[] leafGroups = new List<GameObject>[2]; //葉塊群組(雙數暫存)

    private List<GameObject>[] hillGroups = new List<GameObject>[2]; //山丘塊群組(雙數暫存)
    private List<GameObject>[] islandGroups = new List<GameObject>[2]; //浮島塊群組(雙數暫存)

    /// <summary>
    /// Full width of the random spread: a step distance is the average minus half this value plus a
    /// random share of it.
    /// </summary>
    private float StepDistanceVoice;
    private float StepHeightAverage;
    private float StepHeightVoice;

    /// <summary>
    /// Entries are in milestone order. After a checkpoint restore, the slots before the checkpoint
    /// hold null so that indices stay aligned with NextMileStoneIndex and crown checkpoint indices.
    /// </summary>
    private List<GameObject> MileStones = new List<GameObject>(); //關卡中任務段落
    /// <summary>
    /// A sliding window of standing places in path order; the last two entries become CurrentStep
    /// and NextStep after each generation pass.
    /// </summary>
    private List<GameObject> Steps = new List<GameObject>(); //存放開啟到關卡終點所有的Step物件

    /// <summary>
    /// Each chance is used cumulatively in CreateStep, so up-down, swing and spikeweed take
    /// consecutive slices of one random roll.
    /// </summary>
    private bool haveUpDownStep;
    private float upDownStepChance;
    private bool haveSwingStep;
    private float swingStepChance;
    private bool haveSpikeweedStep;
    private float spikeweedStepChance;

    /// <summary>
    /// Zero point for progress; ResetGame returns the player to this X.
    /// </summary>
    private float StartPositionX; //起點X座標
    private Vector3 StartPosition; //起點位置
    /// <summary>
    /// Counts diamonds spawned since SetGameSegmentPara last reset it, capped by SegmentDiamondNum.
    /// </summary>
    private int diamondCounter; //目前段落已產生的寶石數量
    private int currentLeafGroupIndex; //目前樹葉群組索引
    /// <summary>
    /// X of the current leaf batch origin; SetupLeaves adds LeafDistributeLong to it on each
    /// refresh.
    /// </summary>
    private Vector3 LastLeavesCreatePoint; //最後生成樹葉的位置
    private int currentHillGroupIndex; //目前山丘群組索引
    private Vector3 LastHillsCreatePoint; //最後生成山丘的位置
    private int currentIslandGroupIndex; //目前浮島群組索引
    private Vector3 LastIslandsCreatePoint; //最後生成浮島的位置
    /// <summary>
    /// IsWrongStep and IsCurrentStep treat children of these objects as the same step, so colliders
    /// nested inside a step prefab count as part of it.
    /// </summary>
    private GameObject CurrentStep; //目前踩踏的Step
    private GameObject NextStep; //下一個Step
    /// <summary>
    /// Found by name on first use in IsWrongStep or ChangeSteps. GameWin, GameOver, UpdateLevelUI
    /// and the reset paths use it directly, so they rely on one of those lookups having happened
    /// first.
    /// </summary>
    private GameObject player;
    /// <summary>
    /// Index of the milestone that will next be put into Steps. SetGameSegmentPara also reads it to
    /// pick the difficulty of the segment being entered.
    /// </summary>
    private int NextMileStoneIndex; //下一個任務段落索引
    /// <summary>
    /// Percentage from 0 to 100, set from the player's X in UpdateLevelUI and raised to 25 × (index
    /// + 1) in CollectCrown.
    /// </summary>
    private int LevelProgressInt; //關卡進度(百分比)
    /// <summary>
    /// Run statistics compared against the saved bests in LevelRecord(bool); written field by field
    /// in Start and replaced wholesale by the snapshot on a checkpoint restore.
    /// </summary>
    private LevelRecord levelRecord; //關卡記錄
    /// <summary>
    /// A MileStoneIndex of −1 means no checkpoint. Indices 0 to 2 lead GameOver to offer a revive
    /// and the revive handlers to restore instead of reset.
    /// </summary>
    private LevelSnapshoot checkpointSnapshoot; //檢查點存檔
    /// <summary>
    /// Set from the profile period in Start; no shown method reads it.
    /// </summary>
    private int ShowInterAdsPeriodCounter;
    /// <summary>
    /// Countdown for IsTimeShowReviveAds; it starts at the profile period and is refilled from it
    /// each time a reward ad is allowed.
    /// </summary>
    private int ShowReviveAdsPeriodCounter;
    /// <summary>
    /// One slot per checkpoint. A restore sets its slot to −1, and on a win LevelRecord adds the
    /// sum of all three slots to the crown count.
    /// </summary>
    private int[] crownConsumeRecord = new int[3]; //各檢查點皇冠消耗記錄

    /// Implement Interface : state
    public GameState State
    {
        // Exposes the serialized state field through ILevelManager so other components can read
        // and set the game phase.
        get
        {
            return this.state;
        }
        set
        {
            this.state = value;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Awake()
    {
        // Runs the whole scene at double speed; the setting stays global until something else sets
        // Time.timeScale.
        Time.timeScale = 2f;
        leafGroups[0] = new List<GameObject>();
        leafGroups[1] = new List<GameObject>();
        currentLeafGroupIndex = 0;

        hillGroups[0] = new List<GameObject>();
        hillGroups[1] = new List<GameObject>();
        currentHillGroupIndex = 0;

        islandGroups[0] = new List<GameObject>();
        islandGroups[1] = new List<GameObject>();
        currentIslandGroupIndex = 0;

        this.currentWaterBrightFXIndex = 0;
    }

    /// <summary>
    /// 初始化關卡音樂
    /// </summary>
    private void OnEnable()
    {
        // Paired with OnDisable, which stops the same level's music.
        AudioManager.PlayLevelMusic(GamePlayerProfile.CurrentLevelName);
    }

    /// <summary>
    /// Mirrors the AddListener calls in Start so the views do not keep calling into a disabled
    /// manager; each view is null-checked because ViewWaitToRevive and ViewGameWin are only
    /// assigned in Start.
    /// </summary>
    private void OnDisable()
    {
        AudioManager.StopLevelMusic(GamePlayerProfile.CurrentLevelName);
        if (this.ViewGameOver != null)
        {
            this.ViewGameOver.GetComponent<ViewGameOverManager>().OnHome.RemoveListener(this.ViewGameOverOnHome);
            this.ViewGameOver.GetComponent<ViewGameOverManager>().OnRestart.RemoveListener(this.ViewGameOverOnRestart);
        }

        if (this.ViewGameWin != null)
        {
            this.ViewGameWin.GetComponent<ViewGameWinManager>().OnHome.RemoveListener(this.ViewGameWinOnHome);
            this.ViewGameWin.GetComponent<ViewGameWinManager>().OnNext.RemoveListener(this.ViewGameWinOnNext);
        }

        if (this.ViewWaitToRevive != null)
        {
            this.ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnFreeReviveEvent.RemoveListener(this.ViewReviveFreeRevive);
            this.ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnCoinReviveEvent.RemoveListener(this.ViewReviveCoinRevive);
            this.ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnGameOverEvent.RemoveListener(ShowViewGameOver);
            this.ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnRewardReviveEvent.RemoveListener(this.ViewReviveRewardRevive);
        }
    }


    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
        // 設置目前關卡管理器
        GameManager.SetLevelManager(this);
        // Milestones must exist before CreateStep, because CreateStep measures the gap to
        // MileStones[NextMileStoneIndex]. StartPoint goes into Steps first so there is a last step
        // to measure from. After one CreateStep call the list holds two entries, the start point
        // and the new step, which become CurrentStep and NextStep.
        LevelProgressInt = 0;
        levelRecord.IsNewRecord = false;
        levelRecord.AddCoinNum = 0;
        levelRecord.CrownCollectionNum = 0;
        levelRecord.DiamondCollectionNum = 0;
        SetMainCameraRotation();

        this.crownConsumeRecord[0] = 0;
        this.crownConsumeRecord[1] = 0;
        this.crownConsumeRecord[2] = 0;
        this.StartPosition = StartPoint.position;
        this.StartPositionX = this.StartPoint.position.x;
        this.CreateMileStones(StartPoint.position);
        this.Steps.Add(this.StartPoint.gameObject);
        this.CreateStep();
        this.CurrentStep = this.Steps[this.Steps.Count - 2];
        this.NextStep = this.Steps[this.Steps.Count - 1];
        this.CreateLeaves(this.StartPoint.position);
        this.LastLeavesCreatePoint = this.StartPoint.position;
        this.CreateHills(this.StartPoint.position);
        this.LastHillsCreatePoint = this.StartPoint.position;
        this.CreateIslands(this.StartPoint.position);
        this.LastIslandsCreatePoint = this.StartPoint.position;
        this.CreateClouds();
        this.NextMileStoneIndex = 0;
        this.levelRecord.JumpingCount = 0;
        this.levelRecord.PlayerPosition = this.StartPoint.position;
        this.SetGameSegmentPara();

        this.checkpointSnapshoot.MileStoneIndex = -1;
        this.checkpointSnapshoot.MileStonePosition = StartPoint.position;

        // GameObject.Find only returns active objects, so these views must be active in the scene
        // when Start runs; they are hidden immediately afterwards.
        GameObject.Find("Canvas/ViewCoinShop").SetActive(false);
        GameObject.Find("Canvas/ViewCrystalShop").SetActive(false);
        this.ViewWaitToRevive = GameObject.Find("Canvas/ViewWaitToRevive");
        this.ViewWaitToRevive.SetActive(false);
        this.ViewGameWin = GameObject.Find("Canvas/ViewGameWin");
        this.ViewGameWin.SetActive(false);
        this.ViewGameOver.SetActive(false);
        this.ProgressText.text = "0.0%";
        // Gives the progress bar the saved best for this level as its starting value, while the
        // run's own progress begins at 0.
        this.ProgressBar.OldProgressValue = GamePlayerProfile.LevelProgress[GamePlayerProfile.CurrentLevelIndex];

        this.ShowInterAdsPeriodCounter = GamePlayerProfile.ShowInterAdsPeriod;
        this.ShowReviveAdsPeriodCounter = GamePlayerProfile.ShowReviveAdsPeriod;

        if (this.ViewGameOver != null)
        {
            this.ViewGameOver.GetComponent<ViewGameOverManager>().OnHome.AddListener(this.ViewGameOverOnHome);
            this.ViewGameOver.GetComponent<ViewGameOverManager>().OnRestart.AddListener(this.ViewGameOverOnRestart);
        }

        if (this.ViewGameWin != null)
        {
            this.ViewGameWin.GetComponent<ViewGameWinManager>().OnHome.AddListener(this.ViewGameWinOnHome);
            this.ViewGameWin.GetComponent<ViewGameWinManager>().OnNext.AddListener(this.ViewGameWinOnNext);
        }

        if (this.ViewWaitToRevive != null)
        {
            this.ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnFreeReviveEvent.AddListener(this.ViewReviveFreeRevive);
            this.ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnCoinReviveEvent.AddListener(this.ViewReviveCoinRevive);
            this.ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnGameOverEvent.AddListener(ShowViewGameOver);
            this.ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>().OnRewardReviveEvent.AddListener(this.ViewReviveRewardRevive);
        }

        this.State = GameState.Running;
    }

    /// <summary>
    /// 判斷是否到達終點關卡
    /// </summary>
    /// <param name="theStep">Player踩踏物件</param>
    public bool IsDestination(GameObject theStep)
    {
        // A landing counts as reaching the end purely by the object's tag.
        if (theStep.tag == "Destination")
        { return true; }
        else
        { return false; }
    }

    /// <summary>
    /// 判斷是否為錯誤Step,讓Player產生JumpShake效果
    /// </summary>
    /// <param name="theStep">Player踩踏物件</param>
    /// <returns>返回是否為錯誤Step</returns>
    public bool IsWrongStep(GameObject theStep)
    {
        // Starts as wrong and is cleared by matching the current step, the next step or any
        // milestone. The spikeweed test comes last, so a spikeweed object hit while the player's
        // state is Jump is wrong even when it belongs to the current or next step. Any other
        // object stays wrong.
        bool isWrongStep = true;

        // 1.是目前踩踏的Step
        if (theStep == this.CurrentStep || theStep.transform.IsChildOf(this.CurrentStep.transform))
        {
            isWrongStep = false;
        }

        // 2.是下一個Step
        if (theStep == this.NextStep || theStep.transform.IsChildOf(this.NextStep.transform))
        {
            isWrongStep = false;
        }

        // 3.是MileStone
        if (theStep.tag == "MileStone")
        {
            isWrongStep = false;
        }

        if (player == null)
        {
            player = GameObject.Find("Player");
        }

        // 4.是Spikeweed且Player跳躍中
        if (theStep.tag == "Spikeweed")
        {
            if (player.GetComponent<PlayerManager>().State == PlayerState.Jump)
            {
                isWrongStep = true;
            }
        }

        return isWrongStep;
    }

    /// <summary>
    /// Only objects tagged Crown or Diamond count; the parameter name is shared with the step
    /// tests.
    /// </summary>
    public bool IsCollectionObject(GameObject theStep)
    {
        bool isCollectionObject = false;

        // 判斷是否為收集物
        if (theStep.tag == "Crown" || theStep.tag == "Diamond")
        {
            isCollectionObject = true;
        }
        return isCollectionObject;
    }

    /// <summary>
    /// 收集寶石
    /// </summary>
    public void CollectDiamond()
    {
        // The count is clamped to the profile's total, so repeated calls never report more
        // diamonds than exist.
        this.levelRecord.DiamondCollectionNum++;

        if (this.levelRecord.DiamondCollectionNum > GamePlayerProfile.DiamondTotalCount)
        {
            this.levelRecord.DiamondCollectionNum = GamePlayerProfile.DiamondTotalCount;
        }
    }

    /// <summary>
    /// 收集皇冠
    /// </summary>
    public void CollectCrown(int checkpointIndex)
    {
        // Clamped to the profile total like diamonds.
        this.levelRecord.CrownCollectionNum++;
        if (this.levelRecord.CrownCollectionNum > GamePlayerProfile.CrownTotalCount)
        {
            this.levelRecord.CrownCollectionNum = GamePlayerProfile.CrownTotalCount;
        }
        // Progress jumps to the checkpoint's share: index 0 gives 25, 1 gives 50, 2 gives 75.
        this.LevelProgressInt = 25 * (checkpointIndex + 1);
        // Snapshotted after the crown count has been incremented, so a restore from this
        // checkpoint already includes this crown.
        this.SaveCheckpoint(checkpointIndex);
        UpdateLevelUI(); // 刷新HUD
    }

    /// <summary>
    /// 變更Step樂段
    /// </summary>
    /// <param name="theStep">新的Step物件</param>
    public void ChangeSteps(GameObject theStep)
    {
        // Landings are ignored outside Running, so bounces during win, game over or revive screens
        // do not generate steps or change the record.
        if (State != GameState.Running)
        {
            return;
        }
        AudioManager.PlayAudioLand();

        if (player == null)
        {
            player = GameObject.Find("Player");
        }
        // Incremented before the current-step test, so bouncing on the step the player already
        // stands on still counts as a jump.
        this.levelRecord.JumpingCount++; // 跳躍次數
        this.levelRecord.PlayerPosition = this.player.transform.position; // 刷新玩家位置

        // 刷新HUD資訊
        UpdateLevelUI();

        // 是目前踩踏的Step
        if (this.IsCurrentStep(theStep))
        {
            // Landing on the current step leaves Steps, scenery and difficulty unchanged.
            return;
        }

        // MILESTONE - 判斷是否需要把MileStone插入Steps的最新一個位置
        if (theStep.tag == "MileStone" && !theStep.transform.IsChildOf(this.NextStep.transform))
        {
            // A milestone that is not part of NextStep means the player reached it ahead of the
            // generated path. The milestone at NextMileStoneIndex is appended so that CreateStep
            // measures from it and moves on to the following milestone.
            this.Steps.Add(this.MileStones[this.NextMileStoneIndex]);
            this.NextMileStoneIndex++;
            this.CurrentStep = Steps[Steps.Count - 1];
        }

        // GAMEWIN - 判斷是否為終點關卡
        if (theStep.tag == "Destination")
        {
            // Returns before CreateStep, which would otherwise look up a milestone beyond the last
            // one.
            this.GameWin();
            return;
        }

        // Adds a step beyond the newest one, then trims the oldest once the list is longer than
        // four.
        this.CreateStep();
        this.RemoveOldStep();

        // MILESTONE
        if (theStep.tag == "MileStone")
        {
            // NextMileStoneIndex has already advanced when the milestone entered Steps, so this
            // selects the difficulty of the segment after that milestone and restarts the diamond
            // count.
            this.SetGameSegmentPara();
        }
        // SWINGSTEP
        else if (theStep.tag == "SwingStep")
        {
            // The landed collider sits two levels below the object that carries StepManager.
            theStep.transform.parent.parent.GetComponent<StepManager>().Idel();
        }
        // The newest step is the target and the one before it is where the player stands; this
        // also moves CurrentStep onto a milestone inserted above.
        this.CurrentStep = Steps[Steps.Count - 2];
        this.NextStep = Steps[Steps.Count - 1];
        this.SetupLeaves();
        this.SetupHills();
        this.SetupIslands();
        this.SetupWaterBrightFxs();
    }

    /// <summary>
    /// State is set to GameWin before UpdateLevelUI, which forces progress to 100 percent;
    /// LevelRecord then stores that value as the level's best.
    /// </summary>
    public void GameWin()
    {
        AudioManager.PlayAudioWin();
        this.State = GameState.GameWin;
        this.player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        this.player.GetComponent<Rigidbody>().Sleep();
        UpdateLevelUI();
        this.LevelRecord(true);
        this.ShowViewGameWin();
    }

    /// <summary>
    /// Stops the player in place. A checkpoint index of −1 (none taken) or 3 or more skips the
    /// revive screen; indices 0 to 2 offer a revive.
    /// </summary>
    public void GameOver()
    {
        this.State = GameState.WaitForRevive;
        this.player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        this.player.GetComponent<Rigidbody>().Sleep();

        // Same index test as the three revive handlers, so a revive offered here always ends in
        // RestoreGameInCheckpoint.
        if (checkpointSnapshoot.MileStoneIndex <= -1 || checkpointSnapshoot.MileStoneIndex >= 3)
        {
            ShowViewGameOver();
        }
        else
        {
            ShowViewRevive();
        }
    }


    /// <summary>
    /// 顯示Game Over畫面
    /// </summary>
    private void ShowViewGameOver()
    {
        // Records the run before the view is filled in, so IsNewRecord and AddCoinNum already
        // reflect this attempt.
        this.State = GameState.GameOver;
        this.LevelRecord(false);

        this.ViewGameOver.SetActive(true);
        this.ViewGameOver.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        ViewGameOverManager viewGameOverManager = this.ViewGameOver.GetComponent<ViewGameOverManager>();
        viewGameOverManager.SetTitle(GamePlayerProfile.CurrentLevelTitle);
        viewGameOverManager.SetProgress(LevelProgressInt);
        viewGameOverManager.SetNewRecordFlag(this.levelRecord.IsNewRecord);
        viewGameOverManager.SetCoinAddNum(this.levelRecord.AddCoinNum);
        // The crown figure passed to the game-over view is the constant 0.
        viewGameOverManager.SetCrownNum(0);
        viewGameOverManager.SetDiamondNum(this.levelRecord.DiamondCollectionNum);
    }

    /// <summary>
    /// 顯示重生等待畫面
    /// </summary>
    private void ShowViewRevive()
    {
        // The reward-ad option is never shown when the profile has NoAds. Otherwise
        // IsTimeShowReviveAds decides, and that call also advances its countdown.
        bool showRewardAds;
        if (GamePlayerProfile.NoAds)
        {
            showRewardAds = false;
        }
        else
        {
            showRewardAds = IsTimeShowReviveAds();
        }

        this.ViewWaitToRevive.SetActive(true);
        this.ViewWaitToRevive.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        ViewWaitToReviveManager viewWaitToReviveManager = this.ViewWaitToRevive.GetComponent<ViewWaitToReviveManager>();
        viewWaitToReviveManager.SetShowRewardAds(showRewardAds);
        // The localized title is a format string filled with the remaining percentage; for
        // example, progress 50 fills in 50.
        string title = string.Format(LeanLocalization.GetTranslationText("GameUI_ReviveTitle"), 100 - LevelProgressInt);
        viewWaitToReviveManager.SetTitle(title);
    }

    /// <summary>
    /// 顯示遊戲成功畫面
    /// </summary>
    private void ShowViewGameWin()
    {
        this.ViewGameWin.SetActive(true);
        this.ViewGameWin.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        ViewGameWinManager viewGameWinManager = this.ViewGameWin.GetComponent<ViewGameWinManager>();
        viewGameWinManager.SetTitle(GamePlayerProfile.CurrentLevelTitle);
        viewGameWinManager.SetProgress(LevelProgressInt);
        viewGameWinManager.SetCoinAddNum(this.levelRecord.AddCoinNum);
        viewGameWinManager.SetCrownNum(this.levelRecord.CrownCollectionNum);
        viewGameWinManager.SetDiamondNum(this.levelRecord.DiamondCollectionNum);
    }

    /// <summary>
    /// 復活-免費看廣告復活
    /// </summary>
    private void ViewReviveFreeRevive()
    {
        // Takes one crystal without checking the balance, saves the profile, then resumes from the
        // checkpoint, or from the start if no valid checkpoint exists.
        this.ShowInterstitialAds();
        GamePlayerProfile.CrystalCount -= 1;
        GamePlayerProfile.Save();

        if (checkpointSnapshoot.MileStoneIndex <= -1 || checkpointSnapshoot.MileStoneIndex >= 3)
        {
            this.ResetGame();
        }
        else
        {
            this.RestoreGameInCheckpoint(checkpointSnapshoot);
        }

        System.GC.Collect();
    }

    /// <summary>
    /// 復活-獎勵廣告復活
    /// </summary>
    private void ViewReviveRewardRevive()
    {
        // Takes a crystal only when the balance is positive, then saves and resumes the same way
        // as the other revive handlers.
        if (GamePlayerProfile.CrystalCount > 0)
        {
            GamePlayerProfile.CrystalCount--;
        }
        GamePlayerProfile.Save();

        if (checkpointSnapshoot.MileStoneIndex <= -1 || checkpointSnapshoot.MileStoneIndex >= 3)
        {
            this.ResetGame();
        }
        else
        {
            this.RestoreGameInCheckpoint(checkpointSnapshoot);
        }

        System.GC.Collect();
    }

    /// <summary>
    /// 復活-付款復活
    /// </summary>
    private void ViewReviveCoinRevive()
    {
        // Charges the profile's revive price in coins; the crystal is only taken when one is
        // available.
        GamePlayerProfile.CoinsCount -= GamePlayerProfile.ReviveCoinPrice;
        if (GamePlayerProfile.CrystalCount > 0) //意外處理
        {
            GamePlayerProfile.CrystalCount--;
        }
        GamePlayerProfile.Save();

        if (checkpointSnapshoot.MileStoneIndex <= -1 || checkpointSnapshoot.MileStoneIndex >= 3)
        {
            this.ResetGame();
        }
        else
        {
            this.RestoreGameInCheckpoint(checkpointSnapshoot);
        }

        System.GC.Collect();
    }

    /// <summary>
    /// Creates a fade effect and hands it the target scene name and the current level's colour.
    /// </summary>
    private void ViewGameOverOnHome()
    {
        GameObject fadeEffect = Instantiate(this.CanvasFadeEffect);
        fadeEffect.GetComponent<FadeEffect>().SceneName = "Main Menu";
        fadeEffect.GetComponent<FadeEffect>().FadeColor = GamePlayerProfile.CurrentLevelColor;
        System.GC.Collect();
    }

    /// <summary>
    /// Plays the view's exit animation, takes one crystal, saves, and rebuilds the level from the
    /// start.
    /// </summary>
    private void ViewGameOverOnRestart()
    {
        this.ViewGameOver.GetComponent<Animator>().SetTrigger("Out");
        this.ShowInterstitialAds();
        System.GC.Collect();

        GamePlayerProfile.CrystalCount -= 1;
        GamePlayerProfile.Save();
        ResetGame();
    }

    /// <summary>
    /// Same hand-off as the game-over Home button.
    /// </summary>
    private void ViewGameWinOnHome()
    {
        GameObject fadeEffect = Instantiate(this.CanvasFadeEffect);
        fadeEffect.GetComponent<FadeEffect>().SceneName = "Main Menu";
        fadeEffect.GetComponent<FadeEffect>().FadeColor = GamePlayerProfile.CurrentLevelColor;
        System.GC.Collect();
    }

    /// <summary>
    /// The level index is advanced before the fade effect is configured. Otherwise this matches the
    /// Home handler, including the target scene.
    /// </summary>
    private void ViewGameWinOnNext()
    {
        GamePlayerProfile.CurrentLevelIndex++;
        GameObject fadeEffect = Instantiate(this.CanvasFadeEffect);
        fadeEffect.GetComponent<FadeEffect>().SceneName = "Main Menu";
        fadeEffect.GetComponent<FadeEffect>().FadeColor = GamePlayerProfile.CurrentLevelColor;
        System.GC.Collect();
    }

    private void ShowInterstitialAds()
    {
    }

    /// <summary>
    /// Countdown gate for reward ads. With a period of 2, successive calls return false (2 to 1),
    /// false (1 to 0), then true (reset to 2), which is one offer every third death. Without an
    /// AdsManager instance it returns false and leaves the counter unchanged.
    /// </summary>
    private bool IsTimeShowReviveAds()
    {
        bool showRewardAds = false;

        if (AdsManager.Instance != null)
        {
            AdsManager.Instance.PrepareRewardBasedVideo();

            if (this.ShowReviveAdsPeriodCounter <= 0)
            {
                this.ShowReviveAdsPeriodCounter = GamePlayerProfile.ShowReviveAdsPeriod;
                showRewardAds = true;
            }
            else
            {
                this.ShowReviveAdsPeriodCounter--;
            }
        }
        return showRewardAds;
    }

    /// <summary>
    /// Sets the camera's actual rotation and CameraMove's target rotation to the same Euler angles.
    /// </summary>
    private void SetMainCameraRotation()
    {
        Camera.main.transform.rotation = Quaternion.Euler(5f, 45f, 0.5f);
        Camera.main.GetComponent<CameraMove>().TargetRotation = new Vector3(5f, 45f, 0.5f);
    }

    /// <summary>
    /// 重置遊戲
    /// </summary>
    private void ResetGame()
    {
        // 重設關卡記錄
        this.levelRecord.AddCoinNum = 0;
        // Rebuilds the level from the start in numbered stages. Milestones are recreated before
        // stage 7 because CreateStep reads them. Scenery is rebuilt around the player only after
        // the player has been moved back to the start X.
        this.levelRecord.DiamondCollectionNum = 0;
        this.levelRecord.CrownCollectionNum = 0;
        this.levelRecord.JumpingCount = 0;
        this.levelRecord.LevelProgress = 0f;
        this.levelRecord.IsNewRecord = false;
        this.levelRecord.PlayerPosition.x = this.StartPositionX;
        this.diamondCounter = 0;
        this.crownConsumeRecord[0] = 0;
        this.crownConsumeRecord[1] = 0;
        this.crownConsumeRecord[2] = 0;

        // 1.Crown
        GameObject[] crowns = GameObject.FindGameObjectsWithTag("Crown");
        // The tagged search runs before CreateMileStones spawns new crowns, so only the old crowns
        // are collected for destruction.
        foreach (GameObject thing in crowns)
        {
            Destroy(thing);
        }

        // 2.MileStones
        foreach (GameObject theMileStone in this.MileStones)
        {
            if (theMileStone != null)
            {
                Destroy(theMileStone);
            }
        }
        // Cleared before CreateMileStones because that method appends to the list.
        this.MileStones.Clear();
        this.CreateMileStones(this.StartPosition);
        this.NextMileStoneIndex = 0;
        this.SetGameSegmentPara();

        // 3.Player
        Vector3 playerPosition = player.transform.position;
        // Keeps the player's current Z, lifts it to height 3 and moves it back to the start X.
        playerPosition.y = 3f;
        playerPosition.x = this.StartPositionX;

        player.transform.position = playerPosition;
        player.GetComponent<PlayerManager>().State = PlayerState.Nothing;
        player.GetComponent<Rigidbody>().WakeUp();
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.GetComponent<TrailRenderer>().enabled = false;

        // 4.MainCamera
        Camera mainCamera = Camera.main;
        // The camera trails 10 units behind the player on X; it keeps its Y and Z, and
        // CameraMove's target is set to the same point.
        Vector3 cameraPosition = mainCamera.transform.position;
        cameraPosition.x = player.transform.position.x - 10f;
        mainCamera.transform.position = cameraPosition;
        mainCamera.GetComponent<CameraMove>().TargetPosition = cameraPosition;
        this.SetMainCameraRotation();

        // 5.Diamond
        GameObject[] diamonds = GameObject.FindGameObjectsWithTag("Diamond");
        // Runs before the steps are rebuilt, so a diamond spawned by the new CreateStep call is
        // not caught by this search.
        foreach (GameObject thing in diamonds)
        {
            Destroy(thing);
        }

        // 6.Ripples
        GameObject[] ripples = GameObject.FindGameObjectsWithTag("Ripples");
        foreach (GameObject thing in ripples)
        {
            Destroy(thing);
        }

        // 7.Step
        foreach (GameObject theStep in this.Steps)
        {
            // Only objects with a StepManager are destroyed here. The start point and milestones
            // in the list lack one; the milestones were already destroyed in stage 2.
            if (theStep.GetComponent<StepManager>() != null)
            {
                Destroy(theStep);
            }
        }
        this.Steps.Clear();
        // The original StartPoint object is not reused. A fresh plain step at the start position
        // becomes the first entry, with its target position equal to its spawn position.
        GameObject startStepObject = Instantiate(StepObj, this.StartPosition, Quaternion.identity);
        startStepObject.GetComponent<StepManager>().NewPosition = this.StartPosition;
        this.Steps.Add(startStepObject);
        CreateStep();
        this.CurrentStep = Steps[Steps.Count - 2];
        this.NextStep = Steps[Steps.Count - 1];

        // 8.WaterBrightFXs
        Vector3 waterBrightFxPosition = this.WaterBrightFXs[0].transform.position;
        // Places effect 0 at player − 250 and effect 1 at player + 250, and makes index 1 current.
        // SetupWaterBrightFxs then moves effect 0 ahead once the player passes player + 50.
        waterBrightFxPosition.x = player.transform.position.x - WaterBrightFXLong * 0.5f;
        this.WaterBrightFXs[0].transform.position = waterBrightFxPosition;
        waterBrightFxPosition.x = player.transform.position.x + WaterBrightFXLong * 0.5f;
        this.WaterBrightFXs[1].transform.position = waterBrightFxPosition;
        this.currentWaterBrightFXIndex = 1;

        // 9.HillGroups
        foreach (GameObject thing in hillGroups[0])
        {
            Destroy(thing);
        }
        hillGroups[0].Clear();
        foreach (GameObject thing in hillGroups[1])
        {
            Destroy(thing);
        }
        hillGroups[1].Clear();
        this.currentHillGroupIndex = 0;
        // Both buffers were emptied, so the new batch goes into index 0 and the refresh point
        // restarts from the player's position.
        this.CreateHills(this.player.transform.position);
        this.LastHillsCreatePoint = this.player.transform.position;

        // 10.IslandObjs
        foreach (GameObject thing in islandGroups[0])
        {
            Destroy(thing);
        }
        islandGroups[0].Clear();
        foreach (GameObject thing in islandGroups[1])
        {
            Destroy(thing);
        }
        islandGroups[1].Clear();
        this.currentIslandGroupIndex = 0;
        this.CreateIslands(this.player.transform.position);
        this.LastIslandsCreatePoint = this.player.transform.position;

        // 11.Leaf
        foreach (GameObject thing in leafGroups[0])
        {
            Destroy(thing);
        }
        leafGroups[0].Clear();
        foreach (GameObject thing in leafGroups[1])
        {
            Destroy(thing);
        }
        leafGroups[1].Clear();
        this.currentLeafGroupIndex = 0;
        this.CreateLeaves(this.player.transform.position);
        this.LastLeavesCreatePoint = this.player.transform.position;

        // 12.LevelRecord
        this.levelRecord.JumpingCount = 0;
        // Overwrites the position whose X was already reset at the top of the method.
        this.levelRecord.PlayerPosition = this.StartPosition;

        // 13.CheckpointSnapshoot
        this.checkpointSnapshoot.MileStoneIndex = -1;
        this.checkpointSnapshoot.MileStonePosition = this.StartPosition;

        this.ProgressText.text = "0.0%";
        this.ProgressBar.OldProgressValue = GamePlayerProfile.LevelProgress[GamePlayerProfile.CurrentLevelIndex];
        this.UpdateLevelUI();
        this.State = GameState.Running;
    }

    /// <summary>
    /// 記錄關卡相關數值
    /// </summary>
    /// <param name="isWin">是否成功</param>
    private void LevelRecord(bool isWin)
    {
        /*************************關卡進度記錄*************************************************/
        int oldLevelProgress = GamePlayerProfile.LevelProgress[GamePlayerProfile.CurrentLevelIndex];
        // Progress is only written when it beats the stored value, which also marks the result as
        // a new record.
        if (this.LevelProgressInt > oldLevelProgress)
        {
            GamePlayerProfile.LevelProgress[GamePlayerProfile.CurrentLevelIndex] = this.LevelProgressInt;
            this.levelRecord.IsNewRecord = true;
        }


        /*************************關卡寶石記錄*************************************************/
        int oldDiamondCount = GamePlayerProfile.LevelDiamondCollectCount[GamePlayerProfile.CurrentLevelIndex];
        // Coins are paid only for improvement over the stored best. For example, a best of 1 and a
        // run of 3 at a rate of 10 pays (3 − 1) × 10 = 20.
        if (this.levelRecord.DiamondCollectionNum > oldDiamondCount)
        {
            GamePlayerProfile.LevelDiamondCollectCount[GamePlayerProfile.CurrentLevelIndex] = this.levelRecord.DiamondCollectionNum;
            // AddCoinNum accumulates the diamond payout and, on a win, the crown payout; the
            // result views show this total.
            int addCoinNum = (this.levelRecord.DiamondCollectionNum - oldDiamondCount) * GamePlayerProfile.Diamond2CoinRate;
            GamePlayerProfile.CoinsCount += addCoinNum;
            this.levelRecord.AddCoinNum += addCoinNum;
        }

        /*************************關卡皇冠記錄*************************************************/
        if (isWin)
        {
            // Each slot is 0 or −1, so this subtracts one crown per checkpoint that was restored.
            // For example, 3 crowns with one restore at checkpoint 1 gives 2, and a negative
            // result is clamped to 0.
            int delCount = this.crownConsumeRecord[0] + this.crownConsumeRecord[1] + this.crownConsumeRecord[2];
            this.levelRecord.CrownCollectionNum += delCount;
            if (this.levelRecord.CrownCollectionNum < 0)
            {
                this.levelRecord.CrownCollectionNum = 0;
            }

            int oldCrownCount = GamePlayerProfile.LevelCrownCollectCount[GamePlayerProfile.CurrentLevelIndex];
            if (this.levelRecord.CrownCollectionNum > oldCrownCount)
            {
                GamePlayerProfile.LevelCrownCollectCount[GamePlayerProfile.CurrentLevelIndex] = this.levelRecord.CrownCollectionNum;
                int addCoinNum = (this.levelRecord.CrownCollectionNum - oldCrownCount) * GamePlayerProfile.Crown2CoinRate;
                GamePlayerProfile.CoinsCount += addCoinNum;
                this.levelRecord.AddCoinNum += addCoinNum;
            }
        }
        // Saves once whether or not any best changed.
        GamePlayerProfile.Save();
    }

    /// <summary>
    /// Derives progress from the player's X, so the player must already be known.
    /// </summary>
    private void UpdateLevelUI()
    {
        // 更新進度條
        float newPositionProgress = this.player.transform.position.x - this.StartPositionX;
        // For example, a player 300 units past the start gives 300 / 800 = 0.375. The text reads
        // "37.5%" and the integer value is 37.
        float newLevelProgress = newPositionProgress / LevelDistance;
        if (newLevelProgress > 1f || this.State == GameState.GameWin)
        {
            newLevelProgress = 1f;
        }

        // 更新文字
        this.ProgressText.text = string.Format("{0:F1}%", newLevelProgress * 100f);

        // 進度不低於已通過的檢查點
        int newProgressValue = Mathf.FloorToInt(newLevelProgress * 100f);
        // The bar never drops below the last checkpoint's share: with checkpoint 1 saved and 37.5
        // percent travelled, the value becomes (1 + 1) × 25 = 50. With no checkpoint (−1) the
        // floor is 0.
        if ((this.checkpointSnapshoot.MileStoneIndex + 1) * 25f > newLevelProgress * 100f)
        {
            newProgressValue = (this.checkpointSnapshoot.MileStoneIndex + 1) * 25;
        }

        this.ProgressBar.NewProgressValue = newProgressValue;
        // LevelProgressInt feeds the result views and LevelRecord; levelRecord keeps the unrounded
        // fraction.
        this.LevelProgressInt = newProgressValue > 100 ? 100 : newProgressValue;
        this.levelRecord.LevelProgress = newLevelProgress;
    }

    /// <summary>
    /// 存檔
    /// </summary>
    /// <param name="checkpointIndex">檢查點位置</param>
    private void SaveCheckpoint(int checkpointIndex)
    {
        // The milestone at checkpointIndex must still exist in MileStones. Its position later
        // becomes the base for diamond spacing in CreateStep.
        this.checkpointSnapshoot.MileStoneIndex = checkpointIndex;
        this.checkpointSnapshoot.MileStonePosition = this.MileStones[checkpointIndex].transform.position;
        this.checkpointSnapshoot.LevelRecord = this.levelRecord;
        this.checkpointSnapshoot.LastHillsCreatePoint = this.LastHillsCreatePoint;
        this.checkpointSnapshoot.LastIslandsCreatePoint = this.LastIslandsCreatePoint;
        this.checkpointSnapshoot.LastLeavesCreatePoint = this.LastLeavesCreatePoint;
    }

    /// <summary>
    /// 由已存檔狀態恢復遊戲
    /// </summary>
    /// <param name="checkpointSnapshoot">檢查點位置</param>
    /// 目前先將所有東西刪除後重新生成
    private void RestoreGameInCheckpoint(LevelSnapshoot checkpointSnapshoot)
    {
        // A repeated restore at the same checkpoint writes −1 again rather than lowering it
        // further, so a win deducts at most one crown per checkpoint.
        this.crownConsumeRecord[checkpointSnapshoot.MileStoneIndex] = -1; //因為下面的.CrownCollectionNum會加1所以要設定-1
        // Reverts all run statistics, including jumps, diamonds and crowns, to their values when
        // the checkpoint was saved.
        this.levelRecord = checkpointSnapshoot.LevelRecord;
        this.diamondCounter = 0;

        // 1.Crown
        GameObject[] crowns = GameObject.FindGameObjectsWithTag("Crown");
        foreach (GameObject thing in crowns)
        {
            thing.SetActive(false); // Hide game object work aroud https://fogbugz.unity3d.com/default.asp?683607_9if68
            Destroy(thing);
        }

        // 2.MileStones
        foreach (GameObject theMileStone in this.MileStones)
        {
            if (theMileStone != null)
            {
                Destroy(theMileStone);
            }
        }
        this.MileStones.Clear();
        // Milestones before the checkpoint become null slots. The checkpoint milestone is rebuilt
        // without its crown, and later milestones get their crowns again.
        int tempMileStoneIndex = checkpointSnapshoot.MileStoneIndex;
        // The checkpoint milestone is rebuilt first because the player and the first entry of
        // Steps are both placed on it below.
        this.CreateMileStonesFromIndex(this.StartPosition, tempMileStoneIndex, true);
        this.NextMileStoneIndex = tempMileStoneIndex + 1;
        SetGameSegmentPara();

        // 3.Player
        Vector3 playerPosition = MileStones[tempMileStoneIndex].transform.position;
        // The player appears one unit above the checkpoint milestone.
        playerPosition.y += 1f;
        player.transform.position = playerPosition;
        player.GetComponent<PlayerManager>().State = PlayerState.Nothing;
        player.GetComponent<Rigidbody>().WakeUp();
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.GetComponent<TrailRenderer>().enabled = false;

        // 4.MainCamera
        Camera mainCamera = Camera.main;
        Vector3 cameraPosition = mainCamera.transform.position;
        cameraPosition.x = player.transform.position.x - 10f;
        mainCamera.transform.position = cameraPosition;
        mainCamera.GetComponent<CameraMove>().TargetPosition = cameraPosition;
        this.SetMainCameraRotation();

        // 5.Diamond
        GameObject[] diamonds = GameObject.FindGameObjectsWithTag("Diamond");
        foreach (GameObject thing in diamonds)
        {
            Destroy(thing);
        }

        // 6.Ripples
        GameObject[] ripples = GameObject.FindGameObjectsWithTag("Ripples");
        foreach (GameObject thing in ripples)
        {
            Destroy(thing);
        }

        // 7.Step
        foreach (GameObject theStep in this.Steps)
        {
            if (theStep.GetComponent<StepManager>() != null)
            {
                Destroy(theStep);
            }
        }
        this.Steps.Clear();
        // The checkpoint milestone seeds the step window, so the first generated step is measured
        // from it toward the next milestone.
        this.Steps.Add(MileStones[tempMileStoneIndex]);
        this.CreateStep();
        this.CurrentStep = Steps[Steps.Count - 2];
        this.NextStep = Steps[Steps.Count - 1];

        // 8.WaterBrightFXs
        Vector3 waterBrightFxPosition = this.WaterBrightFXs[0].transform.position;
        waterBrightFxPosition.x = player.transform.position.x - WaterBrightFXLong * 0.5f;
        this.WaterBrightFXs[0].transform.position = waterBrightFxPosition;
        waterBrightFxPosition.x = player.transform.position.x + WaterBrightFXLong * 0.5f;
        this.WaterBrightFXs[1].transform.position = waterBrightFxPosition;
        this.currentWaterBrightFXIndex = 1;

        // 9.HillGroups
        foreach (GameObject thing in hillGroups[0])
        {
            Destroy(thing);
        }
        hillGroups[0].Clear();
        foreach (GameObject thing in hillGroups[1])
        {
            Destroy(thing);
        }
        hillGroups[1].Clear();
        this.currentHillGroupIndex = 0;
        this.CreateHills(this.player.transform.position);
        this.LastHillsCreatePoint = this.player.transform.position;

        // 10.IslandObjs
        foreach (GameObject thing in islandGroups[0])
        {
            Destroy(thing);
        }
        islandGroups[0].Clear();
        foreach (GameObject thing in islandGroups[1])
        {
            Destroy(thing);
        }
        islandGroups[1].Clear();
        this.currentIslandGroupIndex = 0;
        this.CreateIslands(this.player.transform.position);
        this.LastIslandsCreatePoint = this.player.transform.position;

        // 11.Leaf
        foreach (GameObject thing in leafGroups[0])
        {
            Destroy(thing);
        }
        leafGroups[0].Clear();
        foreach (GameObject thing in leafGroups[1])
        {
            Destroy(thing);
        }
        leafGroups[1].Clear();
        this.currentLeafGroupIndex = 0;
        this.CreateLeaves(this.player.transform.position);
        this.LastLeavesCreatePoint = this.player.transform.position;

        this.UpdateLevelUI();

        this.State = GameState.Running;
    }

    /// <summary>
    /// 目前是否是玩家踩踏StepObj
    /// </summary>
    private bool IsCurrentStep(GameObject theStep)
    {
        // Same identity-or-child test as in IsWrongStep; a collider nested in the current step
        // counts as that step.
        bool isCurrentStep = false;
        // 1.是目前踩踏的Step
        if (theStep == this.CurrentStep || theStep.transform.IsChildOf(this.CurrentStep.transform))
        {
            isCurrentStep = true;
        }

        return isCurrentStep;
    }

    /// <summary>
    /// 創建背景中的雲
    /// </summary>
    private void CreateClouds()
    {
        // Clouds are not stored in any list, so neither reset path removes or recreates them.
        // Segment i covers X from −500 + 1000·i to 900 units beyond that.
        Vector3 position = new Vector3();
        for (int i = 0; i < CloudDistributeSegments; i++)
        {
            for (int j = 0; j < CloudDistributeCount; j++)
            {
                position.y = Random.value * CloudDistributeHeight;
                position.x = Random.value * CloudDistributeLong * 0.9f;
                position.z = Random.value * CloudDistributeWidth;
                position.x += CloudMinX + CloudDistributeLong * i;
                position.y += CloudMinY;
                position.z += CloudMinZ;
                Instantiate(this.CloudObj, position, Quaternion.identity);
            }
        }
    }

    /// <summary>
    /// 設置水面閃亮特效
    /// </summary>
    private void SetupWaterBrightFxs()
    {
        // Fires when the player passes 200 units before the current effect's centre (250 back, 50
        // forward). The other effect then jumps 1000 units forward. After a reset at player X p,
        // passing p + 50 moves effect 0 to p + 750, and passing p + 550 moves effect 1 to p +
        // 1250.
        if (this.player.transform.position.x > this.WaterBrightFXs[currentWaterBrightFXIndex].transform.position.x - WaterBrightFXLong * 0.5f + 50f)
        {
            this.currentWaterBrightFXIndex = 1 - this.currentWaterBrightFXIndex;
            Vector3 position = this.WaterBrightFXs[currentWaterBrightFXIndex].transform.position;
            position.x += WaterBrightFXLong * 2f;
            this.WaterBrightFXs[currentWaterBrightFXIndex].transform.position = position;
        }
    }

    /// <summary>
    /// 設置所有的島嶼(根據情況刪新舊的與生成新的)
    /// </summary>
    private void SetupIslands()
    {
        // A refresh happens once the player is 100 units past the last island origin. The origin
        // then moves 500 ahead, the older buffer is emptied and refilled, and the batch spawned
        // last time stays until the next refresh.
        if (this.player.transform.position.x > this.LastIslandsCreatePoint.x + IslandDistributeLong * 0.2f)
        {
            this.LastIslandsCreatePoint.x += IslandDistributeLong;
            // Must run before the index flips: it clears the non-current buffer, which then
            // becomes current and receives the new batch.
            this.RemoveOldIslands();
            this.currentIslandGroupIndex = 1 - this.currentIslandGroupIndex;
            this.CreateIslands(this.LastIslandsCreatePoint);
        }
    }

    /// <summary>
    /// 刪除島嶼
    /// </summary>
    private void RemoveOldIslands()
    {
        // The non-current buffer is the older batch when SetupIslands calls this.
        int theOldIslandGroupIndex = 1 - this.currentIslandGroupIndex;
        foreach (GameObject theIsland in islandGroups[theOldIslandGroupIndex])
        {
            Destroy(theIsland);
        }
        islandGroups[theOldIslandGroupIndex].Clear();
    }

    /// <summary>
    /// 創建背景中的群島
    /// </summary>
    private void CreateIslands(Vector3 position)
    {
        // Placement starts 50 units ahead of the given origin.
        Vector3 createIslandPoint = position;
        createIslandPoint.x += 50f;
        // Stops once the walk reaches 500 units past the origin, for example at offsets near 50,
        // 150, 250, 350 and 450, which gives five islands.
        while (createIslandPoint.x - position.x < IslandDistributeLong)
        {
            // Each jitter of up to ±5 units carries over into every later island in the batch.
            createIslandPoint.x += (Random.value - 0.5f) * IslandStepLengthVoice; //產生浮島位置偏移量
            createIslandPoint.y = -3f;
            createIslandPoint.z = IslandMinDistance + Random.value * IslandDistributeWidth; //產生浮島靠近Z軸的距離
            int objIndex = Random.Range(0, this.IslandObjs.Length);
            GameObject island = Instantiate(this.IslandObjs[objIndex], createIslandPoint, Quaternion.Euler(0f, Random.value * 360f, 0f));
            islandGroups[this.currentIslandGroupIndex].Add(island);
            createIslandPoint.x += IslandStepLength;
        }
    }

    /// <summary>
    /// 設置所有的山丘(根據情況刪新舊的與生成新的)
    /// </summary>
    private void SetupHills()
    {
        // A refresh happens once the player is half a batch (800 units) past the last hill origin;
        // the origin then advances by a full 1600-unit batch.
        if (this.player.transform.position.x > this.LastHillsCreatePoint.x + HillDistributeLong * HillDistributeSegments * 0.5f)
        {
            this.LastHillsCreatePoint.x += HillDistributeLong * HillDistributeSegments;
            this.RemoveOldHills();
            this.currentHillGroupIndex = 1 - this.currentHillGroupIndex;
            this.CreateHills(this.LastHillsCreatePoint);
        }
    }

    /// <summary>
    /// 刪除山丘
    /// </summary>
    private void RemoveOldHills()
    {
        // Same buffer rule as RemoveOldIslands.
        int theOldHillGroupIndex = 1 - this.currentHillGroupIndex;
        foreach (GameObject theHill in hillGroups[theOldHillGroupIndex])
        {
            Destroy(theHill);
        }
        hillGroups[theOldHillGroupIndex].Clear();
    }

    /// <summary>
    /// 創建背景中的山丘
    /// </summary>
    private void CreateHills(Vector3 position)
    {
        // Y is fixed at 10 and Z is offset from the origin's Z; the origin's Y is not used.
        Vector3 createHillPoint = new Vector3();
        for (int i = 0; i < HillDistributeSegments; i++)
        {
            for (int j = 0; j < HillDistributeCount; j++)
            {
                createHillPoint.y = 10f;
                createHillPoint.x = Random.value * HillDistributeLong * 0.9f;
                createHillPoint.z = Random.value * HillDistributeWidth;
                // Hill i lands between origin + 70 + 200·i and 180 units beyond that, so each hill
                // stays in its own 200-unit slot.
                createHillPoint.x += position.x + HillDistributeLead + HillDistributeLong * i;
                createHillPoint.z += position.z + 300f;
                int objIndex = Random.Range(0, this.HillGroups.Length);

                GameObject hill = Instantiate(this.HillGroups[objIndex], createHillPoint, Quaternion.Euler(0f, 160f + Random.value * 45f, 0f));
                hillGroups[this.currentHillGroupIndex].Add(hill);
            }
        }
    }

    /// <summary>
    /// 設置所有的樹葉塊(根據情況刪新舊的與生成新的)
    /// </summary>
    private void SetupLeaves()
    {
        // A refresh happens once the player is 50 units past the last leaf origin; the origin then
        // advances by one 100-unit batch.
        if (this.player.transform.position.x > this.LastLeavesCreatePoint.x + LeafDistributeLong * 0.5f)
        {
            this.LastLeavesCreatePoint.x += LeafDistributeLong;
            this.RemoveOldLeaves();
            this.currentLeafGroupIndex = 1 - this.currentLeafGroupIndex;
            this.CreateLeaves(this.LastLeavesCreatePoint);
        }
    }

    /// <summary>
    /// 刪除樹葉塊
    /// </summary>
    private void RemoveOldLeaves()
    {
        // Same buffer rule as RemoveOldIslands.
        int theOldLeafGroupIndex = 1 - this.currentLeafGroupIndex;
        foreach (GameObject theLeaf in leafGroups[theOldLeafGroupIndex])
        {
            Destroy(theLeaf);
        }
        leafGroups[theOldLeafGroupIndex].Clear();
    }

    /// <summary>
    /// 創建背景中的樹葉塊
    /// </summary>
    private void CreateLeaves(Vector3 position)
    {
        // Leaves cover [origin X, origin X + 100) and origin Z ± 20.
        Vector3 createLeafPoint = new Vector3();
        for (int i = 0; i < LeafDistributeCount; i++)
        {
            createLeafPoint.y = -2.99f;
            createLeafPoint.x = Random.value * LeafDistributeLong;
            createLeafPoint.z = Random.value * LeafDistributeWidth;
            createLeafPoint.x += position.x;
            createLeafPoint.z += position.z - LeafDistributeWidth * 0.5f;
            // Rejected points are skipped, not retried, so a batch may hold fewer than 20 leaves.
            if (Mathf.Abs(createLeafPoint.z - position.z) > LeafAvoidDistance)
            {
                GameObject leaf = Instantiate(LeafObj, createLeafPoint, Quaternion.identity);
                leafGroups[this.currentLeafGroupIndex].Add(leaf);
            }
        }

        // The second prefab follows the same placement rules, five tries at a slightly higher Y.
        for (int i = 0; i < LeafDistributeCount2; i++)
        {
            createLeafPoint.y = -2.9f;
            createLeafPoint.x = Random.value * LeafDistributeLong;
            createLeafPoint.z = Random.value * LeafDistributeWidth;
            createLeafPoint.x += position.x;
            createLeafPoint.z += position.z - LeafDistributeWidth * 0.5f;
            if (Mathf.Abs(createLeafPoint.z - position.z) > LeafAvoidDistance)
            {
                GameObject leaf = Instantiate(Leaf2Obj, createLeafPoint, Quaternion.identity);
                leafGroups[this.currentLeafGroupIndex].Add(leaf);
            }
        }
    }

    /// <summary>
    /// 生成一個Step物件在待命的StepObjs中(基於關卡段落參數設定難度)
    /// </summary>
    private void CreateStep()
    {
        //當需要插入MILESTONE
        float distanceToMileStone = this.MileStones[this.NextMileStoneIndex].transform.position.x - Steps[Steps.Count - 1].transform.position.x;
        // If the next milestone is closer than 1.5 step averages (18 units at 12), the milestone
        // itself is appended as the next standing place, and no new step or diamond is made.
        if (distanceToMileStone < StepDistanceAverage * 1.5f)
        {
            this.Steps.Add(this.MileStones[this.NextMileStoneIndex]);
            this.NextMileStoneIndex++;
            return;
        }

        // The distance is average − voice/2 + random·voice: with 12 and 6 it falls in [9, 15).
        float voiceDistance = Random.value * StepDistanceVoice;
        float newStepDistance = this.StepDistanceAverage - this.StepDistanceVoice * 0.5f + voiceDistance;

        // Once fewer than 23 units remain, the new step goes halfway. For example, a gap of 20
        // puts it 10 ahead, and the next call sees 10 < 18 and inserts the milestone.
        if (distanceToMileStone < StepDistanceAverage * 2f - 1f) //距離剩下兩個Step的長度時
        {
            newStepDistance = distanceToMileStone * 0.5f;
        }
        // Uses the same formula as the distance; every segment sets the average and voice to 0, so
        // the target height is 0.
        float voiceHeight = Random.value * this.StepHeightVoice;
        float newStepHeight = this.StepHeightAverage - this.StepHeightVoice * 0.5f + voiceHeight;
        Vector3 newStepPosition = Steps[Steps.Count - 1].transform.position;
        newStepPosition.x = newStepPosition.x + newStepDistance;
        newStepPosition.y = newStepHeight;
        Vector3 newStepOriginPosition = newStepPosition; //新Step起始位置
        Vector3 newStepDesPosition = newStepPosition; //新Step目的位置
        // The step is spawned at birth height and given its resting position separately through
        // NewPosition.
        newStepOriginPosition.y = this.StepBirthHeight;
        newStepDesPosition.y = newStepHeight;

        GameObject step;

        // One roll checked against running totals. In segment 3, values below 0.2 give up-down,
        // below 0.4 swing, below 0.6 spikeweed, and the rest plain. A type whose flag is off is
        // skipped, and its range falls through to the next test or to plain.
        float judgeValue = Random.value;
        if (this.haveUpDownStep && judgeValue < this.upDownStepChance) // 產生上下速移動物件
        {
            step = Instantiate(this.UpDownStepObj, newStepOriginPosition, Quaternion.identity);
        }
        else if (this.haveSwingStep && judgeValue < this.swingStepChance + this.upDownStepChance) // 產生擺動速移動物件
        {
            step = Instantiate(this.SwingStepObj, newStepOriginPosition, Quaternion.identity);
        }
        else if (this.haveSpikeweedStep && judgeValue < this.spikeweedStepChance + this.swingStepChance + this.upDownStepChance) // 產生雜草速移動物件
        {
            step = Instantiate(this.SpikeweedStepObj, newStepOriginPosition, Quaternion.identity);
        }
        else
        {
            step = Instantiate(this.StepObj, newStepOriginPosition, Quaternion.identity);
        }

        step.GetComponent<StepManager>().NewPosition = newStepDesPosition;

        this.Steps.Add(step);

        //產生寶石
        if (this.diamondCounter < SegmentDiamondNum && MileStoneDistance * (diamondCounter + 1) / (SegmentDiamondNum + 1) < newStepOriginPosition.x - this.checkpointSnapshoot.MileStonePosition.x)
        {
            // The k-th diamond of a segment appears on the first step spawned more than
            // 200·(k+1)/4 units past the checkpoint position, that is 50, 100 and 150. The step
            // supplies the exact position.
            Vector3 dps = step.GetComponent<StepManager>().GetDiamondPosition();
            Instantiate(this.DiamondObj, dps, this.DiamondObj.transform.rotation);
            this.diamondCounter++;
        }
    }

    /// <summary>
    /// 刪除最舊Step
    /// </summary>
    private void RemoveOldStep()
    {
        // Trims one entry per call, and whatever is oldest is destroyed, whether a generated step,
        // a milestone or the start point.
        if (this.Steps.Count > 4)
        {
            Destroy(this.Steps[0]);
            this.Steps.RemoveAt(0);
        }
    }

    /// <summary>
    /// Builds all four milestones with crowns, from index 0.
    /// </summary>
    private void CreateMileStones(Vector3 startPosition)
    {
        this.CreateMileStonesFromIndex(startPosition, 0, false);
    }

    /// <summary>
    /// Milestone i sits at start X + 200·(i + 1): with a start X of 0 that is 200, 400, 600 and
    /// 800. Slots below fromIndex get null placeholders.
    /// </summary>
    private void CreateMileStonesFromIndex(Vector3 startPosition, int fromIndex, bool noStartCrown)
    {
        Vector3 newMileStonePosition = startPosition;
        // Milestones use height 4 and Z 0 whatever the start point's height and depth.
        newMileStonePosition.y = 4f;
        newMileStonePosition.z = 0f;

        for (int i = 0; i < MileStoneCount; i++)
        {
            newMileStonePosition.x = newMileStonePosition.x + MileStoneDistance;
            // The last milestone sits lower, at −2.8, and receives no crown below.
            if (i == MileStoneCount - 1)
            {
                newMileStonePosition.y = -2.8f;
            }

            if (i < fromIndex)
            {
                // Keeps list indices equal to milestone numbers, which CreateStep, SaveCheckpoint
                // and crown checkpoint indices depend on.
                MileStones.Add(null);
            }
            else
            {
                GameObject milestone = Instantiate(this.MileStoneObjs[i], newMileStonePosition, Quaternion.identity);
                MileStones.Add(milestone);

                // On restore, the crown at the checkpoint milestone has already been collected and
                // is not spawned again.
                if (noStartCrown && i == fromIndex)
                {
                    continue;
                }

                // 創建皇冠
                if (i != MileStoneCount - 1)
                {
                    Vector3 crownPosition = newMileStonePosition;
                    crownPosition.y = -0.3f;
                    GameObject crown = Instantiate(CrownObj, crownPosition, CrownObj.transform.rotation);
                    // The crown carries the milestone index it belongs to, matching the
                    // checkpointIndex that CollectCrown and SaveCheckpoint receive.
                    crown.GetComponent<Crown>().CheckpointIndex = i;
                }
            }
        }
    }

    /// <summary>
    /// 設置關卡的難度
    /// </summary>
    private void SetGameSegmentPara()
    {
        // Each new segment gets its own three diamonds.
        this.diamondCounter = 0;

        // Every branch uses the same spacing (12 ± 3) and zero height; only the special step types
        // differ. Segment 0 is plain, 1 adds up-down steps, 2 adds swing steps and 3 adds
        // spikeweed steps, each at 20 percent.
        if (this.NextMileStoneIndex == 0) // 設置第一段落
        {
            this.StepDistanceAverage = 12f;
            this.StepDistanceVoice = 6f;
            this.StepHeightAverage = 0f;
            this.StepHeightVoice = 0f;
            this.haveUpDownStep = false;
            this.upDownStepChance = 0f;
            this.haveSwingStep = false;
            this.swingStepChance = 0f;
            this.haveSpikeweedStep = false;
            this.spikeweedStepChance = 0f;
        }
        else if (this.NextMileStoneIndex == 1) // 設置第二段落
        {
            this.StepDistanceAverage = 12f;
            this.StepDistanceVoice = 6f;
            this.StepHeightAverage = 0f;
            this.StepHeightVoice = 0f;
            this.haveUpDownStep = true;
            this.upDownStepChance = 0.2f;
            this.haveSwingStep = false;
            this.swingStepChance = 0f;
            this.haveSpikeweedStep = false;
            this.spikeweedStepChance = 0f;

        }
        else if (this.NextMileStoneIndex == 2) // 設置第三段落
        {
            this.StepDistanceAverage = 12f;
            this.StepDistanceVoice = 6f;
            this.StepHeightAverage = 0f;
            this.StepHeightVoice = 0f;
            this.haveUpDownStep = true;
            this.upDownStepChance = 0.2f;
            this.haveSwingStep = true;
            this.swingStepChance = 0.2f;
            this.haveSpikeweedStep = false;
            this.spikeweedStepChance = 0f;
        }
        else if (this.NextMileStoneIndex == 3) // 設置第四段落
        {
            this.StepDistanceAverage = 12f;
            this.StepDistanceVoice = 6f;
            this.StepHeightAverage = 0f;
            this.StepHeightVoice = 0f;
            this.haveUpDownStep = true;
            this.upDownStepChance = 0.2f;
            this.haveSwingStep = true;
            this.swingStepChance = 0.2f;
            this.haveSpikeweedStep = true;
            this.spikeweedStepChance = 0.2f;
        }
        else
        {
            // Reached when NextMileStoneIndex is 4 or more, after the last milestone has entered
            // Steps; only plain steps are generated.
            this.StepDistanceAverage = 12f;
            this.StepDistanceVoice = 6f;
            this.StepHeightAverage = 0f;
            this.StepHeightVoice = 0f;
            this.haveUpDownStep = false;
            this.upDownStepChance = 0f;
            this.haveSwingStep = false;
            this.swingStepChance = 0f;
            this.haveSpikeweedStep = false;
            this.spikeweedStepChance = 0f;
        }
    }
}
