/*
 * Tests GameServer calls against an HTTP server built from Data on a free local port: one player
 * with 1000 coins and 1000 elo, and rider Bob with time 30 on L1. The constructor points serverUrl
 * at that port, saves the registry, logs in and fails unless the login succeeds. Wait pumps engine
 * frames for up to ten seconds and then asserts the condition. Dispose stops the server.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Vellatix;
using Vellatix.Social;
using Vellatix.TrialXtreme;
using Xunit;

public class GameServerTests : IDisposable
{
	const string Data = "{\"player\":{\"coins\":1000,\"elo\":1000},\"riders\":[{\"deviceId\":\"bob\",\"userName\":\"Bob\",\"scores\":[{\"level\":\"L1\",\"time\":30}]}]}";
	readonly GameServerStandIn.Server _server = new GameServerStandIn.Server(Data);

	public GameServerTests()
	{
		TestSetup.NewGame();
		int port = TestSetup.FreePort();
		_server.Start(port);
		Registry.settings.Set("serverUrl", "http://127.0.0.1:" + port + "/");
		Registry.Save();
		SocialManager.LoginDefault();
		bool? done = null;
		GameServer.Login((ok, error, info) => done = ok);
		Wait(() => done != null);
		Assert.True(done);
	}

	public void Dispose()
	{
		_server.Stop();
	}

	static void Wait(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < 10)
		{
			EngineLoop.Frame();
			Thread.Sleep(1);
		}
		Assert.True(done());
	}

	/// <summary>
	/// Builds an in-memory shop asset with a name and coin price, not loaded from content.
	/// </summary>
	static T Shop<T>(string name, int price) where T : ShopAsset
	{
		var item = ScriptableObject.CreateInstance<T>();
		item.name = name;
		item.priceCoins = price;
		return item;
	}

	[Fact]
	public void LoginFillsTheProfile()
	{
		Assert.True(GameServer.loggedIn);
		Assert.False(string.IsNullOrEmpty(GameServer.profileId));
		Assert.Equal(1000, Config.coins);
		Assert.Equal(1000, Config.elo);
	}

	[Fact]
	public void BuyingForCoinsPaysOrIsRefused()
	{
		var bike = Shop<MotoInfo>("TestBike", 600);
		bool? bought = null;
		GameServer.AssetsBuy(new Asset[] { bike }, ok => bought = ok);
		Wait(() => bought != null);
		Assert.True(bought);
		// 1000 minus 600 leaves 400; the second 600 purchase is refused and the coins stay at 400.
		Assert.Equal(400, Config.coins);
		Assert.True(bike.isBought);

		var dearer = Shop<MotoInfo>("DearBike", 600);
		bought = null;
		GameServer.AssetsBuy(new Asset[] { dearer }, ok => bought = ok);
		Wait(() => bought != null);
		Assert.False(bought);
		Assert.Equal(400, Config.coins);
		Assert.False(dearer.isBought);
	}

	[Fact]
	public void DuelIsWonOrLostByTime()
	{
		var level = ScriptableObject.CreateInstance<LevelInfo>();
		level.name = "L1";
		level.bet = 100;
		Ride.selectedLevel = level;
		foreach (var time in new[] { 25f, 35f })
		{
			Score2 opponent = null;
			// Bob's time of 30 on L1 is the opponent each ride; 25 beats it for 200 coins and 35
			// loses with 0.
			GameServer.RideStart("L1", null, score => opponent = score);
			Wait(() => opponent != null);
			Assert.Equal(30f, opponent.time);
			RideResult result = null;
			GameServer.ReportScore(new RideData { level = level, time = time, completedTasks = new Task[0] }, opponent, r => result = r);
			Wait(() => result != null);
			Assert.Equal(time < 30f ? 200 : 0, result.coinsForDuel);
		}
		// Coins end back at 1000 after both duels.
		Assert.Equal(1000, Config.coins);
	}
}
