/*
 * A Facebook login built on the Prime31 plugin. Start sets up the plugin, then either fetches the
 * current user right away when a session is still valid, or asks for read permissions. The
 * plugin's session-opened event also leads to that fetch, whose reply fills the player id and name
 * and raises loggedIn. Player ids are given out with an "fb:" prefix, which is stripped again
 * before an id goes back to the plugin. Sharing, invites, image posts and event logging are passed
 * straight to the plugin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Prime31;
using Vellatix.TrialXtreme;
using UnityEngine;

namespace Vellatix.Social
{
	public class FacebookSocial : SocialBase
	{
		const string FacebookPrefix = "fb:";

		/// <summary>
		/// Each event starts with an empty delegate, so it can be raised without a null check.
		/// </summary>
		public static event Action loggedIn = delegate { };
		public static event Action loggedOut = delegate { };
		public static event Action sharedStats = delegate { };
		public static event Action sharedPicture = delegate { };

		string _playerId;
		string _playerName;

		public static bool autologin
		{
			get { return Registry.settings.GetBool("AutologinFacebook", false); }
			set
			{
				// Each change is saved to PlayerPrefs at once.
				Registry.settings.Set("AutologinFacebook", value);
				Registry.Save();
			}
		}

		public override bool needAutologin
		{
			get { return autologin; }
			set { autologin = value; }
		}

		public override string socialName
		{
			get { return LanguageUtils.Localize("socialName_facebook"); }
		}

		public override bool isLoggedIn
		{
			// Logged in exactly while a fetched id is present; Logout clears it.
			get { return !string.IsNullOrEmpty(_playerId); }
		}

		public override string playerId
		{
			// A pure id "123" is given out as "fb:123", and the value is null while logged out.
			get { return isLoggedIn ? PureIdToWrapped(_playerId) : null; }
		}

		public override string playerName
		{
			get { return _playerName; }
		}

		public static bool CheckLoggedIn()
		{
			return SocialManager.facebookSocial != null && SocialManager.facebookSocial.isLoggedIn;
		}

		public static bool CheckFacebookId(string socialId, out string pureId)
		{
			// "fb:123" gives true and "123". A null or empty id, or one without the prefix, gives
			// false and an empty pureId.
			bool wrapped = !string.IsNullOrEmpty(socialId) && socialId.StartsWith(FacebookPrefix);
			pureId = wrapped ? socialId.Substring(FacebookPrefix.Length) : string.Empty;
			return wrapped;
		}

		public static string PureIdToWrapped(string id)
		{
			return FacebookPrefix + id;
		}

		public static void GetAvatar(string socialId, Action<Texture2D> completed)
		{
			string pureId;
			// The result is not checked, so an id without the prefix is passed on as an empty
			// string.
			CheckFacebookId(socialId, out pureId);
			Facebook.instance.fetchProfileImageForUserId(pureId, completed);
		}

		public static void Event(string eventName)
		{
			Event(eventName, -1, null);
		}

		public static void Event(string eventName, double sum, Dictionary<string, object> prms)
		{
			// A negative sum means no value is logged; the one-argument overload passes -1, while
			// a sum of 0 is still logged with its value.
			if (sum < 0)
			{
				FacebookCombo.logEvent(eventName, prms);
			}
			else
			{
				FacebookCombo.logEvent(eventName, sum, prms);
			}
		}

		void OnEnable()
		{
			// Subscribing here and unsubscribing in OnDisable means a disabled instance gets no
			// login events.
			FacebookManager.sessionOpenedEvent += GetMe;
			FacebookManager.loginFailedEvent += LoginFailed;
		}

		void OnDisable()
		{
			FacebookManager.sessionOpenedEvent -= GetMe;
			FacebookManager.loginFailedEvent -= LoginFailed;
		}

		void Start()
		{
			FacebookCombo.init();
			AdsHelper.DisableShowOnPauseTemporarily();
			if (FacebookCombo.isSessionValid())
			{
				GetMe();
			}
			else
			{
				FacebookCombo.loginWithReadPermissions(new[] { "public_profile", "user_friends" });
			}
		}

		void GetMe()
		{
			Facebook.instance.graphRequest("me", HTTPVerb.GET, null, (error, result) =>
			{
				var me = result as IDictionary;
				// Both an error and a reply that is not a dictionary go to LoginFailed, in the
				// second case with a null error.
				if (error != null || me == null)
				{
					LoginFailed(error);
					return;
				}
				_playerId = me["id"] as string;
				_playerName = me["name"] as string;
				// The static loggedIn event fires before the base class's OnLoggedIn.
				loggedIn();
				OnLoggedIn();
			});
		}

		void LoginFailed(string error)
		{
			Debug.LogError("FACEBOOK LOGIN FAILED: " + error);
			OnLoginFailed();
		}

		public override void Logout()
		{
			FacebookCombo.logout();
			_playerId = null;
			_playerName = null;
			loggedOut();
		}

		public override void GetAvatar(Action<Texture2D> completed)
		{
			GetAvatar(playerId, completed);
		}

		public override void GetFriends(Action<string[]> completed)
		{
			Facebook.instance.graphRequest("me/friends", HTTPVerb.GET, null, (error, result) =>
			{
				var friends = new List<string>();
				// On an error, completed is still called, with an empty array.
				var data = error == null ? ((IDictionary)result)["data"] as IList : null;
				if (data != null)
				{
					foreach (IDictionary friend in data)
					{
						// Friend ids get the same "fb:" prefix as playerId.
						friends.Add(PureIdToWrapped(friend["id"] as string));
					}
				}
				completed(friends.ToArray());
			});
		}

		public void Invite()
		{
			FacebookCombo.showDialog("apprequests", new Dictionary<string, string> { { "message", LanguageUtils.Localize("facebookInviteMessage") } });
		}

		public void ShareStats(string message)
		{
			Share(message, null);
			// sharedStats is raised as soon as Share returns, without waiting for any result.
			sharedStats();
		}

		public void ShareVictory(string friendId, string opponentName, int moneyAmount)
		{
			Share(StringUtils.Fmt(LanguageUtils.Localize("iWon"), StringUtils.FormatPrice(moneyAmount), opponentName), friendId);
		}

		public void ShareTournamentVictory(int position, int reward)
		{
			Share(StringUtils.Fmt(LanguageUtils.Localize("iWonTournament"), position, reward), null);
		}

		public void ShareDuelVictory(string friendId, string opponentName, string levelName)
		{
			Share(StringUtils.Fmt(LanguageUtils.Localize("iWonDuel"), levelName, opponentName), friendId);
		}

		void Share(string message, string friendId)
		{
			var parameters = new Dictionary<string, object> { { "link", ProductInfo.instance.linkToMarket }, { "description", message } };
			string pureId;
			// Only an id with the prefix adds a "to" entry, and it is sent without the prefix.
			if (CheckFacebookId(friendId, out pureId))
			{
				parameters["to"] = pureId;
			}
			FacebookCombo.showFacebookShareDialog(parameters);
		}

		public override void PostImage(string pathToImage, Action successCallback, Action failCallback)
		{
			// Random.Range with integers excludes the upper bound, so the message key is one of
			// postPhotoMessage_2 to postPhotoMessage_5. The whole image file is read before
			// posting.
			Facebook.instance.postImage(File.ReadAllBytes(pathToImage), LanguageUtils.Localize("postPhotoMessage_" + UnityEngine.Random.Range(2, 6)), (error, result) =>
			{
				if (error != null)
				{
					failCallback();
					return;
				}
				sharedPicture();
				successCallback();
			});
		}
	}
}
