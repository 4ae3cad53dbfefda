/*
 * Applies the serialized local position once at start, then removes the component.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Components
{
	public class LocalPosition : MonoBehaviour
	{
		[SerializeField]
		Vector3 localPosition;
		
		void Start()
		{
			transform.localPosition = localPosition;
			Destroy(this);
		}
	}
}
