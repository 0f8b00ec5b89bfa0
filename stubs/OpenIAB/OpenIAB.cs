// Stands in for the OpenIAB Unity plug-in (OnePF): a billing stand-in that answers unpaid unless a test recorded a paid purchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.StandIn;

namespace OnePF
{
	// Test hook: RecordPaidPurchase is for tests only; nothing in the host or the stand-ins calls it.
	public static class BillingStandIn
	{
		private static readonly object _lock = new object();
		private static readonly List<string> _paidSkus = new List<string>();
		private static readonly HashSet<string> _paidTokens = new HashSet<string>();
		private static readonly List<Purchase> Owned = new List<Purchase>();

		public static void RecordPaidPurchase(string sku)
		{
			lock (_lock)
				_paidSkus.Add(sku);
		}

		public static bool IsPaid(string token)
		{
			lock (_lock)
				return token != null && _paidTokens.Contains(token);
		}

		// The paid purchase recorded for this sku, or null (the buyer cancelled).
		internal static Purchase TakePaid(string sku, string developerPayload)
		{
			lock (_lock)
			{
				if (!_paidSkus.Remove(sku))
					return null;
				var purchase = new Purchase(sku, developerPayload, Guid.NewGuid().ToString("N"));
				_paidTokens.Add(purchase.Token);
				Owned.Add(purchase);
				return purchase;
			}
		}

		internal static bool Consume(Purchase purchase)
		{
			lock (_lock)
				return purchase != null && Owned.RemoveAll(p => p.Token == purchase.Token) > 0;
		}

		internal static Inventory TakeInventory()
		{
			lock (_lock)
				return new Inventory(Owned.ToList());
		}
	}

	public static class OpenIAB
	{
		public const int UserCancelled = -1005;
		private static bool _started;

		/// <summary>
		/// The options are ignored and billing is always reported as supported, so
		/// billingNotSupportedEvent is never raised, unlike the real plug-in, which may report that
		/// billing is not supported.
		/// </summary>
		public static void init(Options options)
		{
			Engine.NextFrame(() =>
			{
				_started = true;
				OpenIABEventManager.RaiseBillingSupported();
			});
		}

		/// <summary>
		/// Does nothing, unlike the real plug-in, which maps the game's sku to the store's sku;
		/// here every call uses the sku as given.
		/// </summary>
		public static void mapSku(string sku, string storeName, string storeSku) { }

		/// <summary>
		/// Lists only purchases taken through this stub that have not been consumed, rather than
		/// asking a store.
		/// </summary>
		public static void queryInventory()
		{
			Engine.NextFrame(() =>
			{
				if (_started)
					OpenIABEventManager.RaiseQueryInventorySucceeded(BillingStandIn.TakeInventory());
				else
					OpenIABEventManager.RaiseQueryInventoryFailed("Billing is not set up");
			});
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			Engine.NextFrame(() =>
			{
				Purchase purchase = _started ? BillingStandIn.TakePaid(sku, developerPayload) : null;
				if (purchase != null)
					OpenIABEventManager.RaisePurchaseSucceeded(purchase);
				else
					OpenIABEventManager.RaisePurchaseFailed(UserCancelled, "User canceled.");
			});
		}

		public static void consumeProduct(Purchase purchase)
		{
			Engine.NextFrame(() =>
			{
				if (BillingStandIn.Consume(purchase))
					OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase);
				else
					OpenIABEventManager.RaiseConsumePurchaseFailed("Item not owned");
			});
		}
	}

	public class OpenIABEventManager : UnityEngine.MonoBehaviour
	{
		public static event Action billingSupportedEvent = delegate { };
		public static event Action<string> billingNotSupportedEvent = delegate { };
		public static event Action<Inventory> queryInventorySucceededEvent = delegate { };
		public static event Action<string> queryInventoryFailedEvent = delegate { };
		public static event Action<Purchase> purchaseSucceededEvent = delegate { };
		public static event Action<int, string> purchaseFailedEvent = delegate { };
		public static event Action<Purchase> consumePurchaseSucceededEvent = delegate { };
		public static event Action<string> consumePurchaseFailedEvent = delegate { };

		internal static void RaiseBillingSupported() { billingSupportedEvent(); }
		internal static void RaiseQueryInventorySucceeded(Inventory inventory) { queryInventorySucceededEvent(inventory); }
		internal static void RaiseQueryInventoryFailed(string error) { queryInventoryFailedEvent(error); }
		internal static void RaisePurchaseSucceeded(Purchase purchase) { purchaseSucceededEvent(purchase); }
		internal static void RaisePurchaseFailed(int code, string message) { purchaseFailedEvent(code, message); }
		internal static void RaiseConsumePurchaseSucceeded(Purchase purchase) { consumePurchaseSucceededEvent(purchase); }
		internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent(error); }
	}

	public class OpenIAB_Android { public const string STORE_GOOGLE = "com.google.play"; }

	public class OpenIAB_iOS { public const string STORE = "appstore"; }

	public class Options
	{
		public int discoveryTimeoutMs;
		public int checkInventoryTimeoutMs;
		public bool checkInventory;
		public OptionsVerifyMode verifyMode;
		public SearchStrategy storeSearchStrategy;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
		public string[] prefferedStoreNames = new string[0];
		public string[] availableStoreNames = new string[0];
	}

	public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

	public enum SearchStrategy { INSTALLER, BEST_FIT, INSTALLER_THEN_BEST_FIT }

	public class Inventory
	{
		private readonly List<Purchase> _purchases;

		internal Inventory(List<Purchase> purchases) { _purchases = purchases; }

		public bool HasPurchase(string sku) { return _purchases.Any(p => p.Sku == sku); }

		public Purchase GetPurchase(string sku) { return _purchases.FirstOrDefault(p => p.Sku == sku); }
	}

	// OriginalJson is the store's receipt: productId, purchaseToken, developerPayload, purchaseState 0 (bought).
	// Signature is a digest of OriginalJson, not a store signature: BillingStandIn.IsPaid(purchaseToken) is the only proof.
	public class Purchase
	{
		public string Sku { get; private set; }
		public string Token { get; private set; }
		public string DeveloperPayload { get; private set; }
		public string OriginalJson { get; private set; }
		public string Signature { get; private set; }

		internal Purchase(string sku, string developerPayload, string token)
		{
			Sku = sku;
			DeveloperPayload = developerPayload;
			Token = token;
			OriginalJson = JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "productId", sku }, { "purchaseToken", token }, { "developerPayload", developerPayload }, { "purchaseState", 0 }
			});
			Signature = Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(OriginalJson)));
		}
	}
}
