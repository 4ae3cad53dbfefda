/*
 * Copies a target's position onto this object every frame, and records their offset at Awake for
 * drawing gizmos.
 */
using UnityEngine;

namespace Vellatix
{
	public class BeAt : MonoBehaviour
	{
		private Transform _transform;

		public Transform target;

		[SerializeField]private Vector3 _stratPosition;

		private void Awake()
		{
			// Turns off OnGUI layout passes for this behaviour.
			useGUILayout = false;
			_transform = transform;
			UpdateStartPosition();
		}

		private void Update()
		{
			if (target != null)
			{
				_transform.position = target.position;
			}
		}

		public void UpdateStartPosition()
		{
			if (target != null)
			{
				// Measured before Update moves this object onto the target, so it holds the
				// original separation.
				_stratPosition = target.position - _transform.position;
			}
		}

		private void OnDrawGizmos()
		{
			if (target == null)
			{
				return;
			}

			Gizmos.color = Color.red;
			// Red marks the target plus the stored offset, blue the target minus it.
			Gizmos.DrawSphere(target.position + _stratPosition, 0.02f);
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(target.position - _stratPosition, 0.02f);
		}
	}
}
