using System;
using System.Collections.Generic;
using Vellatix.Json;

namespace Vellatix
{
	public enum SoType
	{
		Bike,
		FreeBike,
		FreeDuel,
		Iap,
		Package,
		DuelsBonus,
		TournamentsBonus,
		SaleAll,
		DoubleCoins,
		FreeBikeUpgrade,
		FreeCustomization,
		RaceForCashBonus
	}

	/// <summary>
	/// A timed offer from the server. newPrice is the offer price, or a percent for a sale of
	/// everything and for double coins; remain is in seconds.
	/// </summary>
	public class SpecialOffer
	{
		public string id;
		public SoType type;
		public string description;
		public bool auto;
		public bool isBought;
		public float newPrice;
		public string newItem;
		public int limit;
		public string[] items;
		public List<Asset> itemsAssets;
		public List<Asset> rewardItems;

		readonly DateTime _receiveTime = DateTime.Now;
		float _remain;

		public SpecialOffer(JsonHash hash)
		{
			hash.TryGet("_id", out id);
			hash.TryGet("type", out type);
			hash.TryGet("description", out description);
			hash.TryGet("auto", out auto);
			hash.TryGet("bought", out isBought);
			hash.TryGet("newPrice", out newPrice);
			hash.TryGet("newItem", out newItem);
			hash.TryGet("limit", out limit);
			hash.TryGet("remain", out _remain);
			hash.TryGetStrings("items", out items);
			string[] rewards;
			hash.TryGetStrings("rewardItems", out rewards);
			itemsAssets = GetAssets(items);
			rewardItems = GetAssets(rewards);
		}

		static List<Asset> GetAssets(string[] names)
		{
			return (names ?? new string[0]).Select(name => Assets.GetItem<Asset>(name)).SelectNotNull().ToList();
		}

		public float secondsRemain { get { return _remain - (float)(DateTime.Now - _receiveTime).TotalSeconds; } }

		public bool isLive { get { return !isBought && secondsRemain > 0f; } }
	}

	/// <summary>
	/// An offer made through GameOfWhales on one product: its price times priceFactor, its coins
	/// times countFactor.
	/// </summary>
	public class GOW_SpecialOffer : SpecialOffer
	{
		public string product;
		public float priceFactor;
		public float countFactor;

		public GOW_SpecialOffer(JsonHash hash)
			: base(hash)
		{
			hash.TryGet("product", out product);
			hash.TryGet("priceFactor", out priceFactor);
			hash.TryGet("countFactor", out countFactor);
		}
	}

	public class SpecialOfferPackage : SpecialOffer
	{
		public SpecialOfferPackage(JsonHash hash)
			: base(hash)
		{
		}
	}
}
