/*
 * Startup login flow. Start runs C_Init, which initializes analytics, logs out, locates the
 * country, performs the default social login, and then tries autologin for each enabled service. A
 * Google failure is ignored, but a Facebook or Twitter failure stops the flow and asks the user.
 * Game-server login then runs after a short delay and publishes a Login event. Failures go through
 * code-specific dialogs that retry or enter offline mode, while success leads through the legal
 * terms and the tutorial or daily check. The static helpers route through _instance, which Awake
 * sets.
 */
using System;
using System.Collections;
using Vellatix.Gui;
using UnityEngine;
using Vellatix.Social;
using Vellatix.TrialXtreme.Analytics;

namespace Vellatix.TrialXtreme.Gui
{

	public class UILogin : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and used by the static helpers, so they need an instance that has already
		/// woken.
		/// </summary>
		private static UILogin _instance;

        public enum EventType
        {
            Login
        }

		#region Inspector
		[SerializeField]
		UILabel _status;

		[SerializeField]
		GameObject _statusGameObject;

		[SerializeField]
		LevelInfo _firstTutorialLevel;

		[SerializeField]
		LevelInfo _firstTutorialLevelTrain;

		[SerializeField]
		UIFrameInfo _legalTerms;
		#endregion

		#region MonoBehaviour messages
		private void Awake()
		{
			_instance = this;
		}

		private void Start()
		{
			StartCoroutine(C_Init());
		}
		#endregion

		private IEnumerator C_Init()
		{
			// Analytics setup is awaited before any login work starts.
			yield return StartCoroutine(AnalyticsHelper.C_InitAnalytics());
			AdsHelper.DisableShowOnPauseTemporarily();
			// Logging out first means every pass, including the reruns after a social failure,
			// starts without a session.
			GameServer.Logout();
			_status.text = LanguageUtils.Localize("connecting");
			yield return new WaitForSeconds(0.3f);

			CountryDetection.instance.saveCountryCode = true;
			yield return StartCoroutine(CountryDetection.instance.Locate());

			SocialManager.LoginDefault();

			// A failed Google autologin is not fatal: autologin is cleared and the flow continues.
			if (GoogleSocial.autologin)
			{
				Debug.Log(" === GoogleSocial.login == ");
				yield return StartCoroutine(SocialManager.C_GoogleLogin(null));
				if (!GoogleSocial.CheckLoggedIn())
				{
					Debug.LogError("GOOGLE CANT LOGIN");
					GoogleSocial.autologin = false;
				}
			}

			if (FacebookSocial.autologin)
			{
				yield return StartCoroutine(SocialManager.C_FacebookLogin());
				if (!FacebookSocial.CheckLoggedIn())
				{
					SocialServiceLoginFailed(SocialManager.facebookSocial);
					// Ending here defers the game-server login until the user answers the dialog.
					yield break;
				}
			}

			if (TwitterSocial.autologin)
			{
				yield return StartCoroutine(SocialManager.C_TwitterLogin(null));
				if (!TwitterSocial.CheckLoggedIn())
				{
					SocialServiceLoginFailed(SocialManager.twitterSocial);
					yield break;
				}
			}

			LoginToGameServer();
		}

		static void SocialServiceLoginFailed(SocialBase social)
		{
			_instance.SocialServiceLoginFailedInternal(social);
		}

		private void SocialServiceLoginFailedInternal(SocialBase social)
		{
			StartCoroutine(GameServer.C_CheckInternetConnection(delegate (bool connected)
			{
				if (connected)
				{
					UI.instance.AskUnifiedQuestion(StringUtils.Fmt(LanguageUtils.Localize("socialConnectFailed"), LanguageUtils.Localize(social.socialName)), delegate (bool ok)
					{
						// Declining turns off autologin for that service; in either case C_Init
						// starts over.
						if (!ok)
							social.needAutologin = false;
							
						StartCoroutine(C_Init());
					});
				}
				else
				{
					HandleNoInternet();
				}
			}));
		}

		private void GameServerLoginFailed(ErrorInfo errorInfo)
		{
			StartCoroutine(GameServer.C_CheckInternetConnection(delegate (bool connected)
			{
				if (connected)
				{					
					if (errorInfo != null) Debug.LogError(errorInfo.data);

					// A null errorInfo comes from the exception path or from a callback that gave
					// no server error, and it offers a retry or offline mode.
					if (errorInfo == null)
					{
						UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("gameServerConnectionFailed"), delegate (bool retry)
						{
							if (retry)
								LoginToGameServer();
							else
								UIHelper.instance.EnterOfflineMode();
						}, true, LanguageUtils.Localize("tryAgain"), LanguageUtils.Localize("offlineMode_playOffline"));
					}
					else
					if (errorInfo.code == 101)
					{
						// Code 101 shows the ban message; its button opens a support email with
						// the profileId from the error data and then retries.
						UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("gameServerBanned"), delegate
						{
							Application.OpenURL(ProductInfo.instance.FormatSupportEmail(errorInfo.data.GetString("profileId", null), "email_subject"));
							LoginToGameServer();
						}, LanguageUtils.Localize("write_us"));
					}
					else
                    if (errorInfo.code == 104)    //Need update
                    {
                        // Code 104 offers the store page and then retries; declining enters
                        // offline mode.
                        UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("appNeedUpdate_Message"), (wantUpdate) =>
                        {
                            if (wantUpdate)
                            {
                                UnityEngine.Application.OpenURL(ProductInfo.instance.linkToMarket);
                                LoginToGameServer();
                            }
                            else
                            {
                                UIHelper.instance.EnterOfflineMode();
                            }
                        }, false, LanguageUtils.Localize("appNeedUpdate_Button"), LanguageUtils.Localize("offlineMode_playOffline"));
                    }
					else
					if (errorInfo.code == 105)
					{
						// Code 105 shows the server's own message and retries once it is
						// dismissed.
						UI.instance.ShowUnifiedMessage(errorInfo.message, LoginToGameServer);
					}
					else
					if (errorInfo.needReport)
					{
						// Reportable errors offer a retry or a support email that carries the
						// error text; both choices then retry the login.
						UI.instance.AskUnifiedQuestion(
							LanguageUtils.Localize("gameServerFailCode", errorInfo.codeString),
                            delegate(bool ok)
                            {
                                if(ok)
                                {
                                }
                                else
                                {
                                    UnityEngine.Application.OpenURL(ProductInfo.instance.FormatSupportEmail( GameServer.profileId, "email_subject", errorInfo.ToString() ) );
                                }
                                LoginToGameServer();
                            },
							false,
							LanguageUtils.Localize("tryAgain"),
							LanguageUtils.Localize("write_us"));
					}
					else
					{
						UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("gameServerFailCode", errorInfo.codeString), LoginToGameServer, LanguageUtils.Localize("tryAgain"));
					}
				}
				else
				{
					HandleNoInternet();
				}
			}));
		}

		private void HandleNoInternet()
		{
			UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("noInternetConnection"), delegate(bool retry)
			{
				if (retry)
					LoginToGameServer();
				else
					UIHelper.instance.EnterOfflineMode();
			}, true, LanguageUtils.Localize("tryAgain"), LanguageUtils.Localize("offlineMode_playOffline"));
		}

		static void LoginToGameServer()
		{
			_instance.LoginToGameServerInternal();
		}

		private void LoginToGameServerInternal()
		{
			StartCoroutine(C_LoginToGameServer());
		}

		private IEnumerator C_LoginToGameServer()
		{
			// Every attempt, including retries, waits 0.3 s before calling the server.
			yield return new WaitForSeconds(0.3f);
			try
			{
				GameServer.Login(delegate(bool done, string networkingError, ErrorInfo errorInfo)
				{
					UnityException ex = null;

					// A networking error takes precedence over the server message; on success ex
					// stays null, so listeners receive null.
					if (!string.IsNullOrEmpty(networkingError) || errorInfo != null)
					{
						ex = new UnityException(!string.IsNullOrEmpty(networkingError) ? networkingError : errorInfo.message);
					}

					// Published before the outcome is handled, so listeners see the result of
					// every attempt.
					Messenger.Invoke<UnityException>(EventType.Login, ex);

					if (!done)
					{
						GameServerLoginFailed(errorInfo);
					}
					else
					{
						CompleteLogin();
					}
				});
			}
			catch (Exception e)
			{
				// Exceptions thrown while the login is called are logged and handled as a failure
				// with no error info.
				Debug.LogError("Exception in logining to game server: " + e.Message);
				GameServerLoginFailed(null);
			}
		}

		private void CompleteLogin()
		{
			_status.text = LanguageUtils.Localize("connected");

			GameServer.UpdateSpecialOfferStats();

			// Legal terms appear only when they were never accepted and no tutorial money was
			// given; CheckTutorial is passed as the continuation that UILegalTerms runs on OK.
			if(Config.legalTermsShownVersion <= 0 && !Config.gotTutorialMoney)
				_legalTerms.Show(new Action(CheckTutorial));
			else
				CheckTutorial();
		}

		void CheckTutorial() {
			if(Config.needShowTutorial) {
				// The fullscreen ad is preloaded before the tutorial starts.
				AdsController.PreloadFullscreen();
				PlayTutorial();
			}else{
				UIHelper.instance.CheckDailyAndShowFrame(() => {
					UI.instance.ShowFirstFrameAfterLogin();
				});
			}
		}
		
		protected void PlayTutorial() {                      
            // Checkpoints are cleared and a TutorialRide is installed before any tutorial scene
            // loads.
            Ride.CleanCheckpoints();
            Ride.concreteRide = new TutorialRide();

			// The A/B flag chooses which tutorial level loads, and that same level becomes
			// Ride.selectedLevel.
			if (Config.abTutorialTrain)
			{
                UI.instance.LoadScene(_firstTutorialLevelTrain.name, delegate
				{
                });
				Ride.selectedLevel = _firstTutorialLevelTrain;
			}
			else
			{
                UI.instance.LoadScene(_firstTutorialLevel.name, delegate
				{
                });
				Ride.selectedLevel = _firstTutorialLevel;
			}
        }		
	}
}
