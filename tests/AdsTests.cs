using System;
using System.IO;
using UnityEngine;
using Vellatix;
using Vellatix.TrialXtreme;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AdsTests
{
	static GameServerStandIn.Server _server;
	readonly StringWriter _log = new StringWriter();

	public AdsTests()
	{
		var dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "Resources/Ads")))
			dir = Path.GetDirectoryName(dir.TrimEnd('/'));
		Resources.root = Path.Combine(dir, "Resources");
		EngineLoop.Reset();
		GameServer.Logout();
		AdsController.inited = false;
	}

	static void Online(string data)
	{
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		Registry.settings.Set("serverUrl", "http://127.0.0.1:" + port + "/");
		Registry.settings.Set("countryCode", "de");
		for (var e = CountryDetection.instance.Locate(); e.MoveNext();) { }
		_server?.Stop();
		_server = new GameServerStandIn.Server(data);
		_server.Start(port);
		Vellatix.Social.SocialManager.LoginDefault();
		bool done = false;
		GameServer.Login(() => done = true);
		EngineLoop.RunUntil(() => done);
	}

	GameObject Ads()
	{
		var ads = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Ads/Ads"));
		EngineLoop.RunUntil(() => AdsController.inited);
		EngineLoop.Run(0.5f);
		return ads;
	}

	string Log(Action action)
	{
		var console = Console.Out;
		Console.SetOut(_log);
		try { action(); } finally { Console.SetOut(console); }
		return _log.ToString();
	}

	[Fact]
	public void InterstitialComesFromTheServersProviderFallsBackAndStopsWithAdsDisabled()
	{
		Online("{\"player\": {\"tutorialComplete\": 1}, \"advertisement\": [{\"country\": \"de\", \"provider\": \"Inneractive\", \"fallback\": [\"Chartboost\"]}]}");
		var ads = Ads();
		EngineLoop.RunUntil(() => ads.GetComponentInChildren<InneractiveWrapper>() != null);
		Assert.NotNull(ads.GetComponentInChildren<InneractiveWrapper>());
		int calls = 0;
		Assert.DoesNotContain("interstitial shown", Log(() => AdsController.ShowFullscreen(() => calls++)));
		EngineLoop.Frame();
		Assert.Null(ads.GetComponentInChildren<InneractiveWrapper>());
		Assert.Contains("Chartboost: interstitial shown", Log(() => AdsController.ShowFullscreen(() => calls++)));
		Assert.Equal(2, calls);

		_log.GetStringBuilder().Clear();
		EngineLoop.Run(120);
		Assert.Contains("interstitial shown", Log(() => ads.SendMessage("OnApplicationPause", false)));
		Profile.Get().Set(AdsHelper.adsDisableKey, true);
		EngineLoop.Run(61);
		_log.GetStringBuilder().Clear();
		Assert.DoesNotContain("interstitial shown", Log(() => ads.SendMessage("OnApplicationPause", false)));
	}

	[Fact]
	public void RewardedVideoPaysCoinsAndBuysARestartOrASkip()
	{
		Online("{\"player\": {\"tutorialComplete\": 1, \"coins\": 100}, \"videoAdsPerDay\": 2, \"videoReward\": 50}");
		Ads();
		EngineLoop.RunUntil(() => VideoAdsController.IsAvailable);
		int ended = 0;
		VideoAdsController.videoAdsEnded += () => ended++;
		VideoAdsController.Show();
		EngineLoop.RunUntil(() => Config.coins == 150);
		Assert.Equal(150, Config.coins);
		Assert.Equal(1, ended);

		new GameObject("UIHelper").AddComponent<Vellatix.TrialXtreme.Gui.UIHelper>().RestartCount = 3;
		Ride.concreteRide = new DuelRide(null, false);
		Assert.True(Vellatix.TrialXtreme.Gui.UIHelper.CheckRestartForAds());
		Assert.True(Ride.concreteRide.CanRestart(3));
		bool restarted = false;
		VideoAdsController.ShowRestartLevelVideo(() => restarted = true, null);
		Assert.True(restarted);

		bool unlocked = false;
		VideoAdsController.ShowSkipLevelVideo(() => GameServer.GetUnlimitedRewardForVideoAd(done => unlocked = done, "Forest2"), null);
		EngineLoop.RunUntil(() => unlocked);
		Assert.True(Profile.GetBool("Forest2@unlocked"));
	}
}
