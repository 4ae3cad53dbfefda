using System.Globalization;

namespace Vellatix.TrialXtreme
{
	public partial class BillingAndroid
	{
		/// <summary>
		/// The store's price of a queried product; false while the store has given none.
		/// </summary>
		public bool GetCurrencyValues(string productName, out string currency, out string price, out string floatPrice)
		{
			var sku = _productList == null ? null : _productList.FirstOrDefault(s => s.productId == productName);
			currency = sku == null ? null : sku.priceCurrencyCode;
			price = floatPrice = sku == null ? null : (sku.priceAmountMicros / 1000000f).ToString(CultureInfo.InvariantCulture);
			return sku != null && sku.priceAmountMicros > 0;
		}
	}
}
