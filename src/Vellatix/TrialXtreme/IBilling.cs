using System;
using System.Collections.Generic;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// A store behind Billing: buys items, restores and queries what the store holds, gives store prices.
	/// </summary>
	public interface IBilling
	{
		event Action billingIsSupported;
		event Action<bool> purchaseInProgress;

		void QueryInventory(List<string> newSKUs);
		void Buy(InappItem item, Action<bool> onComplete, Action<string> onFailed, Action<string> onCancelled);
		void RestorePurchases(Action onSuccess, Action<string> onFail);
		bool GetCurrencyValues(string productName, out string currency, out string price, out string floatPrice);
		bool IsInventoryQueryOk();
	}
}
