/*
 * Registers one non-consumable and two consumable products with Unity IAP in Start, and keeps the
 * controller and extensions that OnInitialized hands back. Until that happens, price lookups
 * return GamePlayerProfile.Pending, purchases fail at once through OnStorePurchaseFailed, and
 * Restore only logs. ProcessPurchase credits coins or sets NoAds on GamePlayerProfile, saves it,
 * raises OnStorePurchaseComplete and returns Complete so the store finishes the transaction.
 * Failures reported by the store are logged and passed on to the same failed event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

/// <summary>
/// in-app purchases: initializes Unity IAP with the game's products and grants what is bought
/// </summary>
public class StoreManager : MonoBehaviour, IStoreListener {

	/// <summary>
	/// Serializable so these events can be wired up in the Inspector.
	/// </summary>
	[System.Serializable]
	public class StorePurchaseCompleteEvent : UnityEvent<Product> {}

	[System.Serializable]
	public class StorePurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> {}

	public const string NoAds = "com.survivaladventure.noads";
	public const string Coins_800_ID = "com.survivaladventure.coins800";
	public const string Coins_2400_ID = "com.survivaladventure.coins2400";

	/// <summary>
	/// Set in Awake, so other scripts can reach it from their Start; a second StoreManager would
	/// replace it.
	/// </summary>
	public static StoreManager Instance;

	public StorePurchaseCompleteEvent OnStorePurchaseComplete;
	public StorePurchaseFailedEvent OnStorePurchaseFailed;

	private IStoreController storeController;
	private IExtensionProvider storeExtensions;

	void Awake () {
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		if (storeController != null) {
			return;
		}
		ConfigurationBuilder builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		builder.AddProduct (NoAds, ProductType.NonConsumable);
		builder.AddProduct (Coins_800_ID, ProductType.Consumable);
		builder.AddProduct (Coins_2400_ID, ProductType.Consumable);
		UnityPurchasing.Initialize (this, builder);
	}

	/// <summary>
	/// the store's price of the product, Pending until the store is initialized
	/// </summary>
	public string GetProductPriceString(string productId){
		if (storeController == null) {
			return GamePlayerProfile.Pending;
		}
		Product product = storeController.products.WithID (productId);
		// WithID gives null for an id that was not registered, which also yields Pending.
		return product != null ? product.metadata.localizedPriceString : GamePlayerProfile.Pending;
	}

	public void PurchaseProduct(string productId){
		if (storeController == null) {
			// Listeners get a null product here and must not dereference it.
			OnStorePurchaseFailed.Invoke (null, PurchaseFailureReason.PurchasingUnavailable);
			return;
		}
		storeController.InitiatePurchase (productId);
	}

	/// <summary>
	/// asks the store to restore earlier purchases (NoAds)
	/// </summary>
	public void Restore(){
		if (storeExtensions == null) {
			Debug.Log ("StoreManager: Restore failed, the store is not initialized");
			return;
		}
		// Only the result is logged; restored purchases come back through ProcessPurchase, which
		// sets NoAds again.
		storeExtensions.GetExtension<IAppleExtensions> ().RestoreTransactions (result => Debug.Log ("StoreManager: RestoreTransactions result: " + result));
	}

	//Store Listener

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		storeExtensions = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log ("StoreManager: OnInitializeFailed " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		string productId = args.purchasedProduct.definition.id;
		// An id matched by none of these branches is still saved and reported complete.
		if (productId == Coins_800_ID) {
			GamePlayerProfile.CoinsCount += 800;
		} else if (productId == Coins_2400_ID) {
			GamePlayerProfile.CoinsCount += 2400;
		} else if (productId == NoAds) {
			GamePlayerProfile.NoAds = true;
		}
		// The grant is saved before Complete is returned, because after that the store treats the
		// transaction as finished.
		GamePlayerProfile.Save ();
		OnStorePurchaseComplete.Invoke (args.purchasedProduct);
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log ("StoreManager: OnPurchaseFailed " + failureReason);
		OnStorePurchaseFailed.Invoke (product, failureReason);
	}
}
