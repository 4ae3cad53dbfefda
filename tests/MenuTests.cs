/*
 * Drives the menu screens of the _Main scene through the Play helper, one game per test. Each test
 * loads player and rider JSON with Menu, clicks objects by name or path, waits with Play.Until,
 * then checks labels, the current frame, the ride type and Config.coins. View and Label turn
 * assets into paths relative to the current frame, so clicks and reads follow the lists as they
 * fill. Dispose clears the static Facebook friends, the server login and the engine loop, which
 * tests change.
 */
using System;
using UnityEngine;
using Vellatix;
using Vellatix.Gui;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using Xunit;
using Object = UnityEngine.Object;

/// Menu screens from Scenes/_Main: packs and levels, the garage, the showcase, level scores, a friend's duel and knockouts.
public class MenuTests : IDisposable
{
	/// <summary>
	/// One rider with a 30-second Forest1 time; the level scores test expects this 30 as the
	/// opponent time, and the friend duel test adds the friend id 1001, the digits of this
	/// deviceId.
	/// </summary>
	const string Anna = @"""riders"": [{""deviceId"": ""fb:1001"", ""userName"": ""Anna"", ""country"": ""de"", ""scores"": [{""level"": ""Forest1"", ""time"": 30}]}]";

	public MenuTests()
	{
		TestSetup.NewGame();
	}

	public void Dispose()
	{
		Prime31.Facebook.friendIds.Clear();
		GameServer.Logout();
		EngineLoop.Reset();
	}

	/// <summary>
	/// player is spliced in after the coins, so it must be empty or start with a comma; passing
	/// riders replaces Anna. For example, ", \"league\": 0" gives {"player": {..., "coins": 10000,
	/// "league": 0}, "riders": [...]}.
	/// </summary>
	static void Menu(string player, string riders = Anna)
	{
		Play.Menu(@"{""player"": {""tutorialComplete"": 1, ""levelsReported"": 12, ""coins"": 10000" + player + "}, " + riders + "}");
	}

	/// The path in the current frame of the list item or grid cell that shows the asset.
	static string View(string asset)
	{
		// Any component with a public field named item counts, matched by reference;
		// GetComponentsInChildren skips inactive objects by default, so hidden rows are not found.
		foreach (var view in UI.instance.currentFrame.GetComponentsInChildren<MonoBehaviour>())
			if (view.GetType().GetField("item")?.GetValue(view) == (object)Assets.GetItem<Asset>(asset))
			{
				string path = view.name;
				// Walks up to the current frame so the path is relative to it, as Label and
				// Play.Click use it.
				for (var t = view.transform.parent; t != UI.instance.currentFrame.transform; t = t.parent) path = t.name + "/" + path;
				return path;
			}
		// Null until the list shows the asset; tests poll this in Play.Until and assert it for
		// absent items.
		return null;
	}

	static string Label(string path)
	{
		return UI.instance.currentFrame.transform.Find(path).GetComponent<UILabel>().text;
	}

	static string Message()
	{
		// The message box is created asynchronously, so wait before reading its Text label.
		Play.Until(() => Object.FindObjectOfType<UIContextUnifiedMessage>() != null);
		return Object.FindObjectOfType<UIContextUnifiedMessage>().transform.Find("Text").GetComponent<UILabel>().text;
	}

	static void Open(string level)
	{
		Play.Click("Play");
		// The level's package leads to the pack whose grid holds the level.
		Play.Click(View(Assets.GetItem<LevelInfo>(level).package.name));
		Play.Click(View(level));
		Play.Until(() => Play.Frame() == "PlayOptions");
	}

	[Fact]
	public void AFinishedPackOpensItsGridAndTheSnowPackIsBoughtAndPlayed()
	{
		Menu(@", ""Forest1@time"": 30, ""Forest2@time"": 40");
		Play.Click("Play");
		Play.Click(View("Forest"));
		Play.Until(() => View("Forest2") != null);
		Assert.NotNull(View("Forest1"));

		Play.Click("Back");
		Play.Click("Extra");
		Play.Until(() => View("_Snow") != null);
		Assert.Equal("Snow", Label(View("_Snow") + "/Title"));
		Play.Click(View("_Snow"));
		Play.Click("Buy");
		// Buying the Snow pack takes 10000 down to 8000, so it costs 2000 here.
		Play.Until(() => Config.coins == 8000 && View("Snow1") != null);
		Play.Click(View("Snow1"));
		Play.Click("ForFun");
		Play.Level("Snow1", out _, out _);
		Assert.Equal("Ride", Play.Frame());
	}

	[Fact]
	public void ABronzeRiderIsRefusedASilverPartAndTheTestDriveRidesTheTestedBike()
	{
		// A SaleAll offer covers every item that is not an InappItem, so the wheels get it once
		// the offer has arrived.
		Menu(@", ""league"": 0", Anna + @", ""specialOffers"": [{""_id"": ""sale"", ""type"": ""SaleAll"", ""remain"": 3600, ""newPrice"": 30}]");
		var wheels = Assets.GetItem<MotoPartInfo>("Bike1_Wheels2");
		Play.Until(() => Shop.GetSpecialOffer(wheels) != null);
		Play.Click("BikeShop");
		Play.Click("Upgrade");
		Play.Until(() => View("Bike1_Wheels2") != null);
		Assert.Equal("350", Label(View("Bike1_Wheels2") + "/Single/Coins"));
		Assert.Equal("league_silver", UI.instance.currentFrame.transform.Find(View("Bike1_Wheels2") + "/League").GetComponent<UISprite>().spriteName);
		Play.Click(View("Bike1_Wheels2"));
		Assert.Equal("Reach the Silver league first.", Message());
		Assert.DoesNotContain(wheels, MotoCustomizer.instance.descriptor.activeParts);
		Play.Click("UnifiedMessage(Clone)/No");
		Play.Click("Apply");
		Play.Until(() => Play.Frame() == "MotoChange");
		// Declining the league message and applying leaves the part unbought and all 10000 coins.
		Assert.False(wheels.isBought);
		Assert.Equal(10000, Config.coins);

		Play.Click("Page001");
		Play.Click("TestDrive");
		var ride = Play.Level("Forest1", out _, out _);
		Assert.IsType<BikeTestingRide>(Ride.concreteRide);
		Assert.Equal("Bike1", Config.moto.name);
		// The test drive rides Bike2 while the owned bike stays Bike1.
		Assert.Equal("Bike2", ride.moto.GetComponent<AssetResource>().asset.name);
	}

	[Fact]
	public void TheBikeShopFillsWhenTheRiddenBikeIsHidden()
	{
		var bike = Assets.GetItem<MotoInfo>("Bike1");
		var console = Console.Out;
		var log = new System.IO.StringWriter();
		bike.hidden = true;
		try
		{
			Menu("");
			// Only output during the shop opening is captured; the finally block restores the
			// console and unhides the bike even if a click throws.
			Console.SetOut(log);
			Play.Click("BikeShop");
			Play.Until(() => Play.Frame() == "MotoChange");
		}
		finally
		{
			Console.SetOut(console);
			bike.hidden = false;
		}
		Assert.NotNull(View("Bike2"));
		Assert.Null(View("Bike1"));
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void ShowcaseOpensFromTheMainMenuAndAKnockoutsLeaderboardRowAndTheLeaderboardsBackLeadsToTheMainMenu()
	{
		Menu("", @"""riders"": [{""deviceId"": ""anna"", ""userName"": ""Anna""}, {""deviceId"": ""bob"", ""userName"": ""Bob""}]");
		Play.Click("Showcase");
		Play.Until(() => Play.Frame() == "Showcase");
		Assert.Equal(GameServer.userName, Label("Player/Name"));
		// With two rivals, the player is shown third.
		Assert.Equal("3", Label("Position"));

		Play.Click("Back");
		Registry.settings.Set("tutorial_LeaderboardKnockoutsLocal", true);
		Play.Click("KnockoutsLeaderboard");
		Play.Until(() => Play.Frame() == "KnockoutsLeaderboard");
		// Rows are found by their shown name, then clicked by object name.
		var bob = Array.Find(UI.instance.currentFrame.GetComponentsInChildren<UIListItem>(), row => row.transform.Find("Widgets/Player/Name").GetComponent<UILabel>().text == "Bob");
		Assert.Equal("2", bob.transform.Find("Widgets/Position").GetComponent<UILabel>().text);
		Play.Click(bob.name);
		Play.Until(() => Play.Frame() == "Showcase");
		Assert.Equal("Bob", Label("Player/Name"));
		Assert.Equal("2", Label("Position"));
		Play.Click("Back");
		Play.Until(() => Play.Frame() == "KnockoutsLeaderboard");
		Play.Click("Back");
		Play.Until(() => Play.Frame() == "MainMenu");
	}

	[Fact]
	public void LevelScoresListTheTopAndALeaderboardRideIsChargedAndFinishesWithBothPlaces()
	{
		Menu(@", ""Forest1_Finish@completed"": true", Anna + @", ""globalSettings"": {""lbRidePrice"": 300}");
		Open("Forest1");
		Play.Click("Competitive");
		Play.Until(() => Play.Frame() == "LevelScores" && UI.instance.currentFrame.GetComponentsInChildren<UILevelScoreItem>().Length == 1);
		Assert.Equal("1", Label("Scroll/List/Item000/Position"));
		Assert.Equal("Anna", Label("Scroll/List/Item000/Selected/Name"));
		Play.Click("PlayNow");
		var ride = Play.Level("Forest1", out var start, out var finish);
		Assert.IsType<LeaderboardRide>(Ride.concreteRide);
		Assert.Equal("Anna", Ride.concreteRide.ghost.playerName);
		// The leaderboard ride costs the lbRidePrice of 300: 10000 − 300 = 9700.
		Assert.Equal(9700, Config.coins);
		Play.Enter(start);
		EngineLoop.Run(2);
		Play.Enter(finish);
		// The place labels fill only when the result comes, so wait for a non-empty Position.
		Play.Until(() => Play.Frame() == "LeaderboardFinish" && Label("Position") != "");
		// Finishing ahead of Anna's 30 seconds puts the player first and her second.
		Assert.Equal("#1", Label("Position"));
		Assert.Equal("#2", Label("OpponentPosition"));
		Assert.Equal(StringUtils.SecondsToRaceTimeString(30), Label("OpponentTime"));
		Assert.Equal(StringUtils.SecondsToRaceTimeString(ride.distanceTime), Label("Time"));
		Assert.Equal("Anna", Label("Opponent/Name"));
		Play.Click("Next");
		Play.Until(() => Play.Frame() == "LevelScores" && Application.loadedLevelName == "_Main");
	}

	[Fact]
	public void AFriendIsDueledFromPlayOptions()
	{
		Prime31.Facebook.friendIds.Add("1001");
		Menu("");
		Open("Forest1");
		Play.Click("WithFriend");
		Play.Click("UnifiedMessage(Clone)/Yes");
		Play.Until(() => Play.Frame() == "OpponentSelect");
		Play.Click("Item000");
		Play.Until(() => Play.Frame() == "Opponent");
		Assert.Equal("Anna", Label("Name"));
		Play.Click("Race");
		Play.Until(() => Application.loadedLevelName == "Forest1" && Ride.concreteRide is DuelRide);
		Assert.Equal("Anna", Ride.concreteRide.ghost.playerName);
		// The duel takes the level's bet: 10000 − 9500, so 500.
		Assert.Equal(9500, Config.coins);
	}

	[Fact]
	public void ARefusedKnockoutShowsItsMessageAndReleasesTheSpinner()
	{
		Menu("", @"""riders"": []");
		Play.Click("Knockouts");
		Play.Until(() => Play.Frame() == "KnockoutCreator");
		Play.Click("Bet000");
		Assert.Equal("No rider can take this duel now. Try again later.", Message());
		// After the refusal the spinner must be hidden and no coins taken.
		Assert.False(UI.instance.transform.Find("EndlessProgress").gameObject.activeSelf);
		Assert.Equal(10000, Config.coins);
	}
}
