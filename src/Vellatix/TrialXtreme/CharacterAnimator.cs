using System.Collections;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class CharacterAnimator : MonoBehaviour
	{
		public void PlayAnimation(float delay, string clip)
		{
			StartCoroutine(C_PlayAnimation(delay, clip));
		}

		IEnumerator C_PlayAnimation(float delay, string clip)
		{
			yield return new WaitForSeconds(delay);
			GetComponentInChildren<Animation>().CrossFade(clip);
		}
	}
}
