/*
 * Unity IAP listener for a single non-consumable "unlock all" product. InitializePurchasing builds
 * the catalogue and calls UnityPurchasing.Initialize, which replies through OnInitialized or
 * OnInitializeFailed. A purchase runs from BuyProductID through InitiatePurchase to
 * ProcessPurchase, which records the unlock in Database.o and PlayerPrefs and reloads the current
 * scene. The first instance persists across scenes as o.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener {

	// Unity IAP objects 
	private static IStoreController m_StoreController;  
	/// <summary>
	/// This is set together with the controller in OnInitialized, and IsInitialized needs both to
	/// be non-null.
	/// </summary>
	private static IExtensionProvider m_StoreExtensionProvider; 

	/// <summary>
	/// The generic product id, used both to register the product and to match it in
	/// ProcessPurchase.
	/// </summary>
	public static string kUnlockAllNonConsumable = "unlockallnonconsumable";
	public static string kUnlockAllAppleNonConsumable = string.Empty;
	public static string kUnlockAllGooglePlayNonConsumable = string.Empty;

	public static Purchaser o;  

	private void Awake() {
		// The first instance survives scene loads, and any later copy destroys itself, so o keeps
		// pointing at the first one.
		if (o == null) {
			o = this;
			DontDestroyOnLoad (gameObject);
		} else
			Destroy (gameObject);
	}

	public void InitializePurchasing() {
		// Returns early if initialization has already completed, so repeated calls do not register
		// again.
		if (m_StoreController != null || IsInitialized()) {
			return;
		}
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		// The IDs map the store-specific identifiers for the Apple App Store and Google Play to
		// the generic id.
		builder.AddProduct(kUnlockAllNonConsumable, ProductType.NonConsumable, new IDs {{ kUnlockAllAppleNonConsumable, AppleAppStore.Name },{ kUnlockAllGooglePlayNonConsumable, GooglePlay.Name }
		});
		UnityPurchasing.Initialize(this, builder);
	}
	private bool IsInitialized() {
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
	public void BuyConsumable() {
	}
	public void BuyNonConsumable() {
	}
	public void BuySubscription() {

	}
	public void PurchaseAllImages() {
		BuyProductID(kUnlockAllNonConsumable);
		// The counter goes up even when BuyProductID only logs a failure.
		Database.o.iapClicked++;
	}
	void BuyProductID(string productId) {
		// A purchase starts only if the store is initialized and the product exists and is
		// available. Each failure case just logs a message.
		if (IsInitialized()) {
			Product product = m_StoreController.products.WithID(productId);
			if (product != null && product.availableToPurchase) {
				Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase (product);
			} else 
				Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
		} else 
			Debug.Log ("BuyProductID FAIL. Not initialized.");
	}
	public void RestorePurchases() {
		if (!IsInitialized()) {
			Debug.Log ("RestorePurchases FAIL. Not initialized.");
			return;
		}
		// Restoring is attempted only on iPhone and macOS players; other platforms log a message
		// and return.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 	Application.platform == RuntimePlatform.OSXPlayer) {
			Debug.Log ("RestorePurchases started ...");
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// The callback calls BuyProductID whatever the restore result is.
			apple.RestoreTransactions((bool result) => {
				BuyProductID(kUnlockAllNonConsumable);
				Debug.Log ("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		} else
			Debug.Log ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
	}
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
		Debug.Log ("OnInitialized: PASS");
		// Storing both objects is what makes IsInitialized true.
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}

	public void OnInitializeFailed (InitializationFailureReason error) {
		Debug.Log ("OnInitializeFailed InitializationFailureReason:" + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		// Ordinal comparison, so the product id must match exactly, including case.
		if (String.Equals(args.purchasedProduct.definition.id, kUnlockAllNonConsumable, StringComparison.Ordinal)) {
			Database.o.purchased = true;
			PlayerPrefs.SetInt ("Purchased", 1);
			// Reloading the current scene lets the rest of the game pick up the purchased flag.
			Application.LoadLevel (Application.loadedLevel);
		} else 
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		// Returning Complete tells the store that the transaction was handled, for both the known
		// and unknown product cases.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason) {
		Debug.Log (string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
