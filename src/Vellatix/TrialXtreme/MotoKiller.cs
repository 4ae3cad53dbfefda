using UnityEngine;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Класс убивающий байкера при соприкосновении.
	/// </summary>
	public class MotoKiller : MonoBehaviour
	{
		/// <summary>
		/// The rider object gets Kill itself, while a hit bike part sends Kill upwards so the
		/// component on the bike root receives it.
		/// </summary>
		void OnTriggerEnter (Collider coll)
		{
			// rider layer
			if (coll.gameObject.layer == 9)
				coll.gameObject.SendMessage ("Kill", SendMessageOptions.DontRequireReceiver);

			// moto and moto renderer layers
			if (coll.gameObject.layer == 8 || coll.gameObject.layer == 12)
				coll.gameObject.SendMessageUpwards ("Kill", SendMessageOptions.DontRequireReceiver);
		}
	}
}
