/*
 * Tests in-app purchases end to end on the booted game, driving shop frames by sending OnClick to
 * named children. Each test starts a new game, serves the veteran.json data, and waits until the
 * main menu is showing and an inventory query has succeeded. GoogleIAB.testAnswersPaid decides
 * whether a purchase is answered as paid or cancelled, so tests click once with it false and then
 * again after setting it. Every successful inventory reply is copied into _held through
 * queryInventorySucceededEvent. Dispose unhooks that handler, clears the flag, consumes every
 * in-app item and queries again, so nothing owned carries into the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vellatix;
using Vellatix.Gui;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using Xunit;
using Object = UnityEngine.Object;

public class BillingTests : IDisposable
{
	/// <summary>
	/// Product ids from the latest successful inventory reply; Held clears it first, so it never
	/// mixes two replies.
	/// </summary>
	readonly List<string> _held = new List<string>();
	readonly string _hostData;

	public BillingTests()
	{
		TestSetup.NewGame();
		// Resolved next to the test assembly and kept, so Boot can serve the same data again in
		// the middle of a test.
		_hostData = Path.Combine(AppContext.BaseDirectory, "veteran.json");
		Boot();
		// Subscribed only after Boot, so the inventory query Boot runs does not fill _held.
		GoogleIABManager.queryInventorySucceededEvent += Held;
	}

	public void Dispose()
	{
		GoogleIABManager.queryInventorySucceededEvent -= Held;
		GoogleIAB.testAnswersPaid = false;
		foreach (var item in Assets.GetItems<InappItem>())
			GoogleIAB.consumeProduct(item.name);
		Billing.QueryInventory(new List<string>());
	}

	void Held(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		_held.Clear();
		purchases.ForEach(p => _held.Add(p.productId));
	}

	/// <summary>
	/// Rebuilds the game from scratch: reset loop, serve data, load the main scene, then pass the
	/// daily reward screen if a veteran login shows it.
	/// </summary>
	void Boot()
	{
		EngineLoop.Reset();
		TestSetup.Serve(GameServerStandIn.Server.FromFile(_hostData));
		Object.Instantiate(Resources.Load<GameObject>("Scenes/_Main"));
		EngineLoop.RunUntil(() => Frame() == "MainMenu" || Frame() == "DailyReward");
		EngineLoop.Run(1f);
		if (Frame() == "DailyReward")
		{
			Click("Continue");
			EngineLoop.RunUntil(() => Frame() == "MainMenu");
		}
		// Boot returns only after a query has succeeded, so every test starts with Billing able to
		// buy.
		Billing.QueryInventory(new List<string>());
		EngineLoop.RunUntil(() => Billing.isInventoryQueryOk);
	}

	static string Frame()
	{
		return UI.instance.currentFrameInfo ? UI.instance.currentFrameInfo.name : null;
	}

	static void Click(string path)
	{
		UI.instance.currentFrame.transform.Find(path).SendMessage("OnClick");
	}

	/// <summary>
	/// Waits for the popup, reads its text, confirms it with Yes and runs half a second so the
	/// popup is gone before the caller goes on.
	/// </summary>
	static string Message()
	{
		EngineLoop.RunUntil(() => Object.FindObjectOfType<UIContextUnifiedMessage>() != null);
		var message = Object.FindObjectOfType<UIContextUnifiedMessage>();
		var text = message.transform.Find("Text").GetComponent<UILabel>().text;
		message.transform.Find("Yes").SendMessage("OnClick");
		EngineLoop.Run(0.5f);
		return text;
	}

	/// <summary>
	/// Returns the Buy button path of the list row whose item is the named product, or null when no
	/// row shows it.
	/// </summary>
	static string Shop(string inapp)
	{
		Click("Shop");
		EngineLoop.Run(0.5f);
		Assert.Equal("Inapp", UI.instance.currentFrameInfo.name);
		foreach (Transform view in UI.instance.currentFrame.transform.Find("List"))
			if (view.GetComponent<UIListItem>().item == Assets.GetItem<InappItem>(inapp))
				return "List/" + view.name + "/Buy";
		return null;
	}

	[Fact]
	public void ShopBuysCoinsOnlyWhenTheStoreIsPaidAndTheServerAddsThem()
	{
		var item = Assets.GetItem<InappItem>("coins_small");
		InappItem succeeded = null;
		Action<InappItem> onSuccess = i => succeeded = i;
		Messenger.AddListener(Billing.EventType.Success, onSuccess);
		var buy = Shop("coins_small");
		foreach (Transform view in UI.instance.currentFrame.transform.Find("List"))
			Assert.NotEqual("0", view.Find("Title").GetComponent<UILabel>().text);
		int coins = Config.coins;

		// With the paid flag still false the store cancels: coins must stay the same and no
		// Success event may arrive.
		Click(buy);
		Assert.Equal("purchaseCancelled".Localize(), Message());
		Assert.Equal(coins, Config.coins);
		Assert.Null(succeeded);

		GoogleIAB.testAnswersPaid = true;
		Click(buy);
		Assert.Equal("thanks_for_purchase".Localize(), Message());
		Messenger.RemoveListener(Billing.EventType.Success, onSuccess);
		Assert.Same(item, succeeded);
		Assert.Equal(coins + item.coins, Config.coins);
		// A fresh query must not list coins_small, so the coins product is not left owned after a
		// paid purchase.
		Billing.QueryInventory(new List<string>());
		Assert.DoesNotContain("coins_small", _held);
	}

	[Fact]
	public void SubscriptionBoughtOnlyWhenPaidClosesItsScreenAndTurnsAdsOff()
	{
		Shop("coins_small");
		var shop = UI.instance.currentFrame.transform;
		// Join shows before subscribing; after a paid subscription the Inapp frame shows Member
		// instead.
		Assert.True(shop.Find("Join").gameObject.activeSelf);
		UI.instance.Show(Resources.Load<UIFrameInfo>("UI/SubscriptionInfo"));
		Assert.True(AdsHelper.adsEnabled);

		Click("Buy");
		Assert.Equal("purchaseCancelled".Localize(), Message());
		Assert.False(Subscription.isActive);
		Assert.Equal("SubscriptionInfo", UI.instance.currentFrameInfo.name);

		GoogleIAB.testAnswersPaid = true;
		Click("Buy");
		// Activation is waited for, since it does not happen within the click's frame.
		EngineLoop.RunUntil(() => Subscription.isActive);
		Assert.Equal("Inapp", UI.instance.currentFrameInfo.name);
		Assert.Equal("thanks_for_purchase".Localize(), Message());
		Assert.False(AdsHelper.adsEnabled);
		Assert.True(UI.instance.currentFrame.transform.Find("Member").gameObject.activeSelf);
	}

	[Fact]
	public void RestoreAndInventoryReportWhatTheStoreHolds()
	{
		// remove_ads has no list row; it is bought through the separate RemoveAds offer, which
		// hides once bought.
		Assert.Null(Shop("remove_ads"));
		var offer = UI.instance.currentFrame.transform.Find("RemoveAds").gameObject;
		Assert.True(offer.activeSelf);
		GoogleIAB.testAnswersPaid = true;
		Click("RemoveAds");
		EngineLoop.RunUntil(() => Profile.GetBool(AdsHelper.adsDisableKey));
		Message();
		Assert.False(offer.activeSelf);
		UIHelper.BuySubscription(Assets.GetItem<InappItem>("trial_club_subs"));
		EngineLoop.RunUntil(() => Subscription.isActive);
		Message();

		// After a reboot the ads flag reads false, so the purchase has to come back through
		// RestorePurchases.
		Boot();
		Assert.False(Profile.GetBool(AdsHelper.adsDisableKey));
		bool restored = false;
		Billing.RestorePurchases(() => restored = true, null);
		EngineLoop.RunUntil(() => Profile.GetBool(AdsHelper.adsDisableKey));
		Assert.True(restored);
		Assert.Equal(new[] { "remove_ads", "trial_club_subs" }, _held);

		// Consuming the subscription leaves only remove_ads in the next reply and makes
		// Subscription inactive.
		GoogleIAB.consumeProduct("trial_club_subs");
		Billing.QueryInventory(new List<string>());
		Assert.Equal(new[] { "remove_ads" }, _held);
		Assert.False(Subscription.isActive);
	}
}
