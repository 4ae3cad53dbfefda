/*
 * Rocks the rigidbody to and fro, starting _secondsToWait seconds after Start or as soon as
 * StartAnimation is called. Each physics step turns it away from its start rotation until the
 * angle reaches _maxRotation, then back until the angle is within 2 degrees of the start, and
 * repeats.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Rigidbody))]
public class PhysicsRotationAnimation : MonoBehaviour
{
    [SerializeField]
    float _secondsToWait;
    [SerializeField]
    float _maxRotation;
    [SerializeField]
    Vector3 _rotationSpeed;

    Rigidbody _physicsAnimation;
    Quaternion _startAngle;

    float _direction;
    bool _started;

    void Awake()
    {
        _physicsAnimation = GetComponent<Rigidbody>();
    }

    void Start()
    {
        _startAngle = transform.rotation;

        StartCoroutine(StartWork());
    }

    IEnumerator StartWork()
    {
        yield return new WaitForSeconds(_secondsToWait);

        StartAnimation();
    }

    public void StartAnimation()
    {
        _direction = 1.0f;
        _started = true;
    }
	
	void FixedUpdate ()
    {
        if (!_started)
            return;

        if ((_direction > 0.0f && Quaternion.Angle(_startAngle, transform.rotation) >= _maxRotation) || (_direction < 0.0f && Quaternion.Angle(_startAngle, transform.rotation) <= 2.0f))
        {
            _direction = _direction * (-1.0f);
        }

        Quaternion curRotation = transform.rotation;
        // The speed factor is Clamp01(1.1 - |2*angle/_maxRotation - 1|), which eases the motion
        // near both ends: with _maxRotation 90, an angle of 45 gives 1 and an angle of 0 or 90
        // gives 0.1.
        Quaternion newRotation = Quaternion.Euler(_rotationSpeed * Mathf.Clamp01(Mathf.Clamp01(1.1f - Mathf.Abs((-1.0f + 2.0f * Quaternion.Angle(_startAngle, transform.rotation) / _maxRotation)))) * Time.deltaTime * _direction);

        _physicsAnimation.MoveRotation(_physicsAnimation.rotation * newRotation);
    }
}
