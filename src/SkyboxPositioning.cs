/*
 * Moves this object onto the main camera's position every late frame, so it stays centred on the
 * camera.
 */
using UnityEngine;

public class SkyboxPositioning : MonoBehaviour {
	Transform _transform;
	Transform cameraTransform;

	protected void Awake () {
		useGUILayout = false;

		_transform = transform;
	}
	
	protected void Start () {
		cameraTransform = Camera.main.transform;
	}
	
	protected void LateUpdate () {
		var fwd = cameraTransform.position;
		_transform.position = fwd;
	}
}
