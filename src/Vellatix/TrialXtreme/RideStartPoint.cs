using System;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class RideStartPoint : MonoBehaviour
	{
		public static event Action<RideStartPoint> enter;

		public Transform respawn;

		bool _entered;

		public float positionZ
		{
			get { return transform.position.z; }
		}

		void OnTriggerEnter(Collider coll)
		{
			Moto moto = coll.GetParentComponent<Moto>();
			// Fires once per point; only the ride's moto counts, except in a ViewShadowRide, where
			// any moto triggers it.
			if (_entered || !moto || moto != Ride.instance.moto && !(Ride.concreteRide is ViewShadowRide))
				return;
			_entered = true;
			if (enter != null)
				enter(this);
		}
	}
}
