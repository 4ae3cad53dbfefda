using UnityEngine;

[ExecuteInEditMode()]
public class UITransformSizeControlNew : UISizeControlBase
{
	[SerializeField]
	[HideInInspector]
	protected	Transform	myTransform;

	private UIWidget		_widget;

	private void	Awake()
	{
		// Awake runs before OnEnable, so _widget is set before any resize.
		_widget = GetComponent<UIWidget>();
	}

	/// <summary>
	/// Update the size of the transform.
	/// </summary>
	protected override void UpdateSize(float sizeX, float sizeY)
	{
		Vector3 v = myTransform.localScale;
		if (width > 0)
		{
			v.x = sizeX * width + widthAdditive;
		}
		if (height > 0)
		{
			v.y = sizeY * height + heightAdditive;
		}
		// The result is written to the widget's size, rounded to whole pixels, not to the
		// transform's scale.
		if (v != myTransform.localScale)
		{
			_widget.width = Mathf.RoundToInt(v.x);
			_widget.height = Mathf.RoundToInt(v.y);
		}
	}

	/// <summary>
	/// Commands to be called when enabling the game object.
	/// </summary>
	protected override void OnEnable()
	{
		// Set before the base call so the cached transform is in place whatever that call does.
		myTransform = transform;
		base.OnEnable();
	}
}
