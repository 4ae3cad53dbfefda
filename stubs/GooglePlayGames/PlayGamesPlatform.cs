// Stand-in for the Google Play Games plugin: sign-in succeeds as the local user, achievements are kept in memory, quest events are written to the log, with no network.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public class Achievement : IAchievement
	{
		public string id { get; set; }
		public int CurrentSteps { get; set; }
	}

	public class EventsClient
	{
		public void IncrementEvent(string eventId, uint stepsToIncrement)
		{
			UnityEngine.Debug.Log("Play Games event " + eventId + " +" + stepsToIncrement);
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public string id
		{
			// Gives the operating system's login name, where the real plugin gives the Play Games
			// player id.
			get { return Environment.UserName; }
		}

		public IUserProfile[] friends { get; } = new IUserProfile[0];

		public void LoadFriends(Action<bool> callback)
		{
			callback(true);
		}
	}

	public class PlayGamesPlatform
	{
		bool _authenticated;
		readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();

		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public ILocalUser localUser { get; } = new PlayGamesLocalUser();

		public EventsClient Events { get; } = new EventsClient();

		public void Authenticate(Action<bool> callback)
		{
			// Sign-in always succeeds and calls back before returning; the real plugin runs the
			// sign-in flow and can report failure later.
			_authenticated = true;
			callback(true);
		}

		public void SignOut()
		{
			_authenticated = false;
		}

		public bool IsAuthenticated()
		{
			return _authenticated;
		}

		public string GetUserId()
		{
			return localUser.id;
		}

		public string GetUserDisplayName()
		{
			return localUser.id;
		}

		public string GetUserImageUrl()
		{
			return string.Empty;
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			callback(_authenticated);
		}

		/// <summary>
		/// Empty here; the real plugin opens the leaderboard screen.
		/// </summary>
		public void ShowLeaderboardUI(string leaderboardId)
		{
		}

		public void UnlockAchievement(string achievementId, Action<bool> callback)
		{
			GetOrAdd(achievementId);
			callback(_authenticated);
		}

		public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
		{
			GetOrAdd(achievementId).CurrentSteps += steps;
			callback(_authenticated);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback(_achievements.Values.ToArray<IAchievement>());
		}

		public Achievement GetAchievement(string achievementId)
		{
			Achievement achievement;
			_achievements.TryGetValue(achievementId, out achievement);
			return achievement;
		}

		Achievement GetOrAdd(string achievementId)
		{
			if (!_achievements.ContainsKey(achievementId))
			{
				_achievements[achievementId] = new Achievement { id = achievementId };
			}
			return _achievements[achievementId];
		}
	}
}
