/*
 * Holds the Facebook purchase reporting helpers, the Flurry analytics service, and the GAEvent
 * hierarchy used by the analytics senders and buttons. Each GAEvent subclass takes its category
 * from its own type name and stores a member of an ActionType enum in action. FlurryService logs
 * such an event as a Flurry event named by category and action, with label and value passed as
 * string parameters. FacebookService turns in-app purchases into Facebook events and keeps a
 * persistent flag recording whether the first-purchase event has been sent.
 */
using System;
using System.Collections.Generic;
using Vellatix.Json;
using Vellatix.TrialXtreme;
using UnityEngine;

namespace Vellatix.Analytics
{
	public static class FacebookService
	{
		const string KEY_FIRST_IAP_SENT = "analyticsFirstIapSent";
		
		/// <summary>
		/// Stored in Registry.settings and saved immediately on each assignment, so the flag
		/// survives restarts; it defaults to false.
		/// </summary>
		public static bool firstIapSent
		{
			get	{ return Registry.settings.GetBool(KEY_FIRST_IAP_SENT, false);	}
			set	
			{ 
				Registry.settings.Set(KEY_FIRST_IAP_SENT, value);	
				Registry.Save();
			}
		}
		
		public static void SendFirstInapp()
		{
			// The flag is set only after the event call returns, so the first-purchase event goes
			// out once across sessions.
			if (!firstIapSent)
			{
				SendSimpleEvent("User who did IAP");	
				firstIapSent = true;
			}
		}
		
		
		/// <summary>
		/// Records the first purchase if needed, then sends a purchase event with one item. The
		/// item's name serves as both content type and content id, the currency is fixed to USD,
		/// and item.newPrice is the amount.
		/// </summary>
		public static void SendInapp(InappItem item)
		{	
			SendFirstInapp();
			
			var prms = new Dictionary<string, object>()
			{
				{ "fb_num_items", 1 },
				{ "fb_content_type", item.name },
				{ "fb_content_id", item.name },
				{ "fb_currency", "USD" } 
			};
			
			SendEvent ("fb_mobile_purchase", prms, item.newPrice);
		}


		public static void SendSimpleEvent(string eventName)
		{
			SendEvent(eventName, new Dictionary<string, object>(), -1);
		}

		/// <summary>
		/// Every helper above ends here, passing the name, parameters and sum on to
		/// FacebookSocial.Event.
		/// </summary>
		public static void SendEvent(string eventName, Dictionary<string, object> prms, double sum)
		{	
			Social.FacebookSocial.Event(eventName, sum, prms);
		}
    }
}

namespace Vellatix.Analytics
{
	public class FlurryService : AbstractAnalyticsService
	{
		
		static FlurryService _instance;
		
		public static FlurryService instance
		{
			get{ return _instance;}
		}
		
		[SerializeField]
		string _apiKey;
		
		/***********event***********/
		public enum EventType
		{
			FlurryEvent,
			FlurrySimple
		}
		
		public override Enum eventType
		{
			get
			{
				return EventType.FlurryEvent;
			}
		}

		/// <summary>
		/// Null events are ignored. A GAClick with action Settings, label Menu and value -1 is
		/// logged as "Click Settings" with parameters label=Menu and value=-1.
		/// </summary>
		public override void ProcessEvent(GAEvent e)
		{
			if (e != null)
			{
				FlurrySDK.Flurry.LogEvent(e.category + " " + e.action, new Dictionary<string, string>() { { "label", e.label }, { "value", e.value.ToString() } });
			}
		}
	}
	
	
}

public abstract class GAEvent
{
	/// <summary>
	/// Typed as Enum so each subclass can store a member of its own ActionType.
	/// </summary>
	public Enum action;
	public string label;
	/// <summary>
	/// -1 is the no-value default; GameAnalyticsService attaches a value only when it is above -1.
	/// </summary>
	public int value = -1;
	
	public string category
	{
		// Drops the first two characters of the runtime type name, so GAClick gives "Click" and
		// GACoinsSpendingsForPaying20 gives "CoinsSpendingsForPaying20".
		get
		{ 
			var type = GetType ().Name;
			if (type == typeof(GAEvent).Name)
				return null;

			return type.Substring (2);
		}
	}

	public virtual bool isBusiness{ get{ return false;}}
}

public class GAEventNetwork : GAEvent
{
	public enum ActionType
	{
		Login
	}
}

public class GAClick : GAEvent 
{
	public enum ActionType
	{
		MainMenu,
		GMG,
		ToBikeShop,
		ToCustomizationShop,
		Settings,
		Duels,
		Tournaments,
		PopUps,
		Click
	}
	
	public GAClick () {}
}

public class GATimers : GAEvent 
{
	public enum ActionType
	{
		RegularRace,
		Practice,
		Timers
	}
	
	/// <summary>
	/// Label strings for timer events.
	/// </summary>
	public const string GAME_LAUNCH = "Game launch";
	
	public const string MODE_SELECTION = "Mode selection";
		
	public const string LEVEL = "LEVEL";
	
	public const string USER_PHOTO_SHARING = "User photo sharing";
	
	public const string DUEL_SCREEN = "Duel screen";
	
	public const string TOURNAMENT_SCREEN = "Tournament screen";
	
	public const string TOURNAMENT_STATUS = "Tournament status";
}

public class GASocial : GAEvent
{
	public enum ActionType
	{
		Facebook,
		GooglePlus,
		GameCenter,
		Twitter,
		ConnectFrom,
		Networks,
		Share,
		Invite,
		/// <summary>
		/// The explicit 12 changes only the underlying number; formatted event strings still use
		/// the member name.
		/// </summary>
		ChangeName = 12
	}
}

public class GARace : GAEvent
{
	public enum ActionType
	{
		Depot,
		Construction,
		Docks,
		Factory,
		Thai,
	}
}

/// <summary>
/// Uses the inherited GARace.ActionType but still gets its own category, "Practice".
/// </summary>
public class GAPractice : GARace
{
}

public class GARegularRace : GARace
{}

public class GADuel : GARace
{
	/// <summary>
	/// This nested ActionType hides the one inherited from GARace within this class.
	/// </summary>
	public enum ActionType
	{
		General,
		Timers,
		Duels,
		Start,
		Finish
	}
}

public class GATournament : GARace
{
	public enum ActionType
	{
		Types,
		All,
		Returning
	}
}

public class GAMessages : GAEvent
{
	public enum ActionType
	{
		GetReward,
		Revenge,
		OpenMessageBox = 3
	}
}

public class GACoinsSpendings : GAEvent
{
	public enum ActionType
	{
		General,
		BikeShopBuy,
		BikeShopUprade,
		CustomizationShop,
		CoinSpendings
	}
}

/// <summary>
/// Shares the parent's actions but gets its own category, here "CoinsSpendingsForPaying".
/// </summary>
public class GACoinsSpendingsForPaying : GACoinsSpendings
{
}

public class GACoinsSpendingsForPaying20 : GACoinsSpendings
{
}

public class GACoinsSpendingsForPaying100 : GACoinsSpendings
{
}

public class GAIAP : GAEvent
{
	public enum ActionType
	{
		Success,
        Fail,
		ActionBefore,
		ActionAfter,
		ProductAfter,
		StartingPack,
		SuccessSocial,
		SuccessByLevels,
		Cancel,
		Coins_New,
		Package,
		UnlockWorldForCoins
	}
}

public class GAGameMode : GARace
{
	public enum ActionType
	{
		Controls
	}
}

public class GAActionAfterIAPNew : GAEvent
{
	public enum ActionType
	{
		Gameplay,
		BuyBike,
		UpgradeBike,
		CustomizeRider_RegularShop,
		CustomizeRider_PrestigeShop
	}
}

public class GAActionBeforeIAPNew : GAEvent
{
	public enum ActionType
	{
		ActionBeforeIAP,
		ActionBeforeIAP_No_Tutorial
	}
}

public class GACustomization : GAEvent
{
	public enum ActionType
	{
		Rider_Body,
		Rider_pants,
		Rider_helmet,
		Rider_shoes,
		Rider_hands,
		Prestige,
		StoreCompare,
		Session
	}
}

public class GABikeShop : GAEvent
{
	public enum ActionType
	{
		ActionBeforeUpgrade,
		ActionBeforeBuy,
		StoreCompare,
		MidLevel,
		MenuStore
	}
}

public class GAGameplay : GAEvent
{
	public enum ActionType
	{
		Depot,
		Construction,
		Docks,
		Factory,
		RaceForCache,
		VsFriend,
		Practice,
		Restarts,
		Crashes,
		Gameplay,
		Canyon,
		Checkpoints,
		Thai
	}
}

public class GAInGameMessages : GAEvent
{
	public enum ActionType
	{
		YouLose,
		Tournaments,
		DuelWon
	}
}

public class GAPopups : GAEvent
{
	public enum ActionType
	{
		ConnectToFB,
		OpenTournaments
	}
}

public class GAFacebook : GAEvent
{
	public enum ActionType
	{
		fb_mobile_purchase
	}
}

public class GASessions : GAEvent
{
	public enum ActionType
	{
		Count,
		GameplayLength
	}
}

public class GASponsorship : GAEvent
{
	public enum ActionType
	{
		Depot,
		Construction,
		Docks,
		Factory,
		Canyon,
		Thai
	}
}

public class GAPlayer : GAEvent
{
	public enum ActionType
	{
		ChangeUsername
	}
}

public class GACoinsEarning : GAEvent
{
	public enum ActionType
	{
		DailyBonus,
		WinRaceForCash,
		WinDuel,
		WinTournament,
		Stars,
		Share,
		Invite,
		ConnectToFb,
		ConnectToTwitter,
		ConnectToGoogle
	}
}

public class GAPopupSkipLevel : GAEvent
{
	public enum ActionType
	{
		ForCoinsShown,
		ForFreeShown,
		ForCoinsPaid
	}
}

public class GALevelNotCompleteAfterWeek : GAEvent
{
	public enum ActionType
	{
		LevelNotComplete
	}
}
