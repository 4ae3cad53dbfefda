/*
 * Pulses a renderer's emission colour: the base colour is scaled by a factor that ping-pongs
 * between _from and _to over scaled time, converted from linear to gamma space.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class EmissionColorAnimation : MonoBehaviour {
	[SerializeField] private float _from;
	private Material _mat;
	[SerializeField] private Color _baseColor = Color.red;
	[SerializeField] private float _to = 1;
	[SerializeField] private float _timeScale = 1;

	private void Awake() {
		_mat = GetComponent<MeshRenderer>().material;
	}

	private void Update() {
		var factor = _from + Mathf.PingPong(Time.time*_timeScale, _to - _from);
		var color = _baseColor*Mathf.LinearToGammaSpace(factor);
		_mat.SetColor("_EmissionColor", color);
	}
}
