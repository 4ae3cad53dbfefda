// Stand-in for NGUI's widgets and panels (UIWidget, UILabel, UISprite, UITexture, UIPanel, UIRoot, UIAnchor, UIAtlas, UIFont): they hold their state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100;
	public int height = 100;

	public float alpha { get { return color.a; } set { color.a = value; } }
	public Transform cachedTransform { get { return transform; } }
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public string text = "";
	public Effect effectStyle;

	public int lineWidth { get { return width; } set { width = value; } }
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;

	public Vector4 finalClipRegion { get { return clipRange; } }
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualHeight = 720;

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	/// <summary>
	/// Nothing reads this offset here; NGUI's UIAnchor places its object on the chosen side of the
	/// screen, shifted by this offset.
	/// </summary>
	public Vector2 pixelOffset;
}

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}

public class UIFont : MonoBehaviour
{
	public UIFont replacement;
}
