/*
 * Lazily created singleton that lives on a "@social" GameObject kept across scene loads and holds
 * one component per social provider. Each provider is added on demand as a child GameObject and
 * exposed through static properties that go through instance. Login coroutines create the provider
 * when it is missing, hook its LoggedIn and LoginFailed callbacks, and yield each frame until one
 * fires. Player ids, name, avatar and friends are looked up across providers in a fixed priority
 * order. The Facebook like flow uses OnApplicationPause to tell whether opening a URL left the
 * app.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Vellatix.Gui;
using Vellatix.TrialXtreme;
using UnityEngine;

namespace Vellatix.Social {
  public class SocialManager : MonoBehaviour {
    
    private static SocialManager _instance;

    private GameCenterSocial _gameCenterSocial;

    private EditorSocial _editorSocial;
    private StandaloneSocial _standaloneSocial;

    private FacebookSocial _facebookSocial;

    private DefaultSocial _defaultSocial;

    private TwitterSocial _twitterSocial;

    private GoogleSocial _googleSocial;

    /// <summary>
    /// Set by OnApplicationPause and read by OpenFacebookPage after its one-second wait.
    /// </summary>
    private bool leftApp;

    /// <summary>
    /// Each provider property goes through instance, so touching any of them creates the manager if
    /// needed.
    /// </summary>
    public static GameCenterSocial gameCenterSocial {
      get { return instance._gameCenterSocial; }
      private set { instance._gameCenterSocial = value; }
    }

    public static EditorSocial editorSocial {
      get { return instance._editorSocial; }
      private set { instance._editorSocial = value; }
    }

      public static StandaloneSocial standaloneSocial
      {
          get { return instance._standaloneSocial; }
          private set { instance._standaloneSocial = value; }
      }

      public static FacebookSocial facebookSocial {
      get { return instance._facebookSocial; }
      private set { instance._facebookSocial = value; }
    }

    public static DefaultSocial defaultSocial {
      get { return instance._defaultSocial; }
      private set { instance._defaultSocial = value; }
    }

    public static TwitterSocial twitterSocial {
      get { return instance._twitterSocial; }
      private set { instance._twitterSocial = value; }
    }

    public static GoogleSocial googleSocial {
      get { return instance._googleSocial; }
      private set { instance._googleSocial = value; }
    }

    public static SocialManager instance {
      get {
        if (!_instance) {
          GameObject socialGameObject = new GameObject("@social");
          _instance = socialGameObject.AddComponent<SocialManager>();
          DontDestroyOnLoad(socialGameObject);
        }
        return _instance;
      }
    }

    /// <summary>
    /// Adds the Facebook, Twitter and Google ids of signed-in providers in that order and always
    /// ends with the device uid; with nobody signed in the result is just that one uid.
    /// </summary>
    public string[] ids {
      get {
        List<string> ids = new List<string>();
        if (FacebookSocial.CheckLoggedIn()) {
          ids.Add(_facebookSocial.playerId);
        }
        if (TwitterSocial.CheckLoggedIn()) {
          ids.Add(_twitterSocial.playerId);
        }
        if (GoogleSocial.CheckLoggedIn()) {
          ids.Add(_googleSocial.playerId);
        }
        ids.Add(Config.DeviceUid);
        return ids.ToArray();
      }
    }


    /// <summary>
    /// Priority is Facebook, Twitter, Google; the fallback reads _defaultSocial, which only
    /// LoginDefault sets.
    /// </summary>
    public string playerName {
      get {
        if(FacebookSocial.CheckLoggedIn()) {
          return _facebookSocial.playerName;
        } else if(TwitterSocial.CheckLoggedIn()) {
          return _twitterSocial.playerName;
        } else if(GoogleSocial.CheckLoggedIn()) {
          return _googleSocial.playerName;
        }
        return _defaultSocial.playerName;
      }
    }

    /// <summary>
    /// Null or empty ids give a random default avatar, and the "tx4_local_ghost" id gives the first
    /// default avatar. Otherwise the first Facebook-form id loads a Facebook avatar, a match with
    /// instance.ids loads the local player's avatar, and anything else gets a default avatar picked
    /// from the ids.
    /// </summary>
    public static void GetAvatar(string[] ids, Action<Texture2D> completed) {
      if (ids == null || ids.Length == 0) {
        completed(Assets.GetItem<Defaults>("Def").GetRandomAvatar());
        return;
      }
      if(ids.Contains("tx4_local_ghost")) {
        completed(Assets.GetItem<Defaults>("Def").avatars.First());
      } else {
        string fbId = null;
        // key is the raw id string; fbId only receives the out value.
        var key = ids.FirstOrDefault(id => FacebookSocial.CheckFacebookId(id, out fbId));
        if (key != null) {
          FacebookSocial.GetAvatar(key, completed);
        } else if(ids.Contains(instance.ids)) {
          GetAvatar(completed);
        } else {
          completed(Assets.GetItem<Defaults>("Def").GetAvatar(ids));
        }
      }
     }

    /// <summary>
    /// The local player's avatar comes from the first signed-in provider in the order Facebook,
    /// Twitter, Game Center, Google, then default.
    /// </summary>
    public static void GetAvatar(Action<Texture2D> completed) {
      if(FacebookSocial.CheckLoggedIn()) {
        facebookSocial.GetAvatar(completed);
      } else if(TwitterSocial.CheckLoggedIn()) {
        twitterSocial.GetAvatar(completed);
      } else if(gameCenterSocial && gameCenterSocial.isLoggedIn) {
        gameCenterSocial.GetAvatar(completed);
      } else if(googleSocial && googleSocial.isLoggedIn) {
          googleSocial.GetAvatar(completed);
      } else {
        defaultSocial.GetAvatar(completed);
      }

    }

    public static void GetFriends(Action<string[]> completed) {
      instance.StartCoroutine(instance.C_SyncFriends(completed));
    }

    /// <summary>
    /// Queries Facebook, Game Center and default one after another, each finishing before the next
    /// starts. Lists are concatenated with AddRange, so duplicate ids are kept.
    /// </summary>
    IEnumerator C_SyncFriends(Action<string[]> completed) {
      List<string> allFriends = new List<string>();
      yield return StartCoroutine(C_GetFriends(facebookSocial, allFriends));
      yield return StartCoroutine(C_GetFriends(gameCenterSocial, allFriends));
      yield return StartCoroutine(C_GetFriends(defaultSocial, allFriends));
      completed(allFriends.ToArray());
    }

    /// <summary>
    /// Missing or signed-out providers are skipped. Otherwise the coroutine polls once per frame
    /// until the callback fires, and it never ends if the provider does not call back.
    /// </summary>
    static IEnumerator C_GetFriends(SocialBase socialService, List<string> allFriends) {
      if(!socialService || !socialService.isLoggedIn) {
        yield break;
      }
      bool callbackReturned = false;
      socialService.GetFriends(delegate(string[] friends) {
        allFriends.AddRange(friends);
        callbackReturned = true;
      });
      while(!callbackReturned) {
        yield return null;
      }
    }

    public static bool CheckGameCenterLoggedIn() {
      return gameCenterSocial != null && gameCenterSocial.isLoggedIn;
    }

    public static bool CheckFacebookId(IEnumerable<string> ids) {
      string facebookId;
      return ids.FirstOrDefault(id => FacebookSocial.CheckFacebookId(id, out facebookId)) != null;
    }

    /// <summary>
    /// Returns the first id in Facebook form through facebookId, or false when none matches.
    /// </summary>
    public static bool CheckFacebookId(IEnumerable<string> ids, out string facebookId) {
      string fbId = null;
      facebookId = ids.FirstOrDefault(id => FacebookSocial.CheckFacebookId(id, out fbId));
      return !String.IsNullOrEmpty(facebookId);
    }

    public static bool CanInvite() {
      return FacebookSocial.CheckLoggedIn();
    }

    public static void Invite() {
      if(!facebookSocial) {
        Debug.LogError("Invite called while no facebook social available.");
        return;
      }
      facebookSocial.Invite();
    }

    /// <summary>
    /// A newly created component makes this wait for a LoggedIn or LoginFailed callback. If the
    /// component already existed, loginResponded starts true, so the coroutine ends after
    /// re-hooking the callbacks without waiting.
    /// </summary>
    public static IEnumerator C_GameCenterLogin() {
      Debug.Log(" === C_GameCenterLogin === ");
      bool loginResponded = false;
      if(!gameCenterSocial) {
        GameObject gameCenterObj = new GameObject("@gameCenterSocial");
        gameCenterSocial = gameCenterObj.AddComponent<GameCenterSocial>();
        gameCenterSocial.transform.parent = instance.transform;
      } else {
        loginResponded = true;
      }
      gameCenterSocial.LoginFailed = delegate() {
        loginResponded = true;
      };
      gameCenterSocial.LoggedIn = delegate() {
        loginResponded = true;
      };
      if(!gameCenterSocial.isLoggedIn) {
        gameCenterSocial.Login();
      }
      while(!loginResponded) {
        yield return null;
      }
    }

    public static void EditorFakeSocialLogin() {
      Debug.Log(" === EditorFakeSocialLogin === ");
      if(!editorSocial) {
        GameObject fakeSocialObj = new GameObject("@fakeSocial");
        editorSocial = fakeSocialObj.AddComponent<EditorSocial>();
        editorSocial.transform.parent = instance.transform;
      }
      editorSocial.Login();
    }

    public static void StandaloneFakeSocialLogin()
    {
        Debug.Log(" === EditorFakeSocialLogin === ");
        if (!standaloneSocial)
        {
            GameObject fakeSocialObj = new GameObject("@fakeSocial");
            standaloneSocial = fakeSocialObj.AddComponent<StandaloneSocial>();
            standaloneSocial.transform.parent = instance.transform;
        }
        standaloneSocial.Login();
    }

    public static void LoginDefault() {
      Debug.Log(" === LoginDefault === ");
      if(!defaultSocial) {
        GameObject defaultSocialObj = new GameObject("@defaultSocial");
        defaultSocial = defaultSocialObj.AddComponent<DefaultSocial>();
        defaultSocial.transform.parent = instance.transform;
      }
      defaultSocial.Login();
    }

    /// <summary>
    /// Destroys only the FacebookSocial component and leaves its GameObject. Unity's bool test then
    /// reports facebookSocial as missing, so the next login adds a fresh component.
    /// </summary>
    public static void FacebookLogout() {
      if(facebookSocial) {
        facebookSocial.Logout();
        Destroy(facebookSocial);
      }
    }

    /// <summary>
    /// With an existing component, success is reported at once. The callbacks are assigned,
    /// replacing earlier ones, and a failure logs out before calling onLoginFailed.
    /// </summary>
    public static void FacebookLogin(Action onLoginSuccessed, Action onLoginFailed) {
      Debug.Log(" === FacebookLogin === ");
      if(!facebookSocial) {
        GameObject facebookSocialObj = new GameObject("@facebookSocial");
        facebookSocial = facebookSocialObj.AddComponent<FacebookSocial>();
        facebookSocial.transform.parent = instance.transform;
      } else {
        onLoginSuccessed();
      }
      facebookSocial.LoginFailed = delegate() {
        FacebookLogout();
        onLoginFailed();
      };
      facebookSocial.LoggedIn = onLoginSuccessed;
    }

    public static IEnumerator C_FacebookLogin() {
      Debug.Log(" === C_FacebookLogin === ");
      bool loginResponded = false;
      if(!facebookSocial) {
        GameObject facbookObj = new GameObject("@facebookSocial");
        facebookSocial = facbookObj.AddComponent<FacebookSocial>();
        facebookSocial.transform.parent = instance.transform;
      } else {
        loginResponded = true;
      }
      facebookSocial.LoginFailed = delegate () {
        FacebookLogout();
        loginResponded = true;
      };
      facebookSocial.LoggedIn = delegate() {
        loginResponded = true;
      };
      while(!loginResponded) {
        yield return null;
      }
    }

    /// <summary>
    /// A newly created component gets 0.3 seconds before isLoggedIn is checked. A failed login
    /// calls Logout on the Twitter component before reporting false.
    /// </summary>
    public static IEnumerator C_TwitterLogin(Action<bool> callback = null) {
      Debug.Log(" === C_TwitterLogin === ");
      if(!twitterSocial) {
        GameObject twitterObj = new GameObject("@twitterSocial");
        twitterSocial = twitterObj.AddComponent<TwitterSocial>();
        twitterSocial.transform.parent = instance.transform;
        yield return new WaitForSeconds(0.3f);
      }
      if(twitterSocial.isLoggedIn) {
        // Already logged in: callback gets true at once.
        if(callback != null) {
          callback(true);
        }
        yield break;
      }
      bool loginResponded = false, loginSuccess = false;
      twitterSocial.LoginFailed = delegate() {
        twitterSocial.Logout();
        loginResponded = true;
        loginSuccess = false;
      };
      twitterSocial.LoggedIn = delegate() {
        loginResponded = true;
        loginSuccess = true;
      };
      twitterSocial.Login();
      while(!loginResponded) {
        yield return null;
      }
      if(callback != null) {
        callback(loginSuccess);
      }
    }
    
    /// <summary>
    /// Because the inner IEnumerator is returned directly, this log line runs when the method is
    /// called, not when the coroutine starts.
    /// </summary>
    public static IEnumerator C_GoogleLogin(Action<bool> callback = null)
    {
      Debug.Log(" === C_GoogleLogin === ");
      return SocialManager.C_GoogleLogin(callback, false);
    }

    public static IEnumerator C_GoogleLoginSilently(Action<bool> callback = null)
    {
      Debug.Log(" === C_GoogleLoginSilently === ");
      return SocialManager.C_GoogleLogin(callback, true);
    }

    /// <summary>
    /// Handlers are added with += and not assigned as for the other providers, so each call adds
    /// another pair to LoggedIn and LoginFailed.
    /// </summary>
    private static IEnumerator C_GoogleLogin(Action<bool> callback, bool silently)
    {
      if(!googleSocial) {
        GameObject googleObj = new GameObject("@googleSocial");
        googleSocial = googleObj.AddComponent<GoogleSocial>();
        googleSocial.transform.parent = instance.transform;
      }
      if (googleSocial.isLoggedIn) {
        Debug.Log("OMG!!+ Google is logged in but nope");
        if (callback != null) {
          callback(true);
        }
        yield break;
      }
      bool loginResponded = false, loginSuccess = false;
      googleSocial.LoginFailed += delegate() {
        loginSuccess = false;
        loginResponded = true;
      };
      googleSocial.LoggedIn += delegate() {
        loginSuccess = true;
        loginResponded = true;
      };
      googleSocial.Login();
      while(!loginResponded) {
        yield return null;
      }
      if(callback != null) {
        callback(loginSuccess);
      }
    }

    /// <summary>
    /// Starts the page-opening coroutine inside a UI fade and returns the same response object,
    /// which the coroutine marks done.
    /// </summary>
    public void Like(ServerResponse response) {
      UI.instance.ExecuteInFade(delegate() {
        StartCoroutine(OpenFacebookPage(response));
        return response;
      });
    }

    /// <summary>
    /// Clears leftApp, opens the plugin address and waits one second. If a pause arrived in that
    /// time the plugin page is taken as opened; otherwise the web page URL is opened too.
    /// </summary>
    IEnumerator OpenFacebookPage(ServerResponse response) {
      leftApp = false;
      AdsHelper.DisableShowOnPauseTemporarily();
      Application.OpenURL(ProductInfo.instance.facebookPluginAddress);
      yield return new WaitForSeconds(1.0f);
      if(leftApp) { 
        Debug.Log("Going to plugin page: " + ProductInfo.instance.facebookPluginAddress);
      } else {
        Debug.Log("Going to browser URL: " + ProductInfo.instance.facebookPageUrl);
        Application.OpenURL(ProductInfo.instance.facebookPageUrl);
      }
      response.done = true;
    }

    /// <summary>
    /// Both pausing and resuming set the flag, whatever the value of pause.
    /// </summary>
    private void OnApplicationPause(bool pause) {
      leftApp = true;
    }

    /// <summary>
    /// Same pattern as CheckFacebookId: the first Twitter-form id is returned through twitterId,
    /// and false means none matched.
    /// </summary>
    public static bool CheckTwitterId(IEnumerable<string> ids, out string twitterId) {
      string twId = null;
      twitterId = ids.FirstOrDefault(id => TwitterSocial.CheckTwitterId(id, out twId));
      return !String.IsNullOrEmpty(twitterId);
    }
  }
}
