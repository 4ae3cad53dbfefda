/*
 * Wraps the Google Play Games platform singleton as a SocialBase provider for sign-in, sign-out,
 * player identity, friends, avatar and leaderboard scores. Start builds two CachedResource
 * loaders: one downloads the avatar by coroutine from the user image URL, the other loads friends
 * through localUser.LoadFriends. Authentication results go to the static loggedIn event and then
 * to the base OnLoggedIn or OnLoginFailed. Sign-in failure and Logout both clear the persisted
 * autologin flag, and Logout rebuilds the loaders by calling Start again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Vellatix.Gui;
using Vellatix.TrialXtreme;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace Vellatix.Social {
  public class GoogleSocial : SocialBase {
    private const string iosClientId = "YOUR_IOS_CLIENT_ID";

    private const string leaderboardId = "YOUR_LEADERBOARD_ID";

    /// <summary>
    /// Prepended by formatId to friend ids from this provider, so "123" becomes "GP_123".
    /// </summary>
    private const string prefix = "GP_";

    /// <summary>
    /// Last downloaded avatar; GetAvatar hands it out directly while set, and Logout clears it.
    /// </summary>
    private Texture2D _avatar;

    private CachedResource<Texture2D> _avatarCached;
    /// <summary>
    /// Static events are initialised with empty delegates, so raising them with no subscribers does
    /// not throw.
    /// </summary>
    public static event Action loggedIn = delegate { };
    public static event Action loggedOut = delegate { };

    public static event Action sharedStats = delegate { };

    public static event Action sharedPicture = delegate { };

    private Action<Texture2D> _avatarCompleted;
    private Action<string> onShareMessage;
    private CachedResource<string[]> _friends;

    public GoogleSocial() {
    }

    #region properties

    public override string socialName {
      get { return LanguageUtils.Localize("gpgs_server_connection"); }
    }

    /// <summary>
    /// Persisted in Registry settings with a default of true; every set is saved at once.
    /// </summary>
    public static bool autologin {
      get { return Registry.settings.GetBool("AutologinGPGS", true); }
      set {
        Registry.settings.Set("AutologinGPGS", value);
        Registry.Save();
      }
    }

    /// <summary>
    /// Forwards to the static autologin, and the getter logs the current value at error level.
    /// </summary>
    public override bool needAutologin {
      get {
        Debug.LogError("Google relogin: " + autologin);
        return autologin;
      }

      set { autologin = value; }
    }

    /// <summary>
    /// Returns false while SocialManager has no GoogleSocial instance yet.
    /// </summary>
    public static bool CheckLoggedIn() {
      return SocialManager.googleSocial != null && SocialManager.googleSocial.isLoggedIn;
    }

    #endregion

    /// <summary>
    /// Runs as the Unity Start message and again from Logout; each call replaces both loaders, each
    /// of which is a delegate given the callback it must complete.
    /// </summary>
    private void Start() {
      _avatarCached = new CachedResource<Texture2D>(
        delegate(Action<Texture2D> completed) {
          // The image URL is read when the loader runs, so it belongs to whoever is signed in at
          // that moment.
          StartCoroutine(C_LoadAvatar(GooglePlayGames.PlayGamesPlatform.Instance.GetUserImageUrl(), completed));
        });
      _friends = new CachedResource<string[]>(delegate(Action<string[]> completed) {
        GooglePlayGames.PlayGamesPlatform.Instance.localUser.LoadFriends(delegate(bool ok) {
          if(ok) {
            // On failure the callback still fires, with an empty array; on success each id goes
            // through formatId.
            completed(GooglePlayGames.PlayGamesPlatform.Instance.localUser.friends.Select(s => formatId(s.id)).ToArray());
          } else {
            completed(new string[0]);
          }
        });
      });
    }

    public override void Login() {
      // Suspends ads on pause before authentication; LoginSilently makes the same Authenticate
      // call and uses the same handlers without this step.
      AdsHelper.DisableShowOnPauseTemporarily();
      GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(delegate (bool success) {
        if (success) {
          authenticationSucceeded();
        } else {
          authenticationFailed();
        }
      });
    }

    public void LoginSilently() {
      GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(delegate (bool success) {
        if (success) {
          authenticationSucceeded();
        } else {
          authenticationFailed();
        }
      });
    }

    /// <summary>
    /// Clears autologin and signs out before dropping the avatar and rebuilding the caches;
    /// loggedOut is raised last.
    /// </summary>
    public override void Logout() {
      autologin = false;
      GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
      this._avatar = null;
      this._avatarCompleted = null;
      // Fresh caches so the next account does not see this account's friends or avatar.
      Start();
      loggedOut();
    }

    public override bool isLoggedIn {
      get { return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated(); }
    }

    public override string playerName {
      get {
        CheckLogin();
        return GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();
      }
    }

    public override string playerId {
      get {
        CheckLogin();
        return GooglePlayGames.PlayGamesPlatform.Instance.GetUserId();
      }
    }

    private string formatId(string playerId) {
      return prefix + playerId;
    }

    public override void GetFriends(Action<string[]> completed) {
      CheckLogin();
      _friends.Get(completed);
    }

    /// <summary>
    /// A stored avatar is returned at once; otherwise a download starts only on Android with a
    /// non-empty image URL, and in every other case completed is not called.
    /// </summary>
    public override void GetAvatar(Action<Texture2D> completed) {
      CheckLogin();
      if (_avatar) {
        completed(_avatar);
      } else if (Application.platform == RuntimePlatform.Android) {
        if(!String.IsNullOrEmpty(GooglePlayGames.PlayGamesPlatform.Instance.GetUserImageUrl())) {
          _avatarCached.Get(completed);
        }
      }
    }

    /// <summary>
    /// Waits for the request, stores the texture in _avatar so later GetAvatar calls take the fast
    /// path, then invokes completed if it is non-null.
    /// </summary>
    IEnumerator C_LoadAvatar(string url, Action<Texture2D> completed) {
      WWW www = new WWW(url);
      yield return www;
      _avatar = www.texture;
      if (completed != null) {
        completed(_avatar);
      }
    }

    private void authenticationSucceeded() {
      loggedIn();
      OnLoggedIn();
    }

    /// <summary>
    /// A failed sign-in turns autologin off before the base failure handler runs.
    /// </summary>
    private void authenticationFailed() {
      autologin = false;
      Debug.LogError("Google Play Game Services authentification failed. ");
      OnLoginFailed();
    }

    /// <summary>
    /// Posts to the fixed leaderboardId; the callback is optional.
    /// </summary>
    public override void ReportScore(int score, Action<bool> callback) {
      CheckLogin();
      GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(score, leaderboardId, delegate (bool success) {
        if(callback != null) {
          callback(success);
        }
      });
    }

    public void Share(string statusMessage, string url, Action<string> onFinished) {
    }

    private void OnShareMessage(string error) {
      if (onShareMessage != null) {
        onShareMessage(error);
      }
    }
  }
}
