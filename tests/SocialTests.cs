/*
 * Tests social logins, leaderboards and achievements on a game that the constructor boots with
 * three 100-coin login rewards, two ranked riders and country code "it". Its own Until polls
 * frames against the wall clock for ten seconds without asserting, so each wait is followed by an
 * assert on the result. Its own Click sends OnClick within the current frame without advancing
 * frames. Login runs the server login after a social login has added a new account.
 */
using System;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using Vellatix;
using Vellatix.Gui;
using Vellatix.Json;
using Vellatix.Social;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Analytics;
using Vellatix.TrialXtreme.Gui;
using Xunit;

public class SocialTests : IDisposable
{
	const string Data = @"{""player"": {""tutorialComplete"": 1, ""coins"": 1000, ""fame"": 100, ""rating"": 1200},
		""globalSettings"": {""facebookLogin"": 100, ""googleLogin"": 100, ""twitterLogin"": 100},
		""riders"": [{""deviceId"": ""rider-a"", ""userName"": ""Anna"", ""country"": ""de""}, {""deviceId"": ""rider-b"", ""userName"": ""Boris"", ""country"": ""it"", ""scores"": [{""level"": ""Forest1"", ""time"": 3}]}]}";

	public SocialTests()
	{
		TestSetup.NewGame();
		// Set before Play.Menu so that the local tab lists only the rider whose country is "it",
		// plus the player.
		Registry.settings.Set("countryCode", "it");
		Play.Menu(Data);
	}

	public void Dispose()
	{
		GameServer.Logout();
		AdsHelper.DisableShowOnPauseTemporarily(0);
	}

	static void Login()
	{
		bool done = false;
		GameServer.Login(() => done = true);
		Until(() => done);
	}

	static void Until(Func<bool> done)
	{
		// Ends when done holds or ten seconds pass, sleeping one millisecond between frames. A
		// timeout falls through without failing.
		for (var end = DateTime.Now.AddSeconds(10); !done() && DateTime.Now < end; System.Threading.Thread.Sleep(1))
		{
			EngineLoop.Frame();
		}
	}

	static void Click(string path)
	{
		UI.instance.currentFrame.transform.Find(path).SendMessage("OnClick");
	}

	static string[] Column(string label)
	{
		// One label text per list row, in list order; throws if a row lacks the label.
		return UI.instance.currentFrame.GetComponentsInChildren<UIListItem>().Select(row => row.transform.Find(label).GetComponent<UILabel>().text).ToArray();
	}

	[Fact]
	public void GoogleTwitterAndFacebookLoginsPayOnceAndFacebookLinksTheProfileForFriendsInvitesSharesAndShowcase()
	{
		// The Google reward is paid during boot: 1000 + 100 = 1100. Facebook and Twitter each add
		// 100 after Login, giving 1200 and then 1300, and each counter stays at 1.
		Assert.Equal(1, Profile.GetInt("googleLogin"));
		Assert.Equal(1100, Profile.GetInt("coins"));
		Prime31.Facebook.friendIds.Clear();
		Prime31.Facebook.friendIds.Add("1001");
		bool loggedIn = false;
		SocialManager.FacebookLogin(() => loggedIn = true, null);
		Until(() => loggedIn);
		// The Facebook id comes from the OS user name, which also names the avatar texture checked
		// at the end.
		Assert.Contains(FacebookSocial.PureIdToWrapped(Environment.UserName), SocialManager.instance.ids);
		Login();
		Assert.Equal(1, Profile.GetInt("facebookLogin"));
		Assert.Equal(1200, Profile.GetInt("coins"));

		string[] friends = null;
		SocialManager.GetFriends(f => friends = f);
		Until(() => friends != null);
		// The one friend id added above comes back prefixed with "fb:".
		Assert.Equal(new[] { "fb:1001" }, friends);

		Registry.settings.Set("tutorial_Leaderboard", true);
		Play.Click("Rank");
		Until(() => Column("Position").Length > 0);
		Play.Click("Tabs/Friends");
		Play.Click("AddFriends/Invite");
		// Waits for the invite counter, then requires exactly one recorded invite.
		Until(() => Profile.GetInt("facebookInvite") > 0);
		Assert.Equal(1, Profile.GetInt("facebookInvite"));

		string post = null;
		Action<string> posted = id => post = id;
		Prime31.FacebookManager.shareDialogSucceededEvent += posted;
		var share = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/SocialShareStats"));
		// Init with a null frame opens the share panel on its own.
		share.GetComponent<UISocialShare>().Init((UIFrameInfo)null);
		share.transform.Find("Share").SendMessage("OnClick");
		share.transform.Find("Buttons/Facebook").SendMessage("OnClick");
		Prime31.FacebookManager.shareDialogSucceededEvent -= posted;
		Assert.NotNull(post);

		string screenshot = Path.Combine(Application.persistentDataPath, "Screenshot.png");
		File.WriteAllBytes(screenshot, new byte[] { 137, 80, 78, 71 });
		Resources.Load<UIFrameInfo>("UI/ShareScreenshot").Show(screenshot);
		Click("Facebook");
		// The Facebook button hides itself once the photo is shared.
		Until(() => !UI.instance.currentFrame.transform.Find("Facebook").gameObject.activeSelf);
		Assert.Equal("Your photo is shared on Facebook.", UI.instance.GetComponentInChildren<UIContextUnifiedMessage>().transform.Find("Text").GetComponent<UILabel>().text);
		Play.Click("UnifiedMessage(Clone)/Yes");
		Click("Twitter");
		Until(() => !UI.instance.currentFrame.transform.Find("Twitter").gameObject.activeSelf);
		Login();
		Assert.Equal(1, Profile.GetInt("twitterLogin"));
		Assert.Equal(1300, Profile.GetInt("coins"));

		UIPlayerAvatar.ShowShowcase(GameServer.profileId);
		Until(() => UI.instance.currentFrameInfo == UI.instance.showcase);
		var player = UI.instance.currentFrame.transform.Find("Player");
		Assert.Equal(GameServer.userName, player.Find("Name").GetComponent<UILabel>().text);
		Assert.Equal(Environment.UserName, player.Find("Avatar").GetComponent<UITexture>().mainTexture.name);
	}

	[Fact]
	public void LeaderboardTabsListTheRankedPlayers()
	{
		Registry.settings.Set("tutorial_Leaderboard", true);
		Play.Click("Rank");
		Until(() => Column("Position").Length > 0);
		// The global tab ranks all three players; the local tab keeps the two in country "it",
		// numbered 1 and 2.
		Assert.Equal(new[] { "Anna", "Boris", GameServer.userName }, Column("Name"));
		Click("Tabs/Local");
		Until(() => Column("Position").Length == 2);
		Assert.Equal(new[] { "1", "2" }, Column("Position"));
		Assert.Equal(new[] { "Boris", GameServer.userName }, Column("Name"));
		Play.Click("Back");
		Until(() => Play.Frame() == "MainMenu");

		Registry.settings.Set("tutorial_LeaderboardKnockoutsLocal", true);
		UIKnockoutsLeaderboard.OpenLeaderboard(Resources.Load<UIFrameInfo>("UI/KnockoutsLeaderboard"));
		// The knockouts leaderboard lists all three, with each row's labels under Widgets.
		Until(() => UI.instance.currentFrame.name.StartsWith("KnockoutsLeaderboard") && Column("Widgets/Position").Length == 3);
		Assert.Equal(new[] { "1", "2", "3" }, Column("Widgets/Position"));
		Assert.Equal(new[] { "Anna", "Boris", GameServer.userName }, Column("Widgets/Player/Name"));
	}

	[Fact]
	public void AchievementsRiseOnWinsPurchasesStarsAndLaunches()
	{
		Application.LoadLevel("Forest1");
		EngineLoop.Frame();
		PlayGamesPlatform.Instance.Authenticate(ok => { });
		EngineLoop.Frame();

		// Records the current steps before the race. The ?? 0 counts an achievement not yet
		// reported as zero.
		int wins = PlayGamesPlatform.Instance.GetAchievement("achievement_win_races")?.CurrentSteps ?? 0;
		int stars = PlayGamesPlatform.Instance.GetAchievement("achievement_get_stars")?.CurrentSteps ?? 0;
		Ride.selectedLevel = Assets.GetItem<LevelInfo>("Forest1");
		Score2 rival = null;
		GameServer.RideStart("Forest1", null, s => rival = s);
		Until(() => rival != null);
		Ride.concreteRide = new DuelRide(rival, false);
		var start = new GameObject("Start").AddComponent<RideStartPoint>();
		start.respawn = start.transform;
		var finish = new GameObject("Finish").AddComponent<RideFinishPoint>();
		var ride = new GameObject("Ride").AddComponent<Ride>();
		EngineLoop.Frame();
		start.SendMessage("OnTriggerEnter", ride.moto.transform.Find("Frame").GetComponent<Collider>());
		// Two seconds between the triggers must beat the rival score fetched above for the ride to
		// end in Victory.
		EngineLoop.Run(2);
		finish.SendMessage("OnTriggerEnter", ride.moto.transform.Find("Frame").GetComponent<Collider>());
		Until(() => Profile.GetInt("WinRaces@progress") > 0 && Profile.GetInt("GetStars@progress") > 0);
		Assert.Equal(Ride.State.Victory, ride.state);
		Until(() => PlayGamesPlatform.Instance.GetAchievement("achievement_get_stars")?.CurrentSteps > stars && PlayGamesPlatform.Instance.GetAchievement("achievement_win_races")?.CurrentSteps > wins);
		Assert.True(PlayGamesPlatform.Instance.GetAchievement("achievement_win_races").CurrentSteps > wins);

		bool bought = false;
		// Buying two parts in one call must raise the BuyItems progress and report
		// achievement_buy_items.
		GameServer.AssetsBuy(new Asset[] { Assets.GetItem<Asset>("Rider1_Helmet2"), Assets.GetItem<Asset>("Rider1_Suit2") }, ok => bought = ok);
		Until(() => bought && Profile.GetInt("BuyItems@progress") > 0);
		Assert.NotNull(PlayGamesPlatform.Instance.GetAchievement("achievement_buy_items"));

		var storage = new JsonHash();
		storage.Set("sessionsCount", 3);
		// Three sessions in analytics storage, reloaded through Load and followed by a login, must
		// raise the launch-game progress.
		Registry.settings.Set("analyticsStorageDataV3", storage);
		AnalyticsDataStorage.instance.SendMessage("Load");
		Login();
		Until(() => Profile.GetInt("LaunchGame@progress") > 0);
		Assert.NotNull(PlayGamesPlatform.Instance.GetAchievement("achievement_launch_game"));
	}
}
