/*
 * Component for one menu screen, tied to a `UIFrameInfo` asset through its `AssetResource`. It
 * reports enable, disable, show and hide events through shared static callbacks, and it goes back
 * to the previous frame through the parent `UI`. It also steers the main camera toward a key
 * point: `OnShow` caches the camera and applies the asset's "Pos" point, then `LateUpdate` eases
 * the camera toward it each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.Gui {
	public class UIFrame : MonoBehaviour {

		public UnityEngine.Object scene;
		public UIFrameInfo prev;

		Transform _camera;
		KeyPoint keyPoint;
		Transform _targetTransform;

		/// <summary>
		/// These are shared by every frame and start as no-op delegates, so they can be invoked
		/// without a null check.
		/// </summary>
		public static Action<UIFrameInfo> onShow = (frame) => {};
		public static Action<UIFrameInfo> onHide = (frame) => {};
		public static Action<UIFrameInfo> onEnable = (frame) => {};
		public static Action<UIFrameInfo> onDisable = (frame) => {};

		public string title { get; set; }

		void Awake() {
			title = AssetResourceUtils.GetAsset<UIFrameInfo>(this).GetString("title");
		}

		void OnEnable() {
			onEnable(info);
		}

		void OnDisable() {
			onDisable(info);
		}

		protected void OnShowArgs(object arg) {
			OnShow();
		}

		protected void OnShow() {
			// `LateUpdate` moves `_camera` whenever a key point is set, so the camera must be
			// cached here before a key point is shown.
			_camera = Camera.main.transform;
			RestoreDefaultCamera();
			onShow(info);
		}

		public void RestoreDefaultCamera() {
			var asset = GetComponent<AssetResource>().asset;

			// If the asset has no "Pos" point, the camera keeps following whatever key point it
			// had before.
			var point = KeyPointUtils.GetPoint(asset, "Pos");
			if(point)
				ShowKeyPoint(point);
		}

		public UIFrameInfo info {
			get {
				return GetComponent<AssetResource>().asset as UIFrameInfo;
			}
		}

		public void Back() {
			// The current frame is taken off the UI stack before the previous one is shown, so
			// that going back does not leave this frame stacked.
			if(prev) {
				var UI = this.GetParentComponent<UI>();
				UI.RemoveFromStack(info);
				UI.Show(prev);
			}
		}

		public void BackOnScene(string scene) {
			if(prev) {
				var UI = this.GetParentComponent<UI>();
				UI.RemoveFromStack(info);
				UI.LoadSceneAndShow(scene, prev);
			}
		}

		public void ShowContext(bool show) {
			var ctx = GetComponent<UIContextPanelContainer>();
			if(ctx)
				ctx.ShowContext(show);
		}

		/// <summary>
		/// With `immediate`, the callback runs in the same call; otherwise it waits until the end
		/// of the current frame.
		/// </summary>
		public void OnBeforeHide(bool immediate, Action onHide) {
			if(!immediate)
				StartCoroutine(hideEffect(onHide));
			else
				onHide();
		}

		IEnumerator hideEffect(Action onHide) {
			yield return new WaitForEndOfFrame();
			onHide();
		}

		void applyEffect(UIWidget widget, float effect) {
			if(widget) {
				var texture = widget.GetComponent<UITexture>();
				if(!texture)
					widget.alpha *= effect * 0.5f;
				widget.transform.localScale *= effect;
			}
		}

		/// <summary>
		/// Gathers widgets from the context panel objects first and then from this frame's own
		/// children, sorted left to right by world x.
		/// </summary>
		IList<UIWidget> enumerateWidgets() {
			var panels = new List<UIWidget>();

			var contextPanel = GetComponent<UIContextPanelContainer>();
			if(contextPanel) {
				foreach(GameObject ctx in contextPanel) {
					foreach(UIWidget widget in ctx.GetComponentsInChildren<UIWidget>()) {
						panels.Add(widget);
					}
				}
			}

			foreach(UIWidget widget in GetComponentsInChildren<UIWidget>()) {
				panels.Add(widget);
			}

			panels.Sort((a, b) => {
				// Because the difference is rounded, widgets less than half a unit apart in x
				// compare as equal.
				return Mathf.RoundToInt(a.transform.position.x - b.transform.position.x);
			});

			return panels;
		}

		public void ShowKeyPoint(KeyPoint keyPoint) {
			this.keyPoint = keyPoint;
			// Passing null stops camera tracking in `LateUpdate`.
			if(keyPoint) _targetTransform = keyPoint.transform;
		}

		protected void LateUpdate() {
			if(keyPoint) {
				var distance = keyPoint.distance;
				// The target is `distance` units behind the key point along its forward axis; at
				// 60 fps each frame covers about 5% of the remaining gap.
				_camera.position = Vector3.Lerp(_camera.position, _targetTransform.position - _targetTransform.forward * distance, Time.deltaTime * 3f);
				var rotation = Quaternion.LookRotation(_targetTransform.forward);
				_camera.rotation = Quaternion.Lerp(_camera.rotation, rotation, Time.deltaTime * 5f);
			}
		}

		void OnHide() {
			UIFrame.onHide(info);
		}

		public void SendMessageToContext(string methodName, object arg = null) {
			var contexts = GetComponent<UIContextPanelContainer>();
			if(contexts) {
				foreach(GameObject ctx in contexts) {
					// With no argument, the message is sent without a parameter, so receivers with
					// parameterless methods match.
					if(arg == null) {
						ctx.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
					} else {
						ctx.SendMessage(methodName, arg, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
}
