using UnityEngine;

namespace Vellatix.TrialXtreme
{
	/// <summary>
	/// Класс убивающий байкера при соприкосновении.
	/// </summary>
	public class MotoKillerPhysics : MonoBehaviour
	{
		/// <summary>
		/// Same routing as the trigger version, but for solid colliders, so the hazard also blocks
		/// the bike physically.
		/// </summary>
		void OnCollisionEnter (Collision coll)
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
