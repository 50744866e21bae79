// The scenes the scripts look up, laid out in code as Unity's editor would have saved them: the objects, the
// children at the paths the scripts Find, their components and inspector values, and the buttons' wiring.
// Placeholders carry no art: a prefab is a named GameObject with the components the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using Lean.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        // These names are the keys LoadScene is called with. Loading is the one Host.Start loads.
        Scene("Loading", Loading);
        Scene("Main Menu", MainMenu);
        Scene("Level_Spring", () => Level("Level_Spring"));
        Scene("Level_ColdSea", () => Level("Level_ColdSea"));
    }

    static void Scene(string name, Action build)
    {
        // Every load prints its "loading scene" line first and then builds.
        Engine.RegisterScene(name, () =>
        {
            Host.Out.WriteLine("loading scene: " + name);
            build();
        });
    }

    // helpers

    static GameObject Obj(string name, Transform parent, Vector3 position = default(Vector3))
    {
        // The parent is set before localPosition, so the position is relative to the parent. For a
        // root object, the local position is the world position.
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        go.transform.localPosition = position;
        return go;
    }

    static GameObject Prefab(string name, string tag = "Untagged")
    {
        // The tag matters to Host: the MileStone and Destination tags are what make objects
        // platforms there.
        GameObject go = Engine.Prefab(name);
        go.tag = tag;
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    static Text Label(string name, Transform parent)
    {
        return Add<Text>(name, parent);
    }

    /// <summary>
    /// Every button gets an Image. A null onClick leaves it with no listener, as for ButtonOK and
    /// ButtonAddCoin.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        Button button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    static GameObject Path(Transform parent, string path)
    {
        // Reuses existing children and creates missing ones, so paths with a shared prefix share
        // nodes. For example, "RawImage (2)/GrayCrown1" and "RawImage (2)/Crown1" end up under one
        // RawImage (2). It returns the last node.
        foreach (string part in path.Split('/'))
        {
            Transform child = parent.Find(part);
            parent = child != null ? child : Obj(part, parent).transform;
        }
        return parent.gameObject;
    }

    /// <summary>
    /// a view: canvas group and an animator whose "Close" / "Out" state hides it when it ends
    /// </summary>
    static GameObject View(string name, Transform canvas)
    {
        GameObject view = Obj(name, canvas);
        view.AddComponent<RectTransform>();
        view.AddComponent<CanvasGroup>();
        Animator animator = view.AddComponent<Animator>();
        // Both states last 0.3 seconds.
        animator.AddState("Close", 0.3f, new ViewOutBehaviour());
        animator.AddState("Out", 0.3f, new ViewOutBehaviour());
        return view;
    }

    static ViewCommon CommonView(string name, Transform canvas, string parentView = "ViewMainMenu")
    {
        // The ViewCommon is told its parent view by name; the default is the main menu. Its
        // ButtonClose is wired to Close.
        ViewCommon common = View(name, canvas).AddComponent<ViewCommon>();
        common.ParentViewName = parentView;
        Btn("ButtonClose", common.transform, common.Close);
        return common;
    }

    static GameObject EventSystemObject()
    {
        return Add<EventSystem>("EventSystem", null).gameObject;
    }

    static GameObject Camera(Vector3 position)
    {
        GameObject camera = Obj("Main Camera", null, position);
        // Tagged MainCamera so Camera.main, which Show reads, finds it.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        return camera;
    }

    /// <summary>
    /// what the menu and both levels share, as prefabs would be: the two shops and the message box
    /// </summary>
    static void Shops(Transform canvas, string parentView)
    {
        // Both shops name parentView as their parent. In the menu that is ViewMainMenu; in a level
        // it is ViewGameOver.
        ViewCommon coinView = CommonView("ViewCoinShop", canvas, parentView);
        CoinShopManager coinShop = coinView.gameObject.AddComponent<CoinShopManager>();
        coinShop.Coins800Price = Label("TextCoins800Price", coinView.transform);
        coinShop.Coins2400Price = Label("TextCoins2400Price", coinView.transform);
        coinShop.ButtonCoins800 = Btn("ButtonCoins800", coinView.transform, coinShop.OnBuyCoins800);
        coinShop.ButtonCoins2400 = Btn("ButtonCoins2400", coinView.transform, coinShop.OnBuyCoins2400);

        ViewCommon crystalView = CommonView("ViewCrystalShop", canvas, parentView);
        CrystalShopManager crystalShop = crystalView.gameObject.AddComponent<CrystalShopManager>();
        // Path builds the nested panels, so the free and 50-crystal buttons sit at those exact
        // depths.
        GameObject free = Path(crystalView.transform, "PanelContent/PanelLeft/PanelItem1/PanelCrystalFree");
        Label("Text", Btn("ButtonFree", free.transform, crystalShop.OnButtonFree).transform);
        GameObject crystal50 = Path(crystalView.transform, "PanelContent/PanelRight/PanelItem2/PanelCrystal50");
        Btn("ButtonCoin", crystal50.transform, crystalShop.OnButtonCoin);

        GameObject messageBox = Obj("MessageBox", canvas);
        messageBox.AddComponent<RectTransform>();
        messageBox.AddComponent<MessageBox>();
        GameObject content = Obj("PanelContent", messageBox.transform);
        Label("TextTitle", content.transform);
        Label("TextMessage", content.transform);
        Btn("ButtonOK", content.transform, null);
    }

    static AudioSource Sound(string name, Transform parent, bool loop)
    {
        AudioSource source = Add<AudioSource>(name, parent);
        source.loop = loop;
        // A half-second clip: 22050 samples at 44100 Hz on one channel.
        source.clip = AudioClip.Create(name, 22050, 1, 44100, false);
        return source;
    }

    // Loading: the managers kept for the whole game

    static void Loading()
    {
        Obj("Loading", null).AddComponent<Loading>();

        GameObject audio = Obj("AudioManager", null);
        // Of the effects, only Pressure loops; both level tracks below loop too.
        foreach (string effect in new[] { "ButtonClick", "Pressure", "FallWater", "TouchSpikeweed", "Land", "Win", "Collect" })
        {
            Sound(effect, audio.transform, effect == "Pressure");
        }
        Sound("Level_Spring", audio.transform, true);
        Sound("Level_ColdSea", audio.transform, true);
        // AudioManager is added after all its child sources exist.
        audio.AddComponent<AudioManager>();

        Obj("LeanLocalization", null).AddComponent<LeanLocalization>();
        GameObject loaders = Obj("LeanLocalizationLoaders", null);
        // One LeanLanguageCSV per language, all on the same object. Each reads
        // Localization/<language>.txt beside the executable; a missing file throws out of the
        // scene build.
        foreach (string language in new[] { "English", "ChineseSimplified", "ChineseTraditional", "Japanese" })
        {
            LeanLanguageCSV loader = loaders.AddComponent<LeanLanguageCSV>();
            loader.Language = language;
            loader.Source = new TextAsset(File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Localization", language + ".txt")));
        }

        Obj("StoreManager", null).AddComponent<StoreManager>();
        Obj("AdsManager", null).AddComponent<AdsManager>();
    }

    // Main Menu: the levels to browse, the menu view, settings, team, help, shops, help tip

    static GameObject LevelProfilePrefab(string levelName, string title, Color background, bool unknown)
    {
        LevelProfile profile = Prefab(levelName).AddComponent<LevelProfile>();
        profile.LevelName = levelName;
        profile.Title = title;
        profile.BackGround = background;
        profile.IsUnknown = unknown;
        return profile.gameObject;
    }

    static T At<T>(Transform root, string path)
    {
        // A missing path fails at once with a null reference.
        return root.Find(path).GetComponent<T>();
    }

    /// <summary>
    /// the canvas first and the menu manager last: its Start hides the views after their own Start ran
    /// </summary>
    static void MainMenu()
    {
        EventSystemObject();
        GameObject camera = Camera(new Vector3(0f, 5f, -20f));
        // Null while the buttons are built. The lambdas read the variable only when clicked, after
        // the manager is assigned near the end. settings below works the same way.
        MainMenuManager menu = null;
        Obj("AddCrystal", null).AddComponent<AddCrystal>();

        Transform canvas = Obj("Canvas", null).transform;
        Transform main = Obj("ViewMainMenu", canvas).transform;
        main.gameObject.AddComponent<CanvasGroup>();
        foreach (string text in new[] { "TextTitle", "TextLevelPercent", "TextDiamondCount", "TextCrownCount" })
        {
            Label(text, main);
        }
        Btn("ButtonGo", main, () => menu.OnStart());
        Btn("ButtonLeft", main, () => menu.OnLeft());
        Btn("ButtonRight", main, () => menu.OnRight());
        Btn("ButtonGetCrystal", main, () => menu.OnOpenViewCrystalShop());
        Btn("ButtonSettings", main, () => menu.OnOpenViewSettings());
        Btn("ButtonCoinShop", main, () => menu.OnOpenViewCoinShop());
        Btn("ButtonCrystalShop", main, () => menu.OnOpenViewCrystalShop());
        // ButtonAddCoin gets no listener; it carries its own ButtonAddCoin component instead.
        GameObject addCoin = Btn("ButtonAddCoin", main, null).gameObject;
        Label("Text", addCoin.transform);
        addCoin.AddComponent<ButtonAddCoin>();
        GameObject addCrystal = Btn("ButtonAddCrystal", main, () => menu.OnOpenViewCrystalShop()).gameObject;
        Label("Text", addCrystal.transform);
        Add<Image>("ImageProgress", addCrystal.transform);
        addCrystal.AddComponent<ButtonAddCrystal>();
        MainMenuNoAds noAds = main.gameObject.AddComponent<MainMenuNoAds>();
        noAds.ButtonNoAds = Btn("ButtonNoAds", main, noAds.OnBuyNoAds);

        ViewCommon viewTeam = CommonView("ViewTeam", canvas);
        viewTeam.gameObject.AddComponent<TeamViewManager>();
        GameObject team = Obj("TeamContent", viewTeam.transform);
        team.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 2000f);
        team.AddComponent<TeamContentScroll>();
        ViewCommon viewHelp = CommonView("ViewHelp", canvas);

        ViewCommon settingsView = CommonView("ViewSettings", canvas);
        SettingsManager settings = null;
        Label("TextSubtitlePurchase", settingsView.transform);
        Btn("ButtonRestorePurchase", settingsView.transform, () => settings.OnPurchaseRestor());
        Label("TextSubtitleAds", settingsView.transform);
        Button settingsNoAds = Btn("ButtonNoAds", settingsView.transform, () => settings.OnBuyNoAds());
        List<GameObject> languageButtons = new List<GameObject>();
        // One button per language, each with a ButtonLangGroupItem holding its language and a
        // RawImage child. The list is handed to settings below.
        foreach (SystemLanguage language in new[] { SystemLanguage.English, SystemLanguage.ChineseSimplified, SystemLanguage.ChineseTraditional, SystemLanguage.Japanese })
        {
            Button button = Btn("ButtonLang" + language, settingsView.transform, () => settings.OnLangSelected());
            button.gameObject.AddComponent<ButtonLangGroupItem>().language = language;
            Obj("RawImage", button.transform);
            languageButtons.Add(button.gameObject);
        }
        Btn("ButtonTeam", settingsView.transform, () => settings.OnAboutTeam());
        Btn("ButtonHelp", settingsView.transform, () => settings.OnHelp());
        // Added only after its buttons exist, so the lists and fields assigned next point at built
        // objects.
        settings = settingsView.gameObject.AddComponent<SettingsManager>();
        settings.ButtonNoAds = settingsNoAds;
        settings.ButtonLangGroup = languageButtons;
        settings.ToggleMusic = Add<Toggle>("ToggleMusic", settingsView.transform);
        settings.ToggleSoundEffect = Add<Toggle>("ToggleSoundEffect", settingsView.transform);

        settings.ViewTeam = viewTeam;
        settings.ViewHelp = viewHelp;

        Shops(canvas, "ViewMainMenu");

        HelpTipManager helpTip = Obj("HelpTip", canvas).AddComponent<HelpTipManager>();
        Btn("ButtonClose", helpTip.transform, helpTip.CloseMe);

        camera.AddComponent<MenuCameraMove>();
        // The menu manager goes on the camera, added after MenuCameraMove.
        menu = camera.AddComponent<MainMenuManager>();
        // Three levels to browse; only the third is marked unknown.
        menu.Levels.Add(LevelProfilePrefab("Level_Spring", "MainMenu_LevelSpring", new Color(0.55f, 0.85f, 0.6f), false));
        menu.Levels.Add(LevelProfilePrefab("Level_ColdSea", "MainMenu_LevelColdSea", new Color(0.55f, 0.75f, 0.95f), false));
        menu.Levels.Add(LevelProfilePrefab("Level_Unknown", "MainMenu_LevelUnknown", new Color(0.6f, 0.6f, 0.6f), true));
        menu.TextTitle = At<Text>(main, "TextTitle");
        menu.TextLevelPercent = At<Text>(main, "TextLevelPercent");
        menu.TextDiamondCount = At<Text>(main, "TextDiamondCount");
        menu.TextCrownCount = At<Text>(main, "TextCrownCount");
        menu.ButtonGo = At<Button>(main, "ButtonGo");
        menu.ButtonLeft = At<Button>(main, "ButtonLeft");
        menu.ButtonRight = At<Button>(main, "ButtonRight");
        menu.ButtonGetCrystal = At<Button>(main, "ButtonGetCrystal");
        menu.ViewSettings = settingsView;
        menu.ViewCoinShop = At<ViewCommon>(canvas, "ViewCoinShop");
        menu.ViewCrystalShop = At<ViewCommon>(canvas, "ViewCrystalShop");
        menu.CanvasFadeEffect = FadePrefab();
    }

    static GameObject FadePrefab()
    {
        GameObject fade = Prefab("CanvasFadeEffect");
        fade.AddComponent<FadeEffect>();
        Add<Image>("Image", fade.transform);
        return fade;
    }

    // Levels: player, start point, level manager with its prefabs, HUD and the views of a run

    static GameObject StepPrefab(string name, StepType1 type)
    {
        GameObject step = Prefab(name);
        // StepType is stored as an int. A Normal step gets only the two shadow children.
        step.AddComponent<StepManager>().StepType = (int)type;
        Obj("StepShadowH", step.transform);
        Obj("StepShadowV", step.transform);
        if (type == StepType1.UpDown)
        {
            // The moving, swinging and spikeweed parts each sit under a Cupe child where Host's
            // land finds them. On the swing step, Cupe itself is tagged SwingStep; on the
            // spikeweed step, the tagged Spikeweed is a child of Cupe.
            Path(step.transform, "UpDownStep").AddComponent<Animator>();
            Path(step.transform, "UpDownStep/Cupe/Light").AddComponent<MeshRenderer>();
        }
        else if (type == StepType1.Swing)
        {
            Path(step.transform, "SwingStep").AddComponent<Animator>();
            Path(step.transform, "SwingStep/Light").AddComponent<MeshRenderer>();
            Path(step.transform, "SwingStep/Cupe").tag = "SwingStep";
        }
        else if (type == StepType1.SpikeweedNor)
        {
            Path(step.transform, "SpikeweedStep/Cupe").AddComponent<Animator>();
            Path(step.transform, "SpikeweedStep/Cupe/Light").AddComponent<MeshRenderer>();
            Path(step.transform, "SpikeweedStep/Cupe/Spikeweed").tag = "Spikeweed";
        }
        return step;
    }

    static ParticleSystem Particles(string name, Transform parent, Vector3 position)
    {
        return Obj(name, parent, position).AddComponent<ParticleSystem>();
    }

    static void Level(string levelName)
    {
        bool coldSea = levelName == "Level_ColdSea";
        Obj("GameManager", null).AddComponent<GameManager>();
        EventSystemObject();
        Camera(new Vector3(-10f, 6f, -15f)).AddComponent<CameraMove>();

        GameObject startPoint = Obj("StartPoint", null);

        // The player starts 3 units up at the origin.
        GameObject player = Obj("Player", null, new Vector3(0f, 3f, 0f));
        player.AddComponent<Rigidbody>();
        player.AddComponent<TrailRenderer>();
        Obj("Model", player.transform).AddComponent<Animator>();
        PlayerManager playerManager = player.AddComponent<PlayerManager>();
        playerManager.PressFX = Particles("PressFX", player.transform, Vector3.zero);
        playerManager.LandFX = Particles("LandFX", player.transform, Vector3.zero);
        ParticleSystem ripples = Prefab("Ripples", "Ripples").AddComponent<ParticleSystem>();
        playerManager.Ripples = ripples;
        GameObject energy = Prefab("EnergyInstrument");
        Add<Slider>("Slider", energy.transform);
        playerManager.EnergyInstrumentObj = energy;
        playerManager.EnergyInstrumentPos = new Vector3(0f, 2f, 0f);

        // the views first: the level manager's Start hides them, after their own Start
        Transform canvas = Obj("Canvas", null).transform;
        Text progressText = Label("ProgressText", canvas);
        GameObject bar = Obj("LevelProgressBar", canvas);
        Add<Slider>("SliderOld", bar.transform);
        Add<Slider>("SliderNew", bar.transform);
        LevelProgressBar progressBar = bar.AddComponent<LevelProgressBar>();

        GameObject gameOver = View("ViewGameOver", canvas);
        ViewGameOverManager over = gameOver.AddComponent<ViewGameOverManager>();
        ResultTexts(gameOver.transform);
        Btn("ButtonGetCrystal", gameOver.transform, over.OpenViewCrystalShop);
        Btn("ButtonCoinShop", gameOver.transform, over.OpenViewCoinShop);
        Btn("ButtonRestart", gameOver.transform, over.ViewGameOverOnRestart);
        Btn("ButtonHome", gameOver.transform, over.ViewGameOverOnHome);

        GameObject gameWin = View("ViewGameWin", canvas);
        ViewGameWinManager win = gameWin.AddComponent<ViewGameWinManager>();
        ResultTexts(gameWin.transform);
        // Three gray and coloured crown pairs, all under one shared RawImage (2).
        for (int i = 1; i <= 3; i++)
        {
            Path(gameWin.transform, "RawImage (2)/GrayCrown" + i);
            Path(gameWin.transform, "RawImage (2)/Crown" + i);
        }
        GameObject addCoin = Btn("ButtonAddCoin", gameWin.transform, null).gameObject;
        Label("Text", addCoin.transform);
        addCoin.AddComponent<ButtonAddCoin>();
        Btn("ButtonCrystalShop", gameWin.transform, win.OpenViewCrystalShop);
        Btn("ButtonCoinShop", gameWin.transform, win.OpenViewCoinShop);
        Btn("ButtonNext", gameWin.transform, win.ViewGameWinOnNext);
        Btn("ButtonHome", gameWin.transform, win.ViewGameWinOnHome);

        GameObject revive = View("ViewWaitToRevive", canvas);
        // Has both a ViewCommon and its own manager.
        revive.AddComponent<ViewCommon>();
        ViewWaitToReviveManager wait = revive.AddComponent<ViewWaitToReviveManager>();
        Add<Image>("PanelMask", revive.transform);
        Label("TextTitle", Path(revive.transform, "Panel").transform);
        Transform buttons = Path(revive.transform, "Panel/PanelButtons").transform;
        Obj("ImageAds", Btn("ButtonReviveFree", buttons, wait.OnFreeRevive).transform);
        Btn("ButtonReviveCoin", buttons, wait.OnCoinRevive);
        // Panel exists by now, because Path created it above for the title.
        Btn("ButtonGetCrystal", revive.transform.Find("Panel"), wait.OpenViewCrystalShop);
        Btn("ButtonCoinShop", revive.transform.Find("Panel"), wait.OpenViewCoinShop);
        Btn("ButtonClose", revive.transform, wait.OnClose);

        Shops(canvas, "ViewGameOver");

        GameObject fade = FadePrefab();

        GameObject managerObject = Obj("LevelManager", null);
        MonoBehaviour manager;
        // Only Cold Sea gets a SnowFX child, the one show reports, together with its own manager.
        // Spring instead gets the HillGroups field.
        if (coldSea)
        {
            Particles("SnowFX", managerObject.transform, new Vector3(0f, 30f, 0f));
            manager = managerObject.AddComponent<LevelColdSeaManager>();
        }
        else
        {
            manager = managerObject.AddComponent<LevelSpringManager>();
            Inspector(manager, "HillGroups", new[] { Prefab("Hills1"), Prefab("Hills2") });
        }
        // Field values must match the field types, or SetValue throws. The two water effects are
        // root objects at x 250 and 750, 3 units below zero.
        Inspector(manager, "StepObj", StepPrefab("Step", StepType1.Normal), "UpDownStepObj", StepPrefab("UpDownStep", StepType1.UpDown),
            "SwingStepObj", StepPrefab("SwingStep", StepType1.Swing), "SpikeweedStepObj", StepPrefab("SpikeweedStep", StepType1.SpikeweedNor),
            "MileStoneObjs", MileStones(), "LeafObj", Prefab("Leaf"), "Leaf2Obj", Prefab("Leaf2"),
            "IslandObjs", new[] { Prefab("Island1"), Prefab("Island2") }, "CloudObj", Prefab("Cloud"),
            "CrownObj", CrownPrefab(), "DiamondObj", DiamondPrefab(), "StartPoint", startPoint.transform,
            "ProgressBar", progressBar, "ProgressText", progressText, "ViewGameOver", gameOver, "CanvasFadeEffect", fade,
            "WaterBrightFXs", new[] { Particles("WaterBrightFX1", null, new Vector3(250f, -3f, 0f)), Particles("WaterBrightFX2", null, new Vector3(750f, -3f, 0f)) });
    }

    /// <summary>
    /// sets a script's fields by name, as the inspector does for both level managers
    /// </summary>
    static void Inspector(object target, params object[] namesAndValues)
    {
        // Values come in name, value pairs. GetField with only a name finds public fields, and a
        // name with no such field throws on the null it returns.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            target.GetType().GetField((string)namesAndValues[i]).SetValue(target, namesAndValues[i + 1]);
        }
    }

    /// <summary>
    /// The same result texts, progress slider and mask are shared by the game-over and win views.
    /// </summary>
    static void ResultTexts(Transform view)
    {
        Label("TextTitle", view);
        GameObject slider = Add<Slider>("SliderProgress", view).gameObject;
        Obj("NewRecordFlag", slider.transform);
        Label("TextProgress", slider.transform);
        Label("TextCoinNum", view);
        Label("TextDiamondNum", view);
        Label("TextCrownNum", view);
        Add<Image>("PanelMask", view);
    }

    static List<GameObject> MileStones()
    {
        List<GameObject> mileStones = new List<GameObject>();
        for (int i = 1; i <= 4; i++)
        {
            // MileStone1 to MileStone3 are tagged MileStone and the fourth is tagged Destination.
            // Both tags make them platforms for Host.
            mileStones.Add(Prefab("MileStone" + i, i < 4 ? "MileStone" : "Destination"));
        }
        return mileStones;
    }

    static GameObject CrownPrefab()
    {
        // The Crown and Diamond prefabs are tagged with their own names.
        GameObject crown = Prefab("Crown", "Crown");
        crown.AddComponent<Crown>();
        return crown;
    }

    static GameObject DiamondPrefab()
    {
        GameObject diamond = Prefab("Diamond", "Diamond");
        diamond.AddComponent<Diamond>();
        return diamond;
    }
}
