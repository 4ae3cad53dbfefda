// Stand-in for NGUI's helpers NGUITools and NGUIMath: active checks, camera lookup by layer, widget bounds.
using UnityEngine;

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }

	public static Camera FindCameraForLayer(int layer)
	{
		foreach (var cam in Camera.allCameras)
			if (cam.enabled && (cam.cullingMask & (1 << layer)) != 0) return cam;
		return null;
	}
}

public static class NGUIMath
{
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t) { return WidgetBounds(t, null); }
	public static Bounds CalculateRelativeWidgetBounds(Transform t) { return WidgetBounds(t, t); }

	static Bounds WidgetBounds(Transform t, Transform relativeTo)
	{
		var b = new Bounds(relativeTo != null ? Vector3.zero : t.position, Vector3.zero);
		bool first = true;
		foreach (var w in t.GetComponentsInChildren<UIWidget>())
		{
			int i = (int)w.pivot;
			float px = i % 3 * 0.5f, py = 1f - i / 3 * 0.5f;
			for (int c = 0; c < 4; c++)
			{
				var p = w.transform.TransformPoint(new Vector3((c % 2 - px) * w.width, (c / 2 - py) * w.height, 0f));
				if (relativeTo != null) p = relativeTo.InverseTransformPoint(p);
				if (first) b = new Bounds(p, Vector3.zero);
				else b.Encapsulate(p);
				first = false;
			}
		}
		return b;
	}
}
