/*
 * While enabled, each subscription state change checks the configured bike, and if it is not
 * bought, selects a bought bike in both customizers and saves that choice to the server.
 */
using UnityEngine;
using System.Linq;

namespace Vellatix.TrialXtreme.Gui
{
	public class UICheckBike : MonoBehaviour
	{
		private void OnEnable()
		{
			Subscription.OnSubscriptionStateChange += CheckMoto;
		}
		
		private void OnDisable()
		{
			Subscription.OnSubscriptionStateChange -= CheckMoto;
		}
		
		private void CheckMoto(bool subscriptionIsActive)
		{
			if (!Config.moto.isBought)
			{
				// Sorting on negated price puts the most expensive bought, non-hidden bike first;
				// the result is null if there is none.
				MotoInfo moto = ArrayUtils.SortToList(Assets.GetItems<MotoInfo>().Where(bike => bike.isBought && !bike.hidden), bike => -bike.price).FirstOrDefault();
			
				MotoCustomizer.instance.SelectBike(moto);
				MotoUpgradeFake.instance.SelectBike(moto);
				
				GameServer.UpdateCustomization(MotoCustomizer.instance.descriptor.info, MotoCustomizer.instance.descriptor, done => {});
			}
		}
	}
}
