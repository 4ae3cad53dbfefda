/*
 * Controls sound-effect volume through a persisted Enabled switch and a session-only Mute switch.
 * Each Sfx component sets its GameObject's AudioSource to 0.75 when both switches allow sound, and
 * to 0 otherwise. Changing either switch pushes the new state to every Sfx found in the scene. The
 * static helpers play one-shot clips only while effects are enabled.
 */
using UnityEngine;

namespace Vellatix
{
	public class Sfx : MonoBehaviour
	{
		private const string key = "sfx";

		#region Static methods
		private static bool mute = false;

		public static bool Mute
		{
			get { return mute; }
			set
			{
				if (mute != value)
				{
					mute = value;
					
					Object[] sources = FindSceneObjectsOfType(typeof (Sfx));
					foreach (Object src in sources)
					{
						((Sfx) src).OnSfxEnabledChanged();
					}
				}
			}
		}
		#endregion

		#region Properties
		private static bool? enabled;
		public static bool Enabled
		{
			get
			{
				// Stored inverted under the sfx key as an off flag, so a missing value means
				// enabled.
				if (!enabled.HasValue)
					enabled = !Registry.settings.GetBool(key, false);
				return enabled.Value;
			}
			set
			{
				if (Enabled != value)
				{
					enabled = value;
					Registry.settings.Set(key, !value);
					
					Object[] sources = FindSceneObjectsOfType(typeof (Sfx));
					foreach (Object src in sources)
					{
						((Sfx) src).OnSfxEnabledChanged();
					}
				}
				Registry.Save();
			}
		}
		#endregion

		#region Static methods
		public static void PlayClipAtPoint(AudioClip[] clips, Vector3 point)
		{
			if (Enabled)
			{
				// One clip is picked from the array at random, and a null array plays nothing.
				if (clips != null)
					PlayClipAtPoint(ArrayUtils.RandomItem(clips), point);
			}
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 point)
		{
			// Only Enabled is checked here, so these one-shot sounds ignore Mute; a null or
			// destroyed clip is skipped.
			if (Enabled && clip)
			{
				AudioSource.PlayClipAtPoint(clip, point);
			}
		}
		#endregion

		#region Unity callbacks
		protected void Start()
		{
			// Applies the current switches to components created after the last change, such as
			// pooled sources.
			OnSfxEnabledChanged();
		}

		protected void OnSfxEnabledChanged()
		{
			if (GetComponent<AudioSource>())
				GetComponent<AudioSource>().volume = (Enabled && !mute) ? 0.75f : 0f;
		}
		#endregion
	}
}
