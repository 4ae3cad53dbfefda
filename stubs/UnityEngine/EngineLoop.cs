// The engine stand-in's own player loop (not a Unity API): the host and tests call Frame() to run one frame of Start, Update, coroutines, timers, LateUpdate and the destroys deferred to the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		static readonly List<Timer> _timers = new List<Timer>();
		internal static readonly List<Object> destroying = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();

		public const float defaultDeltaTime = 1f / 60f;

		internal class Timer
		{
			public float due;
			public string name;
			public bool cancelled;
			public Action action;
			public void Repeat(float rate) { due = Time.time + rate; cancelled = false; if (!_timers.Contains(this)) _timers.Add(this); }
		}

		internal static Timer Schedule(float delay, Action action)
		{
			var t = new Timer { due = Time.time + delay, action = action };
			_timers.Add(t);
			return t;
		}

		public static void Frame() { Frame(defaultDeltaTime); }

		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Application.RunPendingLoad();
			foreach (var mb in live.ToArray())
				if (mb && !mb._started && mb.isActiveAndEnabled)
				{
					mb._started = true;
					if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
				}
			// FixedUpdate runs exactly once per Frame call whatever deltaTime is, unlike Unity,
			// which runs it zero or more times per frame at its fixed time step.
			Run("FixedUpdate");
			Run("Update");
			foreach (var t in _timers.Where(t => t.due <= Time.time).ToArray())
			{
				_timers.Remove(t);
				if (!t.cancelled) t.action();
			}
			ResumeCoroutines(false);
			Run("LateUpdate");
			for (; destroying.Count > 0; destroying.RemoveAt(0)) Object.DestroyImmediate(destroying[0]);
			ResumeCoroutines(true);
			Input.EndFrame();
		}

		public static void Run(float seconds, float deltaTime = defaultDeltaTime)
		{
			for (float t = 0f; t < seconds; t += deltaTime) Frame(deltaTime);
		}

		/// Runs frames until done, for at most maxSeconds of real time, so that replies over the network can arrive.
		public static void RunUntil(Func<bool> done, float maxSeconds = 30f)
		{
			for (var clock = System.Diagnostics.Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < maxSeconds; System.Threading.Thread.Sleep(1)) Frame();
		}

		public static void Reset()
		{
			foreach (var go in GameObject.all.ToArray())
				if (go && go.transform.parent == null) Object.DestroyImmediate(go);
			GameObject.all.Clear();
			live.Clear();
			_timers.Clear();
			destroying.Clear();
			Time.Reset();
			Application.Reset();
		}

		static void Run(string method)
		{
			foreach (var mb in live.ToArray())
				if (mb && mb._started && mb.isActiveAndEnabled) Call(mb, method);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (var mb in live.ToArray())
				foreach (var co in mb._coroutines.ToArray())
					if (mb && co.Ready(endOfFrame)) co.Step();
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			if (_methods.TryGetValue((type, name), out var found)) return found;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
			return _methods[(type, name)] = list.ToArray();
		}

		internal static object Call(object target, string name)
		{
			return CallWith(target, name, null, out bool found);
		}

		internal static object CallWith(object target, string name, object arg, out bool found)
		{
			found = false;
			var methods = Methods(target.GetType(), name);
			MethodInfo method = null;
			if (arg != null) method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
			if (method == null) method = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (method == null) method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && arg == null && !m.GetParameters()[0].ParameterType.IsValueType);
			if (method == null) return null;
			found = true;
			try
			{
				return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : YieldInstruction
	{
		internal float seconds;
		public WaitForSecondsRealtime(float time) { seconds = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress is only ever 0 or 1 in this stub, unlike Unity, which reports values in between
		/// and holds at 0.9 while allowSceneActivation is false.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour _owner;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal readonly IEnumerator root;
		internal readonly string methodName;
		object _wait;
		float _until;
		bool _endOfFrame;
		public bool finished { get; private set; }

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			root = routine;
			methodName = routine.GetType().Name.Split('>')[0].TrimStart('<');
			_stack.Push(routine);
		}

		internal void Stop()
		{
			finished = true;
			_owner._coroutines.Remove(this);
		}

		internal bool Ready(bool endOfFrame)
		{
			if (finished || _endOfFrame != endOfFrame) return false;
			switch (_wait)
			{
				case WaitForSeconds w: return Time.time >= _until;
				case WaitForSecondsRealtime w: return Time.realtimeSinceStartup >= _until;
				case Coroutine c: return c.finished;
				case AsyncOperation op: return op.isDone;
				case WWW www: return www.isDone;
				// A yielded WaitForFixedUpdate falls through to here and resumes in the same pass
				// as a null yield, after Update, unlike Unity, which resumes it after the physics
				// step.
				default: return true;
			}
		}

		internal void Step()
		{
			while (!finished)
			{
				var top = _stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					_stack.Pop();
					if (_stack.Count == 0) { Stop(); return; }
					continue;
				}
				_wait = top.Current;
				_endOfFrame = _wait is WaitForEndOfFrame;
				if (_wait is WaitForSeconds ws) _until = Time.time + ws.seconds;
				else if (_wait is WaitForSecondsRealtime wr) _until = Time.realtimeSinceStartup + wr.seconds;
				else if (_wait is IEnumerator nested && !(_wait is WWW))
				{
					_stack.Push(nested);
					continue;
				}
				return;
			}
		}
	}
}
