/*
 * Fades a plane's material between transparent and opaque black by interpolating its color in a
 * coroutine. The returned Coroutine lets callers yield until a fade completes.
 */
using UnityEngine;
using System.Collections;

namespace Vellatix.TrialXtreme {

	public class Fader : MonoBehaviour
	{
		[ SerializeField ]
		private MeshRenderer _plane;

		private Material _mat;

		void Awake()
		{
			_mat = _plane.material;
			_mat.color = Color.clear;
		}

		void Start()
		{
			( transform ).PutTo( Camera.main.transform ).ResetPR();
		}

		public Material material
		{
			get
			{
				return _plane.material;
			}
		}

		private IEnumerator C_ChangeColor(Color to, float duration)
		{
			Color from = _mat.color;
			// Real time is used so fades progress even when Time.timeScale is zero. A duration of
			// zero or less skips the loop and sets the target color at once.
			float start = Time.realtimeSinceStartup;
			while( Time.realtimeSinceStartup - start < duration )
			{
				_mat.color = Color.Lerp( from, to, ( Time.realtimeSinceStartup - start ) / duration );
				yield return null;
			}
			_mat.color = to;
		}

		public Coroutine FadeIn(float duration)
		{
			return StartCoroutine( C_ChangeColor( Color.black, duration ) );
		}

		public Coroutine FadeOut(float duration)
		{
			return StartCoroutine( C_ChangeColor( Color.clear, duration ) );
		}
	}
}
