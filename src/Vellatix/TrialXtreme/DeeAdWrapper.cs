/*
 * Shows an in-house splash ad through UIDeeAd. At init it downloads one image, named by the
 * current ad settings, into a texture. It shows that splash at most three times. After that, every
 * show request reports a failure so the controller can move to a fallback provider.
 */
using System;
using System.Collections;
using Vellatix.TrialXtreme.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class DeeAdWrapper : AbstractAdsProvider
    {
        [SerializeField] private Vellatix.Gui.UIFrameInfo adFrame;

        private int _repeatsDone;
        private int _repeatsMax = 3;

        /// <summary>
        /// Starts blank at 600x418 and is filled only by a successful download; on error the blank
        /// texture is shown.
        /// </summary>
        private readonly Texture2D _adTexture = new Texture2D(600, 418);

        public override void WaitCachedAndShow()
        {
        }

        /// <summary>
        /// Checks the download once per second rather than every frame.
        /// </summary>
        private IEnumerator C_DownloadAdImage(string url)
        {
            WWW www = new WWW(url);
            while (!www.isDone)
            {
                yield return new WaitForSeconds(1);
            }

            if(string.IsNullOrEmpty(www.error))
            {
                www.LoadImageIntoTexture(_adTexture);
            }
        }

        public override void InitProvider()
        {
            // Requires AdSettings to be set, meaning the provider was chosen from server settings.
            StartCoroutine(C_DownloadAdImage(AdsController.AdSettings.image));
        }

        public override void PreloadFullscreen()
        {
        }

        public override void ShowFullscreen(Action callBack)
        {
            // With a limit of 3, calls 1 to 3 show the splash and call 4 and later fire a failure
            // instead.
            if (_repeatsDone >= _repeatsMax)
            {
                FireAdFailed();
                Debug.LogError("DeeAd fallback");
                return;
            }
            _repeatsDone++;

            AdRequested();

            Debug.LogError("DeeAd SHOW");
            UIDeeAd.instance.ShowDeeAdsSplash(_adTexture);

            if (callBack != null)
            {
                // Invoked immediately after the splash is requested, not after it is dismissed.
                callBack();
            }
        }
    }
}
