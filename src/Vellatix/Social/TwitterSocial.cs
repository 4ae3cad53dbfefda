/*
 * Connects the social layer to Twitter through the Prime31 plugin. It logs in, fetches the
 * player's profile, exposes the id with a tw: prefix, loads the avatar on demand, and posts status
 * text or a picture. Plugin events are subscribed only while the component is enabled. Every
 * finished request goes through OnTwitterRequestSucceeded, which both reads profile data and fires
 * any pending status-share callback; failures go through OnTwitterRequestFailed. Only one
 * status-share callback pair is held at a time, while picture posts attach their own one-shot
 * handlers.
 */
using UnityEngine;
using Collections = System.Collections;
using Generic = System.Collections.Generic;

namespace Vellatix.Social
{
    public class TwitterSocial : SocialBase
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public static event System.Action loggedIn = delegate() { };

        public static event System.Action loggedOut = delegate() { };

        public static event System.Action sharedStats = delegate() { };

        public static event System.Action sharedPicture = delegate() { };

        const string AvatarProfileKey = "profile_image_url_https";
        const string NameProfileKey = "name";
        const string IdProfileKey = "id_str";

        const string TwitterPrefix = "tw:";

        /// <summary>
        /// For example, id 12345 becomes tw:12345.
        /// </summary>
        public static string PureIdToWrapped(string id)
        {
            return TwitterPrefix + id;
        }

        private string _playerName;
        private string _playerId;
        private string _playerAvatarUrl;
        private CachedResource<Texture2D> _avatar;

        public override string socialName {
            get { return LanguageUtils.Localize("socialName_twitter"); }
        }
        /// <summary>
        /// Hides the base member with a static setting that is saved immediately on every
        /// assignment; needAutologin forwards to it.
        /// </summary>
        public new static bool autologin {
            get {
                return Registry.settings.GetBool("AutologinTwitter", false);
            }
            set {
                Registry.settings.Set("AutologinTwitter", value);
                Registry.Save();
            }
        }
        public override bool needAutologin {
            get { return autologin; }
            set { autologin = value; }
        }

        public static bool CheckLoggedIn()
        {
            return SocialManager.twitterSocial != null && SocialManager.twitterSocial.isLoggedIn;
        }

        /// <summary>
        /// tw:12345 gives pureId 12345 and true. Anything null, empty or lacking the prefix gives
        /// an empty pureId and false.
        /// </summary>
        public static bool CheckTwitterId(string socialId, out string pureId)
        {
            if(!string.IsNullOrEmpty(socialId) && socialId.StartsWith(TwitterPrefix))
            {
                pureId = socialId.Remove(0, TwitterPrefix.Length);
                return true;
            }
            pureId = string.Empty;
            return false;
        }

        void Awake()
        {
            Prime31.TwitterCombo.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");

            // The loader reads _playerAvatarUrl when it runs, so it finds a URL only after a
            // profile response has filled it.
            _avatar = new CachedResource<Texture2D>(completed =>
            {
                Web web = new Web(_playerAvatarUrl, string.Empty);
                web.GetTexture(completed);
            });

            // A session the plugin already holds still needs the profile request to fill in the id
            // and name.
            if (Prime31.TwitterCombo.isLoggedIn())
            {
                GetMe();
            }
        }

        void OnEnable()
        {
            // Handlers added here are removed in OnDisable, so a disabled component receives no
            // plugin events.
            Prime31.TwitterManager.loginSucceededEvent += LoginSucceeded;
            Prime31.TwitterManager.loginFailedEvent += OnLoginFailed;
            Prime31.TwitterManager.requestDidFinishEvent += OnTwitterRequestSucceeded;
            Prime31.TwitterManager.requestDidFailEvent += OnTwitterRequestFailed;
        }

        void OnDisable()
        {
            Prime31.TwitterManager.loginSucceededEvent -= LoginSucceeded;
            Prime31.TwitterManager.loginFailedEvent -= OnLoginFailed;
            Prime31.TwitterManager.requestDidFinishEvent -= OnTwitterRequestSucceeded;
            Prime31.TwitterManager.requestDidFailEvent -= OnTwitterRequestFailed;
        }

        #region Login

        public override void Login()
        {
            Debug.Log("TWITTER LOGIN FIRED");
            Vellatix.TrialXtreme.AdsHelper.DisableShowOnPauseTemporarily();
            // When already logged in, no dialog opens and this call raises none of the login
            // events.
            if (!isLoggedIn)
            {
                Prime31.TwitterCombo.showLoginDialog();
            }
        }

        void LoginSucceeded(string screenName)
        {
            Debug.Log("TWITTER LOGGED IN FOR  " + screenName);

            // The profile is fetched and loggedIn raised only while no player id is known.
            if (string.IsNullOrEmpty(_playerId) || string.IsNullOrEmpty(_playerId))
            {
                {
                    GetMe();
                    loggedIn();
                }
            }
        }
        private void GetMe()
        {
            // The response arrives through requestDidFinishEvent and is parsed in
            // OnTwitterRequestSucceeded.
            Prime31.TwitterCombo.performRequest("GET", "1.1/account/verify_credentials.json", null);
        }

        void OnTwitterRequestSucceeded(object result)
        {
            Debug.Log("Twitter Request Succeeded");
            string id = null, name = null;
            // Only a response carrying both id_str and name counts as a profile. The avatar URL is
            // optional and keeps its old value if it is missing.
            if(CheckKey(result, IdProfileKey, ref id) && CheckKey(result, NameProfileKey, ref name))
            {
                _playerId = id;
                _playerName = name;
                CheckKey(result, AvatarProfileKey, ref _playerAvatarUrl);
                Debug.Log(string.Format("twitter user profile id = {0} ; name = {1}", _playerId, _playerName));
                OnLoggedIn();
            }
            // Any finished request, including a profile fetch, consumes the pending share
            // callback, which is then cleared so it fires once.
            if(_twitSendSucceeded!=null)
            {
                _twitSendSucceeded(result);
                _twitSendSucceeded=null;
            }
        }

        bool CheckKey(object twitterCallback, string dataKey, ref string stringField)
        {
            // Returns false for a non-dictionary result or a missing or non-string value and
            // leaves stringField untouched; only a match writes it.
            var dictionary = twitterCallback as Collections.IDictionary;
            if (dictionary == null)
                return false;
            if (dictionary.Contains(dataKey) && dictionary[dataKey] is string)
            {
                stringField = dictionary[dataKey] as string;
                return true;
            }
            return false;
        }

        public override void Logout()
        {
            Prime31.TwitterCombo.logout();
            _playerId = null;
            _playerName = null;
            // Clearing the cached avatar makes the next GetAvatar download it again.
            _avatar.Clear();
            loggedOut();
        }
        #endregion

        public override void GetAvatar(System.Action<Texture2D> completed)
        {
            _avatar.Get(completed);
        }
        public override string playerName
        {
            get { return _playerName; }
        }
        public override string playerId
        {
            get
            {
                // Returns null rather than a bare prefix when no id is known.
                if(string.IsNullOrEmpty(_playerId))
                {
                    return null;
                }
                return TwitterSocial.PureIdToWrapped(_playerId);
            }
        }
        
        public override bool isLoggedIn
        {
            get { return Prime31.TwitterCombo.isLoggedIn(); }
        }

        System.Action<object> _twitSendSucceeded;
        System.Action<string> _twitSendFailed;

        public void ShareVictory(string opponentName, int moneyAmount, System.Action<object> onSuccess, System.Action<string> onFailed)
        {
            ShareStatus(StringUtils.Fmt(LanguageUtils.Localize("iWon"), StringUtils.FormatPrice(moneyAmount), opponentName), onSuccess, onFailed);
        }

        public void ShareTournamentVictory(int position, int reward, System.Action<object> onSuccess, System.Action<string> onFailed)
        {
            ShareStatus(StringUtils.Fmt(LanguageUtils.Localize("iWonTournament"), position, reward), onSuccess, onFailed);
        }

        public void ShareDuelVictory(string opponentName, string levelName, System.Action<object> onSuccess, System.Action<string> onFailed)
        {
            ShareStatus(StringUtils.Fmt(LanguageUtils.Localize("iWonDuel"), levelName, opponentName), onSuccess, onFailed);
        }

        public void ShareStatus(string messageBody, System.Action<object> onSuccess, System.Action<string> onFailed)
        {
            bool loggedIn = Prime31.TwitterCombo.isLoggedIn();
            // Callbacks are stored only when a post is sent, and they replace any earlier pending
            // pair. When logged out, neither callback fires, but sharedStats is raised either way.
            _twitSendFailed = loggedIn ? onFailed : null;
            _twitSendSucceeded = loggedIn ? onSuccess : null;
            if (loggedIn)
            {
                Prime31.TwitterCombo.postStatusUpdate(messageBody);
            }
            sharedStats();
        }

        public override void PostImage(string pathToImage, System.Action successCallback, System.Action failCallback)
        {
            // Clears pending share callbacks so the shared success handler, which also runs for
            // this post, does not fire them.
            _twitSendFailed = null;
            _twitSendSucceeded = null;
            
            Debug.Log("TW PHOTO PATH: "+pathToImage);
            
            // Both variables are declared first so each handler can unsubscribe the other. The
            // lambdas capture the variables, which hold the final delegates by the time they run.
            System.Action<object> success = delegate(object o) { };
            System.Action<string> failed = delegate(string s) { };

            success = delegate(object o)
            {
                if (o != null) { Debug.Log("requestDidFinishEvent"); Prime31.Utils.logObject(o); }

                Prime31.TwitterManager.requestDidFinishEvent -= success;
                Prime31.TwitterManager.requestDidFailEvent -= failed;
                sharedPicture();
                if (successCallback != null) successCallback();
            };
            failed = delegate(string s)
            {
                Prime31.TwitterManager.requestDidFinishEvent -= success;
                Prime31.TwitterManager.requestDidFailEvent -= failed;
                if(failCallback!=null) failCallback();
            };

                if (Prime31.TwitterCombo.isLoggedIn())
                {
                    Prime31.TwitterManager.requestDidFinishEvent += success;
                    Prime31.TwitterManager.requestDidFailEvent += failed;
                    // Random.Range with ints excludes the upper bound, so the key is one of
                    // postPhotoMessage_2 to postPhotoMessage_5. When not logged in, neither
                    // callback ever runs.
                    Prime31.TwitterCombo.postStatusUpdate(LanguageUtils.Localize("postPhotoMessage_" + UnityEngine.Random.Range(2, 6).ToString()), pathToImage);
                }
        }

        #region Fail Callback

        void OnLoginFailed(string error)
        {
            Debug.LogError("TWITTER LOGIN FAILED");
            Debug.LogError(error);
            // Forwards to the parameterless OnLoginFailed overload.
            OnLoginFailed();
        }

        void OnTwitterRequestFailed(string error)
        {
            Debug.LogError("TWITTER REQUEST FAILED");
            Debug.LogError(error);
            // A failed request while the plugin reports no login is also treated as a failed
            // login.
            if (!Prime31.TwitterCombo.isLoggedIn())
            {
                OnLoginFailed();
            }

            // The pending share failure callback runs once and is cleared, while the success
            // callback stays set.
            if(_twitSendFailed!=null)
            {
                _twitSendFailed(error);
                _twitSendFailed=null;
            }
        }
        #endregion
    }
}
