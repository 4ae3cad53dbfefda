/*
 * Moves this object to the main camera's position after each frame's updates.
 */
using UnityEngine;

public class Sky : MonoBehaviour
{
    Transform _transform;
    Transform _camera;

	void Start () 
    {
        _transform = transform;
        _camera = Camera.main.transform;
	}

	void LateUpdate () 
    {
        _transform.position = _camera.position;
	}
}
