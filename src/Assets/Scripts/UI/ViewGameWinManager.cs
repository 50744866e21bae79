/*
 * Shows the level-won panel. SetTitle, SetProgress, SetCoinAddNum and SetCrownNum only store
 * values, and Update copies them into the texts, slider, crown images and perfect flag every
 * frame. SetDiamondNum instead writes its text at once, and SetCoinAddNum also starts the coin
 * animation when the button is known. Start finds the child widgets, tints the mask with the
 * current level color and finds the two shop views beside this panel. The home and next handlers
 * play a click and raise OnHome or OnNext.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Lean.Localization;

public class ViewGameWinManager : MonoBehaviour
{
    /// <summary>
    /// Index i holds crown i+1. Update always sets the gray and colored images at the same index to
    /// opposite states.
    /// </summary>
    private GameObject[] grayCrownImages = new GameObject[3];
    private GameObject[] crownImages = new GameObject[3];

    //消息界面Text组件
    private Text textTitle;

    //滑动条
    private Slider sliderProgress;
    private Text textProgress;
    private GameObject perfectFlag; //新记录标记

    //gem组件
    private Text textCoinNum;
    private Text textCrownNum;
    private Text textDiamondNum;

    private Image panelMaskImage;

    private ButtonAddCoin buttonAddCoin;

    //界面元素
    private ViewCommon ViewCoinShop;
    private ViewCommon ViewCrystalShop;

    //界面数据
    private string viewTitle;
    private int levelProgress;
    private int crownNum;
    private int diamondNum;
    private int addCoinNum;

    //点击下一关按钮事件
    public UnityEvent OnNext;
    //点击Home按钮事件
    public UnityEvent OnHome;

    void Start()
    {
        textTitle = transform.Find("TextTitle").GetComponent<Text>();

        sliderProgress = transform.Find("SliderProgress").GetComponent<Slider>();
        perfectFlag = transform.Find("SliderProgress/NewRecordFlag").gameObject;
        textProgress = transform.Find("SliderProgress/TextProgress").GetComponent<Text>();

        textCoinNum = transform.Find("TextCoinNum").GetComponent<Text>();
        textDiamondNum = transform.Find("TextDiamondNum").GetComponent<Text>();
        textCrownNum = transform.Find("TextCrownNum").GetComponent<Text>();

        grayCrownImages[0] = transform.Find("RawImage (2)/GrayCrown1").gameObject;
        grayCrownImages[1] = transform.Find("RawImage (2)/GrayCrown2").gameObject;
        grayCrownImages[2] = transform.Find("RawImage (2)/GrayCrown3").gameObject;

        crownImages[0] = transform.Find("RawImage (2)/Crown1").gameObject;
        crownImages[1] = transform.Find("RawImage (2)/Crown2").gameObject;
        crownImages[2] = transform.Find("RawImage (2)/Crown3").gameObject;

        perfectFlag.SetActive(false);

        panelMaskImage = transform.Find("PanelMask").GetComponent<Image>();
        Color levelColor = GamePlayerProfile.CurrentLevelColor;
        // Only alpha is overridden, to 0.6, so the mask keeps the level's hue but is partly
        // transparent.
        levelColor.a = 0.6f;
        panelMaskImage.color = levelColor;

        // The shop views are siblings of this panel, so they are found through the parent
        // transform.
        ViewCoinShop = this.transform.parent.Find("ViewCoinShop").GetComponent<ViewCommon>();
        ViewCrystalShop = this.transform.parent.Find("ViewCrystalShop").GetComponent<ViewCommon>();
        buttonAddCoin = transform.Find("ButtonAddCoin").GetComponent<ButtonAddCoin>();
    }

    // Update is called once per frame
    void Update()
    {
        textTitle.text = viewTitle;

        // Progress is a percentage: 75 gives slider value 0.75 and text "75%". The 100.0f divisor
        // avoids integer division.
        sliderProgress.value = levelProgress / 100.0f;
        textProgress.text = string.Format("{0:D}%", levelProgress);

        textCoinNum.text = string.Format("+{0:D}", addCoinNum);
        textCrownNum.text = string.Format("{0:D}/{1:D}", crownNum, GamePlayerProfile.CrownTotalCount);

        // With crownNum 2, indices 0 and 1 show colored crowns and index 2 shows gray. With 0, all
        // three are gray, and values of 3 or more make all three colored.
        for (int i = 0; i < crownImages.Length; i++)
        {
            if (i < crownNum)
            {
                //灰色的变成彩色的
                crownImages[i].SetActive(true);
                grayCrownImages[i].SetActive(false);
            }
            else
            {
                crownImages[i].SetActive(false);
                grayCrownImages[i].SetActive(true);
            }
        }

        // The flag appears once crownNum reaches the profile's total and hides again below it.
        if (crownNum >= GamePlayerProfile.CrownTotalCount)
        {
            perfectFlag.SetActive(true);
        }
        else
        {
            perfectFlag.SetActive(false);
        }
    }

    /// <summary>
    /// 打开商店界面
    /// </summary>
    public void OpenViewCoinShop()
    {
        AudioManager.PlayAudioButtonClick();

        // This panel's name is set on the shop's ParentViewName before Open runs.
        this.ViewCoinShop.ParentViewName = this.name;
        this.ViewCoinShop.Open();
    }

    public void OpenViewCrystalShop()
    {
        AudioManager.PlayAudioButtonClick();

        this.ViewCrystalShop.ParentViewName = this.name;
        this.ViewCrystalShop.Open();
    }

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

        // buttonAddCoin is found only in Start, so an earlier call stores the count for Update but
        // skips the animation.
        if (buttonAddCoin != null)
        {
            buttonAddCoin.ShowCoinAnimation(count);
        }
    }

    public void SetCrownNum(int count)
    {
        this.crownNum = count;
    }

    public void SetDiamondNum(int count)
    {
        // This writes the text directly, so Start must already have found textDiamondNum.
        this.textDiamondNum.text = string.Format("{0:D}/{1:D}", count, GamePlayerProfile.DiamondTotalCount);
    }

    public void SetNewRecordFlag(bool isNewRecord)
    {
    }

    public void ViewGameWinOnHome()
    {
        AudioManager.PlayAudioButtonClick();

        OnHome.Invoke();
    }

    public void ViewGameWinOnNext()
    {
        AudioManager.PlayAudioButtonClick();

        OnNext.Invoke();
    }
}
