using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Content item sold for coins and fame; free items count as bought.
	/// </summary>
	public class ShopAsset : Asset
	{
		public int priceCoins;
		public int priceFame;
		public LeagueInfo league;

		public int price { get { return priceCoins; } }

		public bool isBought { get { return priceCoins <= 0 && priceFame <= 0 || this.ProfileGetBool("bought"); } }

		public bool isLockedByLeague()
		{
			// A league missing from the list gives index -1, so it never locks; an asset with no
			// league never locks either.
			return league && Assets.GetSingleton<Leagues>().all.IndexOf(league) > Config.leagueIndex;
		}

		public void EncodeBought(JsonHash hash)
		{
			if (isBought)
			{
				hash.AddOrSet(ComposedKey("bought"), true);
			}
		}

		protected static T GetFree<T>() where T : ShopAsset
		{
			return Assets.GetItems<T>().FirstOrDefault(item => item.priceCoins <= 0);
		}
	}
}
