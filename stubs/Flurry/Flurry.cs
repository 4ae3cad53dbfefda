// Stand-in for the Flurry analytics SDK: each event goes to the log, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace FlurrySDK
{
	public static class Flurry
	{
		public static void LogEvent(string eventId, IDictionary<string, string> parameters)
		{
			var text = eventId;
			foreach (var pair in parameters)
			{
				text += " " + pair.Key + "=" + pair.Value;
			}
			Debug.Log("Flurry event: " + text);
		}
	}
}
