/*
 * Tests knockouts, tournaments, country-vs-country contests and the world cup by driving the
 * booted game frame by frame. Boot serves JSON data with one rival rider, two tournaments, two
 * country contests and a world cup whose rounds list prefixes of Countries; HostData loads
 * veteran.json instead. AsRival posts straight to the server URL as profile "p1" to play the
 * opponent's side, while Server<T> runs one of the game's own callback calls and waits for its
 * reply. Until runs the engine for up to 20 seconds and then asserts, reporting the current frame
 * on failure. Each test starts from a reset loop with no server login, and Dispose also clears
 * friend ids and the Facebook login.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Vellatix.Gui;
using Vellatix.Json;
using Vellatix.Social;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using Xunit;
using Object = UnityEngine.Object;

public class CompeteTests : IDisposable
{
	const string Rival = "p1";
	/// <summary>
	/// Order matters: world cup rounds are built from the first 16, 8 and 4 entries, and Flags
	/// results are compared against the same prefixes.
	/// </summary>
	static readonly string[] Countries = { "de", "fr", "it", "es", "pl", "br", "jp", "us", "gb", "nl", "se", "no", "pt", "be", "at", "ch" };
	/// <summary>
	/// Set by Boot from the registry after the data is served and read by AsRival; static because
	/// Boot is static.
	/// </summary>
	static string _url;
	RideStartPoint _start;
	RideFinishPoint _finish;

	public CompeteTests()
	{
		EngineLoop.Reset();
		GameServer.Logout();
	}

	public void Dispose()
	{
		Prime31.Facebook.friendIds.Clear();
		Prime31.FacebookCombo.logout();
		GameServer.Logout();
		EngineLoop.Reset();
	}

	static void Boot()
	{
		// Whole days since the Unix epoch, used as lastLoginDay; Boot then waits for MainMenu with
		// no daily reward step.
		int today = (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays;
		// Shared fields of both country contests; the string ends at "countries": so each contest
		// appends its own array.
		string cvc = "\"level\": \"Forest2\", \"bet\": 50, \"remain\": 86400000, \"topScoresCount\": 10, \"countries\": ";
		var data = "{\"player\": {\"coins\": 1000, \"tutorialComplete\": 1, \"levelsReported\": 12, \"lastLoginDay\": " + today + "},"
			+ "\"riders\": [{\"deviceId\": \"fb:1001\", \"userName\": \"Rival\", \"country\": \"de\", \"scores\": [{\"level\": \"Forest1\", \"time\": 3}, {\"level\": \"Forest1\", \"time\": 3, \"contest\": \"t1\"}, {\"level\": \"Forest2\", \"time\": 3, \"contest\": \"cvc1\"}]}],"
			+ "\"contests\": [{\"_id\": \"t1\", \"title\": \"Forest sprint\", \"level\": \"Forest1\", \"bet\": 100, \"secondBet\": 50, \"remain\": 86400000, \"prizes\": [1000, 500]},"
			+ "{\"_id\": \"t2\", \"title\": \"Forest trial\", \"level\": \"Forest1\", \"bet\": 100, \"remain\": 86400000, \"prizes\": [300]},"
			+ "{\"_id\": \"cvc1\", " + cvc + "[\"de\", \"fr\"]}, {\"_id\": \"cvc2\", " + cvc + "[\"it\", \"es\"]}],"
			+ "\"worldCup\": {\"title\": \"World cup\", \"countries16\": " + List(16) + ", \"countries8\": " + List(8) + ", \"countries4\": " + List(4)
			+ ", \"contests2\": [\"cvc1\", \"cvc2\"], \"remainMsec\": 86400000}}";
		TestSetup.Serve(new GameServerStandIn.Server(data));
		_url = Vellatix.Registry.settings.GetString("serverUrl");
		Object.Instantiate(Resources.Load<GameObject>("Scenes/_Main"));
		Until(() => Frame() == "MainMenu");
	}

	static void HostData()
	{
		TestSetup.NewGame();
		Play.Menu(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "veteran.json")));
	}

	static string List(int count)
	{
		// List(2) gives ["de", "fr"] as JSON text.
		return "[\"" + string.Join("\", \"", Countries.Take(count)) + "\"]";
	}

	static JsonHash AsRival(string command, string args)
	{
		// Blocks on the reply; args must be JSON members without braces, since they are spliced
		// after profileId.
		using (var http = new System.Net.Http.HttpClient())
			return JsonHash.FromString(http.PostAsync(_url + command, new System.Net.Http.StringContent("{\"profileId\": \"" + Rival + "\", " + args + "}")).Result.Content.ReadAsStringAsync().Result);
	}

	static void Until(Func<bool> done)
	{
		EngineLoop.RunUntil(done, 20f);
		Assert.True(done(), Frame());
	}

	static string Frame()
	{
		// UI.instance is checked too because a frame can be queried before the main scene exists.
		return UI.instance && UI.instance.currentFrameInfo ? UI.instance.currentFrameInfo.name : null;
	}

	static Transform Find(string path)
	{
		return UI.instance.currentFrame.transform.Find(path);
	}

	static void Click(string path)
	{
		Find(path).SendMessage("OnClick");
		// One frame is run so the UI reacts before the next lookup.
		EngineLoop.Frame();
	}

	static string Label(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	static void Answer(string button)
	{
		Until(() => Object.FindObjectOfType<UIContextUnifiedMessage>() != null);
		Object.FindObjectOfType<UIContextUnifiedMessage>().transform.Find(button).SendMessage("OnClick");
		EngineLoop.Frame();
	}

	void Level(string level = "Forest1")
	{
		Play.Level(level, out _start, out _finish);
	}

	void RideToTheFinish()
	{
		Play.Enter(_start);
		EngineLoop.Run(2);
		Play.Enter(_finish);
	}

	/// <summary>
	/// T is a class so null means no reply yet; an object reply boxes the callback's bool, so a
	/// false answer still ends the wait.
	/// </summary>
	static T Server<T>(Action<Action<T>> call) where T : class
	{
		T reply = null;
		call(r => reply = r);
		Until(() => reply != null);
		return reply;
	}

	[Fact]
	public void KnockoutIsPlayedTurnByTurnTheWinnerGetsTheFundAndDeclinesTheLosersRevenge()
	{
		Boot();
		// The rival opens a 100-coin knockout against the logged-in player and reports a time of 3
		// for its turn.
		var id = AsRival("CreateKnockout", "\"opponentId\": \"" + GameServer.profileId + "\", \"bet\": 100, \"knockoutType\": 1").GetChild("knockout").GetString("_id");
		Func<string, JsonHash> report = time => AsRival("ReportKnockout", "\"knockoutId\": \"" + id + "\", \"time\": " + time);
		report("3");
		Click("Knockouts");
		Until(() => Frame() == "Knockouts" && Find("Grid/Page000/Knkockuot000") != null);
		Assert.Equal("Rival", Label("Grid/Page000/Knkockuot000/Name"));
		Assert.Equal("170", Label("Grid/Page000/Knkockuot000/Fund"));
		Click("Grid/Page000/Knkockuot000");
		Assert.Equal("Knockout", Frame());
		Click("PayAndPlay");
		Level();
		Assert.Equal("Ride", Frame());
		Click("Pause");
		Assert.Equal("KnockoutPause", Frame());
		Click("Continue");
		RideToTheFinish();
		Until(() => Frame() == "KnockoutFinish" && Find("Next").gameObject.activeSelf);
		Assert.Equal("Round completed", Label("State"));
		// 1000 starting coins minus the 100 bet paid by PayAndPlay.
		Assert.Equal(900, Config.coins);

		// The second round goes through GameServer directly with a time of 2, between rival
		// reports of 3, so the UI handles only the last round.
		report("3");
		Server<Knockout>(done => GameServer.StartKnockoutRide(id, done));
		var level = Vellatix.Assets.GetItem<LevelInfo>("Forest1");
		Server<Knockout>(done => GameServer.ReportKnockout(new RideData { level = level, time = 2, completedTasks = new Task[0] }, id, done, null));
		report("3");
		Click("Next");
		Until(() => Frame() == "Knockouts" && Find("Grid/Page000/Knkockuot000") != null);
		Click("Grid/Page000/Knkockuot000");
		Click("Play");
		Level();
		RideToTheFinish();
		Until(() => Frame() == "KnockoutFinish" && Find("Claim").gameObject.activeSelf);
		Assert.Equal("You win!", Label("State"));
		Assert.False(Find("Revenge").gameObject.activeSelf);
		var won = (Knockout)Ride.concreteRide.context;
		// The win must produce one KnockoutReward event equal to the knockout's fund; processing
		// it adds the 170 shown on the list.
		var reward = Server<IList<ServerEvent>>(GameServer.GetEvents).Single(e => e.type == ServerEventType.KnockoutReward);
		Assert.Equal(won.actualFund, reward.reward);
		Server<object>(done => GameServer.ProcessEvents(new[] { reward.id }, ok => done(ok)));
		Assert.Equal(900 + 170, Config.coins);

		// The rival asks for revenge with 200 coins; answering No removes it, leaving no
		// knockouts.
		id = AsRival("CreateKnockout", "\"opponentId\": \"" + GameServer.profileId + "\", \"bet\": 200, \"knockoutType\": 3, \"revengeOf\": \"" + won.knockoutId + "\"").GetChild("knockout").GetString("_id");
		report("3");
		UIHelper.instance.ExitToKnockouts();
		Until(() => Frame() == "Knockouts" && Find("Grid/Page000/Knkockuot000") != null);
		Click("Grid/Page000/Knkockuot000");
		Answer("No");
		Until(() => Frame() == "Knockouts");
		Assert.Empty(Server<IEnumerable<Knockout>>(done => GameServer.FetchKnockouts(done)));
	}

	static int Rows<T>() where T : Component
	{
		return UI.instance.currentFrame.GetComponentsInChildren<T>().Length;
	}

	/// <summary>
	/// Opens and closes the more-games overlay, then runs a full half second, since the condition
	/// never becomes true.
	/// </summary>
	static void MoreGamesAndBack()
	{
		UIHelper.instance.ShowGMG();
		UIHelper.instance.HideGMG();
		EngineLoop.RunUntil(() => false, 0.5f);
	}

	[Fact]
	public void KnockoutWithAFriendIsGivenUpAndTheArchiveOffersRevengeThenPractice()
	{
		Boot();
		// Friend id 1001 matches the rival's deviceId fb:1001, so after login the rival is offered
		// as a friend opponent.
		Prime31.Facebook.friendIds.Add("1001");
		bool linked = false;
		SocialManager.FacebookLogin(() => linked = true, null);
		Until(() => linked);
		Click("KnockoutsLeaderboard");
		Until(() => Frame() == "KnockoutsLeaderboard" && Rows<UIKnockoutLeaderboardItem>() == 2);
		Click("Next");
		Until(() => Frame() == "Knockouts" && Find("Create").gameObject.activeSelf);
		Click("Create");
		Until(() => Frame() == "KnockoutOpponentSelect" && Rows<UIKnockoutOpponentInfo>() == 1);
		MoreGamesAndBack();
		Assert.Equal(1, Rows<UIKnockoutOpponentInfo>());
		Assert.Equal("Rival", Label("Grid/Page000/Score000/Name"));
		Click("Grid/Page000/Score000");
		Until(() => Frame() == "KnockoutCreator" && Find("Grid/Page000/Bet000") != null);
		Click("Grid/Page000/Bet000");
		Level();
		Click("Pause");
		// Crashing from pause fails the ride; Exit confirmed with Yes gives the knockout up, so
		// the archive lists it as lost.
		Click("Crash");
		Until(() => Frame() == "KnockoutFail");
		Click("Exit");
		Answer("Yes");
		Until(() => Frame() == "Knockouts" && Find("Archive").gameObject.activeSelf);
		Click("Archive");
		Until(() => Frame() == "KnockoutsArchive" && Rows<UIKnockoutArchiveItem>() == 1);
		MoreGamesAndBack();
		Assert.Equal(1, Rows<UIKnockoutArchiveItem>());
		Assert.True(Find("Grid/Page000/Knkockuot000/Lose").gameObject.activeSelf);
		Click("Grid/Page000/Knkockuot000/RevengeButton");
		Answer("Yes");
		Level();
		// The revenge knockout is expected against the rival with a bet of 200.
		var revenge = Server<IEnumerable<Knockout>>(done => GameServer.FetchKnockouts(done)).Single();
		Assert.Equal(KnockoutType.Revenge, revenge.knockoutType);
		Assert.Equal(200, revenge.bet);
		Assert.Equal(Rival, revenge.opponentId);

		UIHelper.instance.ExitToKnockouts();
		Until(() => Frame() == "Knockouts" && Find("Grid/Page000/Knkockuot000") != null);
		Click("Grid/Page000/Knkockuot000");
		Click("Practice");
		Until(() => Ride.concreteRide is KnockoutTrainingRide && Application.loadedLevelName == "Forest1" && !Application.isLoadingLevel);
	}

	[Fact]
	public void TournamentIsTakenRiddenAndReportedItsTopRideWatchedAndCountriesCompare()
	{
		Boot();
		Click("Contests");
		Until(() => Frame() == "Contests" && Find("Scroll/List/Item000") != null);
		Assert.Equal("Forest sprint", Label("Scroll/List/Item000/Title"));
		Click("Scroll/List/Item000");
		Until(() => Frame() == "ContestScores" && Label("First/Player/Name") == "Rival");
		Assert.Equal("-", Label("My/Place"));
		Click("Race");
		Level();
		var tournament = (TournamentRide)Ride.concreteRide;
		Assert.Equal("Rival", tournament.ghost.playerName);
		RideToTheFinish();
		// position starts at -1 so the wait ends only once SubscribeResult has reported a place.
		int position = -1, prize = 0;
		tournament.SubscribeResult((place, coins, fame, best) => { position = place; prize = coins; });
		Until(() => position >= 0);
		Assert.Equal(0, position);
		Assert.Equal(1000, prize);
		// Winning first place pays the 1000 prize, yet the coins read 900: 1000 less the 100 bet.
		Assert.Equal(900, Config.coins);

		UIHelper.instance.ExitToContests();
		Until(() => Frame() == "Contests" && Find("Scroll/List/Item000") != null);
		Click("Scroll/List/Item000");
		Until(() => Frame() == "ContestScores" && Label("My/Place") == "1");
		Assert.Equal("Rival", Label("Top/List/Item000/Name"));
		Assert.Equal("50", Label("Price/Cost"));
		Click("WatchTopShadow");
		Until(() => Ride.concreteRide is ViewContestShadowRide && Application.loadedLevelName == "Forest1" && !Application.isLoadingLevel);
		// After the player took first place, the top shadow is the player's own ride.
		Assert.Equal(GameServer.userName, Ride.concreteRide.ghost.playerName);

		UIController.instance.ShowMainMenu();
		Until(() => Frame() == "MainMenu" && Find("CountryVsCountry").gameObject.activeSelf);
		Click("CountryVsCountry");
		Until(() => Frame() == "ContestCountryVsCountry" && Find("Scores/List/Item000") != null);
		Assert.Equal("Rival", Label("Scores/List/Item000/Name"));
		// The rival's country de is on the left of the first country contest, so it counts 1 of
		// its top 10.
		Assert.Equal("1 of top 10", Label("ProgressLeft/Left"));
		Assert.Equal("0 of top 10", Label("ProgressLeft/Right"));
		// Each race entry costs 50: coins 850 after the first pass, 800 after the second.
		for (int entry = 1; entry <= 2; entry++)
		{
			Click("Race");
			Until(() => Config.coins == 900 - 50 * entry && Application.loadedLevelName == "Forest2" && !Application.isLoadingLevel);
			UIController.instance.ShowMainMenu();
			Until(() => Frame() == "MainMenu" && Find("CountryVsCountry").gameObject.activeSelf);
			Click("CountryVsCountry");
			Until(() => Frame() == "ContestCountryVsCountry" && Find("Price").gameObject.activeSelf);
		}
	}

	/// <summary>
	/// One entry per country view in the round: the flag's texture name, or "?" when the flag is
	/// hidden.
	/// </summary>
	static string[] Flags(string round)
	{
		return Find(round).GetComponentsInChildren<UIWorldCupCountry>().Select(view => view.transform.Find("Flag"))
			.Select(flag => flag.gameObject.activeSelf ? flag.GetComponent<UITexture>().mainTexture.name : "?").ToArray();
	}

	[Fact]
	public void WorldCupShowsItsCountriesRoundByRoundAndOpensARoundsContest()
	{
		Boot();
		Until(() => Find("CountryVsCountry").gameObject.activeSelf);
		Click("CountryVsCountry");
		Until(() => Frame() == "ContestCountryVsCountry" && Find("WorldCup").gameObject.activeSelf);
		Click("WorldCup");
		Until(() => Frame() == "WorldCup" && Label("TimeLeft/Value") != "" && Find("ShowContest").gameObject.activeSelf);
		Assert.Equal(Countries, Flags("Round16"));
		Assert.Equal(Countries.Take(8), Flags("Round8"));
		Assert.Equal(Countries.Take(4), Flags("Round4"));
		Assert.Equal(new[] { "?", "?" }, Flags("Final"));
		// This match opens the contest whose countries are it and es.
		Click("Round4/Match1");
		Until(() => Frame() == "ContestCountryVsCountry" && Find("Price").gameObject.activeSelf);
		Assert.Equal("it", Find("LeftFlag").GetComponent<UITexture>().mainTexture.name);
		Assert.Equal("es", Find("RightFlag").GetComponent<UITexture>().mainTexture.name);
	}

	[Fact]
	public void ContestRideShowsTheRivalPausesFailsContinuesFromItsCheckpointAndFinishesWithItsPlaceAndPrize()
	{
		HostData();
		int coins = Config.coins;
		Click("Contests");
		Until(() => Frame() == "Contests" && Find("Scroll/List/Item000") != null);
		Assert.Equal("Forest sprint", Label("Scroll/List/Item000/Title"));
		Click("Scroll/List/Item000");
		Until(() => Frame() == "ContestScores" && Label("My/Place") == "-");
		Click("Race");
		Level();
		Assert.Equal("OpponentInfo", Frame());
		Assert.Contains(Label("Opponent/Name"), new[] { "Anna", "Boris", "Chen" });
		Assert.Equal(1, Find("Opponent/Bike").childCount);
		Click("Skip");
		Assert.Equal("Ride", Frame());
		Click("Pause");
		Assert.Equal("ContestPause", Frame());
		Click("Continue");
		Play.Enter(_start);
		EngineLoop.Run(1);
		// A checkpoint placed 40 units ahead is entered before the crash, so Continue resumes from
		// it rather than from the start.
		var checkpoint = (GameObject)Object.Instantiate(Resources.Load("Track/Checkpoint"), Vector3.forward * 40, Quaternion.identity);
		EngineLoop.Frame();
		Play.Enter(checkpoint.GetComponent<RideCheckpoint>());
		Click("Pause");
		Click("Crash");
		Until(() => Frame() == "ContestFail");
		var ride = Ride.instance;
		Click("Continue");
		// Waits for the failed ride object to be destroyed before loading the level again.
		Until(() => !ride);
		Level();
		Assert.Equal("Ride", Frame());
		Play.Enter(_finish);
		Until(() => Frame() == "ContestFinish" && Label("Place") != "");
		Assert.Equal("1", Label("Place"));
		Assert.Equal("1,000", Label("Prize"));
		Assert.Equal(Vellatix.StringUtils.SecondsToString(Ride.instance.distanceTime), Label("Time"));
		Assert.Equal(coins - 100, Config.coins);
		Click("Next");
		Until(() => Frame() == "Contests");
		Click("Back");
		Until(() => Frame() == "MainMenu");
	}

	[Fact]
	public void TopShadowPlaysOnTheObserverFrameFromTheStartToTheFinish()
	{
		HostData();
		Click("Contests");
		Until(() => Frame() == "Contests" && Find("Scroll/List/Item000") != null);
		Click("Scroll/List/Item000");
		Until(() => Frame() == "ContestScores" && Find("WatchTopShadow").gameObject.activeSelf);
		Click("WatchTopShadow");
		Level();
		Assert.Equal("RideObserver", Frame());
		Click("Pause");
		Assert.Equal("ViewShadowPause", Frame());
		Click("Continue");
		Assert.Equal("RideObserver", Frame());
		// The ghost is the only Moto without a parent; its collider entering the start trigger
		// begins the replay.
		var ghost = Object.FindObjectsOfType<Moto>().Single(moto => !moto.transform.parent);
		_start.SendMessage("OnTriggerEnter", ghost.GetComponentInChildren<Collider>());
		Until(() => Ride.instance.opponentProgress > 0.99f);
		// When the replay nears its end the camera must sit between 80 and 100 along z.
		Assert.InRange(Camera.main.transform.position.z, 80, 100);
		Until(() => Frame() == "ViewShadowFinish");
		Assert.Equal("Anna", Label("Opponent/Name"));
		Until(() => Label("Time") == Vellatix.StringUtils.SecondsToString(29.8f));
		Click("Back");
		Until(() => Frame() == "Contests" && Application.loadedLevelName == "_Main" && Find("Scroll/List/Item000") != null);
	}
}
