/*
 * No-ads purchase control on the main menu. The button starts hidden, and a purchase request locks
 * the CanvasGroup until a store result handler unlocks it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;

public class MainMenuNoAds : MonoBehaviour {

	public Button ButtonNoAds;

	private CanvasGroup canvasGroup;

	// Use this for initialization
	void Start () {
		canvasGroup = GetComponent<CanvasGroup> ();

		ButtonNoAds.gameObject.SetActive (false);
	}

	void OnEnable(){
	}

	void OnDisable(){
	}

	public void OnBuyNoAds(){
		AudioManager.PlayAudioButtonClick ();
		SetViewEnabled (false);
		StoreManager.Instance.PurchaseProduct (StoreManager.NoAds);
	}

	//UI Control

	private void SetViewEnabled(bool enabled){
		canvasGroup.interactable = enabled;
	}

	//Store Event

	private void OnStorePurchaseComplete(Product product)
	{
		// After a purchase the button stays clickable only while ads are still on.
		ButtonNoAds.interactable = !GamePlayerProfile.NoAds;
		SetViewEnabled (true);
	}

	private void OnStorePurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		// A cancellation by the user shows no message; other failures show a localized error.
		if (reason != PurchaseFailureReason.UserCancelled) {
			GetComponent<ViewCommon> ().ShowMessageBox (Lean.Localization.LeanLocalization.GetTranslationText ("Purchase_Failed"), Lean.Localization.LeanLocalization.GetTranslationText ("Purchase_NetworkError"));
		}
		SetViewEnabled (true);
	}
}
