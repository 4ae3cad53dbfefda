/*
 * A static event bus. Listeners are stored under a pair of enum key and delegate type, so an
 * Action listener and an Action<T> listener on the same key sit in separate entries, and an Invoke
 * reaches only the matching kind. Adding combines a listener into the stored multicast delegate
 * and removing takes one out. Invoking a key that has no listeners does nothing, and Messenger<T>
 * only forwards to the generic Invoke.
 */
using System;
using System.Collections.Generic;

public static class Messenger
{
	static readonly Dictionary<(Enum, Type), Delegate> _listeners = new Dictionary<(Enum, Type), Delegate>();

	public static void AddListener(Enum key, Action listener) { Add(key, listener); }
	public static void AddListener<T>(Enum key, Action<T> listener) { Add(key, listener); }
	public static void RemoveListener(Enum key, Action listener) { Remove(key, listener); }
	public static void RemoveListener<T>(Enum key, Action<T> listener) { Remove(key, listener); }

	public static void Invoke(Enum key)
	{
		var listeners = Find<Action>(key);
		if (listeners != null) listeners();
	}

	public static void Invoke<T>(Enum key, T arg)
	{
		var listeners = Find<Action<T>>(key);
		if (listeners != null) listeners(arg);
	}

	static D Find<D>(Enum key) where D : Delegate
	{
		Delegate d;
		_listeners.TryGetValue((key, typeof(D)), out d);
		// A missing entry leaves d null, and the cast keeps it null.
		return (D)d;
	}

	static void Add<D>(Enum key, D listener) where D : Delegate
	{
		_listeners[(key, typeof(D))] = Delegate.Combine(Find<D>(key), listener);
	}

	static void Remove<D>(Enum key, D listener) where D : Delegate
	{
		// When the last listener is removed, the entry stays but holds null, which Invoke then
		// skips.
		_listeners[(key, typeof(D))] = Delegate.Remove(Find<D>(key), listener);
	}
}

public static class Messenger<T>
{
	public static void Invoke(Enum key, T arg)
	{
		Messenger.Invoke(key, arg);
	}
}
