using System.Collections.Generic;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// A store product: price in US dollars, the coins and items it gives. Its store id is its name.
	/// </summary>
	public class InappItem : Asset
	{
		public float price;
		public int coins;
		public Asset[] items = new Asset[0];
		public string description;
		public bool hidden;
		public bool isSubscription;
		public bool nonConsumable;

		public string purchaseName { get { return name; } }

		public string currencyCode { get { return Billing.GetProduct(name).currency; } }

		public string localPrice { get { return Billing.GetProduct(name).price; } }

		public float newPrice { get { return Billing.GetProduct(name).floatPrice; } }

		/// <summary>
		/// The product giving the same coins at the offer's price.
		/// </summary>
		public InappItem GetSaleIap(float salePrice)
		{
			return Assets.GetItems<InappItem>().FirstOrDefault(item => item.coins == coins && UnityEngine.Mathf.Approximately(item.price, salePrice));
		}

		public static List<InappItem> GetInapps()
		{
			return Assets.GetItems<InappItem>().Where(item => !item.hidden).ToList();
		}
	}

	/// <summary>
	/// Links of the product: support e-mail, store page, licence and privacy pages, Facebook page.
	/// </summary>
	public class ProductInfo : Asset
	{
		public float version;
		public string supportEmail;
		public string appUrl;
		public string linkToMarket;
		public string licenseUrl;
		public string privacyUrl;
		public string facebookPageUrl;
		public string facebookPluginAddress;

		public static ProductInfo instance { get { return Assets.GetSingleton<ProductInfo>(); } }

		public static float AppVersion { get { return instance.version; } }

		public string FormatSupportEmail(string profileId, string subjectKey, string body = null)
		{
			return string.Format("{0}?subject={1}&body={2}", supportEmail, UnityEngine.WWW.EscapeURL(LanguageUtils.Localize(subjectKey)), UnityEngine.WWW.EscapeURL(profileId + "\n" + body));
		}
	}

	/// <summary>
	/// A link to another game, shown with its icon in the more-games list.
	/// </summary>
	public class GameLinkInfo : Asset
	{
		public string url;

		public static IEnumerable<GameLinkInfo> GetIcons()
		{
			return Assets.GetItems<GameLinkInfo>();
		}
	}
}
