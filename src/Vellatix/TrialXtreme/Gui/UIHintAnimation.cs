/*
 * Pulses the object's scale from 1 up to _maxSize and then snaps back. The cycle restarts on each
 * enable, and unit scale is restored on disable.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIHintAnimation : MonoBehaviour
    {
        [SerializeField]
        private float _maxSize = 1.5f;
        
        [SerializeField]
        private float _speed = 1f;
        
        private Transform _transform;
        private float _animationStartTime;

        #region MonoBehaviour messages
        private void Awake()
        {
            _transform = transform;
        }
        
        private void OnEnable()
        {
            _animationStartTime = Time.realtimeSinceStartup;
        }

        private void OnDisable()
        {
            _transform.localScale = Vector3.one;
        }
        
        private void Update()
        {
            float time = (Time.realtimeSinceStartup - _animationStartTime)*_speed;
            // Only the fractional part of the scaled time is used: 2.25 s at speed 1 gives 0.25,
            // so the scale is 1.125 with the default maximum of 1.5.
            _transform.localScale = Vector3.one*Mathf.Lerp(1f, _maxSize, time - Mathf.Floor(time));
        }        
        #endregion
    }
}
