namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Notes the subscriptions the store reports; an inventory query that found none ends the subscription.
	/// </summary>
	public class BillingAndroidHelper
	{
		public static readonly BillingAndroidHelper instance = new BillingAndroidHelper();

		private bool _subscribed;

		public void AddSubscription(GooglePurchase purchase)
		{
			_subscribed = true;
		}

		public void QueringEnds()
		{
			if (!_subscribed)
			{
				Subscription.isActive = false;
			}
			_subscribed = false;
		}
	}
}
