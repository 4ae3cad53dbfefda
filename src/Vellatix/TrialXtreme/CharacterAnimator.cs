/*
 * Cross-fades the Animation on this object or its children to a named clip over the given fade
 * time.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme
{
	public class CharacterAnimator : MonoBehaviour
	{
		public void PlayAnimation(float fade, string clip)
		{
			GetComponentInChildren<Animation>().CrossFade(clip, fade);
		}
	}
}
