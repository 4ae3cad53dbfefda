/*
 * Tracks the context panels opened over a frame. ShowContextPanel adds this container to the frame
 * if needed, clones the asset's "prefab" transform, records the clone and sends it OnShow. The
 * container can show or hide all its panels at once, and destroys them when it is destroyed
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.Gui
{
	public class UIContextPanelContainer : MonoBehaviour, IEnumerable
	{
		private readonly List<GameObject> _panels = new List<GameObject>();

		public static GameObject ShowContextPanel(Asset contextPanel, GameObject frame)
		{
			var container = frame.GetComponent<UIContextPanelContainer>();
			if (!container)
			{
				container = frame.AddComponent<UIContextPanelContainer>();
			}
			// The clone's parent is the frame's parent, so the panel is the frame's sibling and
			// not its child.
			var panel = contextPanel.GetComponent<Transform>("prefab").Clone(frame.transform.parent).gameObject;
			panel.transform.localScale = Vector3.one;
			container._panels.Add(panel);
			panel.SendMessage("OnShow", SendMessageOptions.DontRequireReceiver);
			return panel;
		}

		public void ShowContext(bool show)
		{
			foreach (GameObject panel in this)
			{
				panel.SetActive(show);
			}
		}

		public IEnumerator GetEnumerator()
		{
			// Entries whose objects were destroyed are dropped first, and a copy is enumerated so
			// the list can change during the loop.
			_panels.RemoveAll(panel => !panel);
			return _panels.ToArray().GetEnumerator();
		}

		void OnDestroy()
		{
			foreach (GameObject panel in this)
			{
				Destroy(panel);
			}
		}
	}
}
