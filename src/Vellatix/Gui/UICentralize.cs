/*
 * Every frame, in the editor too, moves this object so the world center of its NGUI widget bounds
 * lands on _anchor, read in the parent's local space when there is a parent.
 */
using UnityEngine;

namespace Vellatix.Gui {
	[ExecuteInEditMode]
	public class UICentralize : MonoBehaviour {
		[SerializeField]
		Vector3 _anchor;
		Transform _transform;
		Transform _parentTransform;

		void Awake() {
			_transform = transform;
			_parentTransform = _transform.parent;
			ResetCenterToAnchor();
		}

		void Update() {
			ResetCenterToAnchor();
		}

		void ResetCenterToAnchor() {
			Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(_transform);
			Vector3 anchor = _anchor;
			if(_parentTransform) {
				anchor = _parentTransform.TransformPoint(_anchor);
			}
			_transform.Translate(anchor - bounds.center, Space.World);
		}
	}
}
