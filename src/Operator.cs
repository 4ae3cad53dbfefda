/*
 * Eases the main camera each late frame toward a point offset from target by distance along angle,
 * turning it to face the mean position of the target's transforms.
 */
using UnityEngine;

public class Operator : MonoBehaviour
{
	public static Operator instance;
	public float distance;
	public Vector3 angle;
	
	public Transform target;
	
	Transform _transform;
	Transform _savedTarget;
	Transform[] _bones;
	
	Transform _utils;
	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		_transform = Camera.main.transform;
		_utils = new GameObject("Utils").transform;
		_utils.parent = transform;
	}
	
	void LateUpdate()
	{
		if (target)
		{
			if (_savedTarget != target)
			{
				_savedTarget = target;
				// This list is rebuilt only when target changes, and it includes target itself, so
				// the mean below never divides by zero.
				_bones = target.GetComponentsInChildren<Transform>();
			}
			
			var center = Vector3.zero;
			foreach (var b in _bones) center += b.position;
			center *= 1.0f / _bones.Length;
			
			_utils.position = target.position;
			// The helper child turns angle into a direction through its forward axis.
			_utils.eulerAngles = angle;
			
			_transform.position = Vector3.Lerp(
				_transform.position,
				_utils.position + _utils.forward * distance,
				Time.deltaTime * 3.0f);
			
			var rotation = Quaternion.LookRotation(center - _transform.position);
			_transform.rotation = Quaternion.Lerp(
				_transform.rotation, rotation, Time.deltaTime * 5.0f);
		}
	}
}
