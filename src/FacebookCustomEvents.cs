/*
 * Reports the player's cumulative revenue bracket to Facebook as a named custom event, rechecking
 * after each login message and each successful in-app purchase message.
 */
using UnityEngine;
using Vellatix;
using Vellatix.Gui;
using Vellatix.Json;
using Vellatix.Social;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;

public class FacebookCustomEvents : MonoBehaviour
{
	/// <summary>
	/// Each AddListener is matched in OnDisable by a RemoveListener with the same key and handler.
	/// </summary>
	void OnEnable()
    {
        Messenger.AddListener<UnityException>(UILogin.EventType.Login, OnLogin);
        Messenger.AddListener<InappItem>(Vellatix.TrialXtreme.Billing.EventType.Success, OnIAPSuccess);
	}

	void OnDisable()
	{
        Messenger.RemoveListener<UnityException>(UILogin.EventType.Login, OnLogin);
		Messenger.RemoveListener<InappItem>(Vellatix.TrialXtreme.Billing.EventType.Success, OnIAPSuccess);
	}
	
	void OnLogin(System.Exception e)
	{
		CheckRevenue ();
	}
	
	void OnIAPSuccess(InappItem item)
	{
		CheckRevenue ();
	}
	
	/// <summary>
	/// Buckets Config.totalRevenue into half-open ranges; for example 12.0 falls in [9.80, 24.50)
	/// and sends user_spent_11_25_dollars. A total of zero or below sends nothing, and the same
	/// bracket is resent on every trigger.
	/// </summary>
	void CheckRevenue()
	{
		var totalRevenue = Config.totalRevenue;
		
		if (totalRevenue > 0 && totalRevenue < 1.90f)
		{
			FacebookSocial.Event ("user_spent_1_dollar");
		}
		else if (totalRevenue >= 1.90f && totalRevenue < 9.80f)
		{
			FacebookSocial.Event ("user_spent_2_10_dollars");
		}
		else if (totalRevenue >= 9.80f && totalRevenue < 24.50f)
		{
			FacebookSocial.Event ("user_spent_11_25_dollars");
		}
		else if (totalRevenue >= 24.50f && totalRevenue < 49.50f)
		{
			FacebookSocial.Event ("user_spent_26_50_dollars");
		}
		else if (totalRevenue >= 49.50f && totalRevenue < 99.50f)
		{
			FacebookSocial.Event ("user_spent_51_99_dollars");
		}
		else if (totalRevenue >= 99.50f)
		{
			FacebookSocial.Event ("user_spent_100_dollars");
		}
	}
}
