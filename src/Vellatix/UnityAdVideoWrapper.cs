/*
 * A video ad provider that never reports ready and whose Show immediately calls onFinish with
 * false, so callers must pass a non-null callback.
 */
using Vellatix.TrialXtreme;
using System;
using UnityEngine;

namespace Vellatix
{
	namespace TrialXtreme
	{
		public class UnityAdVideoWrapper : AbstractVideoAdsProvider
		{
			const string AD_KEY = "rewardedVideoZone";
			
			[SerializeField]
			string gameIDiOS = "YOUR_UNITYADS_IOS_GAME_ID";
			
			[SerializeField]
			string gameIDAndroid = "YOUR_UNITYADS_ANDROID_GAME_ID";
			
			public override void InitProvider()
			{
				
			}

            public override void Show(Action<bool> onFinish)
			{
				onFinish(false);
			}
			
			public override bool IsReady()
			{
				return false;
			}
		}
	}
}
