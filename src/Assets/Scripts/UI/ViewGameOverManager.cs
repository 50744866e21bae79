/*
 * Drives the game-over screen. Callers push the title, level progress, coins earned, crowns,
 * diamonds and new-record flag through the Set methods, and Update copies these fields to the UI
 * every frame until the view starts closing. Start caches child widgets by path and tints the
 * backdrop with the level colour. Buttons play a click sound and then either open the coin or
 * crystal shop sibling view with this view as its parent, or raise OnHome or OnRestart for other
 * code to handle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Lean.Localization;

public class ViewGameOverManager : MonoBehaviour
{
    //消息界面Text组件
    private Text textTitle;

    //滑动条
    private Slider sliderProgress;
    private Text textProgress;
    private GameObject newRecordFlag; //新记录标记

    //gem组件
    private Text textCoinNum;
    private Text textCrownNum;
    private Text textDiamondNum;

    private Image panelMaskImage;

    private GameObject buttonGetCrystal;
    private GameObject buttonRestart;

    //界面元素
    private ViewCommon ViewCoinShop;
    private ViewCommon ViewCrystalShop;

    //界面数据
    private string viewTitle;
    private int levelProgress;
    private bool isLevelNewRecord;
    private int crownNum;
    private int diamondNum;
    private int addCoinNum;

    private bool IsClosing;

    //点击重开按钮事件
    public UnityEvent OnRestart;
    //点击Home按钮事件
    public UnityEvent OnHome;

    // Use this for initialization
    void Start()
    {
        textTitle = transform.Find("TextTitle").GetComponent<Text>();

        sliderProgress = transform.Find("SliderProgress").GetComponent<Slider>();
        newRecordFlag = transform.Find("SliderProgress/NewRecordFlag").gameObject;
        textProgress = transform.Find("SliderProgress/TextProgress").GetComponent<Text>();

        textCoinNum = transform.Find("TextCoinNum").GetComponent<Text>();
        textDiamondNum = transform.Find("TextDiamondNum").GetComponent<Text>();
        textCrownNum = transform.Find("TextCrownNum").GetComponent<Text>();

        buttonGetCrystal = transform.Find("ButtonGetCrystal").gameObject;
        buttonRestart = transform.Find("ButtonRestart").gameObject;

        panelMaskImage = transform.Find("PanelMask").GetComponent<Image>();
        // The backdrop takes the current level's colour at 60% opacity. This is read only once in
        // Start, so a later colour change is not picked up by this object.
        Color levelColor = GamePlayerProfile.CurrentLevelColor;
        levelColor.a = 0.6f;
        panelMaskImage.color = levelColor;

        newRecordFlag.SetActive(false);

        ViewCoinShop = this.transform.parent.Find("ViewCoinShop").GetComponent<ViewCommon>();
        ViewCrystalShop = this.transform.parent.Find("ViewCrystalShop").GetComponent<ViewCommon>();
    }

    private void OnEnable()
    {
        // Re-enabling the view resumes the per-frame refresh that a restart or a disable had
        // stopped.
        IsClosing = false;
    }

    private void OnDisable()
    {
        IsClosing = true;
    }

    // Update is called once per frame
    void Update()
    {
        // While closing, the labels keep their last values instead of being rewritten.
        if (IsClosing == true)
        {
            return;
        }

        textTitle.text = viewTitle;

        // Progress is a percentage: 75 sets the slider to 0.75 and the label to "75%".
        sliderProgress.value = levelProgress / 100.0f;
        textProgress.text = string.Format("{0:D}%", levelProgress);

        textCoinNum.text = string.Format("+{0:D}", addCoinNum);
        textCrownNum.text = string.Format("{0:D}/{1:D}", crownNum, GamePlayerProfile.CrownTotalCount);
        textDiamondNum.text = string.Format("{0:D}/{1:D}", diamondNum, GamePlayerProfile.DiamondTotalCount);

        newRecordFlag.SetActive(isLevelNewRecord);

        // With no crystals left, the restart button is replaced by the get-crystal button, so
        // restarting needs at least one crystal.
        if (GamePlayerProfile.CrystalCount > 0)
        {
            buttonRestart.SetActive(true);
            buttonGetCrystal.SetActive(false);
        }
        else
        {
            buttonRestart.SetActive(false);
            buttonGetCrystal.SetActive(true);
        }
    }

    /// <summary>
    /// 打开商店界面
    /// </summary>
    public void OpenViewCoinShop()
    {
        AudioManager.PlayAudioButtonClick();

        // Passing this view's name makes the shop block and later restore interaction on this view
        // rather than on its default parent.
        this.ViewCoinShop.ParentViewName = this.name;
        this.ViewCoinShop.Open();
    }

    /// <summary>
    /// 打开水晶商店界面
    /// </summary>
    public void OpenViewCrystalShop()
    {
        AudioManager.PlayAudioButtonClick();

        this.ViewCrystalShop.ParentViewName = this.name;
        this.ViewCrystalShop.Open();
    }

    /// <summary>
    /// 设置GameOver界面标题
    /// </summary>
    /// <param name="title"></param>
    public void SetTitle(string title)
    {
        this.viewTitle = title;
    }

    public void SetProgress(int progress)
    {
        this.levelProgress = progress;
    }

    public void SetCoinAddNum(int count)
    {
        this.addCoinNum = count;
    }

    public void SetCrownNum(int count)
    {
        this.crownNum = count;
    }

    public void SetDiamondNum(int count)
    {
        this.diamondNum = count;
    }

    public void SetNewRecordFlag(bool isNewRecord)
    {
        this.isLevelNewRecord = isNewRecord;
    }
    
    public void ViewGameOverOnHome()
    {
        AudioManager.PlayAudioButtonClick();

        OnHome.Invoke();
    }

    public void ViewGameOverOnRestart()
    {
        AudioManager.PlayAudioButtonClick();

        // From this frame on, the labels stop refreshing; OnEnable clears the flag when the view
        // is next enabled.
        this.IsClosing = true; //并不是直接关闭了界面，还是需要先关闭再打开的步骤。需要等一会儿。
        OnRestart.Invoke();
    }
}
