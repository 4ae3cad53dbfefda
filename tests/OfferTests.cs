/*
 * Tests offer tiles, reward sharing and photo sharing through the Play helpers, each on a new game
 * that Dispose logs out. Offer tiles lead to their shops, and a coins offer buys its sale product
 * through GoogleIAB test answers. A pack sale shown on the package tile lasts only as long as its
 * offer.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Vellatix;
using Vellatix.Gui;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using Xunit;

public class OfferTests : IDisposable
{
	public OfferTests()
	{
		TestSetup.NewGame();
	}

	public void Dispose()
	{
		GameServer.Logout();
		EngineLoop.Reset();
	}

	static string Text(string path)
	{
		// Throws if the path is missing, so callers wait for the frame first.
		return UI.instance.transform.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void OfferTilesOpenTheirShopsAndTheCoinsOfferBuysTheSaleProduct()
	{
		// meta.json beside the test assembly supplies the offers.
		Play.Menu(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "meta.json")));
		Play.Click("MainMenu(Clone)/SpecialOffers");
		Play.Click("SpecialOffers(Clone)/Grid/Page000/Pack000");
		Play.Until(() => Play.Frame() == "MotoChange");
		Assert.Equal("Bike2", MotoCustomizer.instance.moto.name);
		Play.Click("MotoChange(Clone)/Back");

		Play.Click("SpecialOffers(Clone)/Grid/Page000/Pack001");
		Play.Until(() => Play.Frame() == "Inapp");
		var item = UI.instance.currentFrame.GetComponentsInChildren<UIListItem>().First(view => view.item == Assets.GetItem<InappItem>("coins_big")).name;
		// The coins_big row shows a 40% sale at 2.99, but the purchase goes through as
		// coins_big_sale.
		Assert.Equal("40", Text("Inapp(Clone)/List/" + item + "/Sale/Percent"));
		Assert.Equal("2.99", Text("Inapp(Clone)/List/" + item + "/Price"));
		InappItem bought = null;
		Action<InappItem> onSuccess = i => bought = i;
		Messenger.AddListener(Billing.EventType.Success, onSuccess);
		// Makes purchases answer as paid so that Billing's Success event fires.
		GoogleIAB.testAnswersPaid = true;
		Play.Click("Inapp(Clone)/List/" + item + "/Buy");
		Play.Until(() => bought != null);
		Messenger.RemoveListener(Billing.EventType.Success, onSuccess);
		Assert.Equal("coins_big_sale", bought.name);
	}

	[Fact]
	public void ARewardSharedOnFacebookPaysTheShareMultiplier()
	{
		Play.Menu(@"{""player"": {""tutorialComplete"": 1, ""coins"": 1000}, ""globalSettings"": {""shareMultiplier"": 2},
			""events"": [{""_id"": ""e1"", ""type"": 3, ""reward"": 200, ""senderName"": ""Bob"", ""senderIds"": [""bob""], ""level"": ""Forest1"", ""createdAt"": 1}]}");
		Play.Click("MainMenu(Clone)/Profile");
		Play.Click("Profile(Clone)/MessagesTab");
		Play.Click("Profile(Clone)/Messages/List/Item000");
		// The 200 reward times shareMultiplier 2 = 400, so the balance goes from 1000 to 1400 and
		// the claimed message leaves the list.
		Assert.Equal("400", Text("Profile(Clone)/Messages/List/Item000/Claim/Facebook/Amount"));
		Play.Click("Profile(Clone)/Messages/List/Item000/Claim/Facebook");
		Play.Until(() => Config.coins == 1400);
		Play.Until(() => Program.Find("Profile(Clone)/Messages/List/Item000") == null);
	}

	[Fact]
	public void APhotoFromTheBikeShopReachesTheShareScreenAndBackLeadsToTheShop()
	{
		Play.Menu(@"{""player"": {""tutorialComplete"": 1}}");
		var console = Console.Out;
		var log = new StringWriter();
		// Output is captured only around this click, so the analytics line checked below comes
		// from the click.
		Console.SetOut(log);
		Play.Click("MainMenu(Clone)/BikeShop");
		Console.SetOut(console);
		Assert.Contains("Flurry event: Click ToBikeShop label=MainMenu ", log.ToString());
		Play.Click("MotoChange(Clone)/Photo");
		Play.Until(() => Play.Frame() == "ShareScreenshot");
		Assert.Equal(Path.Combine(Application.persistentDataPath, "Screenshot.png"), UIShareScreenshot.filepath);
		Play.Until(() => UI.instance.currentFrame.transform.Find("Screenshot").GetComponent<UITexture>().mainTexture != null);
		Play.Click("ShareScreenshot(Clone)/Back");
		Play.Until(() => Play.Frame() == "MotoChange");
	}

	[Fact]
	public void APhotoOnARidesPauseReachesTheShareScreenAndBackLeadsToThePause()
	{
		Play.Menu(@"{""player"": {""tutorialComplete"": 1}}");
		UIHelper.instance.PlaySingle("Forest1");
		Play.Level("Forest1", out var start, out _);
		// Entering the start begins the ride placed by Play.Level, which makes Pause available.
		Play.Enter(start);
		Play.Click("Pause");
		Play.Click("RidePause(Clone)/Photo");
		Play.Until(() => Play.Frame() == "ShareScreenshot");
		Play.Click("ShareScreenshot(Clone)/Back");
		Play.Until(() => Play.Frame() == "RidePause");
	}

	[Fact]
	public void APackOfferInItsLastSecondRunsOutOnTheTileAndTheShopAndLeavesTheListPrice()
	{
		// SaleAll with newPrice 30 takes 30% off list prices, so Desert's 3,000 shows 2,100 (3000
		// × 0.7). With four seconds left, the wait runs until less than one remains.
		Play.Menu(@"{""player"": {""tutorialComplete"": 1, ""coins"": 5000, ""league"": 1}, ""specialOffers"": [{""_id"": ""sale"", ""type"": ""SaleAll"", ""remain"": 4, ""newPrice"": 30}]}");
		var desert = Assets.GetItem<Package>("Desert");
		Play.Until(() => Shop.GetSpecialOffer(desert) != null && Shop.GetSpecialOffer(desert).secondsRemain < 1f);
		Play.Click("MainMenu(Clone)/Play");
		var tile = UI.instance.currentFrame.GetComponentsInChildren<UIPackageInfo>().First(view => view.item == desert);
		Play.Click(tile.transform.parent.name + "/" + tile.name);
		Assert.Equal("PackageShop", Play.Frame());
		Assert.Equal("2,100", Text("PackageShop(Clone)/Normal/Price"));
		// Once the offer runs out, the open shop's price label returns to 3,000 without the shop
		// being reopened.
		Play.Until(() => Text("PackageShop(Clone)/Normal/Price") == "3,000");
	}
}
