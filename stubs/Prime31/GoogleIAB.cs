// Stand-in for Prime31's Google in-app billing plugin: billing is supported, nothing is paid and a purchase ends cancelled; only a test may switch it to paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
	public string orderId;
	public string purchaseToken;
	public string developerPayload;
	public string originalJson;
	public string signature;
}

public class GoogleSkuInfo
{
	public string productId;
	public long priceAmountMicros;
	public string priceCurrencyCode;
}

public static class GoogleIAB
{
	public static bool testAnswersPaid;

	static readonly List<GooglePurchase> _owned = new List<GooglePurchase>();
	static bool _autoVerify;

	public static void init(string publicKey)
	{
		var manager = new GameObject("GoogleIABManager");
		UnityEngine.Object.DontDestroyOnLoad(manager);
		manager.AddComponent<GoogleIABManager>();
	}

	public static void setAutoVerifySignatures(bool shouldVerify)
	{
		_autoVerify = shouldVerify;
	}

	public static void queryInventory(string[] skus)
	{
		// Sku entries carry only their id, with the price fields left empty; the real plugin fills
		// them from Google Play.
		GoogleIABManager.Inventory(_owned.ToList(), skus.Select(sku => new GoogleSkuInfo { productId = sku }).ToList());
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (!testAnswersPaid)
		{
			GoogleIABManager.Failed("User cancelled, nothing paid (response: -1005)", -1005);
			return;
		}
		var token = Guid.NewGuid().ToString("N");
		var purchase = new GooglePurchase { productId = sku, orderId = token, purchaseToken = token, developerPayload = developerPayload, signature = "test" };
		purchase.originalJson = JsonSerializer.Serialize(new Dictionary<string, string> { { "orderId", token }, { "productId", sku }, { "purchaseToken", token }, { "developerPayload", developerPayload } });
		_owned.Add(purchase);
		GoogleIABManager.Purchased(purchase, !_autoVerify);
	}

	public static void consumeProduct(string sku)
	{
		_owned.RemoveAll(purchase => purchase.productId == sku);
	}
}

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;

	void Start()
	{
		// Billing always counts as supported, on the manager's first Start; the real plugin raises
		// billingNotSupportedEvent when the device's billing service can't be used.
		billingSupportedEvent?.Invoke();
	}

	internal static void Inventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		queryInventorySucceededEvent?.Invoke(purchases, skus);
	}

	internal static void Purchased(GooglePurchase purchase, bool awaitingVerification)
	{
		if (awaitingVerification)
		{
			purchaseCompleteAwaitingVerificationEvent?.Invoke(purchase.originalJson, purchase.signature);
		}
		purchaseSucceededEvent?.Invoke(purchase);
	}

	internal static void Failed(string error, int response)
	{
		purchaseFailedEvent?.Invoke(error, response);
	}
}
