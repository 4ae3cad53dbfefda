/*
 * Times the interval between two buttons that share a label: a Start button records Time.time, and
 * a Stop button reads it back and sends a GATimers event.
 */
using UnityEngine;

public class UIAnalyticsTimerButton : UISelectableEventButton
{
    float _startTime;

    [SerializeField]
	TimersEventsHelper.TimerAction _timerAction;

	[SerializeField]
	GATimers.ActionType _action;

	/// <summary>
	/// Elapsed seconds are truncated, so a start at 12.4 read at 47.9 gives 35.
	/// </summary>
	protected override GAEvent evnt
	{
		get
		{
			return new GATimers()
			{
				action = _action,
				label = label,
				value = (int) (Time.time - _startTime)
			};
		}
	}

	void OnClick ()
	{
		// Starting again overwrites the stored time, and a Stop with no prior Start sends nothing.
		if (_timerAction == TimersEventsHelper.TimerAction.Start)
		{
			_startTime = Time.time;
			if (TimersEventsHelper.times.ContainsKey (label))
			{
				TimersEventsHelper.times [label] = _startTime;
			}
			else
			{
				TimersEventsHelper.times.Add (label, _startTime);
			}
		}
		else if (_timerAction == TimersEventsHelper.TimerAction.Stop)
		{
			if (TimersEventsHelper.times.ContainsKey (label))
			{
				_startTime = TimersEventsHelper.times [label];
				SendEvent();
			}
		}
	}
}
