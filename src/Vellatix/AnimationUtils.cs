/*
 * Coroutine that plays an Animation clip on unscaled real time, setting the state's time and
 * sampling it once per frame until the clip ends, then calling an optional callback.
 */
using System.Collections;
using UnityEngine;

namespace Vellatix
{
	public static class AnimationUtils
	{
		public static IEnumerator PlayFrames(this Animation animation, string clipName)
		{
			return PlayFrames(animation, clipName, null);
		}

		public static IEnumerator PlayFrames(this Animation animation, string clipName, System.Action onComplete)
		{
			AnimationState currState = animation[clipName];

			var isPlaying = true;
			var progressTime = 0.0F;
			var timeAtLastFrame = 0.0F;

			// Play the animation
			animation.Play(clipName);

			// The clock starts after Play, so the first frame's delta covers only the time since
			// playback began.
			timeAtLastFrame = Time.realtimeSinceStartup;

			while (isPlaying == true)
			{
				Debug.Log(progressTime);
				var timeAtCurrentFrame = Time.realtimeSinceStartup;
				var deltaTime = timeAtCurrentFrame - timeAtLastFrame;
				timeAtLastFrame = timeAtCurrentFrame;

				progressTime += deltaTime;
				currState.time = progressTime;

				// Sample the animation at the current time
				animation.Sample();

				// Check for end of animation
				if (progressTime >= currState.length)
				{
					// A looping clip restarts from zero; any other wrap mode stops once elapsed
					// time reaches the clip length.
					if (currState.wrapMode != WrapMode.Loop)
					{
						isPlaying = false;
					}
					else
					{
						progressTime = 0.0F;
					}
				}

				// Suspend execution for 1 frame
				yield return new WaitForEndOfFrame();
			}
			// One more frame is yielded before onComplete runs.
			yield return null;

			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
}
