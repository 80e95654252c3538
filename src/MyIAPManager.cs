/*
 * Manages the week, month and year premium subscriptions through Unity Purchasing and reports
 * their state to the rest of the game through three static events. A private constructor registers
 * the products and starts store initialization. The store then calls back into OnInitialized,
 * ProcessPurchase and OnPurchaseFailed, and restore results arrive in OnRestored. On iOS, verified
 * Apple receipts are cached in static fields and status comes from their expiration dates; on
 * Android, status comes from each product's receipt purchase time plus the plan length. One static
 * Instance holds the store controller and extensions, while the busy flag, receipts and listener
 * stop flag are static and shared by every caller, so Initialize must run before any purchase,
 * restore or metadata call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiniJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class MyIAPManager : IStoreListener
{
	/// <summary>
	/// Assigned only by Initialize. Static members use it without a null check, so LogAllProducts
	/// needs Initialize to have run first, and RestoreTransactions also needs OnInitialized to have
	/// supplied the extensions.
	/// </summary>
	private static MyIAPManager Instance;

	/// <summary>
	/// Raised with the current Subscibed value whenever any cached receipt is assigned, from the
	/// polling loop, and on Android after initialization or a valid purchase.
	/// </summary>
	public static event Action<bool> OnSubscribeUpdated;

	/// <summary>
	/// Raised with the inverse of the busy flag on every Processing assignment, and by the polling
	/// loop with "connected and not busy" when connectivity changes.
	/// </summary>
	public static event Action<bool> OnFree;

	/// <summary>
	/// Raised true after a valid non-startup purchase, false on a final purchase failure, and with
	/// the desktop premium key's presence after RevertPremium toggles it.
	/// </summary>
	public static event Action<bool> OnPurchase;

	/// <summary>
	/// The setter always notifies OnFree. Code that writes _processing directly, as BuySubscription
	/// does, changes the flag without raising the event.
	/// </summary>
	private static bool Processing
	{
		get
		{
			return _processing;
		}
		set
		{
			_processing = value;
			MyIAPManager.OnFree.SafeInvoke<bool>(!value);
		}
	}

	public static bool Initialized { get; private set; }

	/// <summary>
	/// True only when the store has initialized and no purchase or restore is in progress.
	/// </summary>
	public static bool Free
	{
		get
		{
			return !MyIAPManager.Processing && MyIAPManager.Initialized;
		}
	}

	/// <summary>
	/// Holds the app-wide receipt. Each receipt setter re-evaluates Subscibed and broadcasts it, so
	/// even assigning the same receipt again fires OnSubscribeUpdated.
	/// </summary>
	private static AppleReceipt _receipt
	{
		get
		{
			return MyIAPManager.m_receipt;
		}
		set
		{
			MyIAPManager.m_receipt = value;
			MyIAPManager.OnSubscribeUpdated.SafeInvoke<bool>(MyIAPManager.Subscibed);
		}
	}

	private static AppleReceipt _receiptWeek
	{
		get
		{
			return MyIAPManager.m_receiptWeek;
		}
		set
		{
			MyIAPManager.m_receiptWeek = value;
			MyIAPManager.OnSubscribeUpdated.SafeInvoke<bool>(MyIAPManager.Subscibed);
		}
	}

	private static AppleReceipt _receiptMonth
	{
		get
		{
			return MyIAPManager.m_receiptMonth;
		}
		set
		{
			MyIAPManager.m_receiptMonth = value;
			MyIAPManager.OnSubscribeUpdated.SafeInvoke<bool>(MyIAPManager.Subscibed);
		}
	}

	private static AppleReceipt _receiptYear
	{
		get
		{
			return MyIAPManager.m_receiptYear;
		}
		set
		{
			MyIAPManager.m_receiptYear = value;
			MyIAPManager.OnSubscribeUpdated.SafeInvoke<bool>(MyIAPManager.Subscibed);
		}
	}

	/// <summary>
	/// A receipt counts as active if any purchase in it expires later than the current UTC time. A
	/// missing receipt or an empty purchase list counts as inactive.
	/// </summary>
	private static bool _subscribed_receipt
	{
		get
		{
			return MyIAPManager._receipt != null && MyIAPManager._receipt.inAppPurchaseReceipts.Any((AppleInAppPurchaseReceipt productReceipt) => productReceipt.subscriptionExpirationDate > DateTime.UtcNow);
		}
	}

	/// <summary>
	/// Applies the same expiry test to each per-plan receipt cached by Validate(Product).
	/// </summary>
	private static bool _subscribed_week
	{
		get
		{
			return MyIAPManager._receiptWeek != null && MyIAPManager._receiptWeek.inAppPurchaseReceipts.Any((AppleInAppPurchaseReceipt productReceipt) => productReceipt.subscriptionExpirationDate > DateTime.UtcNow);
		}
	}

	private static bool _subscribed_month
	{
		get
		{
			return MyIAPManager._receiptMonth != null && MyIAPManager._receiptMonth.inAppPurchaseReceipts.Any((AppleInAppPurchaseReceipt productReceipt) => productReceipt.subscriptionExpirationDate > DateTime.UtcNow);
		}
	}

	private static bool _subscribed_year
	{
		get
		{
			return MyIAPManager._receiptYear != null && MyIAPManager._receiptYear.inAppPurchaseReceipts.Any((AppleInAppPurchaseReceipt productReceipt) => productReceipt.subscriptionExpirationDate > DateTime.UtcNow);
		}
	}

	/// <summary>
	/// Before initialization and in the editor this always returns true. Otherwise it logs the size
	/// of each cached receipt and enables the trial in three cases: when neither the app receipt
	/// nor the week receipt exists, when the week receipt holds no purchases, or when the app
	/// receipt contains no purchase whose productID includes "week".
	/// </summary>
	public static bool FreeTrialEnabled
	{
		get
		{
			if (!MyIAPManager.Initialized || Application.isEditor)
			{
				return true;
			}
			Debug.Log("SUBSCRIBES::::");
			if (MyIAPManager._receiptWeek != null)
			{
				Debug.Log(string.Format("week {0}", MyIAPManager._receiptWeek.inAppPurchaseReceipts.Length));
			}
			else
			{
				Debug.Log(MyIAPManager._receiptWeek);
			}
			if (MyIAPManager._receiptMonth != null)
			{
				Debug.Log(string.Format("week {0}", MyIAPManager._receiptMonth.inAppPurchaseReceipts.Length));
			}
			else
			{
				Debug.Log(MyIAPManager._receiptMonth);
			}
			if (MyIAPManager._receiptYear != null)
			{
				Debug.Log(string.Format("week {0}", MyIAPManager._receiptYear.inAppPurchaseReceipts.Length));
			}
			else
			{
				Debug.Log(MyIAPManager._receiptYear);
			}
			if (MyIAPManager._receipt != null)
			{
				Debug.Log(string.Format("all {0}", MyIAPManager._receipt.inAppPurchaseReceipts.Length));
			}
			else
			{
				Debug.Log(MyIAPManager._receipt);
			}
			// Example: the week receipt is null and the app receipt holds one month purchase. The
			// first two clauses are false, and All(...) is true because no productID contains
			// "week", so the result is true.
			return (MyIAPManager._receipt == null && MyIAPManager._receiptWeek == null) || (MyIAPManager._receiptWeek != null && MyIAPManager._receiptWeek.inAppPurchaseReceipts.Length == 0) || (MyIAPManager._receipt != null && (MyIAPManager._receipt.inAppPurchaseReceipts.Length == 0 || MyIAPManager._receipt.inAppPurchaseReceipts.All((AppleInAppPurchaseReceipt productReceipt) => !productReceipt.productID.Contains("week"))));
		}
	}

	/// <summary>
	/// Checks run in order of precedence: the cheat flag, then on desktop only the presence of the
	/// PlayerPrefs key (its stored value is ignored), then on Android a query to the store per
	/// product, and on iOS the four cached receipts.
	/// </summary>
	public static bool Subscibed
	{
		get
		{
			if (GameConfig.Instance.CheatPremium)
			{
				return true;
			}
			if (!Application.isMobilePlatform)
			{
				return PlayerPrefs.HasKey("editor_premium");
			}
			return DeviceTools.IsAndroid ? MyIAPManager.HasAnySubscriptionReceipt() : (MyIAPManager._subscribed_receipt || MyIAPManager._subscribed_week || MyIAPManager._subscribed_month || MyIAPManager._subscribed_year);
		}
	}

	/// <summary>
	/// Returns false until the store has initialized. After that it evaluates all three products
	/// and returns true if any of them is active.
	/// </summary>
	private static bool HasAnySubscriptionReceipt()
	{
		if (!MyIAPManager.Initialized)
		{
			return false;
		}
		bool flag = MyIAPManager.IsSubscriptionActive(MyIAPManager.Instance.controller.products.WithID("subscription_premium_week_1"));
		bool flag2 = MyIAPManager.IsSubscriptionActive(MyIAPManager.Instance.controller.products.WithID("subscription_premium_month_1"));
		bool flag3 = MyIAPManager.IsSubscriptionActive(MyIAPManager.Instance.controller.products.WithID("subscription_premium_year_1"));
		return flag || flag2 || flag3;
	}

	/// <summary>
	/// Returns null before initialization or when the controller has no product with the mapped id.
	/// Enum values outside the three plans throw.
	/// </summary>
	public static ProductMetadata GetProductMetadata(MyIAPManager.BuyType type)
	{
		if (!MyIAPManager.Initialized)
		{
			return null;
		}
		string productId;
		switch (type)
		{
		case MyIAPManager.BuyType.Week:
			productId = "subscription_premium_week_1";
			break;
		case MyIAPManager.BuyType.Month:
			productId = "subscription_premium_month_1";
			break;
		case MyIAPManager.BuyType.Year:
			productId = "subscription_premium_year_1";
			break;
		default:
			throw new ArgumentOutOfRangeException("type", type, null);
		}
		Product product = MyIAPManager.Instance.controller.products.WithID(productId);
		if (product == null)
		{
			return null;
		}
		return product.metadata;
	}

	/// <summary>
	/// If the store is not initialized, this only starts initialization and returns; the caller
	/// must try again later. Calls made while busy are ignored. On desktop it toggles the editor
	/// premium key instead of opening a store purchase.
	/// </summary>
	public static async void BuySubscription(MyIAPManager.BuyType type)
	{
		if (!MyIAPManager.Initialized)
		{
			MyIAPManager.Log("can't BuySubscription");
			MyIAPManager.Initialize();
			return;
		}
		if (MyIAPManager.Processing)
		{
			return;
		}
		MyIAPManager.Log("BuySubscription");
		MyIAPManager.Instance.purchasePlacement = MyIAPManager.PurchasePlacement.buy;
		if (!Application.isMobilePlatform)
		{
			MyIAPManager.RevertPremium();
			MyIAPManager.OnSubscribeUpdated.SafeInvoke<bool>(MyIAPManager.Subscibed);
			return;
		}
		// Assigning the backing field here marks the manager busy without raising OnFree. The
		// event system and activity indicator then block input until a callback or the timeout
		// below releases them.
		MyIAPManager._processing = true;
		DeviceTools.UpdateActivityIndicatorStyle();
		SceneTools.DisableEventSystem();
		Handheld.StartActivityIndicator();
		// Yields one frame after showing the indicator and before the store purchase is initiated.
		await Awaiters.NextFrame;
		switch (type)
		{
		case MyIAPManager.BuyType.Week:
			MyIAPManager.Instance.controller.InitiatePurchase("subscription_premium_week_1");
			break;
		case MyIAPManager.BuyType.Month:
			MyIAPManager.Instance.controller.InitiatePurchase("subscription_premium_month_1");
			break;
		case MyIAPManager.BuyType.Year:
			MyIAPManager.Instance.controller.InitiatePurchase("subscription_premium_year_1");
			break;
		default:
			MyIAPManager.Processing = false;
			Handheld.StopActivityIndicator();
			SceneTools.EnableEventSystem();
			return;
		}
		// After 10 seconds, the UI is unblocked only if the placement is still buy. If
		// OnPurchaseFailed has started a restore in the meantime, the placement is restore and
		// this step is skipped.
		await Awaiters.Seconds(10f);
		if (MyIAPManager.Instance.purchasePlacement == MyIAPManager.PurchasePlacement.buy)
		{
			MyIAPManager.Processing = false;
			Handheld.StopActivityIndicator();
			SceneTools.EnableEventSystem();
		}
	}

	public static void LogAllProducts()
	{
		foreach (Product product in MyIAPManager.Instance.controller.products.all)
		{
			MyIAPManager.Log(product.definition.id);
		}
	}

	/// <summary>
	/// The log flag decides whether OnRestored shows an alert when the restore leaves no active
	/// subscription. The manager stays busy until OnRestored runs, and the restore uses the Apple
	/// extension.
	/// </summary>
	public static void RestoreTransactions(bool log = true)
	{
		MyIAPManager.Instance.restoreAlarm = log;
		MyIAPManager.Processing = true;
		MyIAPManager.Instance.purchasePlacement = MyIAPManager.PurchasePlacement.restore;
		MyIAPManager.Instance.extensions.GetExtension<IAppleExtensions>().RestoreTransactions(new Action<bool>(MyIAPManager.Instance.OnRestored));
	}

	private static void Log(object message)
	{
		DDebug.Log(message);
	}

	/// <summary>
	/// Toggles the desktop premium state. If the key is present it is deleted; if absent it is set
	/// to 0. Subscibed checks only whether the key exists, so a stored 0 still means premium.
	/// OnPurchase then reports the new state.
	/// </summary>
	private static void RevertPremium()
	{
		if (PlayerPrefs.HasKey("editor_premium"))
		{
			PlayerPrefs.DeleteKey("editor_premium");
		}
		else
		{
			PlayerPrefs.SetInt("editor_premium", 0);
		}
		MyIAPManager.OnPurchase.SafeInvoke<bool>(PlayerPrefs.HasKey("editor_premium"));
	}

	/// <summary>
	/// With an internet connection, any product that has a receipt counts as active. Offline, the
	/// code reads the outer JSON's Payload string, then that string's json string, then
	/// purchaseTime in milliseconds since the Unix epoch, and adds the plan length. Missing
	/// products or receipts return false, but an unexpected structure or any exception returns
	/// true.
	/// </summary>
	private static bool IsSubscriptionActive(Product product)
	{
		if (product == null || !product.hasReceipt)
		{
			return false;
		}
		bool result;
		try
		{
			if (InternetConnection.IsAvailable)
			{
				result = true;
			}
			else
			{
				object obj = Json.Deserialize(product.receipt);
				Dictionary<string, object> dictionary = obj as Dictionary<string, object>;
				if (dictionary == null)
				{
					result = true;
				}
				else
				{
					string text = (string)dictionary["Payload"];
					obj = Json.Deserialize(text);
					dictionary = (obj as Dictionary<string, object>);
					if (dictionary == null)
					{
						result = true;
					}
					else
					{
						string text2 = (string)dictionary["json"];
						obj = Json.Deserialize(text2);
						dictionary = (obj as Dictionary<string, object>);
						if (dictionary == null)
						{
							result = true;
						}
						else
						{
							obj = dictionary["purchaseTime"];
							if (obj == null)
							{
								result = true;
							}
							else
							{
								long num;
								try
								{
									// MiniJSON returns integers as long. When purchaseTime is a
									// string, the cast throws and TryParse is tried instead; if
									// TryParse fails, num is 0, so the purchase time becomes the
									// epoch and the subscription reads as expired.
									num = (long)obj;
								}
								catch (Exception)
								{
									try
									{
										long.TryParse((string)obj, out num);
									}
									catch (Exception)
									{
										result = true;
										return result;
									}
								}
								DateTime d = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
								DateTime d2 = d.AddMilliseconds((double)num);
								// The month and year ids get their real lengths, and every other
								// id gets 7 days. SimpleDebug shortens these to 5, 30 and 5
								// minutes respectively.
								switch (product.definition.id)
								{
								case "subscription_premium_month_1":
									d2 = (GameConfig.Instance.SimpleDebug ? d2.AddMinutes(5.0) : d2.AddMonths(1));
									break;
								case "subscription_premium_year_1":
									d2 = (GameConfig.Instance.SimpleDebug ? d2.AddMinutes(30.0) : d2.AddYears(1));
									break;
								default:
									d2 = (GameConfig.Instance.SimpleDebug ? d2.AddMinutes(5.0) : d2.AddDays(7.0));
									break;
								}
								bool flag2 = d2 > DateTime.UtcNow;
								// More than 10 hours of remaining time sets the static stop flag,
								// which ends the polling loop. For example, a yearly plan bought
								// yesterday has about 8,736 hours left, so polling stops.
								if (d2.Subtract(DateTime.UtcNow).TotalHours > 10.0)
								{
									MyIAPManager.m_stopListenEverySecond = true;
								}
								result = flag2;
							}
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(string.Format("error parse product reciept:\n{0}", ex));
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Polls once a second. When the subscription state changes to inactive, it revalidates the
	/// week product and re-reads the state. If the state is still inactive on iOS, it runs a silent
	/// restore instead of raising the event; otherwise it broadcasts the new state. The loop exits
	/// only after IsSubscriptionActive sets the stop flag, and nothing here sets that flag back to
	/// false.
	/// </summary>
	private async void ListenSubscribtionAndConnection()
	{
		bool wasSubscribed = MyIAPManager.Subscibed;
		bool wasConnected = InternetConnection.IsAvailable;
		while (!MyIAPManager.m_stopListenEverySecond)
		{
			await Task.Delay(1000);
			bool isSubscribed = MyIAPManager.Subscibed;
			if (wasSubscribed != isSubscribed)
			{
				if (!isSubscribed)
				{
					this.Validate(this.controller.products.WithID("subscription_premium_week_1"));
				}
				isSubscribed = MyIAPManager.Subscibed;
				wasSubscribed = isSubscribed;
				if (!isSubscribed && DeviceTools.IsIos)
				{
					MyIAPManager.RestoreTransactions(false);
				}
				else
				{
					MyIAPManager.OnSubscribeUpdated.SafeInvoke<bool>(isSubscribed);
				}
			}
			bool isConnected = InternetConnection.IsAvailable;
			if (isConnected != wasConnected)
			{
				wasConnected = isConnected;
				MyIAPManager.OnFree.SafeInvoke<bool>(wasConnected && !MyIAPManager.Processing);
			}
		}
	}

	/// <summary>
	/// Stores the controller and extensions and marks the manager initialized. Assigning Processing
	/// = false raises OnFree(true). On iOS it then caches all three plan receipts, and each
	/// assignment broadcasts OnSubscribeUpdated. Finally it starts the polling loop.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
		this.extensions = extensions;
		MyIAPManager.Initialized = true;
		MyIAPManager.Processing = false;
		if (DeviceTools.IsAndroid)
		{
			MyIAPManager.OnSubscribeUpdated.SafeInvoke<bool>(MyIAPManager.Subscibed);
		}
		if (DeviceTools.IsIos)
		{
			this.Validate(controller.products.WithID("subscription_premium_week_1"));
			this.Validate(controller.products.WithID("subscription_premium_month_1"));
			this.Validate(controller.products.WithID("subscription_premium_year_1"));
		}
		this.ListenSubscribtionAndConnection();
		Debug.LogWarning("purch_log: initialized");
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		MyIAPManager.Processing = false;
		Debug.LogWarning("purch_log: initialization failed :(\nreason: " + error);
	}

	/// <summary>
	/// Every path returns Complete, including invalid receipts, which tells the store the
	/// transaction is finished. A valid receipt while the placement is still init is completed
	/// silently, with no event or analytics.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Debug.LogWarning("purch_log: start purchase process " + e.purchasedProduct.definition.id);
		MyIAPManager.Log(string.Format("ProcessPurchase {0} {1}", e.purchasedProduct.definition, this.purchasePlacement));
		if (e.purchasedProduct != null && e.purchasedProduct.definition != null)
		{
			Debug.LogWarning("purch_log: continue purchase process " + e.purchasedProduct.definition.id);
			if (this.Validate(e.purchasedProduct))
			{
				MyIAPManager.Log("reciept valid");
				if (this.purchasePlacement == MyIAPManager.PurchasePlacement.init)
				{
					MyIAPManager.Processing = false;
					return PurchaseProcessingResult.Complete;
				}
				MyIAPManager.OnPurchase.SafeInvoke<bool>(true);
				if (DeviceTools.IsAndroid)
				{
					MyIAPManager.OnSubscribeUpdated.SafeInvoke<bool>(true);
				}
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary["sub_type"] = "week";
				dictionary["response"] = "success";
				// Placement is the static string that callers set before a purchase. It is
				// separate from the purchasePlacement enum.
				dictionary["placement"] = MyIAPManager.Placement;
				switch (e.purchasedProduct.definition.id)
				{
				case "subscription_premium_month_1":
					dictionary["sub_type"] = "month";
					break;
				case "subscription_premium_year_1":
					dictionary["sub_type"] = "year";
					break;
				default:
					dictionary["sub_type"] = "week";
					break;
				}
				if (this.purchasePlacement == MyIAPManager.PurchasePlacement.restore)
				{
					dictionary["response"] = "restore";
				}
				this.SendOnPurchaseEvent(dictionary);
				SceneTools.EnableEventSystem();
				Handheld.StopActivityIndicator();
				Debug.LogWarning("purch_log: end purchase process " + e.purchasedProduct.definition.id);
				MyIAPManager.Processing = false;
				return PurchaseProcessingResult.Complete;
			}
			MyIAPManager.Log("reciept invalid");
		}
		MyIAPManager.Processing = false;
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Analytics events are skipped entirely when the placement string is "restore". Example: a
	/// successful week purchase with placement "first_launch" sends sub_result, sub_trial,
	/// sub_week_trial_device and sub_launch_week_trial.
	/// </summary>
	private void SendOnPurchaseEvent(Dictionary<string, string> args)
	{
		if (args["placement"] != "restore")
		{
			EventManager.SendEvent(EventToken.sub_result, args);
		}
		if (args["placement"] != "restore" && args["response"] == "success")
		{
			EventManager.SendEvent(EventToken.sub_trial, null);
			string a = args["sub_type"];
			if (a != null && a == "week")
			{
				EventManager.SendEvent(EventToken.sub_week_trial_device, null);
				if (args["placement"] == "first_launch")
				{
					EventManager.SendEvent(EventToken.sub_launch_week_trial, null);
				}
			}
		}
	}

	/// <summary>
	/// Reports the failure to analytics and unblocks the UI. The listed reasons are treated as
	/// final: OnPurchase(false) is raised and the busy flag is cleared. Any other reason starts a
	/// restore that shows an alert if the user still has no active subscription afterward.
	/// </summary>
	public void OnPurchaseFailed(Product i, PurchaseFailureReason error)
	{
		MyIAPManager.Log("OnPurchaseFailed: " + error);
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["sub_type"] = "week";
		dictionary["response"] = error.ToString();
		dictionary["placement"] = MyIAPManager.Placement;
		switch (i.definition.id)
		{
		case "subscription_premium_month_1":
			dictionary["sub_type"] = "month";
			break;
		case "subscription_premium_year_1":
			dictionary["sub_type"] = "year";
			break;
		default:
			dictionary["sub_type"] = "week";
			break;
		}
		this.SendOnPurchaseEvent(dictionary);
		SceneTools.EnableEventSystem();
		Handheld.StopActivityIndicator();
		Debug.LogWarning("purch_log: purchase failed :(\nreason: " + error);
		switch (error)
		{
		case PurchaseFailureReason.PurchasingUnavailable:
		case PurchaseFailureReason.ExistingPurchasePending:
		case PurchaseFailureReason.ProductUnavailable:
		case PurchaseFailureReason.SignatureInvalid:
		case PurchaseFailureReason.UserCancelled:
		case PurchaseFailureReason.PaymentDeclined:
			MyIAPManager.OnPurchase.SafeInvoke<bool>(false);
			MyIAPManager.Processing = false;
			return;
		}
		this.restoreAlarm = false;
		MyIAPManager.RestoreTransactions(true);
	}

	/// <summary>
	/// Clears the busy flag. On a successful restore it re-caches all three plan receipts before
	/// checking whether to show the restore alert.
	/// </summary>
	private void OnRestored(bool restored)
	{
		MyIAPManager.Processing = false;
		if (restored)
		{
			this.Validate(this.controller.products.WithID("subscription_premium_week_1"));
			this.Validate(this.controller.products.WithID("subscription_premium_month_1"));
			this.Validate(this.controller.products.WithID("subscription_premium_year_1"));
		}
		if (!MyIAPManager.Subscibed && this.restoreAlarm)
		{
			PolyAlert.ShowAlert(LocalizeKeys.restore_alert, false);
		}
	}

	/// <summary>
	/// On iOS this returns false only when a mobile product has no receipt or when an exception is
	/// thrown. If ParseReceipt yields null, the cache is left as it was and the method still
	/// returns true. Ids other than month and year are stored in the week slot. Android delegates
	/// to IsSubscriptionActive, and any other platform throws.
	/// </summary>
	private bool Validate(Product product)
	{
		if (DeviceTools.IsIos)
		{
			bool result = true;
			try
			{
				if (Application.isMobilePlatform)
				{
					if (product == null || !product.hasReceipt)
					{
						return false;
					}
					object obj = Json.Deserialize(product.receipt);
					Dictionary<string, object> dictionary = obj as Dictionary<string, object>;
					if (dictionary != null)
					{
						string receipt = (string)dictionary["Payload"];
						AppleReceipt appleReceipt = this.ParseReceipt(receipt);
						if (appleReceipt != null)
						{
							switch (product.definition.id)
							{
							case "subscription_premium_month_1":
								MyIAPManager._receiptMonth = appleReceipt;
								break;
							case "subscription_premium_year_1":
								MyIAPManager._receiptYear = appleReceipt;
								break;
							default:
								MyIAPManager._receiptWeek = appleReceipt;
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				Debug.LogError("Invalid receipt, not unlocking content");
				result = false;
			}
			return result;
		}
		if (DeviceTools.IsAndroid)
		{
			return MyIAPManager.IsSubscriptionActive(product);
		}
		throw new PlatformNotSupportedException();
	}

	/// <summary>
	/// Base64-decodes the receipt and verifies it with an AppleValidator built from AppleTangle
	/// data. Returns null for an empty input or on any decoding or verification failure.
	/// </summary>
	private AppleReceipt ParseReceipt(string receipt)
	{
		if (!string.IsNullOrEmpty(receipt))
		{
			try
			{
				byte[] array = Convert.FromBase64String(receipt);
				AppleValidator appleValidator = new AppleValidator(AppleTangle.Data());
				return appleValidator.Validate(array);
			}
			catch (Exception)
			{
			}
		}
		return null;
	}

	/// <summary>
	/// Reads the app-wide receipt during construction and caches it through _receipt, which raises
	/// OnSubscribeUpdated. Returns false only when decoding or validation throws.
	/// </summary>
	private bool Validate(IAppleConfiguration configuration)
	{
		bool result = true;
		try
		{
			if (Application.isMobilePlatform && !string.IsNullOrEmpty(configuration.appReceipt))
			{
				string text = configuration.appReceipt;
				if (!string.IsNullOrEmpty(text))
				{
					byte[] array = Convert.FromBase64String(text);
					MyIAPManager._receipt = this._validator.Validate(array);
				}
			}
		}
		catch (Exception)
		{
			Debug.LogError("Invalid receipt, not unlocking content");
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Marks the manager busy, registers the three subscription products under the same store id
	/// for both stores, and on iOS caches the app receipt early. It then starts store
	/// initialization, which calls back either OnInitialized or OnInitializeFailed.
	/// </summary>
	private MyIAPManager()
	{
		MyIAPManager.Log("Start initialize");
		MyIAPManager.Processing = true;
		ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		configurationBuilder.AddProduct("subscription_premium_week_1", ProductType.Subscription, new IDs
		{
			{
				"com.calrorex.chamy.sub.week.g1",
				new string[]
				{
					"AppleAppStore"
				}
			},
			{
				"com.calrorex.chamy.sub.week.g1",
				new string[]
				{
					"GooglePlay"
				}
			}
		}).AddProduct("subscription_premium_month_1", ProductType.Subscription, new IDs
		{
			{
				"com.calrorex.chamy.sub.month.g1",
				new string[]
				{
					"AppleAppStore"
				}
			},
			{
				"com.calrorex.chamy.sub.month.g1",
				new string[]
				{
					"GooglePlay"
				}
			}
		}).AddProduct("subscription_premium_year_1", ProductType.Subscription, new IDs
		{
			{
				"com.calrorex.chamy.sub.year.g1",
				new string[]
				{
					"AppleAppStore"
				}
			},
			{
				"com.calrorex.chamy.sub.year.g1",
				new string[]
				{
					"GooglePlay"
				}
			}
		});
		if (DeviceTools.IsIos)
		{
			try
			{
				this._validator = new AppleValidator(AppleTangle.Data());
				IAppleConfiguration configuration = configurationBuilder.Configure<IAppleConfiguration>();
				this.Validate(configuration);
			}
			catch (Exception arg)
			{
				DDebug.Log("Cant validate. Error: " + arg);
			}
		}
		else if (DeviceTools.IsAndroid)
		{
			configurationBuilder.Configure<IGooglePlayConfiguration>().SetPublicKey("GOOGLE_PLAY_PUBLIC_KEY");
		}
		UnityPurchasing.Initialize(this, configurationBuilder);
	}

	/// <summary>
	/// Starts as init, so purchases the store delivers before any buy or restore are treated as
	/// startup replays. BuySubscription and RestoreTransactions overwrite it.
	/// </summary>
	public MyIAPManager.PurchasePlacement purchasePlacement = MyIAPManager.PurchasePlacement.init;

	/// <summary>
	/// Creates the instance if none exists. If the store has not reported initialization after 1.5
	/// seconds, it constructs another instance, which re-registers the products and restarts store
	/// initialization.
	/// </summary>
	public static async void Initialize()
	{
		if (MyIAPManager.Instance == null)
		{
			MyIAPManager.Instance = new MyIAPManager();
		}
		await Awaiters.Seconds(1.5f);
		if (!MyIAPManager.Initialized)
		{
			MyIAPManager.Instance = new MyIAPManager();
		}
	}

	private static bool _processing;

	private const string kProductIDPremiumSubscription1Week = "subscription_premium_week_1";

	private const string kProductNameAppleSubscription1Week = "com.calrorex.chamy.sub.week.g1";

	private const string kProductNameGooglePlaySubscription1Week = "com.calrorex.chamy.sub.week.g1";

	private const string kProductIDPremiumSubscription1Month = "subscription_premium_month_1";

	private const string kProductNameAppleSubscription1Month = "com.calrorex.chamy.sub.month.g1";

	private const string kProductNameGooglePlaySubscription1Month = "com.calrorex.chamy.sub.month.g1";

	private const string kProductIDPremiumSubscription1Year = "subscription_premium_year_1";

	private const string kProductNameAppleSubscription1Year = "com.calrorex.chamy.sub.year.g1";

	private const string kProductNameGooglePlaySubscription1Year = "com.calrorex.chamy.sub.year.g1";

	private static AppleReceipt m_receipt;

	private static AppleReceipt m_receiptWeek;

	private static AppleReceipt m_receiptMonth;

	private static AppleReceipt m_receiptYear;

	/// <summary>
	/// Set by IsSubscriptionActive and read by the polling loop. It is static, so a loop started by
	/// a later instance also stops once the flag is set.
	/// </summary>
	private static bool m_stopListenEverySecond;

	private IStoreController controller;

	private IExtensionProvider extensions;

	private readonly AppleValidator _validator;

	/// <summary>
	/// Decides whether OnRestored alerts the user when a restore ends without an active
	/// subscription.
	/// </summary>
	private bool restoreAlarm;

	/// <summary>
	/// Analytics placement string sent with purchase results. SendOnPurchaseEvent compares it with
	/// "restore" and "first_launch".
	/// </summary>
	public static string Placement = "first_launch";

	public enum BuyType
	{
		Week,
		Month,
		Year
	}

	/// <summary>
	/// Records which flow the store callbacks belong to. ProcessPurchase uses it to tell startup
	/// replays and restores apart from purchases the user started.
	/// </summary>
	public enum PurchasePlacement
	{
		restore,
		init,
		buy
	}
}
