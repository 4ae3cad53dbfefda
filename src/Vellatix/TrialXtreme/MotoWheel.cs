/*
 * Drives one physics wheel of the bike through its HingeJoint motor and keeps its visual geometry
 * and particle effects in step. Collision callbacks record the latest contact in _lastCollision
 * and inContact. UpdateMotor, called from outside each step, reads that contact and _drag to
 * choose between dirt particles and the particle system cloned by UpdateAdditionalFx. FixedUpdate
 * copies the joint anchor pose to the visible geometry and spins the inner geometry. When an
 * OnGhost message arrives, the wheel drops its physics parts and hands the visuals to a
 * MotoWheelGhost.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
	public class MotoWheel : MonoBehaviour
	{
		[SerializeField]
		private ParticleEmitter _dirt;
		[SerializeField]
		private Transform _geometry;
		[SerializeField]
		private Transform _innerGeometry;
		/// <summary>
		/// Set true on collision enter and stay, false on exit.
		/// </summary>
		public bool inContact;

		private Rigidbody _rigidbody;
		private Transform _transform;
		private HingeJoint _joint;
		private Transform _dirtTransform;
		private GameObject _additionalFxSource;
		private ParticleSystem _additionalFx;
		private Transform _additionalFxTransform;
		private float PiR2;
		/// <summary>
		/// Latest collision reported by the physics callbacks, or null after exit. Both particle
		/// updaters return early while it is null.
		/// </summary>
		private Collision _lastCollision;
		private Transform _connectedBodyTransform;
		private Vector3 _connectedAnchor;
		/// <summary>
		/// Local rotation at the previous FixedUpdate, used to measure how far the wheel turned in
		/// one step.
		/// </summary>
		private Quaternion _lastLocalRotation;

		/// <summary>
		/// Linear drag coefficient set by UpdateDrag. A positive value also switches effects from
		/// dirt to the additional particle system.
		/// </summary>
		private float _drag;

		private JointMotor _motor = new JointMotor();

		public Vector3 position
		{
			get { return _transform.position; }
			set { _transform.position = value; }
		}

		void Awake()
		{
			useGUILayout = false;
			_rigidbody = rigidbody;
			_transform = transform;

			// Raising the cap lets the motor spin the wheel far beyond Unity's low default angular
			// velocity limit.
			_rigidbody.maxAngularVelocity = 3000;
			_joint = GetComponent< HingeJoint >();

			_rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		}

		void Start()
		{
			_joint = GetComponent< HingeJoint >( );
			_dirtTransform = _dirt.transform;
			// Dirt emission stays off until a contact is reported.
			_dirt.emit = false;
			if( _additionalFx )
			{
				_additionalFx.Stop( );
			}

			// The anchor is cached here so FixedUpdate can place the geometry on the connected
			// body without reading the joint again.
			_connectedBodyTransform = _joint.connectedBody.transform;
			_connectedAnchor = _joint.connectedAnchor;
			_lastLocalRotation = _transform.localRotation;
		}

		void OnDie( )
		{
		}

		void OnGhost()
		{
			Destroy( _dirt.gameObject );
			if( _additionalFx )
			{
				Destroy( _additionalFx.gameObject );
			}
			Destroy( _joint );
			// Destroy is deferred to the end of the frame, so the reparenting and ghost setup
			// below still run on this object.
			Destroy( this );

			_transform.parent = _geometry;
			_transform.ResetPR();

			// The check keeps a second OnGhost message from adding a duplicate MotoWheelGhost.
			if( !gameObject.GetComponent<MotoWheelGhost>() )
			{
				MotoWheelGhost ghost = gameObject.AddComponent< MotoWheelGhost >();
				ghost.Init( _geometry, _innerGeometry );
			}
		}

		public float rpm
		{
			get
			{
				Vector3 angularVelocity = Vector3.zero;
				if( _rigidbody != null )
				{
                    angularVelocity = _rigidbody.angularVelocity;
				}

				// Converts rad/s about the local x axis to revolutions per minute; for example, 2π
				// rad/s gives 60 rpm. It returns 0 when there is no rigidbody.
				return angularVelocity.x * 60.0f / ( 2.0f * Mathf.PI );
			}
		}

		void FixedUpdate()
		{
			if( _geometry )
			{
				// The geometry sits at the world position of the joint's connected anchor, not at
				// the wheel body.
				_geometry.position = _connectedBodyTransform.TransformPoint( _connectedAnchor );
				_geometry.localRotation = _transform.localRotation;
			}

			if( _innerGeometry )
			{
				// With inner geometry present, this overrides the rotation set above: the outer
				// part follows the connected body. Only the inner part spins.
				_geometry.localRotation = _connectedBodyTransform.localRotation;
				// Quaternion.Angle is never negative (0 to 180), so the spin direction comes from
				// the sign of rpm instead.
				float angle = Quaternion.Angle( _transform.localRotation, _lastLocalRotation );
				_innerGeometry.Rotate( ( rpm > 0 ? Vector3.right : Vector3.left ), angle, Space.Self );
				_lastLocalRotation = _transform.localRotation;
			}
		}

		public void UpdateMotor(float power, float targetVelocity, float brake)
		{
			// Above the 0.01 threshold the motor drives with power and free spin. Otherwise it
			// uses brake force to pull the wheel toward targetVelocity, usually 0. For example,
			// (100, 500, 30) drives with force 100, while (100, 0, 30) brakes with force 30.
			if( targetVelocity > 0.01f )
			{
				_motor.force = power;
				_motor.targetVelocity = targetVelocity;
				_motor.freeSpin = true;
			}
			else
			{
				_motor.force = brake;
				_motor.targetVelocity = targetVelocity;
				_motor.freeSpin = false;
			}

			// JointMotor is a struct, so the edited copy must be assigned back before the joint
			// uses it.
			_joint.motor = _motor;
			_joint.useMotor = true;

			updateParticles();
			updateParticlesSnow();

			// Adds a force opposite to velocity: with drag 2 and velocity (0,0,5), the force is
			// (0,0,-10). A drag of 0 adds nothing.
			_rigidbody.AddForce( -_drag * _rigidbody.velocity );
		}

		void OnCollisionEnter(Collision coll)
		{
			inContact = true;
			_lastCollision = coll;
		}

		void OnCollisionStay(Collision coll)
		{
			inContact = true;
			_lastCollision = coll;
		}

		void OnCollisionExit(Collision coll)
		{
			inContact = false;
			_lastCollision = null;
		}

		private void updateParticles()
		{
			// Dirt is suppressed without contact, and also when the additional effect is active
			// with positive drag, because updateParticlesSnow handles that case.
			if( _lastCollision == null || ( _additionalFx && _drag > 0 ) )
			{
				_dirt.emit = false;
				return;
			}
			// Only the first contact point positions the emitter.
			ContactPoint contact = _lastCollision.contacts[ 0 ];
			Vector3 relVelocity = _lastCollision.relativeVelocity;
			float speed = _lastCollision.relativeVelocity.magnitude;

			_dirtTransform.position = contact.point;
			_dirt.emit = true;
			// Emission scales with impact speed: a relative speed of 2 gives a minimum of 100 and
			// a maximum of 150 particles. Particles inherit half the relative velocity.
			_dirt.minEmission = speed * 50;
			_dirt.maxEmission = _dirt.minEmission * 1.5f;
			_dirt.worldVelocity = relVelocity * 0.5f;
		}

		private void updateParticlesSnow()
		{
			// The effect runs only when it exists, the wheel has contact and drag is positive.
			// Otherwise any playing effect is stopped.
			if( !_additionalFx || _lastCollision == null || _drag <= 0 )
			{
				if( _additionalFx && _additionalFx.isPlaying )
				{
					_additionalFx.Stop();
				}
				return;
			}
			ContactPoint contact = _lastCollision.contacts[ 0 ];

			_additionalFxTransform.position = contact.point;
			// The effect plays above a target velocity of 0.1 and stops below it. At exactly 0.1
			// it keeps its current state.
			if( !_additionalFx.isPlaying && _motor.targetVelocity > 0.1f )
			{
				_additionalFx.Play();
			}
			else if( _additionalFx.isPlaying && _motor.targetVelocity < 0.1f )
			{
				_additionalFx.Stop();
			}
		}

		public void UpdateDrag(float drag)
		{
			_drag = drag;
		}

		public void UpdateAdditionalFx(GameObject additionalFxSource)
		{
            // A different source replaces the existing clone. Passing the same source again keeps
            // the current instance.
            if ( _additionalFx && _additionalFxSource != additionalFxSource)
            {
				Destroy(_additionalFx.gameObject);
				_additionalFx = null;
            }
            // The new effect is a clone of the source, and its ParticleSystem is looked up in the
            // clone's children.
            if ( !_additionalFx || !_additionalFxSource )
			{
				_additionalFxSource = additionalFxSource;
				_additionalFxTransform = _additionalFxSource.Clone().GetComponent<Transform>();
				_additionalFx = _additionalFxTransform.GetComponentInChildren<ParticleSystem>();
			}
		}
	}
}
