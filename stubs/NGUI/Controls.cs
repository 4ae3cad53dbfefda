// Stand-in for NGUI's input controls (UIButton, UIButtonMessage, UIToggle, UIInput, UISlider, UIEventListener, UICamera and the button feedback scripts): they pass clicks on and hold their values.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public bool isEnabled
	{
		get { var c = GetComponent<Collider>(); return enabled && c && c.enabled; }
		set { var c = GetComponent<Collider>(); if (c) c.enabled = value; else enabled = value; }
	}
}

/// <summary>
/// Empty here, like UIButtonScale and UIButtonOffset below; in NGUI these three tint, scale and
/// shift a button on hover and press.
/// </summary>
public class UIButtonColor : MonoBehaviour { }

public class UIButtonScale : MonoBehaviour { }

public class UIButtonOffset : MonoBehaviour { }

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }
	void OnPress(bool isPressed) { if (enabled && trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		var go = target ? target : gameObject;
		if (includeChildren) go.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIToggle : MonoBehaviour
{
	public bool startsActive;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	bool _value, _started;

	public bool value
	{
		get { return _started ? _value : startsActive; }
		set
		{
			if (!_started) startsActive = value;
			if (!_started || _value == value) return;
			_value = value;
			if (eventReceiver && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	public bool isChecked { get { return value; } set { this.value = value; } }

	void Start()
	{
		_started = true;
		_value = !startsActive;
		value = startsActive;
	}
	void OnClick() { if (enabled) value = !value; }
}

public class UIInput : MonoBehaviour
{
	/// <summary>
	/// Only holds a string here; NGUI's UIInput also takes keyboard text and shows it in its label.
	/// </summary>
	public string value = "";
}

public class UISlider : MonoBehaviour
{
	public float value = 1f;
	public UIWidget foregroundWidget;
	public Transform thumb;
}

public class UIEventListener : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	public static UIEventListener Get(GameObject go)
	{
		var listener = go.GetComponent<UIEventListener>();
		return listener ? listener : go.AddComponent<UIEventListener>();
	}
}

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// Never set here; NGUI points it at the camera that is handling the current event.
	/// </summary>
	public static Camera currentCamera;
}
