/*
 * Extension methods that animate a number shown in a `UILabel`. Each runs a coroutine on the label
 * that formats an interpolated value every frame.
 */
using System.Collections;
using UnityEngine;

namespace Vellatix.Gui {
	public static class UILabelUtils {
		public static void AnimateValue(this UILabel label, float from, float to, string format, float duration) {
			label.StartCoroutine(animateValue(label, from, to, format, duration));
		}

		public static void AnimateValue(this UILabel label, float to, string format, float duration) {
			float from;
			// Text "12" starts the animation at 12; text that does not parse as a number starts it
			// at 0.
			if(!float.TryParse(label.text, out from))
				from = 0f;

			label.StartCoroutine(animateValue(label, from, to, format, duration));
		}

		static IEnumerator animateValue(this UILabel label, float from, float to, string format, float duration) {
			var time = 0f;
			// Time advances by scaled `deltaTime` after each yield; a duration of zero or less
			// skips the loop.
			while(time < duration) {
				label.text = StringUtils.Fmt(format, Mathf.Lerp(from, to, time / duration));
				yield return 0;
				time += Time.deltaTime;
			}

			// Setting the target afterwards makes the label end exactly on `to`, even when the
			// last frame overshoots the duration.
			label.text = StringUtils.Fmt(format, to);
		}
	}
}
