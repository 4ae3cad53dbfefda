/*
 * Shows a Google Mobile Ads banner only while the UI is on one of the frames listed in
 * _bannerFrames. OnEnable subscribes to user login, UI frame changes and purchase success, and
 * OnDisable removes the same handlers. A login creates the banner view and sets isReady, which
 * gates frame handling. After that, each change to a listed frame requests a fresh ad, and ad
 * loads, pauses and resumes all re-run the frame check. A successful purchase hides the banner.
 */
using System;
using System.Collections.Generic;
using Vellatix.Gui;
using GoogleMobileAds.Api;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class BannerAdControllerNoCache : MonoBehaviour
    {
        private BannerView bannerView;

        [SerializeField]
        string _title;

        [SerializeField]
        private string _customAdUnitIdIphone;
        [SerializeField]
        private string _customAdUnitIdAndroid;
        [SerializeField]
        private AdPosition _bannerPosition;

        [SerializeField]
        private List<UIFrameInfo> _bannerFrames;
        private UIFrameInfo currentFrame;

        bool isReady = false;

        void OnEnable()
        {
            GameServer.userLogged += Init;

            UI.currentFrameChanged += OnUIFrameChanged;
            Messenger.AddListener<InappItem>(Billing.EventType.Success, OnInappSuccess);
        }

        void OnDisable()
        {
            GameServer.userLogged -= Init;

            UI.currentFrameChanged -= OnUIFrameChanged;
            Messenger.RemoveListener<InappItem>(Billing.EventType.Success, OnInappSuccess);
        }
        void OnApplicationPause(bool _pauseStatus)
        {
            if (_pauseStatus == true)
                Hide();
            else
                CheckIfStillRightFrame();
        }
        void OnBannerLoaded(object sender, EventArgs e)
        {
            CheckIfStillRightFrame();
        }

        void Init()
        {
            // Both the ads switch and the config flag must be on. Otherwise no view is created and
            // isReady stays false, so frame changes are ignored. Each login event that passes
            // creates a new BannerView.
            if (AdsHelper.adsEnabled && Config.abCenterBannerAvailable) {
                CreateBannerView(_bannerPosition);
                isReady = true;
            }
        }

        void CheckIfStillRightFrame()
        {
			// The banner is hidden rather than shown when ads are off or no frame has been
			// recorded yet, for example on a resume before any frame change.
			if (!AdsHelper.adsEnabled || !Config.abCenterBannerAvailable || currentFrame == null)
			{
				CheckAndDestroy();
				return;
			}
			
            if (!_bannerFrames.Contains(currentFrame))
            {
                CheckAndDestroy();
            }
            else
            {
                Show();
            }
        }

        void OnUIFrameChanged(UIFrameInfo newFrame)
        {
            if (!isReady)
                return;

            currentFrame = newFrame;
            CheckIfStillRightFrame();
            // Show has already run before this request. OnBannerLoaded checks the frame again once
            // the new ad arrives, so a frame left during loading ends up hidden.
            if(currentFrame != null && _bannerFrames.Contains(currentFrame))
                LoadBanner(_bannerPosition);
        }

        void CheckAndDestroy()
        {
            Hide();
        }

        private void CreateBannerView(AdPosition position)
        {
            // The iPhone unit id is used on iOS; the Android unit id is used elsewhere.
            string adUnitId = Application.platform == RuntimePlatform.IPhonePlayer ? _customAdUnitIdIphone : _customAdUnitIdAndroid;
            bannerView = new BannerView(adUnitId, AdSize.Banner, position);
            bannerView.OnAdLoaded += OnBannerLoaded;
            bannerView.OnAdFailedToLoad += (sender, e) =>
           {
               Debug.LogError("BANNERADS ERR: " + e.Message);
           };
        }

        private void Hide()
        {
            if (bannerView != null)
                bannerView.Hide();
        }

        private void Show()
        {
            if (bannerView != null)
                bannerView.Show();
        }

        private void LoadBanner(AdPosition position)
        {
            if (bannerView != null)
                bannerView.LoadAd(new AdRequest.Builder().Build());
        }

        void OnInappSuccess(InappItem item)
        {
            // The Unity null check skips a destroyed component whose handler is still registered.
            // Removing the listener limits handling to the first success until OnEnable adds it
            // again.
            if (!this)
                return;

            Messenger.RemoveListener<InappItem>(Billing.EventType.Success, OnInappSuccess);

            CheckAndDestroy();
        }
    }
}
