using System.Collections.Generic;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Special offers received from the server, by id; one set per shop type.
	/// </summary>
	public class Shop<T>
	{
		public static readonly Dictionary<string, SpecialOffer> specialOffers = new Dictionary<string, SpecialOffer>();

		public static IEnumerable<SpecialOffer> specialOffersList { get { return specialOffers.Values; } }
	}

	public class Shop : Shop<Shop>
	{
		/// <summary>
		/// The live offer naming the item; a sale of everything covers all but store products, and
		/// double coins covers store products.
		/// </summary>
		public static SpecialOffer GetSpecialOffer(Asset item)
		{
			bool inapp = item is InappItem;
			return specialOffersList.FirstOrDefault(so => so.isLive && (so.itemsAssets.Contains(item) || so.type == SoType.SaleAll && !inapp || so.type == SoType.DoubleCoins && inapp));
		}

		public static SpecialOffer GetTournamentsBonusSpecialOffer()
		{
			return GetLive(SoType.TournamentsBonus);
		}

		public static SpecialOffer GetDuelsBonusSpecialOffer()
		{
			return GetLive(SoType.DuelsBonus);
		}

		public static SpecialOffer GetRaceForCashBonusSpecialOffer()
		{
			return GetLive(SoType.RaceForCashBonus);
		}

		static SpecialOffer GetLive(SoType type)
		{
			return specialOffersList.FirstOrDefault(so => so.isLive && so.type == type);
		}
	}

	public class ShopHalloween : Shop<ShopHalloween>
	{
	}

	public class ShopXmas2016 : Shop<ShopXmas2016>
	{
	}

	public class ShopXmas : ShopXmas2016
	{
	}
}
