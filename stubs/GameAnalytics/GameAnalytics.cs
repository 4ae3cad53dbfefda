// Stand-in for the GameAnalytics SDK core: each event goes to the log, nothing is sent; settings come from Resources/GameAnalytics/Settings.
using System.Collections.Generic;
using GameAnalyticsSDK.Setup;
using GameAnalyticsSDK.Wrapper;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Undefined,
		Start,
		Complete,
		Fail
	}

	public enum GAResourceFlowType
	{
		Undefined,
		Source,
		Sink
	}

	public static class GameAnalytics
	{
		static Settings _settings;

		public static Settings SettingsGA
		{
			get { return _settings ?? (_settings = Resources.Load<Settings>("GameAnalytics/Settings") ?? ScriptableObject.CreateInstance<Settings>()); }
		}

		public static void NewDesignEvent(string eventName)
		{
			GA_Wrapper.AddDesignEvent(eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			GA_Wrapper.AddDesignEvent(eventName, eventValue);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			GA_Wrapper.AddProgressionEvent(progressionStatus, progression01, progression02, null);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			GA_Wrapper.AddResourceEvent(flowType, currency, amount, itemType, itemId);
		}

		/// <summary>
		/// Receipt and signature are ignored; the real SDK sends them with the business event for
		/// receipt validation.
		/// </summary>
		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Debug.Log("GameAnalytics business: " + currency + " " + amount + " " + itemType + ":" + itemId + " cart " + cartType);
		}

		/// <summary>
		/// Only logged here; the real SDK keeps the dimension and attaches it to later events.
		/// </summary>
		public static void SetCustomDimension01(string dimension)
		{
			Debug.Log("GameAnalytics dimension 01: " + dimension);
		}

		public static void SetCustomDimension02(string dimension)
		{
			Debug.Log("GameAnalytics dimension 02: " + dimension);
		}

		public static void SetCustomDimension03(string dimension)
		{
			Debug.Log("GameAnalytics dimension 03: " + dimension);
		}
	}
}

namespace GameAnalyticsSDK.Setup
{
	public class Settings : ScriptableObject
	{
		public List<string> ResourceCurrencies = new List<string>();
		public List<string> ResourceItemTypes = new List<string>();
		public List<string> CustomDimensions03 = new List<string>();
	}
}

namespace GameAnalyticsSDK.Wrapper
{
	public static class GA_Wrapper
	{
		public static void AddDesignEvent(string eventID)
		{
			Debug.Log("GameAnalytics design: " + eventID);
		}

		public static void AddDesignEvent(string eventID, float eventValue)
		{
			Debug.Log("GameAnalytics design: " + eventID + " = " + eventValue);
		}

		public static void AddProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
		{
			Debug.Log("GameAnalytics progression: " + progressionStatus + " " + progression01 + ":" + progression02 + ":" + progression03);
		}

		public static void AddProgressionEventWithScore(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
		{
			Debug.Log("GameAnalytics progression: " + progressionStatus + " " + progression01 + ":" + progression02 + ":" + progression03 + " score " + score);
		}

		public static void AddResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Debug.Log("GameAnalytics resource: " + flowType + " " + amount + " " + currency + " " + itemType + ":" + itemId);
		}
	}
}
