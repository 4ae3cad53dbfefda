/*
 * Sets GameAnalytics custom dimensions for the player: dimension 01 marks spending of 99 or more,
 * dimension 02 buckets total play minutes, and dimension 03 carries a league name or the
 * subscription state. Login and purchase messages arrive through Messenger, and subscription
 * changes arrive through a static event. League changes wait for analytics initialisation before
 * the league is resolved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Vellatix;
using Vellatix.Analytics;
using Vellatix.Gui;
using Vellatix.Social;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Analytics;
using Vellatix.TrialXtreme.Gui;

public class GameAnalyticsCustomDimensions : MonoBehaviour
{
	static GameAnalyticsCustomDimensions _instance;
	LeagueInfo _currentLeague;

    public LeagueInfo currentLeague
    {
        get { return _currentLeague; }
    }

    public static GameAnalyticsCustomDimensions instance
	{
		get { return _instance; }
	}
	
	/// <summary>
	/// The first component to wake claims the static instance; any later one destroys its whole
	/// GameObject instead of replacing it.
	/// </summary>
	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

    void OnEnable()
    {
        Messenger.AddListener<UnityException>(UILogin.EventType.Login, OnLogin);
        Messenger.AddListener<InappItem>(Vellatix.TrialXtreme.Billing.EventType.Success, OnIAPSuccess);
        Subscription.OnSubscriptionStateChange += OnSubscriptionStateChange;
    }

    void OnDisable()
    {
        Messenger.RemoveListener<UnityException>(UILogin.EventType.Login, OnLogin);
        Messenger.RemoveListener<InappItem>(Vellatix.TrialXtreme.Billing.EventType.Success, OnIAPSuccess);
        Subscription.OnSubscriptionStateChange -= OnSubscriptionStateChange;
    }

    void OnLogin(System.Exception e)
    {
        // There is a single spending tier; below 99, dimension 01 is left unchanged.
        if (Config.totalRevenue >= 99)
        {
            GameAnalytics.SetCustomDimension01("Spent $99 and over");
        }

        // Thresholds are tested from the highest down, so 200 minutes gives the 180 label and 14
        // minutes sets nothing.
        if (AnalyticsDataStorage.instance.totalPlayMinutes >= 180)
        {
            GameAnalytics.SetCustomDimension02("Played 180 minutes and over");
        }
        else if (AnalyticsDataStorage.instance.totalPlayMinutes >= 60)
        {
            GameAnalytics.SetCustomDimension02("Played 60 minutes and over");
        }
        else if (AnalyticsDataStorage.instance.totalPlayMinutes >= 15)
        {
            GameAnalytics.SetCustomDimension02("Played 15 minutes and over");
        }
    }

    void OnIAPSuccess(InappItem item)
    {
        // Adds the purchased item's price to the stored total, so a total of 90 plus a price of 10
        // reaches 100 and sets the dimension.
        if (Config.totalRevenue+item.price >= 99)
        {
            GameAnalytics.SetCustomDimension01("Spent $99 and over");
        }
    }

    void ChangeLeague(LeagueInfo newLegue)
    {
        var leagueName = AnalyticsHelper.GetLeagueName(newLegue);
        // Only names listed among the configured dimension-03 values are accepted; an unknown name
        // logs an error and leaves _currentLeague unchanged.
        if (GameAnalytics.SettingsGA.CustomDimensions03.Contains(leagueName))
        {
            _currentLeague = newLegue;
            GameAnalytics.SetCustomDimension03(leagueName);
        }
        else
        {
            Debug.LogError(string.Format("Custom dimension {0} is not exist", leagueName));
        }
    }

    /// <summary>
    /// Runs the given coroutine to completion on this component, then invokes the callback if one
    /// was passed.
    /// </summary>
    IEnumerator C_WaitFor(IEnumerator coroutine, System.Action callback)
	{
		yield return StartCoroutine(coroutine);
		if (callback != null)
		{
			callback();
		}
	}

	void OnProfileKeyChanged(string key, object value)
	{
		if (key == "league")
		{
			// The value is converted to an int league index only after initialisation finishes,
			// then resolved through the Leagues singleton.
			StartCoroutine(C_WaitFor(AnalyticsHelper.C_InitAnalytics(), delegate
			{
				ChangeLeague(Assets.GetSingleton<Leagues>().GetLeague(System.Convert.ToInt32(value)));
			}));
		}
	}

    void OnSubscriptionStateChange(bool subscribed)
    {
        GameAnalytics.SetCustomDimension03(subscribed ? "Subscribed" : "Not Subscribed");
    }
}
