/*
 * Adapts the WPresage SDK to the shared ad-provider contract for interstitials, with no preload
 * step. ShowFullscreen asks WPresage for an interstitial and passes a handler whose only effect is
 * calling FireAdFailed when no ad is found.
 */
namespace Vellatix.TrialXtreme {
    public class OguryWrapper : AbstractAdsProvider {

        public override void InitProvider() {
            Debug.Log("Init Ogury");
            WPresage.Initialize();
        }

        public override void ShowFullscreen(System.Action callBack) {
            Debug.Log("Call Ogury");
            WPresage.AdToServe("interstitial", new CallbackHandler(FireAdFailed));
            // The caller's callback runs right after the request, not when the ad is shown or
            // closed.
            callBack?.Invoke();
            AdRequested ();
        }

        public override void PreloadFullscreen() {
        
        }

        public override void WaitCachedAndShow()
        {
            // The cast picks the Action overload so that null is unambiguous.
            ShowFullscreen ((System.Action)null);
        }


        /// <summary>
        /// Only the not-found case reaches the provider; errors and displays are just logged.
        /// </summary>
        class CallbackHandler : WPresage.IADHandler {
            System.Action _AdNotFound;

            public CallbackHandler(System.Action callback) {
                _AdNotFound = callback;
            }

            void WPresage.IADHandler.OnAdError (int code)
            {
                Debug.Log ("Ogury error " + code.ToString ());
            }

            void WPresage.IADHandler.OnAdDisplayed ()
            {
                Debug.Log ("Ogury displayed");
            }

            public void OnAdNotFound(){
                _AdNotFound?.Invoke();
            }
            public void OnAdFound(){
                
            }
            public void OnAdClosed(){
                
            }
        }


    }
}
