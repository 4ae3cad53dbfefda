/*
 * Holds the Back button to the _Main scene, a coroutine that counts a label between two numbers,
 * and one that refreshes task rows one every 0.3 seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIRideFinish : MonoBehaviour
	{
		public void PressBack()
		{
			UI.instance.currentFrame.BackOnScene("_Main");
		}

		public static IEnumerator AnimateLabelValue(UILabel label, string format, float from, float to, float duration, float delay = 0f)
		{
			return AnimateLabelValue(label, value => string.Format(format, Mathf.RoundToInt(value)), from, to, duration, delay);
		}

		public static IEnumerator AnimateLabelValue(UILabel label, Func<float, string> format, float from, float to, float duration, float delay = 0f)
		{
			// Real time keeps the count running while timeScale is 0. Before the delay ends, t
			// clamps to 0, so the label shows from. Counting 0 to 100 over 2 s shows 25 at 0.5 s.
			float start = Time.realtimeSinceStartup + delay;
			float t;
			do
			{
				yield return null;
				t = Mathf.Clamp01((Time.realtimeSinceStartup - start) / duration);
				label.text = format(Mathf.Lerp(from, to, t));
			}
			while (t < 1f);
		}

		public static IEnumerator C_UpdateTasks(UIList tasks)
		{
			foreach (var task in tasks.GetComponentsInChildren<UITask>())
			{
				task.UpdateItem();
				yield return new WaitForSeconds(0.3f);
			}
		}
	}
}
