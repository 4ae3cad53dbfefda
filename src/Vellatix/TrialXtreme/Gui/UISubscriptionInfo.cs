/*
 * Drives the subscription offer screen. On enable it shows either the buy button or the bought
 * label. It leaves the screen at once if a subscription is already active. It also fills the
 * button title with the localized price of the plain or So product, whichever matches
 * Subscription.isSoActive. While enabled it listens for subscription state changes and also leaves
 * the screen when one becomes active. The link buttons turn off the show-on-pause ads for a time
 * before opening an external page.
 */
using Vellatix.Gui;
using UnityEngine;
using Subscription = Vellatix.Subscription;

namespace Vellatix.TrialXtreme.Gui
{
    public class UISubscriptionInfo : MonoBehaviour
    {
        [SerializeField] InappItem _subscriptionItem = null;
        [SerializeField] InappItem _subscriptionSoItem = null;
        [SerializeField] GameObject _buyButton = null;
        [SerializeField] GameObject _boughtLabel = null;
        [SerializeField] GameObject _soBadge = null;
        [SerializeField] UILabel _buttonTitle = null;

        void OnEnable()
        {
            if (_soBadge)
            {
                _soBadge.SetActive(Subscription.isSoActive);
            }

            // The buy button and the bought label are always set to opposite states.
            _buyButton.SetActive(!Subscription.isActive);
            _boughtLabel.SetActive(Subscription.isActive);
            if (Subscription.isActive)
            {
                UI.instance.Back();
            }
            // Subscribed on every enable and removed in OnDisable, so each enable and disable pair
            // adds and removes exactly one handler.
            Subscription.OnSubscriptionStateChange += OnSubscriptionStateChange;
            // The product whose price is shown is the same one G_Buy purchases, both chosen by
            // isSoActive.
            _buttonTitle.text = LanguageUtils.Localize("SubscriptionInfo_button", Billing.GetProduct(Subscription.isSoActive ? _subscriptionSoItem.name : _subscriptionItem.name).price);
        }

        void OnDisable()
        {
            Subscription.OnSubscriptionStateChange -= OnSubscriptionStateChange;
        }

        void OnSubscriptionStateChange(bool isActive)
        {
            if (isActive)
            {
                UI.instance.Back();
            }
        }

        void G_Buy()
        {
            if (Subscription.isSoActive)
            {
                UIHelper.BuySubscription(_subscriptionSoItem);
            }
            else
            {
                UIHelper.BuySubscription(_subscriptionItem);
            }
        }

        void G_License()
        {
            // Opening an external URL can send the app to the background, so pause ads are turned
            // off for a time first.
            AdsHelper.DisableShowOnPauseTemporarily();

            Application.OpenURL(ProductInfo.instance.licenseUrl);
        }

        void G_Privacy()
        {
            AdsHelper.DisableShowOnPauseTemporarily();

            Application.OpenURL(ProductInfo.instance.privacyUrl);
        }

        void G_Info()
        {
            UI.instance.ShowUnifiedMessage("- Payment will be charged to iTunes Account at confirmation of purchase\n\n- Subscription automatically renews unless auto-renew is turned off at least 24-hours before the end of the current period\n\n- Account will be charged for renewal within 24-hours prior to the end of the current period, and identify the cost of the renewal\n\n- Subscriptions may be managed by the user and auto-renewal may be turned off by going to the user's Account Settings after purchase\n\n- Any unused portion of a free trial period, if offered, will be forfeited when the user purchases a subscription to that publication, where applicable");
        }
    }
}
