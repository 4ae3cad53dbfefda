/*
 * Replays a wheel's look without physics: the rigidbody becomes kinematic and the collider a
 * trigger. Each frame the geometry is rotated by the angle a rolling wheel of the collider's
 * radius would turn over the distance moved. Trigger callbacks keep _inContact current, and
 * _damper counts airborne time so spinning fades out while the wheel is off the ground. Init must
 * supply the geometry after the component is added, as MotoWheel.OnGhost does.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class MotoWheelGhost : MonoBehaviour {
		private Transform _geometry;
		private Transform _innerGeometry;

		public bool _inContact;

		private Rigidbody _rigidbody;
		private Transform _transform;
		private SphereCollider _sphereCollider;
		private CapsuleCollider _capsuleCollider;

		private Vector3 _lastPos;
		private float _damper;

		/// <summary>
		/// Returns the sphere collider when present, otherwise the capsule collider, which may be
		/// null.
		/// </summary>
		private Collider colliderCached
		{
			get
			{
				if( _sphereCollider )
				{
					return _sphereCollider;
				}
				else
				{
					return _capsuleCollider;
				}
			}
		}

		/// <summary>
		/// Radius of whichever collider exists, preferring the sphere, or 0 if there is none.
		/// </summary>
		private float colliderRadius
		{
			get
			{
				if( _sphereCollider )
				{
					return _sphereCollider.radius;
				}
				else if( _capsuleCollider )
				{
					return _capsuleCollider.radius;
				}
				else
				{
					return 0;
				}
			}
		}

		void Awake()
		{
			useGUILayout = false;
			_rigidbody = rigidbody;
			_transform = transform;
			_sphereCollider = GetComponent< SphereCollider >();
			_capsuleCollider = GetComponent< CapsuleCollider >();

			colliderCached.isTrigger = true;
			_rigidbody.isKinematic = true;
			_rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;

			_lastPos = _transform.position;
		}

		public void Init(Transform geometry, Transform innerGeometry)
		{
			gameObject.layer = 26;
			_geometry = geometry;
			_innerGeometry = innerGeometry;
			// Resetting the damper makes the wheel spin at full rate right after setup.
			_damper = 0;
		}

		void Update()
		{
			Vector3 moving = _transform.position - _lastPos;
			float distance = moving.magnitude;
            
			// Converts arc length to degrees: moving 0.5 with radius 0.25 gives 2 rad, about 114.6
			// degrees.
			float visualRotation = (180f / Mathf.PI) * distance / ( colliderRadius );
			// The airborne fade factor is 1 - (0.2·damper)^0.4. After 1 s it is about 0.475, and
			// from 5 s on it is 0, so the wheel stops spinning.
			visualRotation *= Mathf.Clamp01( ( 1 - Mathf.Pow( _damper * 0.2f , 0.4f ) ) );
			if( _innerGeometry )
			{
				// The inner geometry is rotated when present, otherwise the outer geometry. The
				// direction follows the sign of movement along z.
				_innerGeometry.Rotate( ( ( moving.z > 0 ) ? Vector3.right : Vector3.left ), visualRotation, Space.Self );
            }
            else if( _geometry )
			{
				_geometry.Rotate( ( ( moving.z > 0 ) ? Vector3.right : Vector3.left ), visualRotation, Space.Self );
			}

			// Contact resets the fade; each airborne frame adds its delta time.
			if( _inContact )
			{
				_damper = 0;
			}
			else
			{
				_damper += Time.deltaTime;
			}

			_lastPos = _transform.position;
		}

		void OnTriggerEnter(Collider coll)
		{
			_inContact = true;
		}

		void OnTriggerStay(Collider coll)
		{
			_inContact = true;
		}

		void OnTriggerExit(Collider coll)
		{
			_inContact = false;
		}
	}
}
