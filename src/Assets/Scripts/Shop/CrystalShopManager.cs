/*
 * Crystal store panel offering 50 crystals for coins or 15 free crystals for watching a rewarded
 * video. Ad callbacks only record a RewardResult. Update picks it up on a later frame to grant the
 * reward, save and close the view, then resets it to Nothing so it is handled once. Listeners are
 * added in OnEnable, which also clears any old result, and removed in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CrystalShopManager : MonoBehaviour {

	private Button buttonFree;
	private Text buttonFreeText;

	private GameObject PanelCrystal50;

	private RewardResult rewardResult;

	// Use this for initialization
	void Start () {
		// Children are looked up by fixed hierarchy paths, which must match the panel's layout.
		PanelCrystal50 = transform.Find ("PanelContent/PanelRight/PanelItem2/PanelCrystal50").gameObject;
		buttonFree = transform.Find ("PanelContent/PanelLeft/PanelItem1/PanelCrystalFree/ButtonFree").GetComponent<Button> ();
		buttonFreeText = transform.Find ("PanelContent/PanelLeft/PanelItem1/PanelCrystalFree/ButtonFree/Text").GetComponent<Text> ();

		AdsManager.Instance.PrepareRewardBasedVideo ();
	}
	
	// Update is called once per frame
	void Update () {

		// The coin offer is shown only while the player can pay Crystal50CoinPrice. That
		// visibility is the only check made before OnButtonCoin spends coins.
		PanelCrystal50.SetActive (GamePlayerProfile.CoinsCount >= GamePlayerProfile.Crystal50CoinPrice);
		buttonFreeText.text = Lean.Localization.LeanLocalization.GetTranslationText ("Ads_Free");
		buttonFree.interactable = true;

		if (rewardResult == RewardResult.Nothing) {
		} else {
			if (rewardResult == RewardResult.Finished) {
				rewardResult=RewardResult.Nothing;
				GamePlayerProfile.CrystalCount += 15;
				GamePlayerProfile.Save ();

				GetComponent<ViewCommon> ().Close ();
			} else {
				rewardResult=RewardResult.Nothing;
				GetComponent<ViewCommon> ().Close ();
			}
		}
	}

	void OnEnable(){
		rewardResult = RewardResult.Nothing;

		AdsManager.Instance.PrepareRewardBasedVideo ();
		AdsManager.Instance.OnRewardVideoFinished.AddListener (new UnityAction<RewardAdsType>(OnRewardVideoFinished));
		AdsManager.Instance.OnRewardVideoClosed.AddListener (new UnityAction<RewardAdsType>(OnRewardVideoClosed));
	}

	void OnDisable(){
		AdsManager.Instance.OnRewardVideoFinished.RemoveListener (new UnityAction<RewardAdsType>(OnRewardVideoFinished));
		AdsManager.Instance.OnRewardVideoClosed.RemoveListener (new UnityAction<RewardAdsType>(OnRewardVideoClosed));
	}

	public void OnButtonCoin(){
		AudioManager.PlayAudioButtonClick ();

		// With 250 coins and a price of 100, this leaves 150 coins and adds 50 crystals before
		// saving.
		GamePlayerProfile.CoinsCount -= GamePlayerProfile.Crystal50CoinPrice;
		GamePlayerProfile.CrystalCount += 50;
		GamePlayerProfile.Save ();

		GetComponent<ViewCommon> ().ShowMessageBox (Lean.Localization.LeanLocalization.GetTranslationText("Purchase_Success"), Lean.Localization.LeanLocalization.GetTranslationText("Purchase_Crystal50Success"));
		GetComponent<ViewCommon> ().Close ();
	}

	public void OnButtonFree(){
		AudioManager.PlayAudioButtonClick ();

		bool showResult = AdsManager.Instance.ShowRewardBasedVideo (RewardAdsType.Crystal);
		// If the video cannot be shown, another one is requested and a localized error box
		// explains the failure.
		if (!showResult) {
			AdsManager.Instance.PrepareRewardBasedVideo ();
			GetComponent<ViewCommon> ().ShowMessageBox(Lean.Localization.LeanLocalization.GetTranslationText("Ads_RewardVideoFailedTitle"), Lean.Localization.LeanLocalization.GetTranslationText("Ads_RewardVideoFailedDetail"));
		}
	}

	private void OnRewardVideoFinished(RewardAdsType rewardAdsType){
		if (rewardAdsType == RewardAdsType.Crystal) {
			this.rewardResult = RewardResult.Finished;
		}
	}

	private void OnRewardVideoClosed(RewardAdsType rewardAdsType){
		// Closed is recorded only if the video has not already finished, so a close event that
		// follows completion keeps the reward.
		if (rewardAdsType == RewardAdsType.Crystal &&
			this.rewardResult==RewardResult.Nothing) {
			this.rewardResult = RewardResult.Closed;
		}
	}
}
