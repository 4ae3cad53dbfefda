/*
 * List-driven version of the timer button. Each time the assigned UIList reports updated items, it
 * either records a start time under its label or, for Stop, reads that time back and sends a
 * GATimers event with the elapsed whole seconds.
 */
using UnityEngine;
using Vellatix.Analytics;
using Vellatix.Gui;
using Vellatix.TrialXtreme;

public class UIAnalyticsTimerSender : MonoBehaviour
{
	[SerializeField]
	GATimers.ActionType _actionType;

	[SerializeField]
	string _label;

    [SerializeField]
    UIList _list;

    [SerializeField]
    UIGrid _grid;

    [SerializeField]
    TimersEventsHelper.TimerAction _timerAction;

    [SerializeField]
	int value = -1;
	
	[SerializeField]
	bool _sendToGoogleAnalytics = true;

	[SerializeField]
	bool _sendToGameAnalytics = true;

    [SerializeField]
	bool _sendToFlurryAnalytics = true;

	float _startTime;

	/// <summary>
	/// Subscribes only when a list is assigned; OnDisable unsubscribes under the same check.
	/// </summary>
	void OnEnable()
	{
        if (_list != null)
        {
            _list.OnItemsUpdated += AfterListUpdated;
        }
    }

    void OnDisable()
    {
        if (_list != null)
        {
            _list.OnItemsUpdated -= AfterListUpdated;
        }
    }

    void AfterListUpdated()
    {
        if (_timerAction == TimersEventsHelper.TimerAction.Start)
        {
            _startTime = Time.time;
            if (TimersEventsHelper.times.ContainsKey(_label))
            {
                TimersEventsHelper.times[_label] = _startTime;
            }
            else
            {
                TimersEventsHelper.times.Add(_label, _startTime);
            }
        }
        else if (_timerAction == TimersEventsHelper.TimerAction.Stop)
        {
            // The entry is kept after a Stop, so later updates measure from the same start.
            if (TimersEventsHelper.times.ContainsKey(_label))
            {
                _startTime = TimersEventsHelper.times[_label];
                SendEvent();
            }
        }
    }

    /// <summary>
    /// Built anew on each read, so the value reflects Time.time at the moment the event is
    /// requested.
    /// </summary>
    GAEvent evnt
	{
		get
		{
			return new GATimers()
			{
				action = _actionType,
				label = _label,
				value = (int) (Time.time - _startTime)
			};
		}
	}

	/// <summary>
	/// Forwards only to registered Flurry services while the Flurry flag is set, and each match
	/// receives a freshly built event.
	/// </summary>
	void SendEvent()
	{
		foreach(var info in AnalyticsController.services)
		{
			if (_sendToFlurryAnalytics && info.service is FlurryService)
				info.service.ProcessEvent(evnt);
		}
	}
}
