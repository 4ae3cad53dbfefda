using System;
using System.IO;
using UnityEngine;
using Vellatix;
using Vellatix.Gui;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using Xunit;


public class AdsTests : IDisposable
{
	/// <summary>
	/// Collects everything captured during a test; Log never clears it, so each Log call returns
	/// all text since the last manual Clear, not just the action's own output.
	/// </summary>
	readonly StringWriter _log = new StringWriter();

	public AdsTests()
	{
		TestSetup.NewGame();
		EngineLoop.Reset();
		GameServer.Logout();
		// Ad state lives in statics, so it is put back here for every test before anything boots.
		AdsController.inited = false;
		AdsHelper.DisableShowOnPauseTemporarily(0);
		AdsHelper.DisableShowOnPauseByTime();
	}

	public void Dispose()
	{
		GameServer.Logout();
		EngineLoop.Reset();
	}

	static void Online(string data)
	{
		// The server's advertisement entries carry a country, and the player is set to "de" before
		// serving; in the first test this goes with the Inneractive entry being used rather than
		// the AdMob one for "fr".
		Registry.settings.Set("countryCode", "de");
		TestSetup.Serve(new GameServerStandIn.Server(data));
	}

	static void Until(Func<bool> done)
	{
		// Pumps engine frames until the condition holds or 10 seconds of wall time pass; it never
		// fails on timeout, so the assertions that follow are what report a condition that was
		// never reached.
		for (var clock = System.Diagnostics.Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < 10; System.Threading.Thread.Sleep(1))
			EngineLoop.Frame();
	}

	static GameObject Boot(string data)
	{
		Online(data);
		var scene = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/_Main"));
		var login = Resources.Load<UIFrameInfo>("UI/Login");
		// Boot returns once an ads provider exists somewhere under the scene and the UI shows a
		// frame other than the login frame.
		Until(() => scene.GetComponentInChildren<AbstractAdsProvider>() != null && UI.instance.currentFrame && UI.instance.currentFrameInfo != login);
		return scene;
	}

	/// The main menu, once the ads provider that the server's settings choose is in place.
	static void Menu(string data)
	{
		Play.Menu(data);
		Play.Until(() => UI.instance.GetComponentInChildren<AbstractAdsProvider>() != null);
	}

	string Log(Action action)
	{
		var console = Console.Out;
		Console.SetOut(_log);
		// Console.Out is restored in finally, so output goes back to the real console even if the
		// action throws; the returned text still includes whatever _log held before the call.
		try { action(); } finally { Console.SetOut(console); }
		return _log.ToString();
	}

	[Fact]
	public void InterstitialComesFromTheServersProviderFallsBackAndStopsWithAdsDisabled()
	{
		GameObject scene = null;
		Log(() => scene = Boot("{\"player\": {\"tutorialComplete\": 1}, \"advertisement\": [{\"country\": \"de\", \"provider\": \"Inneractive\", \"fallback\": [\"Chartboost\"]}, {\"country\": \"fr\", \"provider\": \"AdMob\"}]}"));
		Assert.NotNull(scene.GetComponentInChildren<InneractiveWrapper>());
		int calls = 0;
		// Two requests with a frame between them: calls reaching 2 shows the callback runs both
		// times, and the missing Inneractive wrapper plus the Chartboost log lines show the
		// fallback took over.
		var log = Log(() =>
		{
			AdsController.ShowFullscreen(() => calls++);
			EngineLoop.Frame();
			AdsController.ShowFullscreen(() => calls++);
		});
		Assert.Equal(2, calls);
		Assert.Null(scene.GetComponentInChildren<InneractiveWrapper>());
		Assert.Contains("AD::InitProvider::Chartboost", log);
		Assert.Contains("Chartboost: interstitial shown", log);

		_log.GetStringBuilder().Clear();
		// After 61 seconds of engine time a resume shows an interstitial; once the profile's
		// ads-disable key is set, the same wait and resume show none.
		EngineLoop.Run(61);
		Assert.Contains("interstitial shown", Log(() => scene.SendMessage("OnApplicationPause", false)));
		Profile.Get().Set(AdsHelper.adsDisableKey, true);
		EngineLoop.Run(61);
		_log.GetStringBuilder().Clear();
		Assert.DoesNotContain("interstitial shown", Log(() => scene.SendMessage("OnApplicationPause", false)));
	}

	[Fact]
	public void RewardedVideoPaysCoinsAndBuysARestartOrASkip()
	{
		// Starting from 100 coins with a video reward of 50, one watched video must bring the
		// total to 150 and fire the ended event exactly once.
		Boot("{\"player\": {\"tutorialComplete\": 1, \"coins\": 100}, \"videoAdsPerDay\": 2, \"videoReward\": 50}");
		Until(() => VideoAdsController.IsAvailable);
		int ended = 0;
		VideoAdsController.videoAdsEnded += () => ended++;
		VideoAdsController.Show();
		Until(() => Config.coins == 150);
		Assert.Equal(150, Config.coins);
		Assert.Equal(1, ended);

		// With a restart count of 3 the ads check for restarts is true, and the restart video's
		// success callback must run at once, since restarted is asserted without pumping any
		// frames.
		UIHelper.instance.RestartCount = 3;
		Ride.concreteRide = new DuelRide(null, false);
		Assert.True(UIHelper.CheckRestartForAds());
		Assert.True(Ride.concreteRide.CanRestart(3));
		bool restarted = false;
		VideoAdsController.ShowRestartLevelVideo(() => restarted = true, null);
		Assert.True(restarted);

		bool unlocked = false;
		// The skip callback asks the server for the video reward on Forest2; the test waits for
		// that callback to report true, then expects the profile's Forest2@unlocked flag.
		VideoAdsController.ShowSkipLevelVideo(() => GameServer.GetUnlimitedRewardForVideoAd(done => unlocked = done, "Forest2"), null);
		Until(() => unlocked);
		Assert.True(Profile.GetBool("Forest2@unlocked"));
	}

	[Fact]
	public void BannersShowOnTheirFramesAndGoAfterAPurchase()
	{
		// The menu shows an AdMob banner, Options hides it and Back shows it again; the log is
		// cleared between them so the last check cannot match the first banner line.
		Assert.Contains("AdMob: banner shown", Log(() => Menu("{\"player\": {\"tutorialComplete\": 1}, \"globalSettings\": {\"abSmartBannerAvailable\": 1, \"abCenterBannerAvailable\": 1}, \"products\": {\"remove_ads\": {\"adsDisable\": true}}}")));
		Assert.Contains("AdMob: banner hidden", Log(() => Play.Click("Options")));
		_log.GetStringBuilder().Clear();
		Assert.Contains("AdMob: banner shown", Log(() => Play.Click("Back")));

		var banners = new GameObject("Banners");
		var top = banners.AddComponent<BannerAdController>();
		Assert.NotNull(BannerAdController.bannerView);
		// Disabling the BannerAdController component clears its static bannerView.
		top.enabled = false;
		Assert.Null(BannerAdController.bannerView);
		banners.AddComponent<BannerAdControllerSimple>();
		Assert.NotNull(BannerAdControllerSimple.bannerView);

		_log.GetStringBuilder().Clear();
		// testAnswersPaid is static, so it is switched back off right after the purchase to keep
		// it from reaching other tests.
		GoogleIAB.testAnswersPaid = true;
		var log = Log(() =>
		{
			UIHelper.Buy(Assets.GetItem<InappItem>("remove_ads"));
			Until(() => Profile.GetBool(AdsHelper.adsDisableKey));
		});
		GoogleIAB.testAnswersPaid = false;
		Assert.Null(BannerAdControllerSimple.bannerView);
		Assert.Contains("AdMob: banner removed", log);
		Assert.False(AdsHelper.adsEnabled);
	}

	[Fact]
	public void HouseAdShowsTheServersSplashFromTheMenusMoreGamesButton()
	{
		// The house-ad image is a temp file holding plain text; the DeeAd image is polled until
		// its texture's EncodeToPNG bytes decode back to that same text.
		var image = Path.GetTempFileName();
		File.WriteAllText(image, "house ad");
		Registry.settings.Set("countryCode", "de");
		Play.Menu("{\"player\": {\"tutorialComplete\": 1}, \"advertisement\": [{\"provider\": \"DeeAd\", \"fallback\": [\"Chartboost\"], \"custom\": {\"image\": \"file://" + image + "\", \"link\": \"https://example.com/house\"}}]}");
		Play.Until(() => UI.instance.GetComponentInChildren<DeeAdWrapper>() != null);

		Play.Click("MoreGames");
		var widgets = UI.instance.transform.Find("DeeAd/Widgets");
		Assert.True(widgets.gameObject.activeSelf);
		Play.Until(() => System.Text.Encoding.UTF8.GetString(((Texture2D)widgets.Find("Image").GetComponent<UITexture>().mainTexture).EncodeToPNG()) == "house ad");
		Assert.Contains("OpenURL: https://example.com/house", Log(() => Play.Click("DeeAd/Widgets/Image")));
		Assert.False(widgets.gameObject.activeSelf);
		File.Delete(image);
	}

	[Fact]
	public void PausesMoreGamesButtonShowsAnAdOrWithoutAdsTheGamesList()
	{
		Menu("{\"player\": {\"tutorialComplete\": 1}}");
		UIHelper.instance.PlaySingle("Forest1");
		Play.Level("Forest1", out var start, out _);
		Play.Enter(start);
		Play.Click("Pause");
		// From the pause frame MoreGames shows an interstitial; with ads disabled it instead opens
		// the games list over RidePause, hiding that frame, with one list item per GameLinkInfo
		// asset.
		Assert.Contains("interstitial shown", Log(() => Play.Click("MoreGames")));

		Profile.Get().Set(AdsHelper.adsDisableKey, true);
		_log.GetStringBuilder().Clear();
		Assert.DoesNotContain("interstitial shown", Log(() => Play.Click("MoreGames")));
		Assert.Equal("RidePause", Play.Frame());
		Assert.False(UI.instance.currentFrame.gameObject.activeSelf);
		var gmg = UIHelper.instance.GetComponentInChildren<UIGmg>();
		Assert.Equal(Assets.GetItems<GameLinkInfo>().Count(), gmg.list.transform.childCount);
		var game = gmg.list.transform.Find("Item000").GetComponent<UIGmgItem>();
		// Clicking the first item opens its link and logs its title; Back logs a Flurry event
		// labelled with the frame it came from, after which the pause frame is visible again.
		var log = Log(() =>
		{
			Play.Click("List/Item000");
			Play.Click("Back");
		});
		Assert.Contains("OpenURL: https://example.com/", log);
		Assert.Contains("Flurry event: Click GMG label=" + game.linkTitle + " ", log);
		Assert.Contains("Flurry event: Click GMG label=RidePause ", log);
		Assert.True(UI.instance.currentFrame.gameObject.activeSelf);
	}

	[Fact]
	public void ToggleAndTimerButtonsLogTheirEventsToFlurry()
	{
		Play.Menu("{\"player\": {\"tutorialComplete\": 1, \"levelsReported\": 3}, \"contests\": [{\"_id\": \"t1\", \"title\": \"Forest sprint\", \"level\": \"Forest1\", \"bet\": 100, \"remain\": 86400000}]}");
		Play.Click("Options");
		var log = Log(() =>
		{
			Play.Click("Music");
			Play.Click("Music");
			Play.Click("Back");
			Play.Click("Contests");
			Play.Until(() => Program.Find("List/Item000") != null);
			// About 5.5 seconds of engine time on the contests screen is expected to appear as
			// value=5 in the tournament timer event.
			EngineLoop.Run(5.5f);
			Play.Click("List/Item000");
		});
		Assert.Contains("Flurry event: Click Settings label=Music off ", log);
		Assert.Contains("Flurry event: Click Settings label=Music on ", log);
		Assert.Contains("Flurry event: Timers Timers label=Tournament screen value=5", log);
	}

	[Fact]
	public void AfterTheStartRacesEveryRateThFinishShowsAnInterstitial()
	{
		// With adsStartRace 2, adsShowRate 2 and adsStartIndex 0, the finishes of races 1, 2 and 3
		// must give "001": only the third finish's Back shows an interstitial.
		Menu("{\"player\": {\"tutorialComplete\": 1}, \"globalSettings\": {\"adsStartRace\": 2, \"adsShowRate\": 2, \"adsStartIndex\": 0}}");
		EngineLoop.Run(61);
		string shown = "";
		Ride ride = null;
		for (int race = 1; race <= 3; race++)
		{
			UIHelper.instance.PlaySingle("Forest1");
			// Waits until the previous ride object has been destroyed, using Unity's null check,
			// before the next level is loaded.
			Play.Until(() => !ride);
			ride = Play.Level("Forest1", out var start, out var finish);
			Play.Enter(start);
			Play.Enter(finish);
			Play.Until(() => Play.Frame() == "RideFinish" && Config.racesCount == race);
			_log.GetStringBuilder().Clear();
			shown += Log(() => Play.Click("Back")).Contains("interstitial shown") ? 1 : 0;
		}
		Assert.Equal("001", shown);
	}
}
