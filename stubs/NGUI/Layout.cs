// Stand-in for NGUI's layout scripts (UIGrid, UIScrollView, SpringPanel): they place children and move panels; no touch drags them.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;

	void Start() { Reposition(); }

	public void Reposition()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || NGUITools.GetActive(t.gameObject)) list.Add(t);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (var t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>
	/// Both are empty here; in NGUI, Drag moves the view with the touch and UpdateScrollbars
	/// refreshes the attached scrollbars.
	/// </summary>
	public void Drag() { }
	public void UpdateScrollbars(bool recalculateBounds) { }

	public void ResetPosition()
	{
		var panel = GetComponent<UIPanel>();
		if (!panel) return;
		var b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		var clip = panel.clipRange;
		var offset = new Vector3(clip.x - (b.min.x + clip.z * 0.5f), clip.y - (b.max.y - clip.w * 0.5f));
		transform.localPosition += offset;
		panel.clipRange.x -= offset.x;
		panel.clipRange.y -= offset.y;
	}
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		var before = transform.localPosition;
		var after = Vector3.Lerp(before, target, 1f - Mathf.Pow(1f - 0.001f * strength, Mathf.Min(Time.unscaledDeltaTime, 1f) * 1000f));
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		transform.localPosition = after;
		var panel = GetComponent<UIPanel>();
		if (!panel) return;
		panel.clipRange.x -= after.x - before.x;
		panel.clipRange.y -= after.y - before.y;
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		var spring = go.GetComponent<SpringPanel>();
		if (!spring) spring = go.AddComponent<SpringPanel>();
		spring.target = pos;
		spring.strength = strength;
		spring.enabled = true;
		return spring;
	}
}
