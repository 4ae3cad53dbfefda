/*
 * Drives the main menu screen. Each show resets the camera and offers the tutorial purchase once
 * the server confirms the tutorial is complete. It then starts asynchronous server queries whose
 * callbacks set the country-vs-country button, the knockout badge and the leaderboard rank badge.
 * The special-offer buttons are refreshed right away, again when the billing inventory query or
 * the special-offer pull finishes, and every second by a countdown while the seasonal offer is
 * live. Polling coroutines keep the free-coins and country-contest buttons in step with ad
 * availability and contest time. The G_-prefixed methods open frames or actions, several of them
 * gated on race count or tutorial state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;
using UnityEngine;
using Vellatix.Social;
using Vellatix.TrialXtreme.Analytics;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIMenu : MonoBehaviour {
		/// <summary>
		/// Completed races (Config.racesCount) needed before contests or knockouts open; below
		/// this, G_Contests and G_Knockouts show the number of races still missing.
		/// </summary>
		public const int MinRidesForContests = 3;
		
		[SerializeField]
		private UIFrameInfo _contests;
		[SerializeField]
		private UIFrameInfo packages;
		[SerializeField]
		private GameObject _gmgButton;
		[SerializeField]
		private GameObject _contestNotification;
		[SerializeField]
		private GameObject _knockoutNotification;
		[SerializeField]
		private UILabel _contestCountLabel;
		[SerializeField]
		private UILabel _knockoutCountLabel;
		[SerializeField]
		private UIFrameInfo _bikeShop;
		[SerializeField]
		private UIFrameInfo _customization;
		[SerializeField]
		private UIFrameInfo _knockouts;
		[SerializeField]
		private UIFrameInfo _knockoutOpponentSelect;
		[SerializeField]
		private UIFrameInfo _knockoutCreator;
		[SerializeField]
		private UIFrameInfo _knockoutsLeaderboard;
		[SerializeField]
		private GameObject _facebookButton;
		[SerializeField]
		private GameObject _fbLikeButton;
		[SerializeField]
		private GameObject _specialOffersButton;
		[SerializeField]
		private GameObject _freeCoinsButton;
		[SerializeField]
		private GameObject _specialOfferXmasButton;
		[SerializeField]
		private UILabel _specialOfferXmasTimerLabel;

		[SerializeField]
		private UILabel _leaderboardPositionLabel;
		[SerializeField]
		private GameObject _leaderboardPositionObject;
		[SerializeField]
		private GameObject _leaderboardPositionLocal;
		[SerializeField]
		private UITexture _leaderboardPositionLocalTexture;
		[SerializeField]
		private GameObject _leaderboardPositionGlobal;
		[SerializeField]
		private GameObject _leaderboardPositionUp;
		[SerializeField]
		private GameObject _leaderboardPositionDown;

		[SerializeField]
		private UIButton _countryVsCountryButton;
		[SerializeField]
		private UITexture _countryVsCountryButtonFlagLeft;
		[SerializeField]
		private UITexture _countryVsCountryButtonFlagRight;
		[SerializeField]
		private UILabel _countryVsCountryLabelLeft;
		[SerializeField]
		private UILabel _countryVsCountryLabelRight;
		[SerializeField]
		private UIFrameInfo _countryVsCountryScoresFrame;
		
		[SerializeField]
		private Asset _whatsNewIntro;
		[SerializeField]
		private Asset _whatsNewLevelCups;
		[SerializeField]
		private Asset _whatsNewFame;
		[SerializeField]
		private Asset _whatsNewLeagues;
		[SerializeField]
		private Asset _whatsNewCustomization;
		[SerializeField]
		private Asset _whatsNewScores;
		[SerializeField]
		private Asset _whatsNewAvatars;
		
		[SerializeField]
		private Asset _halloweenIntro;
		[SerializeField]
		private Asset _halloweenPumpkins;
		[SerializeField]
		private Asset _halloweenStuff;
		[SerializeField]
		private Asset _halloweenTime;
		
		[SerializeField]
		private Asset _postHalloweenIntro;
		[SerializeField]
		private Asset _postHalloween;
		
		[SerializeField]
		private Asset _xmas2016Intro;
		[SerializeField]
		private Asset _xmas2016getChests;
		[SerializeField]
		private Asset _xmas2016openChests;

		/// <summary>
		/// Contest from the latest CountContests callback; read by the button poll and passed to
		/// the scores frame by G_ShowCountryVsCountry.
		/// </summary>
		private Contest _countryContest;
		
		/// <summary>
		/// Raised near the end of every OnShow, after the frame stack is cleaned and the social
		/// buttons are set, and before the special-offer refresh.
		/// </summary>
		public static event Action mainMenuLoaded;

		private void OnEnable() {
			// Offer buttons refresh whenever a billing inventory query completes; OnDisable
			// removes the same handler, so each enable adds only one subscription.
			Billing.queryInventoryCompleted +=  OnQueryInventoryComplete;
			StartCoroutine(C_CheckRewardedAds());
		}

		private void OnDisable() {
			Billing.queryInventoryCompleted -= OnQueryInventoryComplete;
		}

		private void CheckTutorialMoney() {
			// Completion is requested only while the tutorial-money flag is unset, and the
			// question appears only if the server reports done; the price is filled in as
			// "{currency} {price}", e.g. "USD 0.99".
			if (!Config.gotTutorialMoney) {
				GameServer.CompleteTutorial((bool done) => {
					if (done) {
						var tutorialIap = Assets.GetItem<InappItem>(Config.abTutorialIap);
						UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("tutorialFinishShadow", string.Format("{0} {1}", tutorialIap.currencyCode, tutorialIap.localPrice)), (bool wantGetMoney) => {
							if (wantGetMoney) {
								UIHelper.Buy(tutorialIap);
							}
						});
					}
				});
			}
		}

		private void OnShow() {
			CheckTutorialMoney();
			UICurrentFrameLabel.changeTitle(String.Empty);
			// The main camera is repositioned only when it carries an Operator component.
			Operator op = Camera.main.GetComponent<Operator>();
			if (op) {
				op.distance = 3;
				op.angle = new Vector3(0, 199, 0);
			}
			countStuff();
			UIHelper.instance.NeedContinueRide = false;

			UI.instance.CleanFrameStack();
			if (_facebookButton != null) {
				// The login button shows only when logged out; the like button shows only when
				// logged in and the stored "facebookLike" value is zero or less.
				_facebookButton.SetActive(!FacebookSocial.CheckLoggedIn());
			}
			if (_fbLikeButton != null) {
				_fbLikeButton.SetActive(FacebookSocial.CheckLoggedIn() && Profile.GetInt("facebookLike") <= 0);
			}
			if (mainMenuLoaded != null) {
				mainMenuLoaded();
			}
			// Refreshes the offer buttons from the data already held, then again once the server
			// has pulled the current special offers.
			OnQueryInventoryComplete();
			GameServer.PullSpecialOffers(OnQueryInventoryComplete);
		}

		/// <summary>
		/// Checks ad availability every 0.2 s; G_ShowVideoAd hides the button at once, and the next
		/// check shows it again if an ad is available.
		/// </summary>
		private IEnumerator C_CheckRewardedAds() {
			while(true) {
				_freeCoinsButton.SetActive(VideoAdsController.IsAvailable);
				yield return new WaitForSeconds(0.2f);
			}
		}
		
		/// <summary>
		/// Started from the CountContests callback; every half second it hides the button once the
		/// contest's remaining time reaches zero.
		/// </summary>
		private IEnumerator C_UpdateCvcButton() {
			while(true) {
				_countryVsCountryButton.gameObject.SetActive((_countryContest != null) && (_countryContest.remainTime > 0));
				yield return new WaitForSeconds(0.5f);
			}
		}

		private void countStuff() {
			// Hidden until the server answers, so a contest left from an earlier show is not
			// clickable in the meantime.
			_countryVsCountryButton.gameObject.SetActive(false);
			GameServer.CountContests((int contestsCount, Contest cvc) => {
				// Unity's overloaded == is true here once the menu is destroyed, so late server
				// replies leave destroyed widgets alone.
				if (this == null) {
					return;
				}
				_countryVsCountryButton.gameObject.SetActive((cvc != null) && (cvc.remainTime > 0));
				_countryContest = cvc;
				if (cvc != null)
				{
					// countries[0] feeds the left flag and label, countries[1] the right ones; a
					// flag that fails to load leaves the previous texture in place.
					var flag = CountryDetection.instance.LoadFlag(cvc.countries[0]);
					if (flag) {
						UIUtils.SetTexture(_countryVsCountryButtonFlagLeft, flag);
					}
					flag = CountryDetection.instance.LoadFlag(cvc.countries[1]);
					if (flag) {
						UIUtils.SetTexture(_countryVsCountryButtonFlagRight, flag);
					}
					_countryVsCountryLabelLeft.text = cvc.countries[0];
					_countryVsCountryLabelRight.text = cvc.countries[1];
					StartCoroutine(C_UpdateCvcButton());
				}
			});
			GameServer.CountKnockout((int knockoutsCount) => {
				if (this == null) {
					return;
				}
				// The badge shows only a positive count; zero hides it.
				if (knockoutsCount > 0) {
					_knockoutCountLabel.text = knockoutsCount.ToString();
					_knockoutNotification.SetActive(true);
				} else {
					_knockoutNotification.SetActive(false);
				}
			}, true);
            
			// Every rank widget is reset before the request, so only the branch chosen in the
			// callback is visible afterwards.
			_leaderboardPositionObject.SetActive(false);
			_leaderboardPositionLocal.SetActive(false);
			_leaderboardPositionGlobal.SetActive(false);
			_leaderboardPositionLabel.text = String.Empty;
			_leaderboardPositionUp.SetActive(false);
			_leaderboardPositionDown.SetActive(false);

			UIUtils.SetTexture(_leaderboardPositionLocalTexture,
              CountryDetection.instance.LoadFlag(CountryDetection.instance.countryCode));

			// Badge choice, e.g. with display 100: global 80 shows "#80" with the global marker;
			// global 250 and local 40 shows "#40" with the local flag; local 150 shows no number
			// and an up arrow if the last local position was 160 or negative, or a down arrow if
			// it was 120.
			GameServer.GetLeaderboardRanks((int global, int local, int display) => {
				if (this == null) {
					return;
				}
				_leaderboardPositionObject.SetActive(true);
                if (global <= display)
                {
                    _leaderboardPositionLabel.text = String.Format("#{0}", global);
                    Config.leaderboardToShow = 2;
                    _leaderboardPositionGlobal.SetActive(true);
                }
                else if (local <= display)
                {
                    _leaderboardPositionLabel.text = String.Format("#{0}", local);
                    Config.leaderboardToShow = 1;
                    _leaderboardPositionLocal.SetActive(true);
                }
                else
                {
                    _leaderboardPositionLabel.text = "     "; // space as hack :/
					if (Config.lastLocalPosition < 0 || Config.lastLocalPosition >= local)
					{
						_leaderboardPositionUp.SetActive(true);
					}
					else
					{
						_leaderboardPositionDown.SetActive(true);
					}
					Config.leaderboardToShow = 1;
					_leaderboardPositionLocal.SetActive(true);
                }
                // Saved in every branch; the next callback compares against it to pick the arrow
                // direction.
                Config.lastLocalPosition = local;
			});
		}

		private void OnQueryInventoryComplete() {
			// Can run from the billing event or the server pull after the menu is destroyed;
			// Unity's bool conversion catches that.
			if (!this) {
				return;
			}
			// A button shows only when at least one offer in its list is live and the inventory
			// query succeeded.
			_specialOffersButton.SetActive(Shop.specialOffersList.Any(x => x.isLive) && Billing.isInventoryQueryOk);
			var xmasSoActive = ShopXmas2016.specialOffersList.Any(x => x.isLive) && Billing.isInventoryQueryOk;
			_specialOfferXmasButton.SetActive(xmasSoActive);
			if (xmasSoActive) {
				StartCoroutine(UpdateXmasSoSeconds());
			}
		}

		private IEnumerator UpdateXmasSoSeconds() {
			// Follows the first live offer only, updating the label each second until its time
			// runs out, then rechecks the list so the button hides if no live offer is left; with
			// no live offer the loop is skipped.
			var specialOffer = ShopXmas2016.specialOffersList.FirstOrDefault(x => x.isLive);
			while (specialOffer != null && specialOffer.secondsRemain > 0) {
				_specialOfferXmasTimerLabel.text = StringUtils.HoursToStringFull(specialOffer.secondsRemain); 
				yield return new WaitForSeconds(1);
			}
			_specialOfferXmasButton.SetActive(ShopXmas2016.specialOffersList.Any(x => x.isLive) && Billing.isInventoryQueryOk);
		}

		private void G_ShowOptions()
		{
			AnalyticsHelper.instance.UIClick("Settings");
			// Restores normal time scale and audio before the options frame opens.
			Time.timeScale = 1.0f;
			AudioListener.pause = false;
			
			UIHelper.instance.ShowOptions();
		}

		private void G_Contests()
		{
			if (Config.racesCount < MinRidesForContests)
			{
				// The key depends on races still missing: racesCount 1 leaves 2 and uses the
				// plural key, racesCount 2 leaves 1 and uses the singular key.
				UI.instance.ShowUnifiedMessage(LanguageUtils.Localize(MinRidesForContests - Config.racesCount > 1 ? "tutorialCantPlayContest" : "tutorialCantPlayContestSingular", MinRidesForContests - Config.racesCount), () => {});
			}
			else
			{
				// A fresh response with done false is passed to the contests frame and returned to
				// ExecuteInFade.
				UI.instance.ExecuteInFade(() => {
					var response = new ServerResponse {done = false};
					_contests.Show(response);
					return response;
				});
			}
		}

		private void G_KnockoutsLeaderboard() {
			UIKnockoutsLeaderboard.OpenLeaderboard(_knockoutsLeaderboard);
		}

		private void G_Knockouts()
		{
			if (Config.racesCount < MinRidesForContests)
			{
				UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("tutorialCantPlayKnockout", MinRidesForContests - Config.racesCount), () => {
					
				});
			}
			else
			{
				UI.instance.ExecuteInFade(() => {
					var response = new ServerResponse {done = false};
					// Pending knockouts open the knockouts frame; otherwise friends are fetched,
					// and a non-empty friend list opens opponent selection while an empty one
					// marks the response done and opens the knockout creator.
					GameServer.CountKnockout((int knockoutsCount) => {
						if (knockoutsCount > 0) {
							_knockouts.Show(response);
						} else {
							SocialManager.GetFriends((string[] friendList) => {
								GameServer.GetFriends(friendList, (IEnumerable<LeaderboardItem> friends) => {
									// If the menu was destroyed meanwhile, the response is still
									// marked done before returning.
									if (!this) {
										response.done = true;
										return;
									}
									if (friendList.Length > 0) {
										_knockoutOpponentSelect.Show(response);
									} else {
										response.done = true;
										UIHelper.instance.ShowKnockoutCreator(null);
									}
								});
							});
						}
					}, false);
					return response;
				});
			}
		}

		private void G_BikeShop() {
			// Both shops refuse with the same message while the tutorial is still pending.
			if (Config.needShowTutorial) {
				UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("tutorialCantVisitShop"), () => {
					
				});
			} else {
				_bikeShop.Show(null);
			}
		}

		private void G_Customization() {
			if (Config.needShowTutorial) {
				UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("tutorialCantVisitShop"), () => {
					
				});
			} else {
				_customization.Show(null);
			}
		}

		protected void Play() {
			if (Config.needShowTutorial) {
				// With the tutorial pending, this logs an error and returns without opening the
				// packages frame.
				Debug.LogError("Config.needShowTutorial == true in main menu...");
				return;
			}
			UI.instance.Show(packages);
		}
		
		private void G_ShowVideoAd() {
			// The button hides at once; the availability poll shows it again later.
			AdsHelper.DisableShowOnPauseTemporarily();
			_freeCoinsButton.SetActive(false);
			VideoAdsController.Show();
		}

		private void G_CleanupProfile() {
			AdsController.ShowFullscreen(null);
		}

		private void G_LoginFacebook() {
			Debug.Log("G_FacebookConnect");
			// Autologin is set before the login frame opens with this menu's frame info.
			FacebookSocial.autologin = true;
			UI.instance.ShowLoginFrame(GetComponent<UIFrame>().info);
		}

		private void G_Exit() {
            Application.Quit();
		}

		private void G_FacebookLike() {
			Debug.Log("G_FacebookLike");
			// The button hides at once; when the server's like call returns, whatever its result,
			// the response goes to SocialManager's Like.
			_fbLikeButton.SetActive(false);
			UI.instance.ExecuteInFade(() => {
				var response = new ServerResponse {done = false};
				GameServer.FacebookLike((bool done) => {
					SocialManager.instance.Like(response);
				});
				return response;
			});
		}

		private void G_ShowCountryVsCountry() {
			Debug.Log("G_ShowCountryVsCountry");
			var parameters = new Dictionary<string, object>();
			// The frame gets the contest as last returned, which may be null, and a fixed title.
			parameters["contest"] = _countryContest;
			parameters["title"] = "World cup";
			_countryVsCountryScoresFrame.Show(parameters);
		}

		private void G_ShowShowcase() {
			UIPlayerAvatar.ShowShowcase(GameServer.profileId);
		}

		private void G_WriteUs() {
			Debug.Log("G_WriteUs");
			// Ad-on-pause is suppressed before the support address opens, since OpenURL can take
			// the app to the background.
			AdsHelper.DisableShowOnPauseTemporarily();
			Application.OpenURL(ProductInfo.instance.supportEmail);
		}
	}
}
