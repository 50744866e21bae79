/*
 * Runs the settings panel. Start hides the purchase and ad rows, loads the saved music and sound
 * flags into the toggles, and highlights the button whose language matches the profile. Each
 * language, music or sound change is written to GamePlayerProfile and saved at once. The about and
 * help handlers open another ViewCommon and close this one. The buy and restore handlers lock the
 * whole panel through its CanvasGroup, and the store result handlers show a message box and unlock
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

//设置界面管理
public class SettingsManager : MonoBehaviour
{
    public Toggle ToggleMusic;
    public Toggle ToggleSoundEffect;
    public Button ButtonNoAds;

    public ViewCommon ViewTeam;
    public ViewCommon ViewHelp;

    private CanvasGroup canvasGroup;

    //可选语言按钮组
    public List<GameObject> ButtonLangGroup;

    // Use this for initialization
    void Start()
    {
        // Cached so SetViewEnabled can lock or unlock every control under this panel in one
        // assignment.
        canvasGroup = GetComponent<CanvasGroup>();

        //屏蔽购买关闭广告的功能
        transform.Find("TextSubtitlePurchase").gameObject.SetActive(false);
        transform.Find("ButtonRestorePurchase").gameObject.SetActive(false);
        transform.Find("TextSubtitleAds").gameObject.SetActive(false);
        transform.Find("ButtonNoAds").gameObject.SetActive(false);

        // The saved value is assigned before the listener is added, so setting isOn here does not
        // run OnToggleMusicChanged, which would play a click and save again; the sound toggle
        // below follows the same order.
        ToggleMusic.isOn = GamePlayerProfile.MusicOn;
        ToggleMusic.onValueChanged.AddListener(delegate (bool value) { OnToggleMusicChanged(value); });

        ToggleSoundEffect.isOn = GamePlayerProfile.SoundEffectOn;
        ToggleSoundEffect.onValueChanged.AddListener(delegate (bool value) { OnToggleSoundEffectChanged(value); });

        // The button can only be pressed while the profile has no NoAds entitlement.
        ButtonNoAds.interactable = !GamePlayerProfile.NoAds;

        ////改变语言按钮颜色，使得选中的按钮能高亮显示
        foreach (GameObject o in this.ButtonLangGroup)
        {
            // Each entry must carry a ButtonLangGroupItem, or the null component throws on the
            // next line.
            ButtonLangGroupItem buttonItem = o.GetComponent<ButtonLangGroupItem>();
            // Every button is set explicitly, so any button whose language differs from the saved
            // one is cleared.
            if (GamePlayerProfile.UILanguage == buttonItem.language)
            {
                buttonItem.SetSelected(true);
            }
            else
            {
                buttonItem.SetSelected(false);
            }
        }
        // Both sub-views start hidden until OnAboutTeam or OnHelp opens them.
        this.ViewTeam.gameObject.SetActive(false);
        this.ViewHelp.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    //设置语言
    public void OnLangSelected()
    {
        Debug.Log("SettingsManager:" + EventSystem.current.currentSelectedGameObject);

        AudioManager.PlayAudioButtonClick();

        // One handler serves all language buttons: the clicked one is read from the EventSystem
        // selection. With nothing selected, only the click sound plays.
        GameObject goSelected = EventSystem.current.currentSelectedGameObject;
        if (goSelected == null)
        {
            return;
        }

        foreach (GameObject o in this.ButtonLangGroup)
        {
            ButtonLangGroupItem buttonItem = o.GetComponent<ButtonLangGroupItem>();
            if (o == goSelected)
            {
                buttonItem.SetSelected(true);
                // Saving and switching LeanLocalization happen only on a real change. The enum
                // name is passed, so SystemLanguage.English becomes "English".
                if (buttonItem.language != GamePlayerProfile.UILanguage)
                {
                    GamePlayerProfile.UILanguage = buttonItem.language;
                    GamePlayerProfile.Save();
                    Lean.Localization.LeanLocalization.CurrentLanguage = GamePlayerProfile.UILanguage.ToString();
                }
            }
            else
            {
                buttonItem.SetSelected(false);
            }
        }
    }

    //查看"关于我们"
    public void OnAboutTeam()
    {
        AudioManager.PlayAudioButtonClick();

        this.ViewTeam.Open();
        GetComponent<ViewCommon>().Close();
    }

    //查看"帮助"
    public void OnHelp()
    {
        AudioManager.PlayAudioButtonClick();

        this.ViewHelp.Open();
        GetComponent<ViewCommon>().Close();
    }

    //购买去广告权限
    public void OnBuyNoAds()
    {
        AudioManager.PlayAudioButtonClick();
        // The panel stays locked until a store handler calls SetViewEnabled(true), so repeated
        // taps are ignored while the request is pending.
        SetViewEnabled(false);

        StoreManager.Instance.PurchaseProduct(StoreManager.NoAds);
    }

    //购买去广告权限恢复
    public void OnPurchaseRestor()
    {
        AudioManager.PlayAudioButtonClick();
        SetViewEnabled(false);

        StoreManager.Instance.Restore();
    }

    /// <summary>
    /// 如果 Enabled 为 False 表示此 View 不再接受操作
    /// </summary>
    /// <param name="enabled"></param>
    private void SetViewEnabled(bool enabled)
    {
        canvasGroup.interactable = enabled;
    }

    /// <summary>
    /// 购买成功回调函数
    /// </summary>
    /// <param name="product"></param>
    private void OnStorePurchaseComplete(Product product)
    {
        // Reads the profile flag instead of the product, so the button reflects whatever is stored
        // in GamePlayerProfile.NoAds.
        ButtonNoAds.interactable = !GamePlayerProfile.NoAds;
        SetViewEnabled(true);
    }

    /// <summary>
    /// 购买失败回调函数
    /// </summary>
    /// <param name="product"></param>
    /// <param name="reason"></param>
    private void OnStorePurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        // A user cancellation returns quietly, while any other reason shows the network error
        // text. In both cases the panel is unlocked.
        if (reason != PurchaseFailureReason.UserCancelled)
        {
            GetComponent<ViewCommon>().ShowMessageBox(Lean.Localization.LeanLocalization.GetTranslationText("Purchase_Failed"),
                Lean.Localization.LeanLocalization.GetTranslationText("Purchase_NetworkError"));
        }
        SetViewEnabled(true);
    }

    /// <summary>
    /// restore成功后的回调函数
    /// </summary>
    /// <param name="isSuccess"></param>
    private void OnStorePurchaseRestored(bool isSuccess)
    {
        // Both outcomes show a localized message box, and the panel is unlocked afterwards in
        // either case.
        if (isSuccess)
        {
            GetComponent<ViewCommon>().ShowMessageBox(Lean.Localization.LeanLocalization.GetTranslationText("Purchase_Restore_Success"),
                Lean.Localization.LeanLocalization.GetTranslationText("Purchase_Restore_SuccessMsg"));
        }
        else
        {
            GetComponent<ViewCommon>().ShowMessageBox(Lean.Localization.LeanLocalization.GetTranslationText("Purchase_Restore_Failed"),
                Lean.Localization.LeanLocalization.GetTranslationText("Purchase_NetworkError"));
        }
        SetViewEnabled(true);
    }

    /// <summary>
    /// 音乐开关改变
    /// </summary>
    /// <param name="value"></param>
    private void OnToggleMusicChanged(bool value)
    {
        AudioManager.PlayAudioButtonClick();

        GamePlayerProfile.MusicOn = value;
        GamePlayerProfile.Save();

        // MuteMusic takes the inverse of the stored flag, so turning the toggle off mutes music.
        AudioManager.MuteMusic(!GamePlayerProfile.MusicOn);
    }

    private void OnToggleSoundEffectChanged(bool value)
    {
        AudioManager.PlayAudioButtonClick();

        // Unlike music, no audio call is made here; only the flag changes and is saved.
        GamePlayerProfile.SoundEffectOn = value;
        GamePlayerProfile.Save();
    }
}
