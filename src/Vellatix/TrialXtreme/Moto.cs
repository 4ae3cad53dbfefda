/*
 * Moto component for a bike or a motoboard. It copies its pose to and from ghost frames, raises a
 * static motoDied event when it dies, and strips its physics when turned into a ghost. GetState
 * captures the body transform, fork or wheel tilt and rider pose. SetState writes those values
 * back, moving the root by an offset and snapping the wheels to their anchor transforms. Both
 * methods use the transform cached in Awake, so they need Awake to have run.
 */
using Vellatix.TrialXtreme.Ghost;
using UnityEngine;
using System;
using Vellatix.TrialXtreme;

namespace Vellatix.TrialXtreme
{
	public class Moto : MonoBehaviour
	{
		public static event Action<Moto> motoDied;

		public Character character;

		[SerializeField] private Transform _rearWheelPosition;
		[SerializeField] private Transform _frontWheelPosition;
		[SerializeField] private Transform _frontFork;
		[SerializeField] private Transform _rearFork;
		[SerializeField] private Transform _rearWheel;
		[SerializeField] private Transform _frontWheel;
		[SerializeField] private Transform _riderTransform;
        [SerializeField] private bool _isMotoboard;

        private Transform _transform;
		private Vector3 _inverseAnchor;
		private bool _died = false;

		public Transform riderTransform { get { return _riderTransform; } }
		public float positionZ { get { return _transform.position.z; } }
		public bool isDead { get { return _died; } }
		public bool isMotoboard
        {
            get { return _isMotoboard; }
        }

        private void Awake()
		{
			_transform = transform;
		}

		public void GetState(GhostFrame frame)
		{
			frame.bikePosition = _transform.position;
			frame.bikeRotation = _transform.rotation;
            if (_isMotoboard)
            {
                // For motoboards, frontForkPosition carries signed wheel tilts: y for the front
                // wheel and z for the rear. Each is the angle between that wheel's up and the
                // body's up, negated when the cross product's angle to forward is 90 degrees or
                // less.
                float angle = Vector3.Angle(Vector3.Cross(_frontWheel.up, _transform.up), _transform.forward);
                float fork =  angle > 90 ? Vector3.Angle(_frontWheel.up, _transform.up) : -Vector3.Angle(_frontWheel.up, _transform.up);
                angle = Vector3.Angle(Vector3.Cross(_rearWheel.up, _transform.up), _transform.forward);
                float dost = angle > 90 ? Vector3.Angle(_rearWheel.up, _transform.up) : -Vector3.Angle(_rearWheel.up, _transform.up);
                frame.frontForkPosition = new Vector3(0,fork,dost);
            }
            else
            {
                // Fork transforms are optional, and an unassigned one leaves its frame field
                // unchanged.
                if(_frontFork)
                {
                    frame.frontForkPosition = _frontFork.localPosition;
                }
                if(_rearFork)
                {
                    frame.rearForkRotation = _rearFork.localRotation;
                }
            }

			frame.bodyPosition = _riderTransform.localPosition;
			if(_isMotoboard)
			{
				// Only the rider's x Euler angle is recorded for motoboards, and SetState keeps
				// the rider's current y and z.
				frame.bodyRotation = Quaternion.Euler(_riderTransform.localRotation.eulerAngles.x,0,0);
			}
			else
			{
				frame.bodyRotation = _riderTransform.localRotation;
			}
		}

		public void SetState(GhostFrame frame, Vector3 offset)
		{
            _transform.position = frame.bikePosition + offset;
			_transform.rotation = frame.bikeRotation;
            if (_isMotoboard)
            {
                _frontWheel.localRotation = Quaternion.Euler(0,0,frame.frontForkPosition.y);
                _rearWheel.localRotation = Quaternion.Euler(0,0,frame.frontForkPosition.z);
            }
            else
            {
                if(_frontFork)
                {
                    _frontFork.localPosition = frame.frontForkPosition;
                }
                if(_rearFork)
                {
                    _rearFork.localRotation = frame.rearForkRotation;
                }
            }

			// Wheel positions come from the anchor transforms rather than from the frame.
			_frontWheel.position = _frontWheelPosition.position;
			_rearWheel.position = _rearWheelPosition.position;

			_riderTransform.localPosition = frame.bodyPosition;
			if(_isMotoboard)
			{
				_riderTransform.localRotation = Quaternion.Euler(frame.bodyRotation.eulerAngles.x, _riderTransform.localRotation.eulerAngles.y, _riderTransform.localRotation.eulerAngles.z);
			}
			else
			{
				_riderTransform.localRotation = frame.bodyRotation;
			}
		}

		private void OnGhost()
		{
            // Removes every joint, plus every rigidbody and collider whose object is not on layer
            // 12.
            GetComponentsInChildren<Joint>().ForEach(Destroy);
            GetComponentsInChildren<Rigidbody>().ForEach(body => { if(body.gameObject.layer != 12) Destroy(body); });
            GetComponentsInChildren<Collider>().ForEach(collider => { if(collider.gameObject.layer != 12) Destroy(collider); });
		}

		private void OnDie()
		{
			_died = true;
			if (motoDied != null)
            {
                motoDied(this);
            }
		}

		private void OnDisable()
		{
			// Stops each legacy emitter and sets autodestruct, so the emitter object is destroyed
			// once its particles die out.
			GetComponentsInChildren<ParticleEmitter>().ForEach(emitter =>
			{
				emitter.emit = false;
				emitter.GetComponent<ParticleAnimator>().autodestruct = true;
			});
		}
	}
}
