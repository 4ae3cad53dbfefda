using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Vellatix;
using Vellatix.Json;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Ghost;
using Xunit;

public class RideTests : System.IDisposable
{
	public RideTests()
	{
		// xUnit makes a new instance for every test, so this runs before each one and no settings,
		// session or object carry over from the last.
		TestSetup.NewGame();
	}


	public void Dispose()
	{
		GameServer.Logout();
		EngineLoop.Reset();
	}
	/// <summary>
	/// Set by every `Level` call through `Play.Level`'s out parameters; the start sits at the
	/// origin and the finish 100 m along z.
	/// </summary>
	RideStartPoint _start;
	RideFinishPoint _finish;

	/// <summary>
	/// Serves the data, logs in socially, then logs in to the game server and waits for its
	/// callback. The default data gives a player with nothing set.
	/// </summary>
	static void Online(string data = "{}")
	{
		TestSetup.Serve(new GameServerStandIn.Server(data));
		Vellatix.Social.SocialManager.LoginDefault();
		bool done = false;
		GameServer.Login(() => done = true);
		Play.Until(() => done);
	}

	/// <summary>
	/// With a kind, the test loads the level itself and sets the ride kind and level before
	/// `Play.Level` adds the `Ride` component. With null, the game has started the load from its
	/// own menus, a continue or a restart.
	/// </summary>
	Ride Level(Ride.IRide kind, string level = "Forest1")
	{
		if (kind != null)
		{
			Application.LoadLevel(level);
			new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
			Ride.concreteRide = kind;
			Ride.selectedLevel = Assets.GetItem<LevelInfo>(level);
		}
		else
		{
			// A reload destroys the level's last ride before the new one is placed.
			var last = Ride.instance;
			// Unity's `!` is true for a destroyed object, so this waits out the old ride. The
			// level name alone is the same before and after a reload, so `Play.Level`'s wait could
			// otherwise pass at once.
			Play.Until(() => !last);
		}
		return Play.Level(level, out _start, out _finish);
	}

	static void Boot()
	{
		// Whole UTC days since the Unix epoch, which is the form the player data's lastLoginDay
		// takes here.
		int today = (int)(System.DateTime.UtcNow - System.DateTime.UnixEpoch).TotalDays;
		Online("{\"player\": {\"tutorialComplete\": 1, \"coins\": 1000, \"lastLoginDay\": " + today + "}}");
		Object.Instantiate(Resources.Load<GameObject>("Scenes/_Main"));
		// Unlike `Play.Menu`, this does not click through a DailyReward frame. It waits only for
		// MainMenu.
		Play.Until(() => Play.Frame() == "MainMenu");
	}

	/// <summary>
	/// Unlike `Play.Click`, this does not wait and searches only the current frame. A missing
	/// button makes `Find` return null and the call throw.
	/// </summary>
	static void Click(string button)
	{
		Vellatix.Gui.UI.instance.currentFrame.transform.Find(button).SendMessage("OnClick");
		EngineLoop.Frame();
	}

	[Fact]
	public void TrainingRidePausesFailsContinuesRestartsAndExits()
	{
		EngineLoop.Reset();
		Boot();
		Vellatix.TrialXtreme.Gui.UIHelper.instance.PlaySingle("Forest1");
		var ride = Level(null);
		Assert.Equal("Ride", Play.Frame());
		Play.Enter(_start);
		EngineLoop.Run(1);
		Click("Pause");
		Assert.Equal("RidePause", Play.Frame());
		// While paused, the time scale is zero and a further second of the loop leaves
		// `distanceTime` unchanged.
		Assert.Equal(0, Time.timeScale);
		float time = ride.distanceTime;
		EngineLoop.Run(1);
		Assert.Equal(time, ride.distanceTime);
		Click("Continue");
		Assert.Equal("Ride", Play.Frame());
		// The checkpoint at 40 m becomes the place a continue restores the rider to.
		Play.Enter(Place("Checkpoint", Vector3.forward * 40).GetComponent<RideCheckpoint>());
		time = ride.distanceTime;
		Click("Pause");
		Click("Crash");
		Play.Until(() => Play.Frame() == "RideFail");
		Assert.True(Vellatix.Gui.UI.instance.currentFrame.transform.Find("Continue").gameObject.activeSelf);
		Click("Continue");
		ride = Level(null);
		Assert.Equal(Vector3.forward * 40, ride.moto.transform.position);
		// The continue costs a penalty: the time is the time at the checkpoint plus 2 s, within
		// 0.1 s.
		Assert.InRange(ride.distanceTime, time + 2, time + 2.1f);
		Click("Pause");
		Click("Restart");
		ride = Level(null);
		Assert.Equal(0, ride.failsCount);
		Assert.Equal(_start.transform.position, ride.moto.transform.position);
		Click("Pause");
		Click("Exit");
		Play.Until(() => Application.loadedLevelName == "_Main" && !Application.isLoadingLevel);
	}

	[Fact]
	public void NewPlayersTutorialRidesAloneThenAgainstTheDummysRecordAndEndsOnTheMainMenu()
	{
		// The new player's data comes from new-player.json beside the test binaries.
		TestSetup.Serve(GameServerStandIn.Server.FromFile(System.IO.Path.Combine(System.AppContext.BaseDirectory, "new-player.json")));
		Object.Instantiate(Resources.Load<GameObject>("Scenes/_Main"));
		Play.Click("Ok");
		Level(null);
		Play.Click("UnifiedMessage(Clone)/Yes");
		Play.Enter(_start);
		Play.Click("Pause");
		Play.Click("Restart");
		Level(null);
		Play.Enter(_start);
		EngineLoop.Run(2);
		Play.Enter(_finish);
		Play.Click("UnifiedMessage(Clone)/Yes");
		Play.Click("ChooseControls(Clone)/Next");
		var ride = Level(null);
		Assert.Equal("OpponentInfo", Play.Frame());
		Play.Click("Skip");
		Play.Enter(_start);
		EngineLoop.Run(2);
		// The dummy is the only other `Moto` with no parent transform.
		var dummy = Object.FindObjectsOfType<Moto>().Single(moto => moto != ride.moto && !moto.transform.parent);
		// The ghost is taken as covering the 100 m to the finish at even speed. After 2 s of a 4 s
		// record, z should be 50, compared to whole metres.
		Assert.Equal(100 * ride.distanceTime / Ride.concreteRide.ghost.time, dummy.transform.position.z, 0);
		Play.Enter(_finish);
		Play.Until(() => Play.Frame() == "MainMenu" && Config.coins == 1600 && GameObject.Find("UnifiedMessage(Clone)"));
		Assert.True(Config.gotTutorialMoney);
		Assert.StartsWith("Tutorial done!", GameObject.Find("UnifiedMessage(Clone)").transform.Find("Text").GetComponent<UILabel>().text);
	}

	[Fact]
	public void TrainingRideReportsItsTimeAndShowsItsStarsOnTheFinishFrame()
	{
		EngineLoop.Reset();
		Boot();
		Vellatix.TrialXtreme.Gui.UIHelper.instance.PlaySingle("Forest1");
		var ride = Level(null);
		Play.Enter(_start);
		EngineLoop.Run(2);
		Play.Enter(_finish);
		RideResult result = null;
		((SingleRide)Ride.concreteRide).SubscribeResult(r => result = r);
		Play.Until(() => Play.Frame() == "RideFinish");
		Assert.Equal(Ride.State.Single, ride.state);
		// The ride lasted the 2 s of the loop, give or take a tenth.
		Assert.InRange(ride.distanceTime, 1.9f, 2.1f);
		Assert.Equal(ride.distanceTime, result.bestTime, 3);
		var stars = Vellatix.Gui.UI.instance.currentFrame.GetComponentsInChildren<Vellatix.TrialXtreme.Gui.UITask>();
		Assert.Equal(2, stars.Length);
		Assert.All(stars, star => Assert.True(star.transform.Find("Done").gameObject.activeSelf && star.transform.Find("Reward").gameObject.activeSelf));
		Assert.All(stars, star => Assert.Equal(StringUtils.FormatPrice(((Task)star.item).prize), star.transform.Find("Reward").GetComponent<UILabel>().text));
		Play.Click("RideFinish(Clone)/Back");
		Play.Until(() => Application.loadedLevelName == "_Main" && Play.Frame() == "MainMenu");
	}

	/// <summary>
	/// Samples 11 points, z from 0 to 100 m in 10 m steps at even times. For `seconds` = 3, the
	/// bike is at 10 m at 0.3 s and at 100 m at 3 s. The bike is destroyed and the compressed
	/// record returned.
	/// </summary>
	static byte[] Record(float seconds)
	{
		var bike = Bike();
		EngineLoop.Frame();
		var writer = new GhostWriter();
		for (int i = 0; i <= 10; i++)
		{
			bike.transform.position = Vector3.forward * i * 10;
			writer.Put(seconds * i / 10, bike);
		}
		Object.Destroy(bike.gameObject);
		return writer.Compress();
	}

	static string Rival(float time, string level = "Forest1", JsonHash player = null)
	{
		// The score carries the rival's time, the matching ghost record, and the player's own
		// current moto and character descriptors.
		var score = new JsonHash { { "level", level }, { "time", time }, { "record", Record(time) }, { "moto", Config.currentMotoDescriptor }, { "character", Config.currentCharacterDescriptor } };
		var rival = new JsonHash { { "deviceId", "rival" }, { "userName", "Rival" }, { "scores", new List<object> { score } } };
		// A null player falls back to one with 1000 coins. The result is a JSON string for
		// `GameServerStandIn.Server`.
		return new JsonHash { { "player", player ?? new JsonHash { { "coins", 1000 } } }, { "riders", new List<object> { rival } } }.ToString();
	}

	/// <summary>
	/// The player always finishes in 2 s, so a 3 s rival is beaten and a 1 s rival wins.
	/// </summary>
	[Theory]
	[InlineData(3f, Ride.State.Victory)]
	[InlineData(1f, Ride.State.Defeat)]
	public void DuelAgainstTheRivalsGhostIsWonOrLostAsTheTimesSay(float rivalTime, Ride.State state)
	{
		EngineLoop.Reset();
		Online(Rival(rivalTime));
		Ride.selectedLevel = Assets.GetItem<LevelInfo>("Forest1");
		Score2 rival = null;
		GameServer.RideStart("Forest1", null, s => rival = s);
		Play.Until(() => rival != null);
		var duel = new DuelRide(rival, false);
		var ride = Level(duel);
		Play.Enter(_start);
		EngineLoop.Run(0.5f);
		// After 0.5 s, progress is the time over the rival's time. That is 0.17 against 3 s and
		// 0.5 against 1 s, compared to one decimal place.
		Assert.Equal(0.5f / rivalTime, ride.opponentProgress, 1);
		EngineLoop.Run(1.5f);
		Play.Enter(_finish);
		RideResult result = null;
		duel.SubscribeResult((r, cups) => result = r);
		Play.Until(() => result != null);
		Assert.Equal(state, ride.state);
		Assert.Equal(rivalTime, result.opponentTime);
		Assert.Equal(state == Ride.State.Victory ? 1000 : 0, result.coinsForDuel);
		// `CanRestart` is checked at three values: 2 always allows a restart, 3 follows the
		// video-ad restart setting, and 4 never does.
		Assert.True(duel.CanRestart(2));
		Assert.Equal(VideoAdsController.IsRestartLevelAvailable, duel.CanRestart(3));
		Assert.False(duel.CanRestart(4));
	}

	static string Label(string path)
	{
		return Vellatix.Gui.UI.instance.currentFrame.transform.Find(path).GetComponent<UILabel>().text;
	}

	/// From the main menu to a duel for cash on Forest1 against the rival's 3 s ride, up to the opponent info; the player has finished the level's training ride.
	Ride DuelFromTheMenus(params string[] done)
	{
		var player = new JsonHash { { "coins", 1000 }, { "tutorialComplete", 1 }, { "Forest1_Finish@completed", true } };
		// Each key named in `done` is added to the player data as true.
		foreach (var key in done) player.Set(key, true);
		Play.Menu(Rival(3, "Forest1", player));
		Play.Click("Play");
		Play.Click("Pack000");
		Play.Click("Level000");
		Play.Click("ForMoney");
		return Level(null);
	}

	void RideToTheDuelFinish()
	{
		Play.Enter(_start);
		EngineLoop.Run(2);
		Play.Enter(_finish);
		// The wait ends only once the DuelFinish frame shows the rival's 3 s in the game's time
		// format.
		Play.Until(() => Play.Frame() == "DuelFinish" && Label("OpponentTime") == StringUtils.SecondsToString(3));
	}

	[Fact]
	public void DuelForCashFromTheMenusShowsTheRivalThenPaysOnTheDuelFinishAndAsksToRate()
	{
		Registry.settings.Set("analyticsStorageDataV3", new JsonHash { { "sessionsCount", 5 } });
		// Both keys are passed as done, and no LevelCups message appears after Next.
		var ride = DuelFromTheMenus("Forest1_Time@completed", "Forest1@cup");
		Assert.Equal("OpponentInfo", Play.Frame());
		Assert.Equal("Rival", Label("Opponent/Name"));
		var bike = ride.moto.GetComponent<MotoDynamic>();
		// The bike's brake is held at 1 while the opponent info shows and released one frame after
		// Skip.
		Assert.Equal(1, bike.brake);
		Play.Click("Skip");
		Assert.Equal("Ride", Play.Frame());
		EngineLoop.Frame();
		Assert.Equal(0, bike.brake);
		RideToTheDuelFinish();
		Assert.Equal("1,000", Label("Prize/Money"));
		Assert.Equal("You won:", Label("Prize/Header"));
		Assert.Equal(1500, Config.coins);
		Play.Click("Next");
		Play.Until(() => Play.Frame() == "RateUs");
		Assert.Null(GameObject.Find("LevelCups(Clone)"));
	}

	[Fact]
	public void ALostDuelsSkipMovesOnOnlyWhenTheServerGrantsTheNextLevel()
	{
		Registry.settings.Set("lastPlayedLevel", "Canyon1");
		Registry.settings.Set("failsCount", 3);
		// The rival's 1 s time means the player's 2 s ride loses.
		Play.Menu(Rival(1, "Canyon1", new JsonHash { { "coins", 1000 }, { "tutorialComplete", 1 }, { "Canyon1_Finish@completed", true } }));
		Play.Click("Play");
		Play.Click("Extra");
		Play.Click("Pack000");
		Play.Click("Level000");
		Play.Click("ForMoney");
		Level(null, "Canyon1");
		Play.Click("Skip");
		Play.Enter(_start);
		EngineLoop.Run(2);
		Play.Enter(_finish);
		Play.Until(() => Play.Frame() == "DuelFinish" && Vellatix.Gui.UI.instance.currentFrame.transform.Find("Skip").gameObject.activeSelf);
		string url = Registry.settings.GetString("serverUrl");
		// The new port was free a moment ago and nothing listens on it, so the Skip's request
		// fails. The frame stays on DuelFinish after the progress overlay hides and one more
		// second passes.
		Registry.settings.Set("serverUrl", "http://127.0.0.1:" + TestSetup.FreePort() + "/");
		Play.Click("Skip");
		Play.Until(() => !Vellatix.Gui.UI.instance.transform.Find("EndlessProgress").gameObject.activeSelf);
		EngineLoop.Run(1);
		Assert.Equal("DuelFinish", Play.Frame());
		Registry.settings.Set("serverUrl", url);
		Play.Click("Skip");
		Play.Until(() => Play.Frame() != "DuelFinish");
		Assert.True(Profile.GetBool("Canyon2@unlocked"));
	}

	[Fact]
	public void DuelThatDoesTheLevelsLastTaskRaisesItsCupAndTheLevelsCount()
	{
		DuelFromTheMenus();
		// The opponent info stays up for at least 2.9 s, then gives way to the ride without a Skip
		// click.
		EngineLoop.Run(2.9f);
		Assert.Equal("OpponentInfo", Play.Frame());
		Play.Until(() => Play.Frame() == "Ride");
		RideToTheDuelFinish();
		Play.Click("LevelCups(Clone)/Yes");
		Assert.True(Assets.GetItem<LevelInfo>("Forest1").gotCup);
		// With no task keys set beforehand, this duel completes the level's last task. Accepting
		// the LevelCups message raises the cup count to 1, shown as "1/2" on the Levels frame.
		Assert.Equal(1, Config.levelCups);
		Play.Click("Back");
		Play.Until(() => Play.Frame() == "PlayOptions" && Application.loadedLevelName == "_Main");
		Play.Click("PlayOptions(Clone)/Back");
		Play.Until(() => Play.Frame() == "Levels");
		Assert.Equal("1/2", Label("Cups"));
	}

	/// <summary>
	/// Calls `start` with a callback that stores the rival's score, waits for it, and builds the
	/// ride kind from it with `kind`.
	/// </summary>
	static T Start<T>(System.Action<System.Action<Score2>> start, System.Func<Score2, T> kind)
	{
		Score2 rival = null;
		start(s => rival = s);
		Play.Until(() => rival != null);
		return kind(rival);
	}

	[Fact]
	public void LeaderboardRideReportsAndAHardLevelAllowsNoContinueOrRestart()
	{
		EngineLoop.Reset();
		Online(Rival(3));
		var hard = Start(s => GameServer.RideStartLeaderboard("Forest1", null, s), s => new HardRide(s));
		var ride = Level(hard);
		Play.Enter(_start);
		EngineLoop.Run(2);
		Play.Enter(_finish);
		RideResult result = null;
		hard.SubscribeResult(r => result = r);
		Play.Until(() => result != null);
		Assert.Equal(Ride.State.Victory, ride.state);
		// Beating the rival's 3 s puts the player at position 0 and the rival at 1.
		Assert.Equal(0, result.position);
		Assert.Equal(1, result.opponentPosition);
		Assert.True(new LeaderboardRide(null).CanContinue());
		Assert.False(hard.CanContinue());
		Assert.False(hard.CanRestart(0));
	}

	/// <summary>
	/// Twenty frames of 40° about x make 800°, which is two full turns plus 80°.
	/// </summary>
	[Fact]
	public void WinningWithTwoFlipsGivesFinishTimeFirstAndFlipStars()
	{
		EngineLoop.Reset();
		Online(Rival(3, "Forest2"));
		Ride.selectedLevel = Assets.GetItem<LevelInfo>("Forest2");
		var duel = Start(s => GameServer.RideStart("Forest2", null, s), s => new DuelRide(s, false));
		var ride = Level(duel, "Forest2");
		Play.Enter(_start);
		for (int i = 0; i < 20; i++)
		{
			ride.moto.transform.Rotate(40, 0, 0);
			EngineLoop.Frame();
		}
		Play.Enter(_finish);
		bool reported = false;
		duel.SubscribeResult((r, cups) => reported = true);
		Play.Until(() => reported);
		Assert.All(ride.level.starsAndStyle, task => Assert.True(task.isCompleted, task.name));
	}

	[Fact]
	public void CleanRideWithFiveMetresOnTheBackWheelGivesCleanAndOneWheelStars()
	{
		EngineLoop.Reset();
		Online();
		var single = new SingleRide();
		var ride = Level(single, "Desert1");
		Play.Enter(_start);
		var dynamic = ride.moto.GetComponent<MotoDynamic>();
		// Only the rear wheel is marked in contact. Sixty frames of 0.1 m move the bike 6 m.
		dynamic.rearWheel.inContact = true;
		for (int i = 0; i < 60; i++)
		{
			ride.moto.transform.position += Vector3.forward * 0.1f;
			EngineLoop.Frame();
		}
		Play.Enter(_finish);
		RideResult result = null;
		single.SubscribeResult(r => result = r);
		Play.Until(() => result != null);
		Assert.All(ride.level.starsAndStyle, task => Assert.True(task.isCompleted, task.name));
		// The task coins equal the sum of every star and style task's prize.
		Assert.Equal(ride.level.starsAndStyle.Sum(task => task.prize), result.coinsForTasks);
	}

	/// <summary>
	/// Instantiates the `Track/` prefab of that name at the point, and runs one frame before
	/// handing it back.
	/// </summary>
	static GameObject Place(string view, Vector3 at)
	{
		var track = (GameObject)Object.Instantiate(Resources.Load("Track/" + view), at, Quaternion.identity);
		EngineLoop.Frame();
		return track;
	}

	[Theory]
	[InlineData("Mine", "Frame")]
	[InlineData("Water", "Rider")]
	[InlineData("Killer", "RearWheel")]
	public void HazardEndsTheRideInACrash(string hazard, string part)
	{
		EngineLoop.Reset();
		Online();
		var ride = Level(new SingleRide());
		Play.Enter(_start);
		bool failed = false;
		System.Action<Ride> onFail = r => failed = true;
		// The handler is removed right after the frame, so the static event keeps no listener from
		// this test.
		Ride.rideFailed += onFail;
		var moto = ride.moto;
		Place(hazard, Vector3.forward * 50).SendMessage("OnTriggerEnter", moto.transform.Find(part).GetComponent<Collider>());
		EngineLoop.Frame();
		Ride.rideFailed -= onFail;
		Assert.True(failed);
		Assert.True(moto.isDead);
		// After the crash, the ride drops its moto, and the rider is left only as a ragdoll.
		Assert.Null(ride.moto);
		Assert.NotNull(Object.FindObjectOfType<CharacterRagdoll>());
		Assert.Null(Object.FindObjectOfType<Character>());
	}

	[Fact]
	public void CheckpointRestoresTheRiderAfterAFallWithTwoSecondsMore()
	{
		EngineLoop.Reset();
		Online();
		var single = new SingleRide();
		var ride = Level(single);
		Play.Enter(_start);
		EngineLoop.Run(1);
		Play.Enter(Place("Checkpoint", Vector3.forward * 40).GetComponent<RideCheckpoint>());
		float time = ride.distanceTime;
		ride.KillRider();
		EngineLoop.Frame();
		ride.PreparePenalty();
		// With a kind given, `Level` reloads the level itself after the penalty is prepared.
		ride = Level(single);
		Assert.Equal(Vector3.forward * 40, ride.moto.transform.position);
		Assert.Equal(1, ride.failsCount);
		Assert.InRange(ride.distanceTime, time + 2, time + 2.1f);
	}

	static Moto Bike()
	{
		return new MotoInfo.Descriptor(Assets.GetItem<MotoInfo>("Bike1")).CreateMoto();
	}

	[Fact]
	public void GhostGivesBackTheRecordedFrames()
	{
		EngineLoop.Reset();
		var bike = Bike();
		EngineLoop.Frame();
		var writer = new GhostWriter();
		// Eight samples 0.25 s apart: y = 0.5i, z = 10.25i, pitch 10i°.
		for (int i = 1; i <= 8; i++)
		{
			bike.transform.position = new Vector3(0, i * 0.5f, i * 10.25f);
			bike.transform.rotation = Quaternion.Euler(i * 10, 0, 0);
			writer.Put(i * 0.25f, bike);
		}
		var reader = GhostReader.Decompress(writer.Compress());
		var ghost = Bike();
		// 1.125 s lies halfway between samples 4 (1.0 s) and 5 (1.25 s). Halfway gives y = (2 +
		// 2.5) / 2 = 2.25, z = (41 + 51.25) / 2 = 46.125 and a pitch of 45°.
		Assert.True(reader.Get(1.125f, ghost));
		Assert.Equal(new Vector3(0, 2.25f, 46.125f), ghost.transform.position);
		Assert.Equal(45f, ghost.transform.eulerAngles.x, 1);
		// 3 s is past the last sample at 2 s, so `Get` returns false. `positionZ` reads 82, the
		// last sample's z of 10.25 × 8.
		Assert.False(reader.Get(3f, ghost));
		Assert.Equal(82f, ghost.positionZ);
	}
}
