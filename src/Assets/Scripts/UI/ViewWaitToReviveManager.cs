/*
 * Runs the revive prompt shown after the player fails. It offers a free revive (gated by a
 * rewarded video when SetShowRewardAds is true), a coin revive, a give-up path, and shortcuts to
 * the coin and crystal shops. Choosing a revive or giving up raises a UnityEvent for other code
 * and deactivates this view. While a shop or video is up, the animator is frozen with speed 0 and
 * resumed afterwards. Ad callbacks only record a RewardResult, which Update then acts on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//等待复活界面管理
public class ViewWaitToReviveManager : MonoBehaviour
{
    //消息界面Text组件
    private Text textTitle;

    //界面元素
    private ViewCommon ViewCoinShop;
    private ViewCommon ViewCrystalShop;

    private GameObject ShowRewardFlag;
    private GameObject ButtonCoinRevive;
    private GameObject buttonGetCrystal;
    private GameObject panelButtons;

    private Image panelMaskImage;

    private Animator animator;

    //界面数据
    private bool showRewardAds;
    private string viewTitle;
    private RewardResult rewardResult;

    //免费复活事件
    public UnityEvent OnFreeReviveEvent;
    //金币复活事件
    public UnityEvent OnCoinReviveEvent;
    //放弃复活事件
    public UnityEvent OnGameOverEvent;
    //看完奖励视频复活事件
    public UnityEvent OnRewardReviveEvent;

    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();

        textTitle = transform.Find("Panel/TextTitle").GetComponent<Text>();
        ShowRewardFlag = transform.Find("Panel/PanelButtons/ButtonReviveFree/ImageAds").gameObject;
        ButtonCoinRevive = transform.Find("Panel/PanelButtons/ButtonReviveCoin").gameObject;
        panelButtons = transform.Find("Panel/PanelButtons").gameObject;
        buttonGetCrystal = transform.Find("Panel/ButtonGetCrystal").gameObject;

        panelMaskImage = transform.Find("PanelMask").GetComponent<Image>();
        Color levelColor = GamePlayerProfile.CurrentLevelColor;
        levelColor.a = 0.6f;
        panelMaskImage.color = levelColor;

        ViewCoinShop = this.transform.parent.Find("ViewCoinShop").GetComponent<ViewCommon>();
        ViewCrystalShop = this.transform.parent.Find("ViewCrystalShop").GetComponent<ViewCommon>();
    }

    private void OnEnable()
    {
        // On the first enable, OnEnable runs before Start, so the animator is not yet cached. On
        // later enables, this undoes any freeze left by a shop or video.
        if (animator != null)
        {
            animator.speed = 1f;
        }

        // Clears any result from a previous showing, then requests a video and subscribes.
        // OnDisable removes the same two listeners, so a hidden view gets no ad callbacks.
        rewardResult = RewardResult.Nothing;

        AdsManager.Instance.PrepareRewardBasedVideo();
        AdsManager.Instance.OnRewardVideoFinished.AddListener(OnRewardVideoFinished);
        AdsManager.Instance.OnRewardVideoClosed.AddListener(OnRewardVideoClosed);
    }

    private void OnDisable()
    {
        AdsManager.Instance.OnRewardVideoFinished.RemoveListener(OnRewardVideoFinished);
        AdsManager.Instance.OnRewardVideoClosed.RemoveListener(OnRewardVideoClosed);
    }

    // Update is called once per frame
    void Update()
    {
        textTitle.text = viewTitle;

        ShowRewardFlag.SetActive(showRewardAds);
        // The coin revive button appears only together with the ad flag. It is hidden as well when
        // coins are below the revive price.
        ButtonCoinRevive.SetActive(showRewardAds);

        if (GamePlayerProfile.CoinsCount < GamePlayerProfile.ReviveCoinPrice)
        {
            ButtonCoinRevive.SetActive(false);
        }

        // With no crystals, the whole button panel is swapped for the get-crystal button.
        if (GamePlayerProfile.CrystalCount > 0)
        {
            panelButtons.SetActive(true);
            buttonGetCrystal.SetActive(false);
        }
        else
        {
            panelButtons.SetActive(false);
            buttonGetCrystal.SetActive(true);
        }

        //处理奖励视频结果
        if (rewardResult == RewardResult.Nothing)
        {
            return;
        }

        // Finished wins over Closed because OnRewardVideoClosed records Closed only while the
        // result is still Nothing. The result is reset before acting, so it is handled once.
        if (rewardResult == RewardResult.Finished)
        {
            rewardResult = RewardResult.Nothing;
            OnRewardReviveEvent.Invoke();
            animator.speed = 1f;
            gameObject.SetActive(false);
        }
        else
        {
            // A video closed without finishing just unfreezes the view so the player can choose
            // again.
            rewardResult = RewardResult.Nothing;
            animator.speed = 1f;
        }
    }

    /// <summary>
    /// 打开商店界面
    /// </summary>
    public void OpenViewCoinShop()
    {
        AudioManager.PlayAudioButtonClick();

        // OnViewCoinShopClosed removes this listener when the shop raises OnViewClosed and resumes
        // the animation frozen below.
        this.ViewCoinShop.OnViewClosed.AddListener(OnViewCoinShopClosed);
        this.ViewCoinShop.ParentViewName = this.name;
        this.ViewCoinShop.Open();
        animator.speed = 0f;
    }

    /// <summary>
    /// 打开水晶商店界面
    /// </summary>
    public void OpenViewCrystalShop()
    {
        AudioManager.PlayAudioButtonClick();

        this.ViewCrystalShop.OnViewClosed.AddListener(OnViewCrystalShopClosed);
        this.ViewCrystalShop.ParentViewName = this.name;
        this.ViewCrystalShop.Open();
        animator.speed = 0f;
    }

    public void SetTitle(string title)
    {
        this.viewTitle = title;
    }

    public void SetShowRewardAds(bool show)
    {
        this.showRewardAds = show;
    }

    //免费复活，需要时先看奖励视频
    public void OnFreeRevive()
    {
        AudioManager.PlayAudioButtonClick();

        if (showRewardAds)
        {
            // If no video can be shown, another is requested and a localized failure message
            // appears; the view stays open and unfrozen.
            if (!AdsManager.Instance.ShowRewardBasedVideo(RewardAdsType.Revive))
            {
                AdsManager.Instance.PrepareRewardBasedVideo();
                GetComponent<ViewCommon>().ShowMessageBox(Lean.Localization.LeanLocalization.GetTranslationText("Ads_RewardVideoFailedTitle"),
                    Lean.Localization.LeanLocalization.GetTranslationText("Ads_RewardVideoFailedDetail"));
            }
            else
            {
                // The freeze lasts until Update sees the video's result.
                animator.speed = 0f;
            }
        }
        else
        {
            // Without ads, the free revive happens at once: the view hides itself before the event
            // fires.
            gameObject.SetActive(false);
            OnFreeReviveEvent.Invoke();
        }
    }

    //金币复活
    public void OnCoinRevive()
    {
        AudioManager.PlayAudioButtonClick();

        gameObject.SetActive(false);
        OnCoinReviveEvent.Invoke();
    }

    //放弃复活
    public void OnClose()
    {
        AudioManager.PlayAudioButtonClick();

        gameObject.SetActive(false);
        OnGameOverEvent.Invoke();
    }

    private void OnViewCoinShopClosed(bool none)
    {
        this.ViewCoinShop.OnViewClosed.RemoveListener(OnViewCoinShopClosed);
        animator.speed = 1f;
    }

    private void OnViewCrystalShopClosed(bool none)
    {
        this.ViewCrystalShop.OnViewClosed.RemoveListener(OnViewCrystalShopClosed);
        animator.speed = 1f;
    }

    private void OnRewardVideoFinished(RewardAdsType rewardAdsType)
    {
        // Only revive videos count; results for other reward types are ignored.
        if (rewardAdsType == RewardAdsType.Revive)
        {
            rewardResult = RewardResult.Finished;
        }
    }

    private void OnRewardVideoClosed(RewardAdsType rewardAdsType)
    {
        if (rewardAdsType == RewardAdsType.Revive && rewardResult == RewardResult.Nothing)
        {
            rewardResult = RewardResult.Closed;
        }
    }
}
