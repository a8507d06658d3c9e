// Stand-in for the game's store plugins: the Unity Ads service and the Android in-app billing plugin. Not their code; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

// ---- Unity Ads (UnityEngine.Advertisements): no ad is ever ready unless a test makes one ready and picks its result ----
namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		internal static bool ready;
		internal static ShowResult next_result = ShowResult.Finished;
		public static bool isInitialized { get; private set; }
		public static string gameId { get; private set; }

		public static void Initialize(string gameId) { Advertisement.gameId = gameId; isInitialized = true; }
		public static bool IsReady() { return ready; }
		public static bool IsReady(string placementId) { return ready; }
		public static void Show(string placementId) { Show(placementId, null); }
		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = ready ? next_result : ShowResult.Failed;
			if (options != null && options.resultCallback != null) options.resultCallback(result);
		}
	}
}

// ---- Android in-app billing plugin (AndroidInAppPurchaseManager): answers unpaid, on a later frame ----
public class GoogleProductTemplate
{
	public string SKU = "", LocalizedPrice = "", PriceCurrencyCode = "";
	public float Price;
}

public class GooglePurchaseTemplate
{
	public string SKU = "";
}

public class BillingResult
{
	public const int OK = 0, BILLING_UNAVAILABLE = 3, ITEM_NOT_OWNED = 8;
	public int response;
	public string Message = "";
	public GooglePurchaseTemplate purchase;
	public BillingResult(int response, string message, GooglePurchaseTemplate purchase) { this.response = response; Message = message; this.purchase = purchase; }
	public bool isSuccess { get { return response == OK; } }
	public bool isFailure { get { return !isSuccess; } }
}

public class AndroidInventory
{
	List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
	internal HashSet<string> purchased = new HashSet<string>();
	public List<GoogleProductTemplate> Products { get { return products; } }
	public bool IsProductPurchased(string sku) { return purchased.Contains(sku); }

	// only a test's own call adds a product or marks one bought
	internal void AddProduct(GoogleProductTemplate product) { products.RemoveAll(p => p.SKU == product.SKU); products.Add(product); }
	internal void MarkPurchased(string sku) { purchased.Add(sku); }
}

public class AndroidInAppPurchaseManager
{
	public static event Action<BillingResult> ActionProductPurchased, ActionProductConsumed, ActionBillingSetupFinished, ActionRetrieveProducsFinished;
	public static AndroidInAppPurchaseManager Client { get; private set; } = new AndroidInAppPurchaseManager();

	public AndroidInventory Inventory { get; private set; } = new AndroidInventory();

	internal static void Reset()
	{
		ActionProductPurchased = ActionProductConsumed = ActionBillingSetupFinished = ActionRetrieveProducsFinished = null;
		Client = new AndroidInAppPurchaseManager();
	}

	// the answer is made and handed to the handler that is subscribed when it comes, a frame later
	static void Answer(Func<BillingResult> make, Func<Action<BillingResult>> handler)
	{
		Engine.Later(() => { BillingResult r = make(); Action<BillingResult> h = handler(); if (h != null) h(r); });
	}

	public void Connect()
	{
		Answer(() => new BillingResult(BillingResult.OK, "Setup successful.", null), () => ActionBillingSetupFinished);
	}

	public void RetrieveProducDetails()
	{
		Answer(() => new BillingResult(BillingResult.OK, "Inventory refresh successful.", null), () => ActionRetrieveProducsFinished);
	}

	public void Purchase(string sku)
	{
		Answer(() => Inventory.IsProductPurchased(sku)
			? new BillingResult(BillingResult.OK, "Purchase successful.", new GooglePurchaseTemplate { SKU = sku })
			: new BillingResult(BillingResult.BILLING_UNAVAILABLE, "Billing service unavailable on device.", new GooglePurchaseTemplate { SKU = sku }),
			() => ActionProductPurchased);
	}

	public void Consume(string sku)
	{
		Answer(() => Inventory.purchased.Remove(sku)
			? new BillingResult(BillingResult.OK, "Successful consume.", new GooglePurchaseTemplate { SKU = sku })
			: new BillingResult(BillingResult.ITEM_NOT_OWNED, "Item not owned.", new GooglePurchaseTemplate { SKU = sku }),
			() => ActionProductConsumed);
	}
}
