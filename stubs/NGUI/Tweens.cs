// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale): they move their value over their duration in Update and report the end to eventReceiver.callWhenFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished;
	float _factor, _wait;
	bool _started;
	int _direction = 1;

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!_started)
		{
			_started = true;
			_wait = delay;
		}
		if (_wait > 0f)
		{
			_wait -= dt;
			return;
		}
		// Progress is linear here; NGUI's UITweener also passes the factor through its easing
		// method and animation curve before applying it.
		_factor += duration > 0f ? _direction * dt / duration : _direction;
		if (style == Style.Loop && _factor > 1f) _factor -= Mathf.Floor(_factor);
		else if (style == Style.PingPong && (_factor > 1f || _factor < 0f))
		{
			_factor = _factor > 1f ? 2f - _factor : -_factor;
			_direction = -_direction;
		}
		else if (style == Style.Once && (_direction > 0 ? _factor >= 1f : _factor <= 0f))
		{
			_factor = Mathf.Clamp01(_factor);
			OnUpdate(_factor);
			enabled = false;
			if (eventReceiver && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			return;
		}
		OnUpdate(_factor);
	}

	public void Play(bool forward = true)
	{
		_direction = forward ? 1 : -1;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		_started = false;
		_factor = _direction < 0 ? 1f : 0f;
		OnUpdate(_factor);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float factor) { transform.localPosition = from * (1f - factor) + to * factor; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void OnUpdate(float factor) { transform.localScale = from * (1f - factor) + to * factor; }
}
