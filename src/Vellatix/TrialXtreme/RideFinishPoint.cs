/*
 * Raises the static enter event the first time the current ride's bike touches this trigger; later
 * touches and other bodies are ignored.
 */
using System;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class RideFinishPoint : MonoBehaviour
	{
		public static event Action<RideFinishPoint> enter;

		bool _entered;

		public float positionZ
		{
			get { return transform.position.z; }
		}

		void OnTriggerEnter(Collider coll)
		{
			Moto moto = coll.GetParentComponent<Moto>();
			if (_entered || !moto || moto != Ride.instance.moto)
				return;
			_entered = true;
			if (enter != null)
				enter(this);
		}
	}
}
