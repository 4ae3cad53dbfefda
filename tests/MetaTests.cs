/*
 * Exercises the meta game end to end through the test server: leagues, the daily reward, the
 * inbox, quests, special offers, the rating prompt and tips. Boot merges the shared Settings into
 * each save and loads the main scene, and Menu goes on past the daily reward. Until, Find and
 * Click form the waiting and clicking layer, and each click first waits for its target to be
 * active. The constructor and Dispose reset the engine loop and the server login around each test.
 * Console output goes to _log unless META_LOG is set, and the quest test reads it there. WinDuel
 * stages a won duel with a start and finish placed by hand.
 */
using System;
using System.IO;
using UnityEngine;
using Vellatix;
using Vellatix.Gui;
using Vellatix.Json;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using Xunit;
using Object = UnityEngine.Object;

public class MetaTests : IDisposable
{
	/// <summary>
	/// One rival with a 30-second Forest1 score, spliced into saves that need a duel opponent or an
	/// inbox sender.
	/// </summary>
	const string Bob = @"""riders"": [{""deviceId"": ""bob"", ""userName"": ""Bob"", ""scores"": [{""level"": ""Forest1"", ""time"": 30}]}]";
	/// <summary>
	/// Ends in a comma and a space because Boot places it before the save's own members.
	/// </summary>
	const string Settings = @"""globalSettings"": {""shareMultiplier"": 2, ""googleLogin"": 0}, ";
	readonly StringWriter _log = new StringWriter();
	readonly TextWriter _console = Console.Out;

	public MetaTests()
	{
		EngineLoop.Reset();
		GameServer.Logout();
		// With META_LOG set to any value, output stays on the console and _log stays empty.
		if (Environment.GetEnvironmentVariable("META_LOG") == null) Console.SetOut(_log);
	}

	public void Dispose()
	{
		Console.SetOut(_console);
		GameServer.Logout();
		EngineLoop.Reset();
	}

	static void Until(Func<bool> done)
	{
		// Waits at most ten seconds, then asserts, so a timeout fails at the wait rather than at a
		// later step.
		EngineLoop.RunUntil(done, 10);
		Assert.True(done());
	}

	static void Boot(string data)
	{
		// data must start with "{". Substring(1) drops that brace and "{" + Settings puts the
		// shared settings first, so {"player": …} becomes {"globalSettings": {…}, "player": …}.
		TestSetup.Serve(new GameServerStandIn.Server("{" + Settings + data.Substring(1)));
		Object.Instantiate(Resources.Load<GameObject>("Scenes/_Main"));
		Until(() => Frame("DailyReward") || Frame("MainMenu"));
	}

	static void Menu(string data)
	{
		Boot(data);
		if (Frame("DailyReward")) Click("DailyReward(Clone)/Continue");
		Until(() => Frame("MainMenu"));
	}

	static bool Frame(string name)
	{
		// Also requires the frame's object to be active, so a frame that is kept but hidden does
		// not count.
		return UI.instance && UI.instance.currentFrame && UI.instance.currentFrameInfo.name == name && UI.instance.currentFrame.gameObject.activeSelf;
	}

	static GameObject Find(string path)
	{
		var t = UI.instance.transform.Find(path);
		return t ? t.gameObject : null;
	}

	static void Click(string path)
	{
		// Waits until the path exists and is active in the hierarchy, then runs 0.1 s so the
		// click's handlers can take effect.
		Until(() => Find(path) && Find(path).activeInHierarchy);
		Find(path).SendMessage("OnClick");
		EngineLoop.Run(0.1f);
	}

	static void Set(object target, string field, object value)
	{
		// Writes private instance fields by name. A wrong name makes GetField return null, and the
		// SetValue call then throws NullReferenceException.
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	static void WinDuel()
	{
		Ride.selectedLevel = Assets.GetItem<LevelInfo>("Forest1");
		Score2 rival = null;
		// The server answers asynchronously with the rival's score, which the DuelRide below races
		// against.
		GameServer.RideStart("Forest1", null, s => rival = s);
		Until(() => rival != null);
		Ride.concreteRide = new DuelRide(rival, false);
		Application.LoadLevel("Forest1");
		var start = new GameObject("Start").AddComponent<RideStartPoint>();
		start.respawn = start.transform;
		var finish = new GameObject("Finish").AddComponent<RideFinishPoint>();
		new GameObject("Ride").AddComponent<Ride>();
		// One frame runs so that Ride.instance and its moto exist before the triggers below use
		// them.
		EngineLoop.Frame();
		start.SendMessage("OnTriggerEnter", Ride.instance.moto.transform.Find("Frame").GetComponent<Collider>());
		// One second between the start and finish triggers beats the rival's 30-second score,
		// which gives Victory.
		EngineLoop.Run(1);
		finish.SendMessage("OnTriggerEnter", Ride.instance.moto.transform.Find("Frame").GetComponent<Collider>());
		Assert.Equal(Ride.State.Victory, Ride.concreteRide.state);
	}

	[Fact]
	public void LeagueFollowsTheRatingRelegationIsShownAndConsumedAndTheFilterPicksALeague()
	{
		// A rating of 1005 lies between the thresholds 1000 and 2000, which gives league index 1
		// and the silver frame.
		Menu(@"{""player"": {""tutorialComplete"": 1, ""coins"": 1000, ""league"": 1, ""rating"": 1005}, ""leagues"": [0, 1000, 2000], " + Bob + "}");
		var frame = Find("MainMenu(Clone)/LeagueFrame").GetComponent<UISprite>();
		Assert.Equal("frame_silver", frame.spriteName);
		Knockout knockout = null;
		GameServer.CreateKnockout(100, null, false, false, null, k => knockout = k);
		Until(() => knockout != null);
		GameServer.GiveUpKnockout(knockout.knockoutId, done => { });
		// Forfeiting the knockout moves the player to league index 0, so the relegation message
		// names Bronze and the frame turns bronze.
		Until(() => Find("Relegation(Clone)") && Text("Relegation(Clone)/Text") != "");
		Assert.Equal(0, Config.leagueIndex);
		Assert.Equal("frame_bronze", frame.spriteName);
		Assert.Equal("Bronze", Text("Relegation(Clone)/Text"));
		Click("Relegation(Clone)/Yes");
		// Accepting clears the relegation flag in the profile, so the message is shown once.
		Until(() => !Profile.GetBool("relegation"));

		// Builds a customization screen by hand. Its private _categories and _parts lists are set
		// by reflection, each with a single item view as the template.
		var customization = new GameObject("Customization").AddComponent<UICharacterCustomization>();
		var parts = new GameObject("Parts").AddComponent<UIList>();
		foreach (var list in new[] { "_categories", "_parts" })
		{
			var view = list == "_parts" ? parts : new GameObject(list).AddComponent<UIList>();
			view.viewSource = new[] { new GameObject("Item").AddComponent<UIListItem>() };
			Set(customization, list, view);
		}
		customization.SendMessage("OnShow");
		var gold = new GameObject("Gold").AddComponent<UILeagueFilterButton>();
		gold.transform.parent = customization.transform;
		// Index 2 is the third threshold, 2000. Every shown part must belong to that league, and
		// Rider1_Helmet3 must be among them.
		Set(gold, "_index", 2);
		Set(gold, "_selected", new GameObject("Selected"));
		Set(gold, "_customization", customization.gameObject);
		gold.SendMessage("OnClick");
		var shown = parts.GetComponentsInChildren<UIListItem>();
		Assert.Contains(shown, view => view.item == Assets.GetItem<CharacterPartInfo>("Rider1_Helmet3"));
		Assert.All(shown, view => Assert.Equal(Assets.GetSingleton<Leagues>().GetLeague(2), ((CharacterPartInfo)view.item).league));
	}

	[Fact]
	public void DailyRewardShowsTheDaysAndAddsTheDaysCoins()
	{
		int yesterday = (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays - 1;
		// loginDayNumber 2 with a last login yesterday makes today the third day. Day3 shows
		// dailyBonus[2] = 200 and Day2 is complete. Continuing gives 500 + 200 = 700, and the last
		// tile reads 7+.
		Boot(@"{""player"": {""tutorialComplete"": 1, ""coins"": 500, ""loginDayNumber"": 2, ""lastLoginDay"": " + yesterday + @"}, ""dailyBonus"": [100, 150, 200, 250, 300, 400, 500]}");
		Assert.True(Frame("DailyReward"));
		Assert.Equal("200", Text("DailyReward(Clone)/Days/Day3/Coins"));
		Assert.True(Find("DailyReward(Clone)/Days/Day3/Current").activeSelf);
		Assert.True(Find("DailyReward(Clone)/Days/Day2/Complete").activeSelf);
		Assert.Equal("7+", Text("DailyReward(Clone)/Days/Day7/DayNumber"));
		Click("DailyReward(Clone)/Continue");
		Until(() => Frame("MainMenu"));
		Assert.Equal(700, Config.coins);
	}

	[Fact]
	public void InboxClaimsAPrizeForgivesAndTakesRevenge()
	{
		Menu(@"{""player"": {""tutorialComplete"": 1, ""coins"": 1200}, " + Bob + @", ""events"": [{""_id"": ""e1"", ""type"": 3, ""reward"": 200, ""senderName"": ""Bob"", ""level"": ""Forest1"", ""createdAt"": 1}]}");
		// Two knockouts are created and given up before the inbox opens; the prize event is
		// expected after them, at Item002.
		for (int i = 0; i < 2; i++)
		{
			Knockout knockout = null;
			GameServer.CreateKnockout(100, null, false, false, null, k => knockout = k);
			Until(() => knockout != null);
			GameServer.GiveUpKnockout(knockout.knockoutId, done => { });
		}
		ServerEvent claimed = null;
		Action<ServerEvent> onClaim = e => claimed = e;
		UIRewardList.claimPrize += onClaim;
		Click("MainMenu(Clone)/Profile");
		Click("Profile(Clone)/MessagesTab");
		Until(() => Find("Profile(Clone)/Messages/List/Item002"));
		Assert.Equal("200", Text("Profile(Clone)/Messages/List/Item002/Initial/Coins/Amount"));
		Click("Profile(Clone)/Messages/List/Item002");
		Click("Profile(Clone)/Messages/List/Item002/Claim/Claim");
		// The balance returns to 1200 after the claim: 1200 − 2 × the 100 passed to CreateKnockout
		// + the 200 reward.
		Until(() => Config.coins == 1200);
		UIRewardList.claimPrize -= onClaim;
		Assert.Equal("e1", claimed.id);

		Click("Profile(Clone)/Messages/List/Item000");
		Click("Profile(Clone)/Messages/List/Item000/Revenge/Decline");
		// Declining shortens the list until Item001 is gone. The entry left at Item000 is then
		// accepted.
		Until(() => !Find("Profile(Clone)/Messages/List/Item001"));
		Click("Profile(Clone)/Messages/List/Item000");
		Click("Profile(Clone)/Messages/List/Item000/Revenge/Accept");
		Assert.Equal("Take revenge on Bob?", Text("UnifiedMessage(Clone)/Text"));
		Click("UnifiedMessage(Clone)/Yes");
		// Accepting revenge takes 200, so the balance drops from 1200 to 1000 while the revenge
		// ride loads Forest1.
		Until(() => Config.coins == 1000 && Application.loadedLevelName == "Forest1");

		Knockout revenge = null;
		GameServer.FetchKnockouts(list => revenge = list.FirstOrDefault(k => k.knockoutType == KnockoutType.Revenge));
		Until(() => revenge != null);
		// Posts as the opponent straight to the server's DeclineRevenge route, so the game sees
		// the refusal only as a new inbox message.
		var asBob = new JsonHash { { "profileId", revenge.opponentId }, { "knockoutId", revenge.knockoutId } }.ToString();
		new System.Net.Http.HttpClient().PostAsync(Registry.settings.GetString("serverUrl") + "DeclineRevenge", new System.Net.Http.StringContent(asBob)).Wait();
		Click("Profile(Clone)/MessagesTab");
		Until(() => Find("Profile(Clone)/Messages/List/Item000/Initial/RewardMessage").activeSelf);
		Assert.Equal("Bob declined your revenge.", Text("Profile(Clone)/Messages/List/Item000/Initial/RewardMessage"));
		Click("Profile(Clone)/Messages/List/Item000");
		// Opening that message returns the 200, bringing the balance back to 1200.
		Until(() => Config.coins == 1200);
	}

	[Fact]
	public void QuestTrackersComeFromTheQuestAssetsAndPassRideWinsBetsAndRewardsOn()
	{
		Menu(@"{""player"": {""tutorialComplete"": 1, ""coins"": 1000}, " + Bob + "}");
		var controller = Object.FindObjectOfType<QuestEventController>();
		Assert.NotNull(controller.transform.Find("WinRaceForCash").GetComponent<WinRaceForCashEvent>());
		WinDuel();
		// The Play Games events are read from the captured console log.
		Until(() => _log.ToString().Contains("Play Games event quest_win_race_for_cash +500"));
		Assert.Contains("Play Games event quest_win_coins +1", _log.ToString());
		UIRewardList.processEvent(new ServerEvent(new JsonHash { { "type", (int)ServerEventType.DuelReward }, { "reward", 200 } }));
		// Split gives one more piece than there are matches, so subtracting one counts
		// occurrences. The won duel and the processed DuelReward each add one.
		Assert.Equal(2, _log.ToString().Split("Play Games event quest_win_coins +1").Length - 1);
	}

	[Fact]
	public void SpecialOffersShowATilePerTypeExpireAndSeasonalOffersBuyForCoins()
	{
		// remain is in seconds. The bike has an hour, so its timer reads 00:59:…; the free duel
		// has eight seconds, so its tile, Pack001, must vanish.
		Menu(@"{""player"": {""tutorialComplete"": 1, ""coins"": 2000}, ""specialOffers"": [
			{""_id"": ""bike"", ""type"": ""Bike"", ""items"": [""Bike2""], ""newPrice"": 6000, ""remain"": 3600},
			{""_id"": ""duel"", ""type"": ""FreeDuel"", ""remain"": 8},
			{""_id"": ""helmet"", ""type"": ""Package"", ""shop"": ""halloween"", ""items"": [""Rider1_Helmet2""], ""newPrice"": 200, ""remain"": 3600},
			{""_id"": ""snow"", ""type"": ""Package"", ""shop"": ""xmas"", ""items"": [""_Snow""], ""newPrice"": 1000, ""remain"": 3600}]}");
		Click("MainMenu(Clone)/SpecialOffers");
		Until(() => Find("SpecialOffers(Clone)/Grid/Page000/Pack001"));
		Assert.Equal("6,000", Text("SpecialOffers(Clone)/Grid/Page000/Pack000/NewPrice"));
		Assert.StartsWith("00:59:", Text("SpecialOffers(Clone)/Grid/Page000/Pack000/Timer"));
		Assert.NotNull(Find("SpecialOffers(Clone)/Grid/Page000/Pack001").GetComponent<UIFreeDuelSo>());
		Until(() => !Find("SpecialOffers(Clone)/Grid/Page000/Pack001"));
		Click("SpecialOffers(Clone)/Back");

		Click("MainMenu(Clone)/SpecialOfferHalloween");
		Assert.Equal("200", Text("SpecialOfferHalloween(Clone)/Price"));
		Click("SpecialOfferHalloween(Clone)/Buy");
		// The seasonal helmet costs 200 (2000 − 200 = 1800); the snow pack then costs 1000 (1800 −
		// 1000 = 800).
		Until(() => Config.coins == 1800 && Frame("MainMenu"));
		Assert.True(Assets.GetItem<CharacterPartInfo>("Rider1_Helmet2").isBought);

		Assert.Equal(ShopXmas2016.specialOffersList, ShopXmas.specialOffersList);
		Click("MainMenu(Clone)/SpecialOfferXmas");
		Click("SpecialOffersXmas(Clone)/Grid/Page000/Pack000/Buy");
		Until(() => Config.coins == 800 && Frame("MainMenu"));
		Assert.True(Assets.GetItem<Package>("_Snow").isBought);
		Until(() => !Find("MainMenu(Clone)/SpecialOfferXmas").activeSelf);
	}

	[Fact]
	public void RateUsAfterAWonDuelOpensTheStoreOrWritesToSupportAndKeepsItsTimes()
	{
		// Five counted sessions and no record of an earlier showing let the prompt appear after
		// the won duel.
		Registry.settings.Set("analyticsStorageDataV3", new JsonHash { { "sessionsCount", 5 } });
		Registry.settings.Remove("rateUsLastTimeShown");
		Registry.settings.Remove("rateUsLastSessionShown");
		Menu(@"{""player"": {""tutorialComplete"": 1, ""coins"": 1000}, " + Bob + "}");
		WinDuel();
		bool next = false;
		UIHelper.instance.CheckRateUs(() => next = true);
		Until(() => Frame("RateUs"));
		// Opening the prompt records LastTimeShown, which must fall within the last minute.
		Assert.True(UIRateUs.LastTimeShown > DateTime.Now.AddMinutes(-1));
		Click("RateUs(Clone)/Yes");
		Click("RateUsYes(Clone)/RateNow");
		Assert.True(next);
		Assert.Equal("https://example.com/app", Application.openedUrls[Application.openedUrls.Count - 1]);
		// Rating now stores −1 as the last session shown.
		Assert.Equal(-1, UIRateUs.LastSessionShown);

		// Shown again directly to follow the No path, which ends in the support mail link.
		Resources.Load<UIFrameInfo>("UI/RateUs").Show(null);
		Click("RateUs(Clone)/No");
		Click("RateUsNo(Clone)/WriteUs");
		Assert.Equal("mailto:support@example.com", Application.openedUrls[Application.openedUrls.Count - 1]);
	}

	[Fact]
	public void TipsShowInTurnHintsAndAnimationsPlayAndAMessageBoardPausesTimeUntilClosed()
	{
		// Clears these tutorial flags so that their tips show again.
		foreach (var key in new[] { "tutorial_LeaderboardKnockoutsLocal", "tutorial_messagesTab", "tutorial_messagesHint" })
			Registry.settings.Remove(key);
		Menu(@"{""player"": {""tutorialComplete"": 1}}");
		Click("MainMenu(Clone)/KnockoutsLeaderboard");
		Until(() => Frame("KnockoutsLeaderboard") && Find("UnifiedMessage(Clone)"));
		Assert.Equal("Win duels to climb the leagues.", Text("UnifiedMessage(Clone)/Text"));
		Click("UnifiedMessage(Clone)/Yes");
		// A tip added to the current frame first repeats the leaderboard hint, then shows its own
		// OK text.
		TipController.AddTip("ok", UI.instance.currentFrameInfo, null);
		Click("Tip(Clone)");
		Assert.Equal("Win duels to climb the leagues.", Text("UnifiedMessage(Clone)/Text"));
		Click("UnifiedMessage(Clone)/Yes");
		Assert.Equal("OK", Text("UnifiedMessage(Clone)/Text"));
		Click("UnifiedMessage(Clone)/Yes");
		Assert.False(Find("UnifiedMessage(Clone)") && Find("UnifiedMessage(Clone)").activeSelf);

		UI.instance.Back();
		Click("MainMenu(Clone)/Profile");
		Assert.True(Find("Profile(Clone)/MessagesTab").GetComponent<Animation>().isPlaying);
		Click("Profile(Clone)/MessagesTab");
		Assert.False(Find("Profile(Clone)/MessagesTab").GetComponent<Animation>().isPlaying);
		Click("Profile(Clone)/Hint");
		Assert.False(Find("Profile(Clone)/Hint").activeSelf);
		Assert.True(Registry.settings.GetBool("tutorial_messagesHint"));

		var board = new GameObject("Board").AddComponent<ActivatorMessageBoard>();
		Set(board, "_boardInfo", Assets.GetItem<UIMessageBoxContentInfo>("Welcome"));
		// A LayerMask of −1 has every bit set, so any collider sets off the board.
		Set(board, "layerMask", (LayerMask)(-1));
		board.SendMessage("OnTriggerEnter", new GameObject("Rider").AddComponent<BoxCollider>());
		EngineLoop.Frame();
		Assert.Equal("Hold the bike steady over the bumps.", Text("Box(Clone)/Text"));
		// The board holds timeScale at 0 until its Ok button closes it and restores 1.
		Assert.Equal(0, Time.timeScale);
		Click("Box(Clone)/Ok");
		Assert.Null(Find("Box(Clone)"));
		Assert.Equal(1, Time.timeScale);
	}
}
