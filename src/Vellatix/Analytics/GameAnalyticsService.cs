/*
 * Forwards analytics to the GameAnalytics SDK as design, business, resource and progression
 * events. Design events arrive either as GAEvent objects or as strings that the static
 * SendSimpleEvent and SendCustomEvent post through Messenger, where instances subscribed in
 * OnEnable receive them. Design strings are colon-separated, and a value is attached only when it
 * is above -1. The static business, resource and progression senders call the SDK directly and log
 * their arguments as JSON when debug was set at Start.
 */
using System;
using UnityEngine;
using GameAnalyticsSDK;
using Vellatix.Json;

namespace Vellatix.Analytics
{
	public class GameAnalyticsService : AbstractAnalyticsService
	{
		public static string prefix = "GameAnalytics:::";
		
		static bool _logDebug;

		/***********event***********/
		public enum EventType
		{
			GameAnalyticsEvent,
			GameAnalyticsEventSimple,
			GameAnalyticsEventCustom
		}

		public override Enum eventType
		{
			get
			{
				return EventType.GameAnalyticsEvent;
			}
		}

		void Start()
		{
			// Copies the instance debug flag into a static field so the static senders can check
			// it; it stays false until some instance has started.
			_logDebug = debug;
		}

		void OnEnable()
		{
			global::Messenger.AddListener<string>(EventType.GameAnalyticsEventSimple, ProcessSimpleEvent);
			global::Messenger.AddListener<string[]>(EventType.GameAnalyticsEventCustom, ProcessCustomEvent);
		}

		void OnDisable()
		{
			global::Messenger.RemoveListener<string>(EventType.GameAnalyticsEventSimple, ProcessSimpleEvent);
			global::Messenger.RemoveListener<string[]>(EventType.GameAnalyticsEventCustom, ProcessCustomEvent);
		}

		public void ProcessSimpleEvent(string eventName)
		{
			ProcessEvent(eventName, -1);
		}

		/// <summary>
		/// The last argument is tried as a number. {"Shop","Bike","5"} sends "Shop:Bike" with value
		/// 5, while {"Shop","Bike","Red"} sends "Shop:Bike:Red" with no value. A parsed -3 is sent
		/// with no value at all, and fewer than two arguments are ignored.
		/// </summary>
		public void ProcessCustomEvent(string[] eventArgs)
		{
			if (eventArgs.Length < 2)
				return;

			var strValue = eventArgs[eventArgs.Length - 1];
			bool hasValue = false;
			float value = -1;

			if (!string.IsNullOrEmpty(strValue) && float.TryParse(strValue, out value))
			{
				hasValue = true;
			}

			var eventString = string.Empty;
			for (int i = 0; i < eventArgs.Length - 1; i++)
			{
				if (i > 0)
					eventString += ":";

				eventString += eventArgs[i];
			}

			if (hasValue)
			{
				ProcessEvent(eventString, value);
			}
			else
			{
				eventString = eventString + ":" + strValue;
				ProcessSimpleEvent(eventString);
			}
		}

		/// <summary>
		/// Skips events with no category or action; otherwise sends "category:action:label", such
		/// as "Click:Settings:Menu".
		/// </summary>
		public override void ProcessEvent(global::GAEvent e)
		{
			var category = e.category;
			var action = e.action;

			if (category == null || action == null)
				return;

			var eventString = string.Format("{0}:{1}:{2}", e.category, e.action, e.label);
			ProcessEvent(eventString, e.value);
		}

		void ProcessEvent(string eventString, float value)
		{
			// A value of -1 or below counts as absent, while 0 is sent as a value.
			if (value > -1)
			{
				GameAnalytics.NewDesignEvent(eventString, value);
			}
			else
			{
				GameAnalytics.NewDesignEvent(eventString);
			}
			
			if(debug)
				global::Debug.LogError(prefix + " " +  eventString + "=" + value);
		}

		protected override void PauseApplication()
		{
		}

		protected override void QuitApplication()
		{
		}

		public static void SendSimpleEvent(string eventString)
		{
			global::Messenger.Invoke<string>(EventType.GameAnalyticsEventSimple, eventString);
		}

		public static void SendCustomEvent(params string[] args)
		{
			global::Messenger.Invoke<string[]>(EventType.GameAnalyticsEventCustom, args);
		}

		public static void SendBusinnessEvent(string currency, int amount, string itemType, string itemId, string cartType, string reciept, string signature)
		{
			// The SDK call happens before the optional debug log of the same arguments.
			GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, cartType, reciept, signature);
			
			if(_logDebug)
			{
				var hash = new JsonHash();
				
				hash.AddOrSet("currency", currency);
				hash.AddOrSet("amount-in-cents", amount);
				hash.AddOrSet("itemType", itemType);
				hash.AddOrSet("itemId", itemId);
				hash.AddOrSet("cartType", cartType);
				hash.AddOrSet("reciept", reciept);
				hash.AddOrSet("signature", signature);
				
				global::Debug.LogError(string.Format("{0} SendBusinnessEvent {1}", prefix, hash.ToString()));
			}
		}

		public static void SendResourceEvent(GAResourceFlowType flowType, string currency, int amount, string itemType, string itemId)
		{
			// The item type is checked before the currency against the GameAnalytics settings
			// lists; a missing entry logs an error, and no event is sent.
			if (!CheckItemTypeExist(itemType))
			{
				global::Debug.LogError(string.Format("!!!{0} - GA Settings does not contain current item type: {1}", prefix, itemType));
				return;
			}

			if (!CheckCurrencyExist(currency))
			{
				global::Debug.LogError(string.Format("!!!{0} - GA Settings does not contain current currency: {1}", prefix, currency));
				return;
			}

			GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
			
			if(_logDebug)
			{
				var hash = new JsonHash();
				
				hash.AddOrSet("flowType", flowType);
				hash.AddOrSet("currency", currency);
				hash.AddOrSet("amount", amount);
				hash.AddOrSet("itemType", itemType);
				hash.AddOrSet("itemId", itemId);
				
				global::Debug.LogError(string.Format("{0} SendResourceEvent {1}", prefix, hash.ToString()));
			}
		}

		public static void SendProgressionEvent(GAProgressionStatus status, string package, string level)
		{
			// Both package and level must be non-empty; this sender logs its debug output before
			// calling the SDK.
			if(string.IsNullOrEmpty(package))
			{
				global::Debug.LogError("Parameter package must contain value");
				return;
			}
			
			if(string.IsNullOrEmpty(level))
			{
				global::Debug.LogError("Parameter level must contain value");
				return;
			}
			
			if(_logDebug)
			{
				var hash = new JsonHash();
				
				hash.AddOrSet("status", status);
				hash.AddOrSet("package", package);
				hash.AddOrSet("level", level);
				
				global::Debug.LogError(string.Format("{0} SendProgressionEvent {1}", prefix, hash.ToString()));	
			}
			
			GameAnalytics.NewProgressionEvent(status, package, level);
		}

		/// <summary>
		/// Looks the name up in the resource lists configured in the GameAnalytics settings.
		/// </summary>
		static bool CheckItemTypeExist(string itemType)
		{
			return GameAnalytics.SettingsGA.ResourceItemTypes.Contains(itemType);
		}
		
		static bool CheckCurrencyExist(string currency)
		{
			return GameAnalytics.SettingsGA.ResourceCurrencies.Contains(currency);
		}
	}
}
