/*
 * Reports the player's money-earned profile value as a Google Play Games leaderboard score
 * whenever that profile key changes, and opens the leaderboard UI. The profile-change handler
 * stays subscribed only while the component is enabled. The coroutine variant logs in first when
 * needed, using a caller's MonoBehaviour to run the login coroutine.
 */
using UnityEngine;
using GooglePlayGames;
using System.Collections;
using Vellatix;
using Vellatix.Social;
using Vellatix.TrialXtreme.Gui;

namespace Vellatix
{
	public class Leaderboard : MonoBehaviour
	{
		const string iOSLeaderboardId = "YOUR_IOS_LEADERBOARD_ID";

		//for gpgs
		const string gpgsLeaderboardId = "YOUR_GPGS_LEADERBOARD_ID";
		const string androidLeaderboardId = "";
		const string moneyEarnedKey = "moneyEarned";

		public static void OpenLeaderboard()
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI (gpgsLeaderboardId);
		}

		void PostScores(int scores)
		{
			Debug.Log ("Try post scores : " + scores);
			// Scores are dropped, not queued, when no Google session is active.
			if (GoogleSocial.CheckLoggedIn ()) {
				PlayGamesPlatform.Instance.ReportScore (scores, gpgsLeaderboardId, (bool success) => {
					Debug.Log (success);
				});
			}
		}

		void OnMoneyEarnedChange(string key, object obj)
		{
			// Profile.keyChanged fires for every key, so changes to other keys are ignored here.
			if (key ==  moneyEarnedKey) {
				PostScores(Profile.GetInt (moneyEarnedKey));
			}
		}


		void OnEnable()
		{
			Profile.keyChanged += OnMoneyEarnedChange;
		}
		void OnDisable()
		{
			Profile.keyChanged -= OnMoneyEarnedChange;
		}

		static IEnumerator CheckLoginAndShowLeaderboard(MonoBehaviour coroutineStarter)
		{
			// Waits one frame before checking the login state.
			yield return null;
			if(!GoogleSocial.CheckLoggedIn())
			{
				// Records that the leaderboard was requested before login, and the UI opens only
				// if the login callback reports success.
				UILeaderboard.showServiceLeaderboard = true;
				yield return coroutineStarter.StartCoroutine(SocialManager.C_GoogleLogin((bool success) => {
					if(success == false)
					{
						return;
					}
					else
					{
						PlayGamesPlatform.Instance.ShowLeaderboardUI(gpgsLeaderboardId);  
					}
				}));
			}
			else
			{
				UILeaderboard.showServiceLeaderboard = false;
				PlayGamesPlatform.Instance.ShowLeaderboardUI(gpgsLeaderboardId);   
			}
		}
	}
}
