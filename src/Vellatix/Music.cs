/*
 * Keeps a single persistent music player that crossfades between tracks. Each new clip gets its
 * own AudioSource starting at volume 0. While needUpdate is set, Update raises the current source
 * toward full volume and lowers and destroys the others. The on/off choice is cached and stored in
 * settings as an inverted mute flag, and the global listener volume fades in when the player is
 * created.
 */
using System.Collections;
using UnityEngine;

namespace Vellatix
{
	public class Music : MonoBehaviour
	{
		private const string key = "music_mute";
		private const float maxVolume = 1f;

		#region Properties
		private static bool? enabled;
		public static bool Enabled
		{
			get
			{
				// The setting is stored as a mute flag, so it is inverted here, and a missing
				// value means music is enabled.
				if (!enabled.HasValue)
					enabled = !Registry.settings.GetBool(key, false);
				return enabled.Value;
			}
			set
			{
				// Reading Enabled first loads the stored value, so an unchanged assignment neither
				// writes nor saves. Setting needUpdate makes Update fade the current track in or
				// out.
				if (Enabled != value)
				{
					enabled = value;
					Registry.settings.Set(key, !value);
					
					if (instance)
						instance.needUpdate = true;
					
					Registry.Save();
				}
			}
		}

		private static Music instance;
		public static Music Instance
		{
			get
			{
				// Adding the component runs Awake, which registers the new object as the instance
				// and keeps it across scene loads.
				if (!instance)
				{
					GameObject obj = new GameObject("@music");
					instance = obj.AddComponent<Music>();
				}
				return instance;
			}
		}
		#endregion

		#region Static methods
		public static void PlayMusic(AudioClip clip)
		{
			Instance.playMusic(clip);
		}
		
		public static void StopMusic()
		{
			Instance.stopMusic();
		}
		
		public static void MuteSet(bool mute)
		{
			// Only the current source is muted; sources still fading out keep sounding.
			if(Instance.current!=null)
			{
				Instance.current.mute=mute;
			}
		}
		#endregion

		private AudioSource current;
		private bool needUpdate;

		#region Unity callbacks
		protected void Awake()
		{
			// Any later Music object destroys itself, so only the first player survives.
			if (!instance)
			{
				instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Destroy(gameObject);
				return;
			}
			useGUILayout = false;
			StartCoroutine(FadeIn());
		}

		IEnumerator FadeIn()
		{
			const float fadeTime = 4;
			
			float t = 0;
			// The global listener volume rises linearly over 4 seconds, reaching 0.5 after 2
			// seconds. The final assignment pins it at exactly 1 after the loop ends.
			while (t < fadeTime)
			{
				AudioListener.volume = t/fadeTime;
				yield return null;
				t += Time.deltaTime;
			}
			AudioListener.volume = 1;
		}

		protected void Update()
		{
			if (needUpdate)
			{
				needUpdate = false;
				foreach (AudioSource music in gameObject.GetComponents<AudioSource>())
				{
					// Volume changes by twice maxVolume per second, so a full fade takes half a
					// second. The flag is set again while any source is mid-fade, which keeps
					// Update working until all sources settle.
					if (Enabled && music == current)
					{
						music.volume += Time.deltaTime * maxVolume * 2;
						if (music.volume < maxVolume)
							needUpdate = true;
						else
							music.volume = maxVolume;
					}
					else
					{
						music.volume -= Time.deltaTime * maxVolume * 2;
						if (music.volume > 0)
							needUpdate = true;
						else if (music != current)
							Destroy(music);
					}
				}
			}
		}
		#endregion
		
		#region Playback
		private void playMusic(AudioClip clip)
		{
			// Requesting the clip that is already current does nothing, so repeated calls do not
			// restart the track.
			if (current == null || clip != current.clip)
			{
				AudioSource src = gameObject.AddComponent<AudioSource>();
				src.volume = 0;
				src.clip = clip;
				current = src;
				needUpdate = true;
				src.Play();
				src.loop = true;
			}
		}
		
		private void stopMusic()
		{
			// Clearing current makes every source, the previous one included, fade out and be
			// destroyed in Update.
			current = null;
			needUpdate = true;
		}
		#endregion
	}
}
