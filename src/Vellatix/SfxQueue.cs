/*
 * Plays sound effects through a pool of at most ten AudioSources kept under a persistent object.
 * Once the pool is full, the oldest source is reused. Each pooled source carries an Sfx component,
 * so its volume follows the sound-effect switches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix
{
	public class SfxQueue : MonoBehaviour
	{
		private static SfxQueue instance;
		public static SfxQueue Instance
		{
			get
			{
				if (!instance)
				{
					GameObject obj = new GameObject("SfxQueue");
					DontDestroyOnLoad(obj);
					instance = obj.AddComponent<SfxQueue>();
				}
				return instance;
			}
		}

		private int size = 10;
		private Queue<AudioSource> sources = new Queue<AudioSource>();

		public static void PlayClipAtPoint(AudioClip[] clips, Vector3 point)
		{
			if (Sfx.Enabled)
			{
				if (clips != null)
					Instance.Play(ArrayUtils.RandomItem(clips), point);
			}
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 point)
		{
			// Enabled is not checked here because Play checks it.
			Instance.Play(clip, point);
		}

		public void Play(AudioClip clip, Vector3 point)
		{
			if (Sfx.Enabled)
			{
				AudioSource src;
				// Once ten sources exist, the least recently started one is taken and restarted
				// with the new clip, cutting off whatever it was playing. Every played source goes
				// back to the end of the queue.
				if (sources.Count >= size)
				{
					src = sources.Dequeue();
				}
				else
				{
					GameObject gameObj = new GameObject("AudioSource");
					gameObj.transform.parent = transform;
					src = gameObj.AddComponent<AudioSource>();
					// The Sfx component's Start sets this source's volume from the effect
					// switches.
					gameObj.AddComponent<Sfx>();
				}
				
				src.playOnAwake = false;
				src.transform.position = point;
				src.clip = clip;
				src.Play();

				sources.Enqueue(src);
			}
		}
	}
}
