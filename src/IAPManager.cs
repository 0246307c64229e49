/*
 * Keeps one persistent object that tracks whether the remove-ads item is owned, runs the Android
 * billing flow and tells AdManager whether to show interstitials. Awake reads a per-device token
 * from PlayerPrefs to set the ads state. After init loads the store, billing setup triggers a
 * product query. An owned item or a finished purchase then goes through PurchaseSuccesfull, which
 * disables ads, stores the token and raises onRemoveAdsPurchased.
 */
using System;
using UnityEngine;
using UnionAssets.FLE;



public class IAPManager : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake; any later IAPManager object destroys itself, so only one survives
	/// scene loads.
	/// </summary>
	static private IAPManager _instance;
	
	// Events
	public event Action<bool> onRemoveAdsPurchased;
	
	/// <summary>
	/// Called with true only when the product query finds the item not owned. It is not called
	/// after a failed setup or when the item is already owned.
	/// </summary>
	private Action<bool>        _onInitCallback;
	
	private bool         _adsEnabled = true;
	private string _salt = "YOUR_SALT_HERE";
	//for android
	private string _androidStoreKey = "YOUR_ANDROID_LICENSE_KEY";
	
	static private string REMOVE_ADS_PURCHASED_KEY = "love_the_pie";
	static private string REMOVE_ADS_PRODUCT_ID = "remove_ads";
	private string iap_debug = "none";
	public bool	 isInitialized { get; private set; }
	
	void Awake() {
		if (_instance == null) {
			_instance = this;
			_adsEnabled = SadFace();
			DontDestroyOnLoad(_instance.gameObject);
		} else {
			if (_instance != this) {
				Destroy(gameObject);
			}
		}
	}
	void Start () {
		AdManager.showInterstitials = _adsEnabled;
	}
	
	/// <summary>
	/// Initialize the store.
	/// </summary>
	public void init(Action<bool> onStoreInitCallback)
	{
		// A second call returns at once, so any callback passed then is dropped.
		if (isInitialized) {
			return;
		}
		
		iap_debug= "init...";
		//register for events
		_onInitCallback = onStoreInitCallback;
		
		//load the store
		AndroidInAppPurchaseManager.instance.addEventListener("on_billing_setup_finished", OnBillingSetupFinishedHandler);
		AndroidInAppPurchaseManager.instance.addEventListener("on_product_purchased", OnPurchaseFinishedHandler);
		AndroidInAppPurchaseManager.instance.loadStore(_androidStoreKey);
		isInitialized = true;
	}
	
	public bool areAdsEnabled() {
		return _adsEnabled;
	}
	
	public void PurchaseRemoveAdsIAP() {
		if (!isInitialized) {
			// The callback runs only once setup and the product query finish with the item not
			// owned, so the purchase waits for the store.
			init((success)=>{
				purchaseProduct(REMOVE_ADS_PRODUCT_ID);
			});
		} else {
			purchaseProduct(REMOVE_ADS_PRODUCT_ID);
		}
	}
	
	public void RestorePurchases() {
		if (!isInitialized) {
			init((success)=>{
				IOSInAppPurchaseManager.instance.restorePurchases();
			});
		} else {
			IOSInAppPurchaseManager.instance.restorePurchases();
		}
	}

	private void purchaseProduct(string productId) {
		AndroidInAppPurchaseManager.instance.purchase(REMOVE_ADS_PRODUCT_ID);
	}
	
	#region Store Events
	
	private void OnBillingSetupFinishedHandler(CEvent e) {
		// The handler removes itself, so setup is handled once; on failure no query is started.
		AndroidInAppPurchaseManager.instance.removeEventListener("on_billing_setup_finished", OnBillingSetupFinishedHandler);
		BillingResult result = e.data as BillingResult;
		iap_debug = "billsetup: "+result.isSuccess;
		if(result.isSuccess) {
			AndroidInAppPurchaseManager.instance.addEventListener("on_retrieve_produc_finished", OnRetrieveProductFinishedHandler);       
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();
		}
	}
	
	private void OnRetrieveProductFinishedHandler(CEvent e) {
		AndroidInAppPurchaseManager.instance.removeEventListener("on_retrieve_produc_finished", OnRetrieveProductFinishedHandler);
		
		bool purchased = AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(REMOVE_ADS_PRODUCT_ID);
		iap_debug = "onretrive: "+purchased;
		if (purchased) {
			PurchaseSuccesfull();
			if (onRemoveAdsPurchased != null) {
				onRemoveAdsPurchased(true);
			}
		} else {
			if (_onInitCallback != null) {
				_onInitCallback(true);
			}
		}
	}
	
	private void OnPurchaseFinishedHandler(CEvent e) {
		BillingResult result = e.data as BillingResult;
		iap_debug = "purchaseFinishedHandler";
		bool success = result.isSuccess || result.response == 7 || result.response == 0;
		if(success) {
			iap_debug = "purchaseSuccesfull";
			PurchaseSuccesfull();
		} else {
			iap_debug = "purchase failed: "+result.message;
		}
		if (onRemoveAdsPurchased != null) {
			onRemoveAdsPurchased(success);
		}
	}
	#endregion
	
	private void OnTransactionComplete (IOSStoreKitResponse responce) {
		bool success = responce.state == InAppPurchaseState.Purchased || responce.state == InAppPurchaseState.Restored;
		if (success) {
			PurchaseSuccesfull();
		}
		if (onRemoveAdsPurchased != null) {
			onRemoveAdsPurchased(success);
		}
	}
	
	private void PurchaseSuccesfull() {
		_adsEnabled = false;
		// The token is derived again from the device id and salt, and SadFace compares against the
		// same value on the next launch.
		string answer = PatheticAttemptToStopCrackers();
		PlayerPrefs.SetString(REMOVE_ADS_PURCHASED_KEY, answer);	
		PlayerPrefs.Save();
		AdManager.showInterstitials = _adsEnabled;
	}
	
	private bool SadFace() {
		string answer = PatheticAttemptToStopCrackers();
		string real = PlayerPrefs.GetString(REMOVE_ADS_PURCHASED_KEY,"poop");
		// The token is a ulong written as digits, so the non-numeric fallback for a missing key
		// never matches and ads stay enabled.
		return !answer.Equals(real);
	}
	
	private string PatheticAttemptToStopCrackers() {
		string deviceID = SystemInfo.deviceUniqueIdentifier;
		ulong idsum = Knuth(deviceID);
		ulong icsum = Knuth(_salt);
		return (idsum^icsum).ToString();
	}
	
	/// <summary>
	/// Each char is added to the running value, which is then multiplied; ulong arithmetic wraps on
	/// overflow, and an empty string returns the seed unchanged.
	/// </summary>
	private ulong Knuth (string read) {
		ulong hashedVal = 3074457345618258791ul;
		for(int i=0; i<read.Length; i++) {
			hashedVal += read[i];
			hashedVal *= 3074457345618258799ul;
		}
		return hashedVal;
	} 
} // End of IAPManager
