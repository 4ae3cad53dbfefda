// Stand-in for the Kochava tracker SDK: each event goes to the log, nothing is sent.
using UnityEngine;

namespace Kochava
{
	public enum EventType
	{
		Purchase
	}

	public class Event
	{
		readonly EventType _type;
		public double price;
		public string currency;
		public string name;

		public Event(EventType type)
		{
			_type = type;
		}

		public override string ToString()
		{
			return _type + " name=" + name + " price=" + price + " currency=" + currency;
		}
	}

	public static class Tracker
	{
		public static void SendEvent(Event kochavaEvent)
		{
			Debug.Log("Kochava event: " + kochavaEvent);
		}
	}
}
