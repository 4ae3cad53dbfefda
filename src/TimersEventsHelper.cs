/*
 * Process-wide table mapping a timer label to the Time.time at which it started, read and written
 * by both the timer button and the list-driven timer sender.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimersEventsHelper : MonoBehaviour
{
	#region Private Properties

    static Dictionary<string, float> _times = new Dictionary<string, float>();

    #endregion

	#region Public Properties
	
	public static Dictionary<string, float> times{ get{ return _times;}}

    #endregion
	
	#region Enum types
	
    public enum TimerAction
    {
		Start,Stop
	}
	
	#endregion
}
