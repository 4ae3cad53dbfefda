/*
 * Keeps the subscription flag in memory and persists its timing values and counters in
 * Registry.settings, raising OnSubscriptionStateChange each time isActive is assigned. The static
 * constructor hooks GameServer.userLogged to OnLogin, which fills in unset timing values, and
 * hooks the change event to OnSubscriptionChange, which sends analytics events. Those events fire
 * when the two-day window reported by isSoActive is first seen, when an unsubscription is detected
 * and when a new paid month starts. Missing dates read as one year ahead, so they act as "not set
 * yet".
 */
using System;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Analytics;
using UnityEngine;

namespace Vellatix
{
    public static class Subscription
    {
        private static bool _isActive;

        public static event System.Action<bool> OnSubscriptionStateChange;

        /// <summary>
        /// Stays false until isActive is first assigned, so callers can tell a real false from the
        /// default.
        /// </summary>
        private static bool _isChecked = false;

        public static bool isChecked
        {
            get
            {
                return _isChecked;
            }
        }
        public static bool isActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                // The event fires on every assignment, even when the value does not change, so
                // OnSubscriptionChange runs on each server report.
                _isChecked = true;
                _isActive = value;

                if (OnSubscriptionStateChange != null)
                    OnSubscriptionStateChange(value);
            }
        }

        public static bool isSoActive
        {
            // True only while not subscribed and inside a two-day window that opens
            // timeBeforeSubscriptionSo after clientUpdateTime. For example, with clientUpdateTime
            // on day 0 and a 14-day delay, the window runs from day 14 to day 16.
            get { return !isActive && DateTime.Now > clientUpdateTime + timeBeforeSubscriptionSo && DateTime.Now < clientUpdateTime + timeBeforeSubscriptionSo + TimeSpan.FromDays(2f); }
        }

        public static bool isAvailable
        {
            get { return Config.globalSettings.ContainsKey("subscriptionAvailable") && Config.globalSettings["subscriptionAvailable"] > 0f; }
        }

        private static DateTime clientUpdateTime
        {
            // A missing key reads as now plus 365 days. OnLogin treats that future value as unset,
            // and it keeps isSoActive false.
            get { return Registry.settings.ContainsKey("clientUpdateTime") ? DateTime.FromBinary(Registry.settings.GetLong("clientUpdateTime")) : DateTime.Now + TimeSpan.FromDays(365f); }
            set { Registry.settings.Set("clientUpdateTime", value.ToBinary()); }
        }

        public static DateTime subscriptionBoughtTime
        {
            // Uses the same future default. OnSubscriptionChange writes that value back after an
            // unsubscription, so the unsubscription event is sent only once.
            get { return Registry.settings.ContainsKey("subscriptionBoughtTime") ? DateTime.FromBinary(Registry.settings.GetLong("subscriptionBoughtTime")) : DateTime.Now + TimeSpan.FromDays(365f); }
            set { Registry.settings.Set("subscriptionBoughtTime", value.ToBinary()); }
        }

        public static string subscriptionItemName
        {
            get { return Registry.settings.GetString("subscriptionItemName"); }
            set { Registry.settings.Set("subscriptionItemName", value); }
        }

        private static TimeSpan timeBeforeSubscriptionSo
        {
            // The default of minus ten seconds marks the value as unset. OnLogin replaces any
            // negative value with 7 or 14 days.
            get { return Registry.settings.ContainsKey("timeBeforeSubscriptionSo") ? TimeSpan.FromMilliseconds(Registry.settings.GetLong("timeBeforeSubscriptionSo")) : TimeSpan.FromSeconds(-10f); }
            set { Registry.settings.Set("timeBeforeSubscriptionSo", value.TotalMilliseconds); }
        }

        public static bool seenSubscriptionInfo
        {
            get { return Registry.settings.GetBool("seenSubscriptionInfo", false); }
            set { Registry.settings.Set("seenSubscriptionInfo", value); }
        }

        public static bool seenSubscriptionSo
        {
            get { return Registry.settings.GetBool("seenSubscriptionSo", false); }
            set { Registry.settings.Set("seenSubscriptionSo", value); }
        }

        private static int timesPaidSubscription
        {
            get { return Registry.settings.GetInt("timesPaidSubscription", 0); }
            set { Registry.settings.Set("timesPaidSubscription", value); }
        }
        
        /// <summary>
        /// Runs on the first access to Subscription, so login events are only observed after the
        /// class has been touched.
        /// </summary>
        static Subscription()
        {
            GameServer.userLogged += OnLogin;
            OnSubscriptionStateChange += OnSubscriptionChange;
        }

        private static void OnLogin()
        {
            // Uses 7 days when Config.gotTutorialMoney is set and 14 days otherwise.
            if (timeBeforeSubscriptionSo < TimeSpan.Zero) timeBeforeSubscriptionSo = TimeSpan.FromDays(Config.gotTutorialMoney ? 7 : 14);
            // Only the one-year-ahead default is in the future, so this stamps the time of the
            // first login and later logins leave it unchanged.
            if (clientUpdateTime > DateTime.Now) clientUpdateTime = DateTime.Now;
        }

        private static void OnSubscriptionChange( bool active )
        {
            if ( !seenSubscriptionSo && isSoActive )
            {
                seenSubscriptionSo = true;
                // With the 14-day delay the label is "New", and with the 7-day delay it is
                // "Updating".
                AnalyticsHelper.instance.SubscriptionSoReceived(timeBeforeSubscriptionSo > TimeSpan.FromDays(10) ? "New" : "Updating");
            }

            // A bought time in the past combined with an inactive state counts as an
            // unsubscription.
            if ( !isActive && subscriptionBoughtTime < DateTime.Now )
            {
                AnalyticsHelper.instance.SubscriptionUnsubscribed();   
                subscriptionBoughtTime = DateTime.Now + TimeSpan.FromDays(365f);
            }
            
            if ( isActive )
            {

                // Counts 30.42-day months starting from 1. For example, 45 days gives floor(1.48)
                // + 1 = 2.
                int month = Mathf.FloorToInt(Convert.ToSingle((DateTime.Now - subscriptionBoughtTime).TotalDays) / 30.42f) + 1;
                // timesPaidSubscription is persisted, so each month number is reported at most
                // once.
                if ( month > timesPaidSubscription )
                {
                    timesPaidSubscription = month;
                    AnalyticsHelper.instance.SubscriptionMonth(timesPaidSubscription);   
                }
            }
        }

    }
}
