/*
 * Drives the game through its host to buy and unlock content, and checks coins and frames after
 * each step. Boot writes a player save to a temp file, starts the program and test server on a
 * free port with a fresh data directory, and waits for the main menu. Dispose stops that server
 * and logs out, so the next test starts clean. Each test clicks by path through Click, finds item
 * tiles with ViewOf, and waits on the balance with Coins, because purchases settle over several
 * frames.
 */
using System;
using System.IO;
using UnityEngine;
using Vellatix;
using Vellatix.Gui;
using Vellatix.TrialXtreme;
using Xunit;

public class LevelsTests : IDisposable
{
	GameServerStandIn.Server _server;

	/// <summary>
	/// player is spliced into the player object after lastLoginDay, so it must begin with a comma,
	/// as in ", \"key\": true".
	/// </summary>
	void Boot(int coins, string player = "")
	{
		EngineLoop.Reset();
		GameServer.Logout();
		int port = TestSetup.FreePort();
		var data = Path.GetTempFileName();
		// Whole days since the Unix epoch. The daily-reward test sets this same count to
		// yesterday, while here Boot waits for MainMenu alone.
		int today = (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays;
		File.WriteAllText(data, "{\"player\": {\"tutorialComplete\": 1, \"coins\": " + coins + ", \"league\": 1, \"lastLoginDay\": " + today + player + "}}");
		_server = Program.Boot(Path.Combine(Path.GetTempPath(), "levels-" + Guid.NewGuid().ToString("N")), data, port);
		EngineLoop.RunUntil(() => Frame == "MainMenu");
	}

	public void Dispose()
	{
		_server.Stop();
		GameServer.Logout();
		EngineLoop.Reset();
	}

	static string Frame { get { return UI.instance && UI.instance.currentFrameInfo ? UI.instance.currentFrameInfo.name : null; } }

	static string Label(string path)
	{
		var label = UI.instance.transform.Find(path);
		// Returns null both when the path is missing and when the label is hidden anywhere up its
		// hierarchy.
		return label && label.gameObject.activeInHierarchy ? label.GetComponent<UILabel>().text : null;
	}

	static void Click(params string[] buttons)
	{
		foreach (var button in buttons)
		{
			Assert.NotNull(Program.Find(button));
			Program.Command("click " + button);
		}
	}

	static string ViewOf(string asset)
	{
		// Matches any behaviour with a public field named item that holds the asset, and returns
		// "parent/name" so Click can look the tile up. Returns null when no tile shows the asset.
		foreach (var view in UI.instance.currentFrame.GetComponentsInChildren<MonoBehaviour>())
			if (view.GetType().GetField("item")?.GetValue(view) == (object)Assets.GetItem<Asset>(asset)) return view.transform.parent.name + "/" + view.name;
		return null;
	}

	static void Coins(int coins)
	{
		// Waits up to five seconds for the balance, then asserts the exact value, so a near miss
		// fails with both numbers.
		EngineLoop.RunUntil(() => Config.coins == coins, 5f);
		Assert.Equal(coins, Config.coins);
	}

	[Fact]
	public void PackagesShowProgressLevelsShowStarsAPrizeIsClaimedAndALockedLevelIsUnlockedForCoinsThenPlayed()
	{
		// The three completed keys across Forest's levels give the package tile its 3/5 below.
		Boot(3000, ", \"Forest1_Finish@completed\": true, \"Forest1_Time@completed\": true, \"Forest2_Finish@completed\": true");
		Click("Play");
		Assert.Equal("3/5", Label("Packages(Clone)/Grid/Page000/Pack000/Progress"));
		Click(ViewOf("Forest"));
		Assert.Equal("*", Label("Levels(Clone)/Grid/Page000/Level000/Star2"));
		Click("Prize/Claim");
		Coins(3500);
		Assert.Equal("Sponsor gives you its prize!", Label("UnifiedMessage(Clone)/Text"));
		// DestroyImmediate removes the message before the next Click looks up buttons; Destroy
		// would wait until the end of the frame.
		UnityEngine.Object.DestroyImmediate(GameObject.Find("UnifiedMessage(Clone)"));
		Click("Back", "Extra");
		Click(ViewOf("Canyon"));
		Assert.Equal(LevelPlayState.PrevNotBeaten, Assets.GetItem<LevelInfo>("Canyon2").playState);
		Click(ViewOf("Canyon2") + "/Locked/SkipForCoins", "UnifiedMessage(Clone)/Yes");
		// The prize raised 3000 to 3500, and skipping the locked level costs 900, leaving 2600.
		Coins(2600);
		Assert.True(Assets.GetItem<LevelInfo>("Canyon2").unlocked);
		Click(ViewOf("Canyon2"));
		Assert.Equal("PlayOptions", Frame);
		Assert.Equal("Canyon2", Ride.selectedLevel.name);
	}

	[Fact]
	public void GarageBuysAPartThenABikeAndTestDrivesIt()
	{
		Boot(10000);
		Click("BikeShop", "Upgrade");
		Click(ViewOf("Bike1_Wheels2"), "Apply");
		// The wheels cost 500: 10000 − 500 = 9500. The bike below costs its shown 8,000, leaving
		// 1500.
		Coins(9500);
		var wheels = Assets.GetItem<MotoPartInfo>("Bike1_Wheels2");
		Assert.True(wheels.isBought);
		Assert.Contains(wheels, Config.currentMotoDescriptor.activeParts);
		// Adding the bought wheels again must still leave a single wheels mesh on
		// MotoUpgradeFake's skin.
		MotoUpgradeFake.instance.AddPart(wheels);
		Assert.Single(MotoUpgradeFake.instance.skin.GetComponentsInChildren<Transform>().Where(mesh => mesh.name == "WheelsMesh"));
		Click("Page001");
		Assert.Equal("8,000", Label("MotoChange(Clone)/PriceTag/Price"));
		Click("Buy");
		Coins(1500);
		Assert.Equal("Bike2", Config.moto.name);
		Click("BikeShop", "TestDrive");
		EngineLoop.RunUntil(() => Application.loadedLevelName == "Forest1");
		Assert.IsType<BikeTestingRide>(Ride.concreteRide);
		Assert.Equal("Bike2", Config.testDriveMoto.name);
	}

	[Fact]
	public void RiderBuysAPartByCategoryAndAPartLockedByLeagueStaysLocked()
	{
		Boot(3000);
		Click("Customization");
		Click(ViewOf("Basic"));
		Click(ViewOf("Rider1_Helmet2"), "Apply");
		var helmet = Assets.GetItem<CharacterPartInfo>("Rider1_Helmet2");
		// The helmet costs 300: 3000 − 300 = 2700.
		Coins(2700);
		Assert.Contains(helmet, Config.currentCharacterDescriptor.activeParts);
		Click("Customization");
		Click(ViewOf("Prestige"));
		Click(ViewOf("Rider1_Suit2"));
		// The locked suit answers with the league message instead of being applied, so the active
		// parts stay as they were.
		Assert.Equal("Reach the Gold league first.", Label("UnifiedMessage(Clone)/Text"));
		Assert.DoesNotContain(Assets.GetItem<CharacterPartInfo>("Rider1_Suit2"), Config.currentCharacterDescriptor.activeParts);
	}

	[Fact]
	public void PackageShopSellsALockedPackForCoinsAndExtraPacksAreListed()
	{
		Boot(5000);
		Click("Play");
		Click(ViewOf("Desert"));
		Assert.Equal("PackageShop", Frame);
		Assert.Equal("3,000", Label("PackageShop(Clone)/Normal/Price"));
		Click("Buy");
		// 5000 − the shown 3,000 = 2000, after which the shop returns to the Levels frame.
		Coins(2000);
		Assert.Equal("Levels", Frame);
		Assert.True(Assets.GetItem<Package>("Desert").isUnlocked);
		Click("Back", "Extra");
		Assert.NotNull(ViewOf("Canyon"));
	}
}
