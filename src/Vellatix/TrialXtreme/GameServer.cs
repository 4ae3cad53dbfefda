/*
 * Talks to the game server over HTTP. Call creates one hidden GameServer object on first use and
 * keeps it across scene loads to run request coroutines. A failed request only logs an error and
 * calls the optional onError. Login fills profileId, which every later request then carries. The
 * public methods are thin wrappers: they build arguments with Args, turn reply children into model
 * objects with Item or Items, or reduce the reply to its "done" flag through Ask.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Vellatix.Json;
using Vellatix.Social;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Lets a fade wait until a server call has answered.
	/// </summary>
	public class ServerResponse
	{
		public bool done;
	}

	/// <summary>
	/// Client of the game server: each call posts its arguments as JSON to serverUrl + command,
	/// applies the "profile" changes of the reply and hands the rest to its callback.
	/// </summary>
	public class GameServer : MonoBehaviour
	{
		/// <summary>
		/// Created on the first Call; it exists only to host coroutines.
		/// </summary>
		static GameServer _instance;

		public static event Action userLogged;
		public static event Action achievementProgressUpdated;

		/// <summary>
		/// Set true only by a successful Login reply and cleared by Logout.
		/// </summary>
		public static bool loggedIn { get; private set; }
		public static string profileId { get; private set; }
		public static string userName { get; private set; }
		public static string County { get; private set; }

		static string url
		{
			// Falls back to a local address when the settings hold no serverUrl.
			get { return Registry.settings.GetString("serverUrl", "http://127.0.0.1:8580/"); }
		}

		#region Transport
		/// <summary>
		/// Reads its arguments as alternating key and value, and each key must be a string. For
		/// example, Args("level", "a", "bet", 5) gives {level: a, bet: 5}. An odd count throws
		/// IndexOutOfRangeException on the last key.
		/// </summary>
		static JsonHash Args(params object[] pairs)
		{
			var hash = new JsonHash();
			for (int i = 0; i < pairs.Length; i += 2)
			{
				hash.Set((string)pairs[i], pairs[i + 1]);
			}
			return hash;
		}

		static WWW Post(string command, JsonHash args)
		{
			// Changes the caller's hash, adding profileId to every request body; the value is null
			// before Login and after Logout.
			args.Set("profileId", profileId);
			return new WWW(url + command, Encoding.UTF8.GetBytes(args.ToString()));
		}

		static void Call(string command, JsonHash args, Action<JsonHash> onReply, Action<string, ErrorInfo> onError = null)
		{
			// Unity's bool test on the component also recreates the host if its GameObject has
			// been destroyed.
			if (!_instance)
			{
				_instance = new GameObject("GameServer").AddComponent<GameServer>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			// Post runs here, so the request is already under way before the coroutine first
			// yields.
			_instance.StartCoroutine(C_Call(command, Post(command, args), onReply, onError));
		}

		static IEnumerator C_Call(string command, WWW www, Action<JsonHash> onReply, Action<string, ErrorInfo> onError)
		{
			yield return www;
			var reply = string.IsNullOrEmpty(www.error) ? JsonHash.FromString(www.text) : null;
			var error = reply == null ? null : reply.GetChild("error");
			if (reply == null || error != null)
			{
				// For a server-reported error, the error child supplies the message, code data and
				// data. onError then receives the transport error string, if any, together with
				// this ErrorInfo, which is null for transport errors.
				var errorInfo = error == null ? null : new ErrorInfo(reply, command) { message = error.GetString("message"), codeData = error, data = error };
				Debug.LogError(command + " failed: " + (www.error ?? errorInfo.ToString()));
				if (onError != null) onError(www.error, errorInfo);
				// On any failure the profile is left untouched and onReply is not called.
				yield break;
			}
			// Profile changes are applied before onReply, so callbacks already see the updated
			// profile.
			Profile.ApplyChanges(reply.GetChild("profile"));
			if (onReply != null) onReply(reply);
		}

		static void Ask(string command, JsonHash args, Action<bool> callback)
		{
			// A failed call and a reply without done both give false, so a caller cannot tell a
			// refusal from a network failure.
			Call(command, args, reply => callback?.Invoke(reply.GetBool("done", false)), (error, info) => callback?.Invoke(false));
		}

		/// <summary>
		/// Returns null when the reply lacks the child, so single-object callbacks such as the
		/// score ones can receive null.
		/// </summary>
		static T Item<T>(JsonHash reply, string key, Func<JsonHash, T> make) where T : class
		{
			var hash = reply.GetChild(key);
			return hash == null ? null : make(hash);
		}

		/// <summary>
		/// Builds one model for each element of the reply array under key, in order.
		/// </summary>
		static List<T> Items<T>(JsonHash reply, string key, Func<JsonHash, T> make)
		{
			var list = new List<T>();
			foreach (var hash in reply.GetEnum<JsonHash>(key))
			{
				list.Add(make(hash));
			}
			return list;
		}

		/// <summary>
		/// Each item must be a ShopAsset, or the foreach cast throws InvalidCastException; each one
		/// is sent with its name, coin price and fame price.
		/// </summary>
		static List<object> Goods(Asset[] items)
		{
			var goods = new List<object>();
			foreach (ShopAsset item in items)
			{
				goods.Add(Args("name", item.name, "price", item.priceCoins, "fame", item.priceFame));
			}
			return goods;
		}

		/// <summary>
		/// Each completed task becomes a name and prize pair. The level is sent by name, along with
		/// its starsAndStyle under levelTasks.
		/// </summary>
		static JsonHash RideArgs(RideData data)
		{
			var tasks = new List<object>();
			foreach (var task in data.completedTasks)
			{
				tasks.Add(Args("name", task.name, "prize", task.prize));
			}
			return Args("level", data.level.name, "time", data.time, "record", data.record, "moto", data.moto, "character", data.character,
				"bikePower", data.bikePower, "bikeSpeed", data.bikeSpeed, "bikeJump", data.bikeJump, "tasks", tasks, "levelTasks", data.level.starsAndStyle);
		}
		#endregion

		#region Session
		/// <summary>
		/// completed runs only on success; on failure the caller hears nothing beyond the error
		/// log.
		/// </summary>
		public static void Login(Action completed)
		{
			Login((done, networkingError, errorInfo) =>
			{
				if (done) completed();
			});
		}

		public static void Login(Action<bool, string, ErrorInfo> callback)
		{
			// Needs the SocialManager and CountryDetection instances to exist before the call.
			var args = Args("deviceId", Config.DeviceUid, "ids", SocialManager.instance.ids, "userName", SocialManager.instance.playerName, "country", CountryDetection.instance.countryCode);
			Call("Login", args, reply =>
			{
				profileId = reply.GetString("profileId");
				userName = reply.GetString("userName");
				County = reply.GetString("country");
				// The global settings and strings are replaced outright, not merged, on each
				// login, and every settings value is converted to float.
				Config.globalSettings = new Dictionary<string, float>();
				foreach (var pair in reply.GetChild("globalSettings"))
				{
					Config.globalSettings[pair.Key] = Convert.ToSingle(pair.Value);
				}
				Config.globalStrings = new Dictionary<string, string>();
				foreach (var pair in reply.GetChild("globalStrings"))
				{
					Config.globalStrings[pair.Key] = Convert.ToString(pair.Value);
				}
				Config.rewardDays = RewardDay.CreateFromJson(reply);
				// loggedIn is set and callback runs before userLogged fires, so event handlers see
				// the new session state.
				loggedIn = true;
				callback(true, null, null);
				if (userLogged != null) userLogged();
			}, (networkingError, errorInfo) => callback(false, networkingError, errorInfo));
		}

		public static void Logout()
		{
			// userName and County are kept; only the session id and the local profile are cleared.
			loggedIn = false;
			profileId = null;
			Profile.Get().Clear();
		}

		public static IEnumerator C_CheckInternetConnection(Action<bool> callback)
		{
			// Waits one frame and then reports only the device's reachability, not whether the
			// server answers.
			yield return null;
			callback(Application.internetReachability != NetworkReachability.NotReachable);
		}

		public static IEnumerator C_CheckServerConnection(Action<bool> callback)
		{
			// Uses Post directly instead of Call, so the caller must run it as a coroutine; the
			// reply body is ignored and any transport success counts.
			var www = Post("Ping", new JsonHash());
			yield return www;
			callback(string.IsNullOrEmpty(www.error));
		}

		public static void TestServerGetProfile()
		{
			Call("TestServerGetProfile", new JsonHash(), reply => Debug.Log(reply));
		}

		public static void TestServerGetKnockouts()
		{
			Call("TestServerGetKnockouts", new JsonHash(), reply => Debug.Log(reply));
		}
		#endregion

		#region Rides
		public static void RideStart(string levelName, string opponentId, Action<Score2> callback)
		{
			// The bet is read from Ride.selectedLevel, not looked up from levelName.
			Call("RideStart", Args("level", levelName, "opponentId", opponentId, "bet", Ride.selectedLevel.bet), reply => callback(Item(reply, "score", h => new Score2(h))));
		}

		public static void TrainingRideStart(string levelName, string opponentId, Action<Score2> callback)
		{
			Call("TrainingRideStart", Args("level", levelName, "opponentId", opponentId), reply => callback(Item(reply, "score", h => new Score2(h))));
		}

		public static void RideStartLeaderboard(string levelName, string opponentId, Action<Score2> callback)
		{
			Call("RideStartLeaderboard", Args("level", levelName, "opponentId", opponentId), reply => callback(Item(reply, "score", h => new Score2(h))));
		}

		public static void RideRandomScore(string levelName, bool needCompleteTraining, Action<Score2, Score2> callback)
		{
			Call("RideRandomScore", Args("level", levelName, "needCompleteTraining", needCompleteTraining),
				reply => callback(Item(reply, "score", h => new Score2(h)), Item(reply, "topScore", h => new Score2(h))));
		}

		public static void ReportScore(RideData data, Score opponent, Action<RideResult> callback)
		{
			Call("ReportScore", RideArgs(data), reply => callback(new RideResult(reply)));
		}

		public static void ReportTrainingScore(RideData data, Score opponent, Action<RideResult> callback)
		{
			Call("ReportTrainingScore", RideArgs(data), reply => callback(new RideResult(reply)));
		}

		public static void ReportLeaderboardScore(RideData data, Score opponent, Action<RideResult> callback)
		{
			Call("ReportLeaderboardScore", RideArgs(data), reply => callback(new RideResult(reply)));
		}

		public static void ReportKnockout(RideData data, string knockoutId, Action<Knockout> callback, Action onFail)
		{
			var args = RideArgs(data);
			args.Set("knockoutId", knockoutId);
			// A failure calls onFail instead of callback, so callback only receives parsed
			// replies, where the knockout may still be null.
			Call("ReportKnockout", args, reply => callback(Item(reply, "knockout", h => new Knockout(h))), (error, info) => onFail());
		}

		public static void ContestReport(RideData data, string contestId, Action<int, int, int, float> callback)
		{
			var args = RideArgs(data);
			args.Set("contestId", contestId);
			// bestTime defaults to 0 when the reply omits it.
			Call("ContestReport", args, reply => callback(reply.GetInt("position"), reply.GetInt("prize"), reply.GetInt("prizeFame"), reply.GetSingle("bestTime", 0f)));
		}

		public static void GetScore2(string id, Action<Score2> callback)
		{
			Call("GetScore2", Args("id", id), reply => callback(Item(reply, "score", h => new Score2(h))));
		}

		public static void GetLevelTopScores(string levelName, string filter, Action<IEnumerable<Score>> callback)
		{
			Call("GetLevelTopScores", Args("level", levelName, "filter", filter), reply => callback(Items(reply, "scores", h => new Score(h))));
		}

		public static void FetchScores(string levelName, string[] friendIds, Action<IEnumerable<Score>> callback)
		{
			Call("FetchScores", Args("level", levelName, "ids", friendIds), reply => callback(Items(reply, "scores", h => new Score(h))));
		}

		public static void GetScoresForLevels(string[] ids, Action<IEnumerable<ScoreLite>> callback)
		{
			Call("GetScoresForLevels", Args("ids", ids), reply => callback(Items(reply, "scores", h => new ScoreLite(h))));
		}
		#endregion

		#region Knockouts
		public static void CreateKnockout(int bet, string opponentId, bool friend, bool revenge, string knockoutId, Action<Knockout> callback)
		{
			// Revenge takes precedence: revenge true gives Revenge whatever friend is, friend
			// alone gives Friend, and neither gives Standard. The type is sent as its integer
			// value.
			var type = revenge ? KnockoutType.Revenge : friend ? KnockoutType.Friend : KnockoutType.Standard;
			// On failure the callback gets null, the same as for a reply without a knockout child.
			Call("CreateKnockout", Args("bet", bet, "opponentId", opponentId, "knockoutType", (int)type, "revengeOf", knockoutId), reply => callback(Item(reply, "knockout", h => new Knockout(h))), (error, info) => callback(null));
		}

		public static void StartKnockoutRide(string knockoutId, Action<KnockoutFull> callback)
		{
			Call("StartKnockoutRide", Args("knockoutId", knockoutId), reply => callback(Item(reply, "knockout", h => new KnockoutFull(h))), (error, info) => callback(null));
		}

		public static void GiveUpKnockout(string knockoutId, Action<bool> callback)
		{
			Ask("GiveUpKnockout", Args("knockoutId", knockoutId), callback);
		}

		public static void DeclineRevenge(string knockoutId, Action<bool> callback)
		{
			Ask("DeclineRevenge", Args("knockoutId", knockoutId), callback);
		}

		public static void FetchKnockouts(Action<IEnumerable<Knockout>> callback, bool active = true)
		{
			Call("FetchKnockouts", Args("active", active), reply => callback(Items(reply, "knockouts", h => new Knockout(h))));
		}

		public static void CountKnockout(Action<int> callback, bool fromMenu = false)
		{
			Call("CountKnockout", new JsonHash(), reply => callback(reply.GetInt("count")));
		}

		public static void GetLeaderboardKnockouts(Action<IEnumerable<LeaderboardKnockoutsItem>> callback)
		{
			Call("GetLeaderboardKnockouts", new JsonHash(), reply => callback(Items(reply, "items", h => new LeaderboardKnockoutsItem(h))));
		}
		#endregion

		#region Contests
		public static void GetContests(Action<IEnumerable<Contest>> callback)
		{
			Call("GetContests", new JsonHash(), reply => callback(Items(reply, "contests", h => new Contest(h))));
		}

		public static void GetContestById(string contestId, Action<Contest> callback)
		{
			Call("GetContestById", Args("contestId", contestId), reply => callback(Item(reply, "contest", h => new Contest(h))));
		}

		public static void CountContests(Action<int, Contest> callback)
		{
			Call("CountContests", new JsonHash(), reply => callback(reply.GetInt("count"), Item(reply, "cvc", h => new Contest(h))));
		}

		public static void TakeContest(Contest contest, bool restart, Action<bool> callback, bool forFree)
		{
			Ask("TakeContest", Args("contestId", contest.id, "restart", restart, "forFree", forFree), callback);
		}

		public static void GetContestScores(Contest contest, Action<IEnumerable<ContestScore>> callback)
		{
			// Each parsed score is linked back to the passed contest object.
			Call("GetContestScores", Args("contestId", contest.id), reply => callback(Items(reply, "scores", h => new ContestScore(h) { contest = contest })));
		}

		public static void GetContestCourtriesScores(Contest contest, Action<IEnumerable<ContestScore>, int, int> callback)
		{
			Call("GetContestCourtriesScores", Args("contestId", contest.id),
				reply => callback(Items(reply, "scores", h => new ContestScore(h) { contest = contest }), reply.GetInt("firstTop"), reply.GetInt("secondTop")));
		}

		public static void GetContestScore(Contest contest, ContestScore score, Action<ContestScore2> callback)
		{
			Call("GetContestScore", Args("contestId", contest.id, "id", score.id), reply => callback(Item(reply, "score", h => new ContestScore2(h) { contest = contest })));
		}

		public static void GetRandomContestScore(Contest contest, Action<ContestScore2> callback)
		{
			Call("GetRandomContestScore", Args("contestId", contest.id), reply => callback(Item(reply, "score", h => new ContestScore2(h) { contest = contest })));
		}

		public static void GetWorldCup(Action<WorldCup> callback)
		{
			Call("GetWorldCup", new JsonHash(), reply => callback(Item(reply, "cup", h => new WorldCup(h))));
		}
		#endregion

		#region Players
		public static void GetLeaderboard(string filter, Action<IEnumerable<LeaderboardItem>, long> callback)
		{
			// Fetches friend ids from SocialManager first, and the server call starts only once
			// that callback runs; resetTime defaults to 0.
			SocialManager.GetFriends(friendIds => Call("GetLeaderboard", Args("filter", filter, "ids", friendIds),
				reply => callback(Items(reply, "items", h => new LeaderboardItem(h)), reply.GetLong("resetTime", 0L))));
		}

		public static void GetLeaderboardRanks(Action<int, int, int> callback)
		{
			Call("GetLeaderboardRanks", new JsonHash(), reply => callback(reply.GetInt("global"), reply.GetInt("local"), reply.GetInt("display")));
		}

		public static void GetFriends(string[] friendIds, Action<IEnumerable<LeaderboardItem>> callback)
		{
			Call("GetFriends", Args("ids", friendIds), reply => callback(Items(reply, "items", h => new LeaderboardItem(h))));
		}

		public static void FetchShowcase(string id, Action<ShowcaseInfo> callback)
		{
			Call("FetchShowcase", Args("id", id), reply => callback(Item(reply, "showcase", h => new ShowcaseInfo(h))));
		}

		public static void GetEvents(Action<IList<ServerEvent>> callback)
		{
			Call("GetEvents", new JsonHash(), reply => callback(Items(reply, "events", h => new ServerEvent(h))));
		}

		public static void ProcessEvents(string[] ids, Action<bool> callback)
		{
			// This overload sends shared as false.
			ProcessEvents(ids, false, callback);
		}

		public static void ProcessEvents(string[] ids, bool shared, Action<bool> callback)
		{
			Ask("ProcessEvents", Args("ids", ids, "shared", shared), callback);
		}

		public static void LoginGetBonus(Action<RewardDayInfo> callback)
		{
			// Maps the day number in the reply to a local reward-day definition.
			Call("LoginGetBonus", new JsonHash(), reply => callback(RewardDayInfo.GetRewardDay(reply.GetInt("day"))));
		}

		public static void CompleteTutorial(Action<bool> callback)
		{
			Ask("CompleteTutorial", new JsonHash(), callback);
		}

		public static void ConsumeRelegation(Action<bool> callback)
		{
			Ask("ConsumeRelegation", new JsonHash(), callback);
		}

		public static void ClaimPrize(PackagePrize prize, Action<bool> callback)
		{
			// Sends a null item name when the prize has no item.
			Ask("ClaimPrize", Args("prize", prize.name, "coins", prize.coins, "item", prize.item ? prize.item.name : null), callback);
		}

		public static void IncrementAchievementProgress(AchievementInfo achievement, int increment, Action completed)
		{
			Call("IncrementAchievementProgress", Args("achievement", achievement.name, "increment", increment), reply =>
			{
				// completed runs before the achievementProgressUpdated event, and neither runs if
				// the call fails.
				if (completed != null) completed();
				if (achievementProgressUpdated != null) achievementProgressUpdated();
			});
		}

		public static void FacebookLike(Action<bool> callback)
		{
			Ask("FacebookLike", new JsonHash(), callback);
		}

		public static void FacebookInvite(Action<bool> callback, int count)
		{
			Ask("FacebookInvite", Args("count", count), callback);
		}
		#endregion

		#region Shop
		public static void LevelUnlock(LevelInfo level, bool free, Action completed)
		{
			// A free unlock sends price 0, and completed fires only when the server answers done
			// as true.
			Ask("LevelUnlock", Args("level", level.name, "price", free ? 0 : level.unlockPrice), done =>
			{
				if (done) completed();
			});
		}

		public static void AssetUnlock(LevelInfo level, Action<bool> callback)
		{
			Ask("AssetUnlock", Args("level", level.name, "price", level.unlockPrice), callback);
		}

		public static void AssetsBuy(Asset[] items, Action<bool> callback)
		{
			// Always sends offers as true, whereas BuyPackageForCoins sends it only when not
			// paying full price.
			Ask("AssetsBuy", Args("items", Goods(items), "offers", true), callback);
		}

		public static void BuyPackageForCoins(Asset[] items, bool fullPrice, Action<bool> callback)
		{
			Ask("BuyPackageForCoins", Args("items", Goods(items), "offers", !fullPrice), callback);
		}

		public static void PullSpecialOffers(Action completed)
		{
			Call("PullSpecialOffers", new JsonHash(), reply =>
			{
				// All three offer maps are cleared before refilling, so offers missing from the
				// reply disappear; this happens only on a successful reply.
				foreach (var shop in new[] { Shop.specialOffers, ShopHalloween.specialOffers, ShopXmas2016.specialOffers })
				{
					shop.Clear();
				}
				foreach (var hash in reply.GetEnum<JsonHash>("offers"))
				{
					// Offers for shop "halloween" or "xmas" go to those seasonal maps, and any
					// other value, including none, goes to the main shop.
					var shop = hash.GetString("shop") == "halloween" ? ShopHalloween.specialOffers : hash.GetString("shop") == "xmas" ? ShopXmas2016.specialOffers : Shop.specialOffers;
					var offer = new SpecialOffer(hash);
					// Package offers are rebuilt from the same hash as SpecialOfferPackage. If an
					// id repeats, the later offer overwrites the earlier one in its map.
					if (offer.type == SoType.Package) offer = new SpecialOfferPackage(hash);
					shop[offer.id] = offer;
				}
				if (completed != null) completed();
			});
		}

		public static void UpdateSpecialOfferStats()
		{
			// Reports only the bought offers from the main shop list, and the reply is ignored.
			var bought = new List<string>();
			foreach (var offer in Shop.specialOffersList)
			{
				if (offer.isBought) bought.Add(offer.id);
			}
			Call("UpdateSpecialOfferStats", Args("bought", bought), null);
		}

		public static void UpdateCustomization(Asset info, ICoding descriptor, Action<bool> callback)
		{
			// Any asset that is not a MotoInfo is sent under the character key.
			Ask("UpdateCustomization", Args("key", info is MotoInfo ? "moto" : "character", "name", info.name, "descriptor", descriptor), callback);
		}

		public static void RegisterPurchase(BillingAndroid.GooglePurchaseForValidate purchase, Action<bool> callback, Action onFail)
		{
			// Unlike Ask, failures go to onFail, so callback(false) means the server answered
			// without confirming.
			Call("RegisterPurchase", Args("productId", purchase.productId, "receipt", purchase.receipt, "signature", purchase.signature),
				reply => callback(reply.GetBool("done", false)), (error, info) => onFail?.Invoke());
		}

		public static void RegisterSubscription(string productId, string token, Action<bool> callback, Action onFail)
		{
			Call("RegisterSubscription", Args("productId", productId, "token", token), reply => callback(reply.GetBool("done", false)), (error, info) => onFail?.Invoke());
		}
		#endregion

		#region Ads
		public static void GetAdvertisementSettings(Action<IList<AdvertisementSettings>> callback)
		{
			Call("GetAdvertisementSettings", new JsonHash(), reply => callback(Items(reply, "settings", h => new AdvertisementSettings(h))));
		}

		public static void CheckIfVideoAdAvailable(Action<bool> callback)
		{
			Ask("CheckIfVideoAdAvailable", new JsonHash(), callback);
		}

		public static void GetRewardForVideoAd(Action<bool> callback)
		{
			Ask("GetRewardForVideoAd", new JsonHash(), callback);
		}

		public static void GetUnlimitedRewardForVideoAd(Action<bool> callback, string levelName)
		{
			Ask("GetUnlimitedRewardForVideoAd", Args("level", levelName), callback);
		}
		#endregion
	}
}
