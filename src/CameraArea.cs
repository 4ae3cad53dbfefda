/*
 * Trigger boxes that, while something is inside, adjust a camera position and supply camera
 * distance and lag settings. Entering adds the area to a static list shared by all areas and sets
 * the blend direction up, and exiting sets it down. FixedUpdate ramps a 0..1 weight and drops the
 * area from the list once the weight reaches zero. Static Check passes a position through every
 * listed area in list order, each weighted by its own weight. The static getters return the first
 * live area's value, or fixed defaults when none is listed.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CameraArea : MonoBehaviour {
	private static List<CameraArea> _current = new List<CameraArea>();
	/// <summary>
	/// Blend weight, clamped to 0..1; with a fixedDeltaTime of 0.02 it goes from 0 to 1 in 50
	/// steps.
	/// </summary>
	private float _time;

	public float x = 15;
	public bool useX = true;
	public float y;
	public float z;
	public bool useY;
	public bool useZ;

	public float minDistance = 4;
	public float maxDistance = 11;
	public float lagLimit;
	private Transform _transform;
	/// <summary>
	/// Stays 0 until the first trigger event, so the weight does not move before then.
	/// </summary>
	private int _mult = 0;

	private void Awake() {
		_transform = transform;
		GetComponent<Collider>().isTrigger = true;
	}

	private void OnDisable() {
		_current.Remove(this);
	}

	void OnDrawGizmos () {
		Gizmos.color = new Color(0, 0, 1, 0.1f);
		Gizmos.matrix = transform.localToWorldMatrix;
		var col = GetComponent<BoxCollider>();
		Gizmos.DrawCube(col.center, col.size);

		Gizmos.color = new Color (1, 0, 1, 1);
		if (useY) {
			Gizmos.DrawLine (new Vector3 (0, y, col.center.z - col.size.z/2), new Vector3 (0, y, col.center.z + col.size.z/2));
		}
		if (useZ) {
			Gizmos.DrawLine (new Vector3 (0, col.center.y - col.size.y/2, z), new Vector3 (0, col.center.y + col.size.y/2, z));
		}
	}
	
	private void OnTriggerEnter(Collider coll) {
		// Re-entering before the weight has reached zero keeps a single list entry.
		if (!_current.Contains(this)) {
			_current.Add(this);
		}
		_mult = 1;
	}
	private void OnTriggerExit(Collider coll) {
		_mult = -1;
	}

	public static float MinDistance {
		get {
			foreach (var cameraArea in _current) {
				// Unity's bool conversion skips areas that have been destroyed.
				if (cameraArea) {
					return cameraArea.minDistance;
				}
			}
			return 4;
		}
	}

	public static float MaxDistance {
		get {
			foreach (var cameraArea in _current) {
				if (cameraArea) {
					return cameraArea.maxDistance;
				}
			}
			return 11;
		}
	}

	public static float LagLimit {
		get {
			foreach (var cameraArea in _current) {
				if (cameraArea) {
					return cameraArea.lagLimit;
				}
			}
			return 0;
		}
	}

	private void FixedUpdate() {
		_time += _mult * Time.fixedDeltaTime;
		_time = Mathf.Clamp01(_time);
		if (_time == 0) {
			_current.Remove(this);
		}
	}

	/// <summary>
	/// Moves the point onto the area's local y plane when useY is set, then raises world x to at
	/// least x; with x 15, a point at x 9 becomes 15.
	/// </summary>
	public Vector3 check(Vector3 position) {
		var local = _transform.InverseTransformPoint(position);
		if (useY) {
			local.y = y;
		}
		position = _transform.TransformPoint(local);

		if (useX) {
			position.x = Mathf.Max (position.x, x);
		}
		return position;
	}

	public static Vector3 Check (Vector3 pos) {
		foreach (var cameraArea in _current) {
			if (cameraArea) {
				// With a weight of 0.5 the result lies halfway between the incoming point and this
				// area's corrected point.
				pos = Vector3.Lerp (pos, cameraArea.check (pos), cameraArea._time);
			}
		}
		return pos;
	}
}
