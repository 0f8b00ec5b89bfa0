using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using OnePF;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.Controller.Menu;
using LansaRen.Cangkulan.Controller.Multiplayer;
using LansaRen.Cangkulan.View;
using LansaRen.PHPServerConn.HttpRequest.Payment;

namespace LansaRen.Cangkulan.Controller.HttpRequest
{
	/// <summary>
	/// Drives the purchase pipeline: server token, store purchase, server validation, store
	/// consume, server finish. It resumes half-done steps after each inventory query.
	/// </summary>
	public class InAppPurchaseManager : MonoBehaviour
	{
		[SerializeField]private BuyGemSuccessViewer _succesBuyGemView;
		[SerializeField] private Canvas _canvas;

		private string _sku;

		/// <summary>
		/// Set only by BuyItem. It blocks a second purchase and decides whether the resume pass
		/// ends by firing the init callback or by closing the loading notification.
		/// </summary>
		private bool _isBuyingItem;
		private string _buyingItemSkuId;

		private PurchaseCoinRequest _purchaseRequest;
		private ValidatePaymentRequest _validatePaymentRequest;
		private FinishPaymentRequest _finishPaymentRequest;

		private GooglePurchaseTemplate _purchaseItem;
		private List<string> _listOwnedItemSku;

		private OnInitPurchaseItemCompleteAction _onInitPurchaseItemCompleted;

		public OnInitPurchaseItemCompleteAction OnInitInAppPurchaseItemCompleted
		{
			get
			{ 
				return _onInitPurchaseItemCompleted;
			}
			set
			{
				_onInitPurchaseItemCompleted = value;
			}
		}

		private Inventory _inventory;
		private Purchase _purchase;

		public List<string> ListInAppPurchaseItemSku;


		private static InAppPurchaseManager _instance;
		private static List<string> _skuIdList = new List<string>();
		public bool IsInitialized;

		public static InAppPurchaseManager Instance
		{
			get{ return _instance; }
		}

		/// <summary>
		/// The instance outlives scene loads. Callbacks are wired once here, so every server
		/// failure goes through OnFailedRequest.
		/// </summary>
		private void Awake()
		{
			DontDestroyOnLoad (this);

			_instance = this;
			ListInAppPurchaseItemSku = new List<string> ();

			_purchaseRequest = new PurchaseCoinRequest ();
			_purchaseRequest.OnGetCoinPackRequestComplete = OnPurchaseCoinRequestComplete;
			_purchaseRequest.OnRequestErrorEvent = OnFailedRequest;

			_validatePaymentRequest = new ValidatePaymentRequest ();
			_validatePaymentRequest.OnGetCoinPackRequestComplete = OnValidatePaymentRequestComplete;
			_validatePaymentRequest.OnRequestErrorEvent = OnFailedRequest;

			_finishPaymentRequest = new FinishPaymentRequest ();
			_finishPaymentRequest.OnGetCoinPackRequestComplete = OnFinishPaymentRequestComplete;
			_finishPaymentRequest.OnRequestErrorEvent = OnFailedRequest;
		}

		private void OnEnable()
		{
			OpenIABEventManager.billingSupportedEvent += OnBillingSetupFinished;
			OpenIABEventManager.billingNotSupportedEvent += billingFailedEvent;
			OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			OpenIABEventManager.queryInventoryFailedEvent += billingFailedEvent;
			OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
			OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			OpenIABEventManager.consumePurchaseFailedEvent += billingFailedEvent;
		}

		private void OnDisable()
		{
			// Unsubscribe from billing events.
			OpenIABEventManager.billingSupportedEvent -= OnBillingSetupFinished;
			OpenIABEventManager.billingNotSupportedEvent -= billingFailedEvent;
			OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
			OpenIABEventManager.queryInventoryFailedEvent -= billingFailedEvent;
			OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
			OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			OpenIABEventManager.consumePurchaseFailedEvent -= billingFailedEvent;
			
		}

		/// <summary>
		/// Resumes the first owned, unconsumed SKU by validating it again. Only one SKU is handled
		/// per pass; the consume and finish steps end with a new inventory query, which brings
		/// control back here for the next SKU.
		/// </summary>
		public void CheckUnvalidatePaymentProcess()
		{
			Debug.Log ("check unvalidate payment process");
			int length = ListInAppPurchaseItemSku.Count;
			string skuId;

			for (int i = 0; i < length; i++)
			{
				skuId = ListInAppPurchaseItemSku [i];

				// _inventory is set only by queryInventorySucceededEvent, so calling this before a
				// successful query throws.
				if (_inventory.HasPurchase (skuId)) 
				{
					_purchase = _inventory.GetPurchase(skuId);
					_buyingItemSkuId = skuId;
					ValidateCurrentPayment ();
					return;
				}
			}
			Debug.Log ("all unvalidate process done");
			CheckUnfinishPaymentProcess ();
		}

		/// <summary>
		/// Replays the finish request for a SKU whose consume succeeded but whose finish was never
		/// confirmed. The two PlayerPrefs entries are the only record of such a payment.
		/// </summary>
		private void CheckUnfinishPaymentProcess()
		{
			Debug.Log ("check unfinish payment process");
			int length = ListInAppPurchaseItemSku.Count;
			string skuId;
			for (int i = 0; i < length; i++)
			{
				skuId = ListInAppPurchaseItemSku [i];
				if (PlayerPrefs.HasKey (skuId + "UnfinishPlainSignedData") && PlayerPrefs.HasKey (skuId + "UnfinishSignature")) 
				{
					string plainSignedDataKey = PlayerPrefs.GetString (skuId + "UnfinishPlainSignedData");
					string signatureKey = PlayerPrefs.GetString (skuId + "UnfinishSignature");
					
					// Keys cleared after a finished payment may still exist, so both values must
					// be non-empty before the payment counts as pending.
					if (!string.IsNullOrEmpty (plainSignedDataKey) && !string.IsNullOrEmpty (signatureKey)) 
					{
						_buyingItemSkuId = skuId;
						FinishCurrentPayment (plainSignedDataKey, signatureKey);
						return;
					}
				}
			}
			Debug.Log ("all unfinish payment process done");
			if (!_isBuyingItem) 
			{
				if (OnInitInAppPurchaseItemCompleted != null) 
				{
					Debug.Log ("execute on init purchase item completed");

					Debug.Log ("OnInitInAppPurchaseItemCompleted 5");
					OnInitInAppPurchaseItemCompleted ();
				}
				else
				{
					Debug.LogError ("OnInitPurchaseItemCompleted null");
				}
			}
			else
			{
				LoadingNotificationManager.Instance.CloseNotification ();
			}
		}

		public void BuyItem(string key)
		{
			Debug.Log ("trying buy " + key);

			if (!_isBuyingItem) 
			{
				Debug.Log ("buying item...., key : " + key);

				// An empty key skips the store and opens the reward window instead.
				if(key != string.Empty)
				{
					LoadingNotificationManager.Instance.ShowNotification ("Menunggu respon server...");

					_isBuyingItem = true;
					_buyingItemSkuId = key;
					_purchaseRequest.SendRequest(_buyingItemSkuId);
				}
				else
				{
					MenuController.Instance.OpenRewardWindow();
				}
			}
		}

		/// <summary>
		/// The gem delta is added locally before the player info update is sent.
		/// </summary>
		private void SuccesBuyGameAction(int gem)
		{
			MyData.Instance.Gem += gem;
			MyDataManager.Instance.UpdatePlayerInfo ();

			_isBuyingItem = false;
			_succesBuyGemView.OpenPanel ("Selamat! \n Transaksi berhasil, Kamu mendapat : " + gem + " gem");
		}

		private void ValidateCurrentPayment()
		{
			Debug.Log ("ValidateCurrentPayment");
			Debug.Log ("purchase.sku : " + _purchase.Sku + ", buying item : " + _buyingItemSkuId);
			_validatePaymentRequest.SendRequest(_purchase.OriginalJson, _purchase.Signature);
		}

		private void FinishCurrentPayment(string originalJson, string signature)
		{
			Debug.Log ("FinishCurrentPayment");
			Debug.Log ("send finish payment reqeust, sku : " + _buyingItemSkuId);
			_finishPaymentRequest.SendRequest(originalJson, signature);
		}

		private void OnPurchaseCoinRequestComplete(string skuId, string token)
		{
			Debug.Log ("request item : " + skuId);

			Debug.Log ("purchase product " + skuId);
			OpenIAB.purchaseProduct(skuId, token);
		}

		private void OnValidatePaymentRequestComplete(int currentCoin)
		{
			Debug.Log ("payment validated");
			Debug.Log ("consuming product..., actual sku : " + _purchase.Sku + ", expected : " + _buyingItemSkuId);

			// Consume happens only after the server has validated the purchase. Consuming earlier
			// would remove the inventory record that CheckUnvalidatePaymentProcess uses to resume.
			OpenIAB.consumeProduct(_purchase);
		}

		/// <summary>
		/// The server returns the new total. The gem delta is that total minus the local gem count;
		/// for example, a total of 150 with 100 held locally credits 50.
		/// </summary>
		private void OnFinishPaymentRequestComplete(int currentCoin)
		{
			Debug.Log ("payment finish, sku : " + _buyingItemSkuId + ", bonus coin : " + currentCoin);

			CangkulanAnalytics.SendBuyGemAnalytics (_buyingItemSkuId);

			// The pending-finish markers are cleared before crediting, so the next pass will not
			// resend this payment.
			PlayerPrefs.SetString (_buyingItemSkuId+"UnfinishPlainSignedData", null);
			PlayerPrefs.SetString (_buyingItemSkuId+"UnfinishSignature", null);
			PlayerPrefs.Save ();
			SuccesBuyGameAction(currentCoin - MyData.Instance.Gem);

			Debug.Log ("Finish Payment");
			// Querying again re-enters the resume pass, which picks up any other pending SKU or
			// ends the flow.
			OpenIAB.queryInventory ();
		}

		private void OnFailedRequest(int errorCode)
		{
			Debug.LogError ("buying item failed: " + errorCode);

			_isBuyingItem = false;
			LoadingNotificationManager.Instance.CloseNotification ();
			WarningNotificationManager.Instance.ShowNotification (""+errorCode);
		}

		public void InitOpenIAB()
		{
			OnePF.Options _options = new OnePF.Options();
			// Inventory checks time out after 20 s and store discovery after 10 s.
			_options.checkInventoryTimeoutMs = 20000;
			_options.discoveryTimeoutMs = 10000;
			ObscuredString shit = (ObscuredString)"YOUR_GOOGLE_PLAY_LICENSE_KEY";
			_options.checkInventory = false;
			// The store signature is not checked on the device; validation is left to the server
			// request.
			_options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
			_options.storeKeys = new Dictionary<string, string>{{OpenIAB_Android.STORE_GOOGLE, shit}};
			_options.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE, OpenIAB_iOS.STORE };
			_options.availableStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE, OpenIAB_iOS.STORE };
			_options.storeSearchStrategy =  SearchStrategy.INSTALLER_THEN_BEST_FIT;
			OpenIAB.init(_options);
		}

		public void QueryInventory()
		{
			Debug.Log ("query inventory product");
			OpenIAB.queryInventory ();
		}

		/// <summary>
		/// Each SKU is mapped to the Google store once per process, because _skuIdList is static
		/// and survives reloads.
		/// </summary>
		public void AddSKU(string skuId)
		{
			if(!_skuIdList.Contains(skuId))
			{
				OpenIAB.mapSku (skuId, OpenIAB_Android.STORE_GOOGLE, skuId);
				_skuIdList.Add (skuId);
			}
		}

		private void OnBillingSetupFinished()
		{
			Debug.Log ("billingSupportedEvent ");
			IsInitialized = true;
			QueryInventory ();
		}

		/// <summary>
		/// Shared handler for billing-not-supported, inventory, purchase and consume failures. It
		/// resets the buying state so BuyItem works again.
		/// </summary>
		private void billingFailedEvent(string error)
		{
			Debug.LogError ("billingNotSupportedEvent: " + error);
			_isBuyingItem = false;
			LoadingNotificationManager.Instance.CloseNotification ();
			WarningNotificationManager.Instance.ShowNotification (error);
		}

		private void queryInventorySucceededEvent(OnePF.Inventory inventory)
		{
			Debug.Log ("queryInventorySucceededEvent");
			_inventory = inventory;

			CheckUnvalidatePaymentProcess();
		}

		private void purchaseSucceededEvent(OnePF.Purchase purchase) 
		{
			Debug.Log ("purchaseSucceededEvent");
			Debug.Log ("validating payment...");
			_purchase = purchase;

			ValidateCurrentPayment ();
		}

		private void purchaseFailedEvent(int code, string message) 
		{
			billingFailedEvent ("error code : " + code.ToString () + " " + message);
		}

		/// <summary>
		/// The receipt is persisted before the finish request is sent, so an interruption after
		/// consume can still be finished through CheckUnfinishPaymentProcess.
		/// </summary>
		private void consumePurchaseSucceededEvent(OnePF.Purchase purchase) 
		{
			Debug.Log ("on consume done");
			_purchase = purchase;

			PlayerPrefs.SetString (_buyingItemSkuId+"UnfinishPlainSignedData", _purchase.OriginalJson);
			PlayerPrefs.SetString (_buyingItemSkuId+"UnfinishSignature", _purchase.Signature);

			FinishCurrentPayment (_purchase.OriginalJson, _purchase.Signature);
			PlayerPrefs.Save ();
		}

		/// <summary>
		/// A value of 0 is treated as a failed request. Any other value is a new total, and the
		/// difference from the local count is credited.
		/// </summary>
		private void OnWatchAdCompletedAction(int currentGem)
		{
			if (currentGem == 0) 
			{
				WarningNotificationManager.Instance.ShowNotification ("Request Gagal");
			} 
			else 
			{
				int gemGet = currentGem - MyData.Instance.Gem;
				Debug.Log ("OnWatchAdCompletedAction, get gem : " + gemGet);
				SuccesBuyGameAction (gemGet);
			}
		}

		/// <summary>
		/// Canvas camera is re-bound after each scene load, because this object persists while
		/// Camera.main changes.
		/// </summary>
		private void OnLevelWasLoaded(int level)
		{
			CameraCanvasManager.SetCameraCanvas (_canvas, Camera.main);
		}
	}
}
