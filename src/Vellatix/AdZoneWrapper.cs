/*
 * Acts as a fullscreen ad provider that tracks its cache with two flags and retries failed loads.
 * PreloadFullscreen marks a load as pending only when nothing is cached and nothing is pending.
 * HandleOnAdDidLoad and adDidFailLoad both clear the pending flag, and the first also marks the ad
 * cached. Showing only logs and runs the callback, and WaitCachedAndShow shows at once with no
 * callback.
 */
using UnityEngine;
using System.Collections;
using System;
using Vellatix.TrialXtreme;

namespace Vellatix
{	
	namespace TrialXtreme
	{
		public class AdZoneWrapper : AbstractAdsProvider
		{
			[SerializeField]
			string androidId = "YOUR_ADZONE_ANDROID_ID";

			[SerializeField]
			string iOSId = "YOUR_ADZONE_IOS_ID";

			string adZoneID { get { return androidId; } }
			
			public override void InitProvider()
			{

			}

		    private int failOnImpression, failOnLoad;
		  
		    private bool adCached = false;
			private bool adCacheInProgress = false;
			
			private void HandleOnAdDidLoad(string obj)
			{
				adCacheInProgress = false;
				adCached = true;
			}

            /// <summary>
            /// Each failure raises failOnLoad, which nothing in this class resets, so the count
            /// builds up over the component's life. StopAllCoroutines cancels any pending retry, so
            /// at most one is waiting. Failures 1 to 14 retry after one second; the 15th and later
            /// ones report failure through Fallback.
            /// </summary>
            private void adDidFailLoad(string adZoneId)
            {
                adCacheInProgress = false;
                failOnLoad++;
                StopAllCoroutines();
                if (failOnLoad > 14)
                {
                    Fallback();
                }
                else
                {
                    StartCoroutine("C_RePreload");
                }
            }

			private void Fallback()
            {
                FireAdFailed();
            }

            private void adZoneDidFailStart()
                {
					Fallback();
                }
			
			public override void ShowFullscreen(Action callBack)
			{
				Debug.Log("Showing AdZOne Ad");
				if (callBack != null)
					callBack();
			}

            public override void PreloadFullscreen()
            {
                if (!adCached && !adCacheInProgress)
                {
                    adCacheInProgress = true;
                }
            }

            public override void WaitCachedAndShow()
            {
                ShowFullscreen(null);
            }

            IEnumerator C_RePreload()
            {
                yield return new WaitForSeconds(1);
                PreloadFullscreen();
            }

        }		
	}
}
