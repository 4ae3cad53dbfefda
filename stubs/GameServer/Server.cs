// Stands in for the game's remote game server (JSON over HTTP POST, one command per path): one profile per player in memory, each answer worked out from the request and what was stored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServerStandIn
{
	public enum EventType
	{
		Message, Present, Challenge, DuelReward, DuelLose, ContestReward, TournamentReward, SinglePlayerReward, KnockoutReward, KnockoutLose,
		KnockoutMiss, KnockoutFail, KnockoutRevenge, KnockoutRevengeDecline, KnockoutRevengeCanceled, SeasonReward, CupReward, AchievementReward, CvcLost, InfoLink
	}

	public class Server
	{
		class Refusal : Exception
		{
			public readonly int code;
			public Refusal(int code, string message) : base(message) { this.code = code; }
		}

		class Player
		{
			public string id, device;
			public JsonObject profile, ride;
			public JsonArray ids = new JsonArray(), events = new JsonArray();
			public int videoAds;
		}

		const double TurnMs = 24 * 3600 * 1000;
		const int SaleAll = 7;
		readonly JsonObject _data;
		readonly HttpListener _listener = new HttpListener();
		readonly List<Player> _players = new List<Player>();
		readonly List<JsonObject> _scores = new List<JsonObject>();
		readonly List<JsonObject> _knockouts = new List<JsonObject>();
		readonly JsonArray _contests, _offers;
		readonly Random _random = new Random();
		JsonObject _changes;
		Player _asking;
		int _lastId;

		public Server(string dataJson)
		{
			_data = JsonNode.Parse(dataJson).AsObject();
			_contests = (_data["contests"] as JsonArray) ?? new JsonArray();
			_offers = (_data["specialOffers"] as JsonArray) ?? new JsonArray();
			foreach (JsonObject c in _contests)
			{
				c["end"] = Now + Num(c["remain"]);
				c["scores"] = new JsonArray();
			}
			foreach (JsonObject so in _offers) so["end"] = Now + Num(so["remain"]) * 1000;
			if (_data["worldCup"] is JsonObject cup) cup["end"] = Now + Num(cup["remainMsec"]);
			foreach (JsonObject r in _data["riders"] as JsonArray ?? new JsonArray())
			{
				var p = Join(Str(r["deviceId"]), Str(r["userName"]), Str(r["country"]));
				foreach (JsonObject s in r["scores"] as JsonArray ?? new JsonArray())
					if (s["contest"] == null) _scores.Add(Score(p, s));
					else _contests.OfType<JsonObject>().First(c => Str(c["_id"]) == Str(s["contest"]))["scores"].AsArray().Add(Score(p, s));
			}
		}

		public static Server FromFile(string path) { return new Server(File.ReadAllText(path)); }

		public void Start(int port)
		{
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.Start();
			Task.Run(Listen);
		}

		public void Stop() { _listener.Close(); }

		async Task Listen()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await _listener.GetContextAsync(); }
				catch (Exception) { return; }
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				string reply;
				lock (this) reply = Answer(context.Request.Url.AbsolutePath.Trim('/'), body).ToJsonString();
				var bytes = Encoding.UTF8.GetBytes(reply);
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		JsonObject Answer(string command, string body)
		{
			_changes = new JsonObject();
			try
			{
				var q = string.IsNullOrEmpty(body) ? new JsonObject() : JsonNode.Parse(body).AsObject();
				var p = _asking = _players.FirstOrDefault(x => x.id == Str(q["profileId"]));
				if (p == null && command != "Login" && command != "Ping") throw new Refusal(102, "Not logged in");
				var reply = Handle(command, q, p) ?? new JsonObject();
				reply["profile"] = _changes;
				return reply;
			}
			catch (Refusal r)
			{
				return new JsonObject { ["error"] = new JsonObject { ["code"] = r.code, ["message"] = r.Message } };
			}
		}

		JsonObject Handle(string command, JsonObject q, Player p)
		{
			switch (command)
			{
				case "Ping": return null;
				case "Login": return Login(q);
				case "RideStart": return RideStart(p, q, "duel", Num(q["bet"]));
				case "TrainingRideStart": return RideStart(p, q, "training", 0);
				case "RideStartLeaderboard": Pay(p, Num(_data["globalSettings"]?["lbRidePrice"]), 0); return RideStart(p, q, "leaderboard", 0);
				case "RideRandomScore": return RideRandomScore(p, q);
				case "ReportScore": case "ReportTrainingScore": case "ReportLeaderboardScore": return Report(p, q);
				case "GetLevelTopScores": return Ranked(p, Str(q["level"]), s => true);
				case "FetchScores": return Ranked(p, Str(q["level"]), s => Shares(s["ids"], q["ids"]));
				case "GetScoresForLevels": return new JsonObject { ["scores"] = Copy(_scores.Where(s => Shares(s["ids"], q["ids"]))) };
				case "GetScore2": return new JsonObject { ["score"] = _scores.FirstOrDefault(s => Str(s["_id"]) == Str(q["id"]))?.DeepClone() };
				case "GetFriends": return new JsonObject { ["items"] = Board(x => Shares(x.ids, q["ids"]), "moneyEarned") };
				case "GetLeaderboard": return Leaderboard(p, q);
				case "GetLeaderboardRanks": return Ranks(p);
				case "GetLeaderboardKnockouts": return new JsonObject { ["items"] = Board(x => true, "rating") };
				case "FetchShowcase": return Showcase(q);
				case "CreateKnockout": return CreateKnockout(p, q);
				case "StartKnockoutRide": return StartKnockoutRide(p, q);
				case "ReportKnockout": return ReportKnockout(p, q);
				case "GiveUpKnockout": return GiveUpKnockout(p, q);
				case "DeclineRevenge": return DeclineRevenge(p, q);
				case "FetchKnockouts": return FetchKnockouts(p, q);
				case "CountKnockout": return new JsonObject { ["count"] = Mine(p).Count(k => MyTurn(k, p)) };
				case "GetContests": return new JsonObject { ["contests"] = new JsonArray(Live().Select(c => ContestReply(c, p)).ToArray()) };
				case "GetContestById": return new JsonObject { ["contest"] = ContestReply(Contest(q), p) };
				case "CountContests": return CountContests(p);
				case "TakeContest": return TakeContest(p, q);
				case "ContestReport": return ContestReport(p, q);
				case "GetContestScores": case "GetContestCourtriesScores": return ContestScores(p, q);
				case "GetContestScore": return new JsonObject { ["score"] = ContestScoresOf(Contest(q)).FirstOrDefault(s => Str(s["_id"]) == Str(q["id"]))?.DeepClone() };
				case "GetRandomContestScore": return new JsonObject { ["score"] = Pick(ContestScoresOf(Contest(q)).Where(s => Str(s["profileId"]) != p.id))?.DeepClone() };
				case "GetWorldCup": return WorldCup();
				case "GetEvents": return new JsonObject { ["events"] = p.events.DeepClone() };
				case "ProcessEvents": return ProcessEvents(p, q);
				case "LoginGetBonus": return LoginGetBonus(p);
				case "CompleteTutorial": return Once(p, "tutorialComplete", Num(_data["tutorialCoins"]));
				case "FacebookLike": return Once(p, "facebookLike", Num(_data["facebookLikeCoins"]));
				case "FacebookInvite": Add(p, "facebookInvite", Num(q["count"])); return Done(true);
				case "ConsumeRelegation": Set(p, "relegation", false); return Done(true);
				case "ClaimPrize": return ClaimPrize(p, q);
				case "LevelUnlock": case "AssetUnlock": Pay(p, Num(q["price"]), 0); Set(p, Str(q["level"]) + "@unlocked", true); return Done(true);
				case "AssetsBuy": case "BuyPackageForCoins": return Buy(p, q, command == "BuyPackageForCoins");
				case "UpdateCustomization": Set(p, Str(q["key"]), Str(q["name"])); Set(p, Str(q["name"]) + "@descriptor", q["descriptor"]?.DeepClone()); return Done(true);
				case "IncrementAchievementProgress": Add(p, Str(q["achievement"]) + "@progress", Num(q["increment"])); return Done(true);
				case "CheckIfVideoAdAvailable": return Done(p.videoAds < Num(_data["videoAdsPerDay"]));
				case "GetRewardForVideoAd": return VideoReward(p);
				case "GetUnlimitedRewardForVideoAd": Set(p, Str(q["level"]) + "@unlocked", true); return Done(true);
				case "GetAdvertisementSettings": return Advertisement(p);
				case "RegisterPurchase": return RegisterPurchase(p, q);
				case "RegisterSubscription": Set(p, "subscription", !string.IsNullOrEmpty(Str(q["token"]))); return Done(Bool(p.profile["subscription"]));
				case "PullSpecialOffers": return new JsonObject { ["offers"] = Copy(Offers(p)) };
				case "UpdateSpecialOfferStats": foreach (var id in Names(q["bought"])) Set(p, id + "@soBought", true); return null;
				case "TestServerGetProfile": return new JsonObject { ["profile"] = p.profile.DeepClone() };
				case "TestServerGetKnockouts": return FetchKnockouts(p, new JsonObject());
			}
			throw new Refusal(404, "Unknown command " + command);
		}

		#region Players
		JsonObject Login(JsonObject q)
		{
			string device = Str(q["deviceId"]);
			var p = _players.FirstOrDefault(x => x.device == device) ?? Join(device, Str(q["userName"]), Str(q["country"]));
			p.ids = new JsonArray(new JsonNode[] { device }.Concat((q["ids"] as JsonArray ?? new JsonArray()).Select(i => i?.DeepClone())).ToArray());
			int today = (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays;
			int last = (int)Num(p.profile["lastLoginDay"]);
			if (last != today)
			{
				p.profile["loginDayNumber"] = last == today - 1 ? Num(p.profile["loginDayNumber"]) + 1 : 1;
				p.profile["loginBonus"] = 1;
				p.profile["lastLoginDay"] = today;
				p.videoAds = 0;
			}
			_asking = p;
			League(p, 0);
			foreach (var id in p.ids.Select(Str).Where(i => i != null && i != device))
			{
				string key = id.StartsWith("fb:") ? "facebookLogin" : id.StartsWith("tw:") ? "twitterLogin" : "googleLogin";
				Once(p, key, Num(_data["globalSettings"]?[key]));
			}
			_changes = p.profile.DeepClone().AsObject();
			return new JsonObject
			{
				["profileId"] = p.id, ["userName"] = p.profile["userName"]?.DeepClone(), ["country"] = p.profile["country"]?.DeepClone(),
				["globalSettings"] = _data["globalSettings"]?.DeepClone() ?? new JsonObject(), ["globalStrings"] = _data["globalStrings"]?.DeepClone() ?? new JsonObject(), ["dailyBonus"] = _data["dailyBonus"]?.DeepClone()
			};
		}

		Player Join(string device, string name, string country)
		{
			var p = new Player { id = "p" + ++_lastId, device = device, profile = (_data["player"]?.DeepClone() as JsonObject) ?? new JsonObject(), events = _data["events"]?.DeepClone() as JsonArray ?? new JsonArray() };
			p.ids.Add(device);
			p.profile["userName"] = name ?? "Rider" + _lastId;
			p.profile["country"] = country ?? "xx";
			_players.Add(p);
			return p;
		}

		JsonObject LoginGetBonus(Player p)
		{
			if (Num(p.profile["loginBonus"]) <= 0) throw new Refusal(301, "Bonus already taken");
			int day = (int)Num(p.profile["loginDayNumber"]);
			var table = _data["dailyBonus"] as JsonArray ?? new JsonArray();
			Add(p, "coins", table.Count == 0 ? 0 : Num(table[Math.Min(day, table.Count) - 1]));
			Set(p, "loginBonus", 0);
			return new JsonObject { ["day"] = day };
		}

		void League(Player p, double change)
		{
			Add(p, "rating", change);
			var lines = (_data["leagues"] as JsonArray ?? new JsonArray()).Select(Num).ToList();
			if (p == null || lines.Count == 0) return;
			int league = Math.Max(0, lines.Count(line => Num(p.profile["rating"]) >= line) - 1);
			if (league < Num(p.profile["league"])) Set(p, "relegation", true);
			if (league != Num(p.profile["league"])) Set(p, "league", league);
		}

		JsonObject Once(Player p, string key, double coins)
		{
			if (Num(p.profile[key]) > 0 || Bool(p.profile[key])) return Done(false);
			Set(p, key, 1);
			Add(p, "coins", coins);
			return Done(true);
		}

		JsonObject VideoReward(Player p)
		{
			if (p.videoAds >= Num(_data["videoAdsPerDay"])) return Done(false);
			p.videoAds++;
			Add(p, "coins", Num(_data["videoReward"]));
			return Done(true);
		}

		// An item takes the first live offer of the game's own shop that holds it or sells everything, as Shop.GetSpecialOffer picks it; a seasonal shop's offer goes first in a package bought for coins.
		JsonObject Buy(Player p, JsonObject q, bool package)
		{
			var items = (q["items"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
			var offers = Bool(q["offers"]) ? Offers(p).Where(o => Num(o["remain"]) > 0 && !Bool(o["bought"])).ToList() : new List<JsonObject>();
			Func<JsonObject, bool> saleAll = o => Num(o["type"]) == SaleAll || Str(o["type"]) == "SaleAll";
			Func<string, JsonObject> offerOf = name => offers.FirstOrDefault(o => package && o["shop"] != null && Names(o["items"]).Contains(name))
				?? offers.FirstOrDefault(o => o["shop"] == null && (saleAll(o) || Names(o["items"]).Contains(name)));
			var priced = items.Select(i => (item: i, offer: offerOf(Str(i["name"])))).ToList();
			var used = priced.Select(x => x.offer).Where(o => o != null && !saleAll(o)).Distinct().ToList();
			var rest = priced.Where(x => x.offer == null || saleAll(x.offer));
			Pay(p, used.Sum(o => Num(o["newPrice"])) + rest.Sum(x => Math.Floor((x.offer == null ? 1 : (100 - Num(x.offer["newPrice"])) * 0.01) * Num(x.item["price"]))), items.Sum(i => Num(i["fame"])));
			foreach (var o in used) Set(p, Str(o["_id"]) + "@soBought", true);
			foreach (var item in items) Set(p, Str(item["name"]) + "@bought", true);
			return Done(true);
		}

		void Pay(Player p, double coins, double fame)
		{
			if (Num(p.profile["coins"]) < coins || Num(p.profile["fame"]) < fame) throw new Refusal(201, "Not enough coins");
			Add(p, "coins", -coins);
			Add(p, "fame", -fame);
		}

		JsonObject ClaimPrize(Player p, JsonObject q)
		{
			string key = Str(q["prize"]) + "@completed";
			if (Bool(p.profile[key])) return Done(false);
			Set(p, key, true);
			Add(p, "coins", Num(q["coins"]));
			if (q["item"] != null) Set(p, Str(q["item"]) + "@bought", true);
			return Done(true);
		}

		JsonObject RegisterPurchase(Player p, JsonObject q)
		{
			bool verified = !string.IsNullOrEmpty(Str(q["receipt"])) && !string.IsNullOrEmpty(Str(q["signature"]));
			if (verified && _data["products"]?[Str(q["productId"]) ?? ""] is JsonObject product)
				foreach (var change in product)
					if (change.Value is JsonValue v && v.TryGetValue(out bool b)) Set(p, change.Key, b);
					else Add(p, change.Key, Num(change.Value));
			return Done(verified);
		}

		IEnumerable<JsonObject> Offers(Player p)
		{
			return _offers.OfType<JsonObject>().Select(o =>
			{
				var so = o.DeepClone().AsObject();
				so["bought"] = Bool(p.profile[Str(o["_id"]) + "@soBought"]);
				so["remain"] = (Num(o["end"]) - Now) / 1000;
				return so;
			});
		}

		JsonObject Advertisement(Player p)
		{
			var all = (_data["advertisement"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
			var mine = all.Where(a => Str(a["country"]) == Str(p.profile["country"]) || a["country"] == null);
			return new JsonObject { ["settings"] = Copy(mine.OrderBy(a => a["country"] == null)) };
		}

		JsonObject Showcase(JsonObject q)
		{
			var x = _players.FirstOrDefault(o => o.id == Str(q["id"]));
			if (x == null) throw new Refusal(404, "No such player");
			var info = x.profile.DeepClone().AsObject();
			info["_id"] = x.id;
			info["ids"] = x.ids.DeepClone();
			info["leaguePos"] = _players.Where(o => Num(o.profile["league"]) == Num(x.profile["league"])).OrderByDescending(o => Num(o.profile["rating"])).ToList().IndexOf(x);
			return new JsonObject { ["showcase"] = info };
		}

		JsonObject Leaderboard(Player p, JsonObject q)
		{
			var now = DateTime.UtcNow;
			var reset = now.Date.AddDays(7 - ((int)now.DayOfWeek + 6) % 7);
			string country = Str(p.profile["country"]);
			Func<Player, bool> filter = x => true;
			if (Str(q["filter"]) == "local") filter = x => Str(x.profile["country"]) == country;
			else if (Str(q["filter"]) == "friends") filter = x => x == p || Shares(x.ids, q["ids"]);
			return new JsonObject { ["items"] = Board(filter, "moneyEarned"), ["resetTime"] = (long)(reset - now).TotalMilliseconds };
		}

		JsonObject Ranks(Player p)
		{
			var global = _players.OrderByDescending(x => Num(x.profile["moneyEarned"])).ToList();
			var local = global.Where(x => Str(x.profile["country"]) == Str(p.profile["country"])).ToList();
			return new JsonObject { ["global"] = global.IndexOf(p) + 1, ["local"] = local.IndexOf(p) + 1, ["display"] = 100 };
		}

		JsonArray Board(Func<Player, bool> filter, string order)
		{
			int position = 0;
			return new JsonArray(_players.Where(filter).OrderByDescending(x => Num(x.profile[order])).Select(x =>
			{
				var item = new JsonObject { ["position"] = ++position, ["_id"] = x.id, ["ids"] = x.ids.DeepClone() };
				foreach (var key in new[] { "userName", "country", "points", "victories", "elo", "moneyEarned", "rating", "division", "league" })
					item[key] = x.profile[key]?.DeepClone();
				return (JsonNode)item;
			}).ToArray());
		}

		JsonObject ProcessEvents(Player p, JsonObject q)
		{
			var ids = Names(q["ids"]);
			double factor = Bool(q["shared"]) ? Math.Max(1, Num(_data["globalSettings"]?["shareMultiplier"])) : 1;
			foreach (var e in p.events.OfType<JsonObject>().Where(e => ids.Contains(Str(e["_id"]))).ToList())
			{
				Add(p, "coins", Num(e["reward"]) * factor);
				Add(p, "fame", Num(e["fame"]));
				p.events.Remove(e);
			}
			return Done(true);
		}

		void Event(Player to, EventType type, double reward, Player sender, string level, JsonObject context)
		{
			if (to == null) return;
			to.events.Add(new JsonObject
			{
				["_id"] = "e" + ++_lastId, ["profileId"] = to.id, ["type"] = (int)type, ["reward"] = reward, ["level"] = level, ["createdAt"] = Now,
				["senderId"] = sender?.id, ["senderName"] = sender?.profile["userName"]?.DeepClone(), ["senderIds"] = sender?.ids.DeepClone(),
				["contextId"] = context?["_id"]?.DeepClone(), ["contextObject"] = context?.DeepClone(), ["bet"] = context?["bet"]?.DeepClone()
			});
		}
		#endregion

		#region Rides
		JsonObject RideStart(Player p, JsonObject q, string kind, double bet)
		{
			string level = Str(q["level"]);
			var score = Best(Str(q["opponentId"]), level) ?? Pick(_scores.Where(s => Str(s["level"]) == level && Str(s["profileId"]) != p.id));
			if (score == null) return new JsonObject();
			Pay(p, bet, 0);
			p.ride = new JsonObject { ["kind"] = kind, ["level"] = level, ["bet"] = bet, ["opponentId"] = score["profileId"]?.DeepClone(), ["opponentTime"] = score["time"]?.DeepClone() };
			var reply = score.DeepClone().AsObject();
			reply["bet"] = bet;
			return new JsonObject { ["score"] = reply };
		}

		JsonObject RideRandomScore(Player p, JsonObject q)
		{
			string level = Str(q["level"]);
			var all = _scores.Where(s => Str(s["level"]) == level).OrderBy(s => Num(s["time"]));
			var score = Bool(q["needCompleteTraining"]) ? null : Pick(all.Where(s => Str(s["profileId"]) != p.id));
			return new JsonObject { ["score"] = score?.DeepClone(), ["topScore"] = all.FirstOrDefault()?.DeepClone() };
		}

		JsonObject Report(Player p, JsonObject q)
		{
			string level = Str(q["level"]);
			double time = Num(q["time"]);
			int positionOld = Position(p, level);
			var reply = new JsonObject { ["eloOld"] = Num(p.profile["elo"]), ["myPosOld"] = positionOld };
			Add(p, "levelsReported", 1);
			int coinsForTasks = 0;
			foreach (JsonObject task in q["tasks"] as JsonArray ?? new JsonArray())
			{
				string key = Str(task["name"]) + "@completed";
				if (Bool(p.profile[key])) continue;
				Set(p, key, true);
				coinsForTasks += (int)Num(task["prize"]);
			}
			Add(p, "coins", coinsForTasks);
			reply["coinsForTasks"] = coinsForTasks;
			var levelTasks = Names(q["levelTasks"]);
			if (levelTasks.Count > 0 && levelTasks.All(t => Bool(p.profile[t + "@completed"])) && !Bool(p.profile[level + "@cup"]))
			{
				Set(p, level + "@cup", true);
				Add(p, "levelCups", 1);
			}
			var best = Best(p.id, level);
			if (time > 0 && (best == null || time < Num(best["time"])))
			{
				if (best != null) _scores.Remove(best);
				best = Score(p, q);
				_scores.Add(best);
				Set(p, level + "@time", time);
			}
			var ride = p.ride;
			p.ride = null;
			if (ride != null && Str(ride["level"]) == level)
			{
				double opponentTime = Num(ride["opponentTime"]), bet = Num(ride["bet"]);
				var opponent = _players.FirstOrDefault(x => x.id == Str(ride["opponentId"]));
				reply["opponentTime"] = opponentTime;
				reply["opponentPos"] = opponent == null ? 0 : Position(opponent, level);
				if (Str(ride["kind"]) == "duel")
				{
					bool won = time > 0 && time < opponentTime;
					Elo(won ? p : opponent, won ? opponent : p);
					if (won)
					{
						reply["coinsForDuel"] = bet * 2;
						Add(p, "coins", bet * 2);
						Add(p, "moneyEarned", bet);
						Add(p, "victories", 1);
						Event(opponent, EventType.DuelLose, 0, p, level, null);
					}
					else Event(opponent, EventType.DuelReward, bet * 2, p, level, null);
				}
			}
			reply["bestTime"] = best == null ? 0 : Num(best["time"]);
			reply["eloNew"] = Num(p.profile["elo"]);
			reply["myPos"] = Position(p, level);
			return reply;
		}

		void Elo(Player winner, Player loser)
		{
			if (winner == null || loser == null) return;
			double expected = 1 / (1 + Math.Pow(10, (Num(loser.profile["elo"]) - Num(winner.profile["elo"])) / 400));
			int change = (int)Math.Round(32 * (1 - expected));
			Add(winner, "elo", change);
			Add(loser, "elo", -change);
		}

		JsonObject Score(Player p, JsonObject q)
		{
			var s = new JsonObject { ["_id"] = "s" + ++_lastId, ["profileId"] = p.id, ["ids"] = p.ids.DeepClone(), ["level"] = q["level"]?.DeepClone(), ["time"] = q["time"]?.DeepClone() };
			foreach (var key in new[] { "userName", "country", "elo", "league" }) s[key] = p.profile[key]?.DeepClone();
			foreach (var key in new[] { "bikePower", "bikeSpeed", "bikeJump", "moto", "character", "record" }) s[key] = q[key]?.DeepClone();
			return s;
		}

		JsonObject Best(string profileId, string level)
		{
			return _scores.FirstOrDefault(s => Str(s["profileId"]) == profileId && Str(s["level"]) == level);
		}

		int Position(Player p, string level)
		{
			var best = Best(p.id, level);
			return best == null ? -1 : _scores.Count(s => Str(s["level"]) == level && Num(s["time"]) < Num(best["time"]));
		}

		JsonObject Ranked(Player p, string level, Func<JsonObject, bool> filter)
		{
			int position = 0;
			return new JsonObject { ["scores"] = new JsonArray(_scores.Where(s => Str(s["level"]) == level && filter(s)).OrderBy(s => Num(s["time"])).Select(s =>
			{
				var copy = s.DeepClone().AsObject();
				copy.Remove("record");
				copy["position"] = position++;
				return (JsonNode)copy;
			}).ToArray()) };
		}
		#endregion

		#region Knockouts
		JsonObject CreateKnockout(Player p, JsonObject q)
		{
			var original = _knockouts.FirstOrDefault(k => Str(k["_id"]) == Str(q["revengeOf"]));
			var opponent = _players.FirstOrDefault(x => x.id == Str(q["opponentId"])) ?? Pick(_players.Where(x => x != p && _scores.Any(s => Str(s["profileId"]) == x.id)));
			if (opponent == null) throw new Refusal(401, "No opponent");
			string level = original != null ? Str(original["level"]) : Str(Pick(_scores.Where(s => Str(s["profileId"]) == opponent.id))?["level"]) ?? Str(Pick(_scores)?["level"]);
			if (level == null) throw new Refusal(402, "No level");
			double bet = Num(q["bet"]);
			Pay(p, bet, 0);
			if (original != null) original["revengeDone"] = true;
			var k = new JsonObject
			{
				["_id"] = "k" + ++_lastId, ["player"] = p.id, ["opponent"] = opponent.id, ["level"] = level, ["bet"] = bet, ["fund"] = Math.Round(bet * 2 * 0.85),
				["knockoutType"] = q["knockoutType"]?.DeepClone(), ["status"] = 0, ["raceResults"] = new JsonArray(), ["deadline"] = Now + TurnMs, ["ghosts"] = new JsonObject()
			};
			_knockouts.Add(k);
			if (original != null) Event(opponent, EventType.KnockoutRevenge, 0, p, level, Reply(k, opponent, false));
			return new JsonObject { ["knockout"] = Reply(k, p, false) };
		}

		JsonObject StartKnockoutRide(Player p, JsonObject q)
		{
			var k = Knockout(p, q);
			if (k == null || !MyTurn(k, p) || Num(k["deadline"]) < Now) return new JsonObject();
			if (Str(k["opponent"]) == p.id && Results(k).Count == 1) Pay(p, Num(k["bet"]), 0);
			return new JsonObject { ["knockout"] = Reply(k, p, true) };
		}

		JsonObject ReportKnockout(Player p, JsonObject q)
		{
			var k = Knockout(p, q);
			if (k == null || !MyTurn(k, p) || Num(k["deadline"]) < Now) throw new Refusal(403, "Knockout expired");
			var results = Results(k);
			results.Add(Num(q["time"]));
			string side = Str(k["player"]) == p.id ? "player" : "opponent";
			k["ghosts"][side] = new JsonObject { ["record"] = q["record"]?.DeepClone(), ["moto"] = q["moto"]?.DeepClone(), ["character"] = q["character"]?.DeepClone() };
			k[side + "BestTime"] = results.Where((t, i) => i % 2 == (side == "player" ? 0 : 1)).Select(t => Num(t)).Min();
			k["deadline"] = Now + TurnMs;
			k["updatedAt"] = Now;
			if (results.Count == 6)
			{
				double mine = results.Where((t, i) => i % 2 == 0).Sum(t => Num(t)), theirs = results.Where((t, i) => i % 2 == 1).Sum(t => Num(t));
				Finish(k, mine <= theirs ? Str(k["player"]) : Str(k["opponent"]));
			}
			return new JsonObject { ["knockout"] = Reply(k, p, false) };
		}

		JsonObject GiveUpKnockout(Player p, JsonObject q)
		{
			var k = Knockout(p, q);
			if (k == null || Num(k["status"]) == 2) return Done(false);
			Finish(k, Str(k["player"]) == p.id ? Str(k["opponent"]) : Str(k["player"]));
			return Done(true);
		}

		JsonObject DeclineRevenge(Player p, JsonObject q)
		{
			var k = Knockout(p, q);
			if (k == null || Num(k["status"]) == 2) return Done(false);
			k["status"] = 2;
			var creator = _players.FirstOrDefault(x => x.id == Str(k["player"]));
			Event(creator, EventType.KnockoutRevengeDecline, Num(k["bet"]), p, Str(k["level"]), Reply(k, creator, false));
			return Done(true);
		}

		void Finish(JsonObject k, string winnerId)
		{
			k["status"] = 2;
			k["winner"] = winnerId;
			var winner = _players.FirstOrDefault(x => x.id == winnerId);
			var loser = _players.FirstOrDefault(x => x.id != winnerId && (x.id == Str(k["player"]) || x.id == Str(k["opponent"])));
			double reward = Num(k["fund"]);
			Add(winner, "moneyEarned", Num(k["bet"]));
			League(winner, 10);
			League(loser, -10);
			Event(winner, EventType.KnockoutReward, reward, loser, Str(k["level"]), Reply(k, winner, false));
			Event(loser, EventType.KnockoutLose, 0, winner, Str(k["level"]), Reply(k, loser, false));
		}

		JsonObject FetchKnockouts(Player p, JsonObject q)
		{
			bool active = q["active"] == null || Bool(q["active"]);
			return new JsonObject { ["knockouts"] = new JsonArray(Mine(p).Where(k => !active || Num(k["status"]) != 2).Select(k => (JsonNode)Reply(k, p, false)).ToArray()) };
		}

		IEnumerable<JsonObject> Mine(Player p)
		{
			return _knockouts.Where(k => Str(k["player"]) == p.id || Str(k["opponent"]) == p.id);
		}

		JsonObject Knockout(Player p, JsonObject q)
		{
			return Mine(p).FirstOrDefault(k => Str(k["_id"]) == Str(q["knockoutId"]));
		}

		static JsonArray Results(JsonObject k) { return k["raceResults"].AsArray(); }

		static bool MyTurn(JsonObject k, Player p)
		{
			return Num(k["status"]) != 2 && Results(k).Count < 6 && (Results(k).Count % 2 == 0) == (Str(k["player"]) == p.id);
		}

		JsonObject Reply(JsonObject k, Player to, bool withGhost)
		{
			var reply = k.DeepClone().AsObject();
			reply.Remove("ghosts");
			reply["remain"] = Num(k["deadline"]) - Now + 600000;
			foreach (var side in new[] { "player", "opponent" })
			{
				var x = _players.FirstOrDefault(o => o.id == Str(k[side]));
				reply[side + "Name"] = x?.profile["userName"]?.DeepClone();
				reply[side + "Country"] = x?.profile["country"]?.DeepClone();
				reply[side + "Ids"] = x?.ids.DeepClone();
				reply[side + "Elo"] = x?.profile["elo"]?.DeepClone();
				reply[side + "Moto"] = x?.profile["moto"]?.DeepClone();
			}
			if (withGhost && k["ghosts"][Str(k["player"]) == to?.id ? "opponent" : "player"] is JsonObject ghost)
				foreach (var pair in ghost) reply[pair.Key] = pair.Value?.DeepClone();
			return reply;
		}
		#endregion

		#region Contests
		IEnumerable<JsonObject> Live() { return _contests.OfType<JsonObject>().Where(c => Num(c["end"]) > Now); }

		JsonObject Contest(JsonObject q)
		{
			return _contests.OfType<JsonObject>().FirstOrDefault(c => Str(c["_id"]) == Str(q["contestId"])) ?? throw new Refusal(404, "No such contest");
		}

		List<JsonObject> ContestScoresOf(JsonObject c)
		{
			return c["scores"].AsArray().OfType<JsonObject>().OrderBy(s => Num(s["time"])).ToList();
		}

		JsonObject ContestReply(JsonObject c, Player p)
		{
			var reply = c.DeepClone().AsObject();
			var scores = ContestScoresOf(c);
			int mine = scores.FindIndex(s => Str(s["profileId"]) == p.id);
			reply.Remove("scores");
			reply["remain"] = Num(c["end"]) - Now;
			reply["playersCount"] = scores.Count;
			reply["myPosition"] = mine;
			reply["myPrize"] = mine < 0 ? -1 : Prize(c, "prizes", mine);
			reply["myPrizeFame"] = mine < 0 ? -1 : Prize(c, "prizesFame", mine);
			reply["firstPrize"] = Prize(c, "prizes", 0);
			reply["firstPrizeFame"] = Prize(c, "prizesFame", 0);
			return reply;
		}

		static double Prize(JsonObject c, string key, int position)
		{
			var prizes = c[key] as JsonArray;
			return prizes != null && position >= 0 && position < prizes.Count ? Num(prizes[position]) : 0;
		}

		JsonObject CountContests(Player p)
		{
			var live = Live().ToList();
			var cvc = live.FirstOrDefault(c => c["countries"] is JsonArray a && a.Count >= 2);
			return new JsonObject { ["count"] = live.Count(c => !ContestScoresOf(c).Any(s => Str(s["profileId"]) == p.id)), ["cvc"] = cvc == null ? null : ContestReply(cvc, p) };
		}

		JsonObject TakeContest(Player p, JsonObject q)
		{
			var c = Contest(q);
			if (Num(c["end"]) < Now) return Done(false);
			bool entered = ContestScoresOf(c).Any(s => Str(s["profileId"]) == p.id) || Bool(p.profile[Str(c["_id"]) + "@entered"]);
			double price = Bool(q["forFree"]) ? 0 : entered && Num(c["secondBet"]) > 0 ? Num(c["secondBet"]) : Num(c["bet"]);
			if (Num(p.profile["coins"]) < price) return Done(false);
			Pay(p, price, 0);
			Set(p, Str(c["_id"]) + "@entered", true);
			return Done(true);
		}

		JsonObject ContestReport(Player p, JsonObject q)
		{
			var c = Contest(q);
			if (Num(c["end"]) < Now || !Bool(p.profile[Str(c["_id"]) + "@entered"])) throw new Refusal(501, "Contest closed or not entered");
			var scores = c["scores"].AsArray();
			var old = scores.OfType<JsonObject>().FirstOrDefault(s => Str(s["profileId"]) == p.id);
			if (old == null || Num(q["time"]) < Num(old["time"]))
			{
				if (old != null) scores.Remove(old);
				scores.Add(Score(p, q));
			}
			int position = ContestScoresOf(c).FindIndex(s => Str(s["profileId"]) == p.id);
			return new JsonObject
			{
				["position"] = position, ["prize"] = Prize(c, "prizes", position), ["prizeFame"] = Prize(c, "prizesFame", position),
				["bestTime"] = ContestScoresOf(c)[position]["time"]?.DeepClone()
			};
		}

		JsonObject WorldCup()
		{
			var cup = _data["worldCup"]?.DeepClone() as JsonObject;
			if (cup != null) cup["remainMsec"] = Num(cup["end"]) - Now;
			return new JsonObject { ["cup"] = cup };
		}

		JsonObject ContestScores(Player p, JsonObject q)
		{
			var c = Contest(q);
			var countries = (c["countries"] as JsonArray ?? new JsonArray()).Select(Str).ToList();
			int place = 0;
			var list = ContestScoresOf(c).Select(s =>
			{
				var copy = s.DeepClone().AsObject();
				copy.Remove("record");
				copy["award"] = Prize(c, "prizes", place);
				copy["awardFame"] = Prize(c, "prizesFame", place);
				copy["position"] = place++;
				return copy;
			}).ToList();
			var top = list.Take(10).ToList();
			return new JsonObject
			{
				["scores"] = new JsonArray(list.Select(s => (JsonNode)s).ToArray()),
				["firstTop"] = countries.Count > 0 ? top.Count(s => Str(s["country"]) == countries[0]) : 0,
				["secondTop"] = countries.Count > 1 ? top.Count(s => Str(s["country"]) == countries[1]) : 0
			};
		}
		#endregion

		#region Helpers
		static double Now { get { return (DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds; } }

		static JsonObject Done(bool done) { return new JsonObject { ["done"] = done }; }

		void Set(Player p, string key, JsonNode value)
		{
			p.profile[key] = value;
			if (p == _asking) _changes[key] = value?.DeepClone();
		}

		void Add(Player p, string key, double amount)
		{
			if (p != null && amount != 0) Set(p, key, Num(p.profile[key]) + amount);
		}

		T Pick<T>(IEnumerable<T> items)
		{
			var list = items.ToList();
			return list.Count == 0 ? default : list[_random.Next(list.Count)];
		}

		static JsonArray Copy(IEnumerable<JsonObject> items)
		{
			return new JsonArray(items.Select(i => i.DeepClone()).ToArray());
		}

		static List<string> Names(JsonNode list)
		{
			return (list as JsonArray ?? new JsonArray()).Select(Str).ToList();
		}

		static bool Shares(JsonNode a, JsonNode b)
		{
			return Names(a).Intersect(Names(b)).Any();
		}

		static double Num(JsonNode n)
		{
			return n is JsonValue && double.TryParse(n.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
		}

		static string Str(JsonNode n)
		{
			return n is JsonValue v && v.TryGetValue(out string s) ? s : null;
		}

		static bool Bool(JsonNode n)
		{
			return n is JsonValue v && v.TryGetValue(out bool b) && b;
		}
		#endregion
	}
}
