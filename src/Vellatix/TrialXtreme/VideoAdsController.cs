/*
 * Static front end for the rewarded video zone and several other video zones on Unity Ads. The
 * rewarded zone is gated by both isAvailable, which the game server reports after login and after
 * each rewarded view, and Unity Ads readiness; the other zones need readiness only. The single
 * scene instance initialises the SDK, waits for login and asks the server. It is also the target
 * of the reward callback, so it must have woken before Show is used. Both show paths raise
 * videoAdsEnded when a video completes.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.Advertisements;

namespace Vellatix.TrialXtreme {
	public class VideoAdsController : MonoBehaviour {
		
		private const string AD_KEY = "rewardedVideoZone";

		private const float WATCHED_TRESHOLD = 0.8f;

		private static VideoAdsController _instance = null;

		public static event Action<bool> OnAvalabilityChange;

		private static bool isAvailable = false;

		/// <summary>
		/// All three conditions must hold; for example, the server reporting true while the zone is
		/// not ready gives false.
		/// </summary>
		public static bool IsAvailable { get { return isAvailable && Advertisement.isSupported && Advertisement.IsReady(AD_KEY); } }

		/// <summary>
		/// Ignores isAvailable, so these zones are limited only by SDK support and readiness.
		/// </summary>
		private static bool IsUnlimAvailable(string zone = AD_KEY) {
			return Advertisement.isSupported && Advertisement.IsReady (zone);
		}

		public static bool IsWatchRideAvailable {
			get {
				return IsUnlimAvailable("watch1stPlace");
			}
		}

		public static bool IsSkipLevelAvailable {
			get {
				return IsUnlimAvailable("skiplevel");
			}
		}

		public static bool IsRestartLevelAvailable {
			get {
				return IsUnlimAvailable("restartrace");
			}
		}

		public static bool IsRestartTournamentAvailable {
			get {
				return IsUnlimAvailable("restartTournament");
			}
		}

		public static bool IsWatchLeaderboardRideAvailable {
			get {
				return IsUnlimAvailable("watchno1inmaster");
			}
		}
			
		public static void Show() {
			AdsHelper.DisableShowOnPauseByTime();
			Advertisement.Show(
				AD_KEY,
				new ShowOptions() {
					resultCallback = (ShowResult result) => {
						// Only a finished view earns the reward, and the server's answer updates
						// availability through OnVideoAdAvailable; skipped or failed views do
						// nothing here.
						if (result == ShowResult.Finished) {
							if (videoAdsEnded != null) { videoAdsEnded (); }
							GameServer.GetRewardForVideoAd(_instance.OnVideoAdAvailable);
						}
					}
				}
			);
		}

		private static void ShowUnlimited(Action onComplete, Action onFail, string zone = AD_KEY) {
			// A zone that is not ready fails at once without showing anything.
			if (!Advertisement.IsReady		(zone)) {
				if (onFail != null) { onFail(); }
				return;
			}

			AdsHelper.DisableShowOnPauseByTime();
			Advertisement.Show(
				zone,
				new ShowOptions() {
					resultCallback = (ShowResult result) => {
						// Unlike the rewarded zone, a skipped video counts as complete here;
						// onComplete is called without a null check, so callers must pass one.
						if (result == ShowResult.Finished || result == ShowResult.Skipped) {
							if (videoAdsEnded != null) { videoAdsEnded (); }
							onComplete();
						} else if (result == ShowResult.Failed) {
							if (onFail != null) { onFail(); }
						}
					}
				}
			);
		}

		public static void ShowWatchRideVideo(Action onComplete, Action onFail) {
			ShowUnlimited(onComplete, onFail, "watch1stPlace");
		}

		public static void ShowSkipLevelVideo(Action onComplete, Action onFail) {
			ShowUnlimited(onComplete, onFail, "skiplevel");
		}

		public static void ShowRestartLevelVideo(Action onComplete, Action onFail) {
			ShowUnlimited(onComplete, onFail, "restartrace");
		}

		public static void ShowRestartTournamentVideo(Action onComplete, Action onFail) {
			ShowUnlimited(onComplete, onFail, "restartTournament");
		}

		public static void ShowWatchLeaderboardRideVideo(Action onComplete, Action onFail) {
			ShowUnlimited(onComplete, onFail, "watchno1inmaster");
		}

		/// <summary>
		/// Only an empty or null provider name changes state, forcing isAvailable off; any other
		/// setting leaves it unchanged.
		/// </summary>
		public static void Init(AdvertisementSettings setting) {
			if (string.IsNullOrEmpty(setting.videoProvider)) {
				isAvailable = false;
				return;
			}
		}

		private void Awake() {
			_instance = this;
		}

		public static event Action videoAdsEnded;

		/// <summary>
		/// Polls every 0.2 seconds until the game server is logged in, then asks it whether a
		/// rewarded video is available.
		/// </summary>
		private IEnumerator Start() {
			InitProvider ();
			while (!GameServer.loggedIn) {
				yield return new WaitForSeconds (0.2f);
			}
			GameServer.CheckIfVideoAdAvailable (OnVideoAdAvailable);
		}

		/// <summary>
		/// Subscribers receive the combined IsAvailable value, not just the server's answer.
		/// </summary>
		private void OnVideoAdAvailable(bool available) {
			isAvailable = available;
			if (OnAvalabilityChange != null) {
				OnAvalabilityChange(IsAvailable);
			}
		}

		private void InitProvider () {
			if (Advertisement.isSupported) {
				Advertisement.Initialize ("YOUR_UNITY_ADS_ANDROID_GAME_ID");
			}
		}

	}
}
