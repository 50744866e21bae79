/*
 * Coin store panel. Each frame it shows the localized prices of the 800- and 2400-coin products
 * and disables both buy buttons while the price is still pending. A buy click locks the whole
 * panel through its CanvasGroup and asks StoreManager for the purchase. The completion or failure
 * events, subscribed while the panel is enabled, unlock it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;


public class CoinShopManager : MonoBehaviour {

	public Text Coins800Price;
	public Text Coins2400Price;
	public Button ButtonCoins800;
	public Button ButtonCoins2400;

	private CanvasGroup canvasGroup;

	// Use this for initialization
	void Start () {
		canvasGroup = GetComponent<CanvasGroup> ();
	}

	void OnEnable(){
		StoreManager.Instance.OnStorePurchaseComplete.AddListener (new UnityAction<Product> (OnStorePurchaseComplete));
		StoreManager.Instance.OnStorePurchaseFailed.AddListener (new UnityAction<Product, PurchaseFailureReason>(OnStorePurchaseFailed));
	}

	void OnDisable(){
		// Listeners are removed on disable so a hidden panel no longer reacts to store results.
		StoreManager.Instance.OnStorePurchaseComplete.RemoveListener (new UnityAction<Product>(OnStorePurchaseComplete));
		StoreManager.Instance.OnStorePurchaseFailed.RemoveListener (new UnityAction<Product, PurchaseFailureReason>(OnStorePurchaseFailed));
	}

	// Update is called once per frame
	void Update () {
		Coins800Price.text = StoreManager.Instance.GetProductPriceString (StoreManager.Coins_800_ID);
		Coins2400Price.text = StoreManager.Instance.GetProductPriceString (StoreManager.Coins_2400_ID);
		if (Coins800Price.text == GamePlayerProfile.Pending) {
			ButtonCoins800.enabled = false;
			ButtonCoins2400.enabled = false;
		} else {
			ButtonCoins800.enabled = true;
			ButtonCoins2400.enabled = true;
		}
	}

	public void OnBuyCoins800(){
		AudioManager.PlayAudioButtonClick ();
		// The panel is locked before the request so no second purchase can start until a store
		// event arrives.
		SetViewEnabled (false);
		StoreManager.Instance.PurchaseProduct (StoreManager.Coins_800_ID);
	}

	public void OnBuyCoins2400(){
		AudioManager.PlayAudioButtonClick ();
		SetViewEnabled (false);
		StoreManager.Instance.PurchaseProduct (StoreManager.Coins_2400_ID);
	}

	//UI Control

	private void SetViewEnabled(bool enabled){
		canvasGroup.interactable = enabled;
	}

	//Store Event

	private void OnStorePurchaseComplete(Product product)
	{
		SetViewEnabled (true);
	}

	private void OnStorePurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		// A user cancellation unlocks the panel silently; any other failure reason shows a
		// localized error box first.
		if (reason != PurchaseFailureReason.UserCancelled) {
			GetComponent<ViewCommon> ().ShowMessageBox (Lean.Localization.LeanLocalization.GetTranslationText ("Purchase_Failed"), Lean.Localization.LeanLocalization.GetTranslationText ("Purchase_NetworkError"));
		}
		SetViewEnabled (true);
	}
}
