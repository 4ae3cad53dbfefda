/*
 * Drives the rigidbody along its local right axis at _speed every physics step, and puts it back
 * at its starting local position once it strays too far.
 */
using UnityEngine;

public class SpeedUp : MonoBehaviour
{
    [SerializeField]
    float _speed = 10.0f;
    [SerializeField]
    float _distance = 0.5f;
    Transform _transform;
    Vector3 _basePosition;
    Rigidbody _rigidbody;

	// Use this for initialization
	void Start () 
    {
        _rigidbody = GetComponent<Rigidbody>();
        _transform = transform;

        _basePosition = _transform.localPosition;
	}
	
	void FixedUpdate () 
    {
        // Only the x offset is checked: with _distance 0.5 and a starting x of 0, reaching x 0.6
        // snaps the object back.
        if (Mathf.Abs(_transform.localPosition.x - _basePosition.x) > _distance)
        {
            _transform.localPosition = _basePosition;
        }
        _rigidbody.velocity = _transform.right * _speed;
	}

    private void OnCollisionEnter(Collision coll)
    {
    }
}
