// Stand-in for the Unity engine's GameObject: active state, components, message sending by reflection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();

		[NonSerialized] internal readonly List<Component> _components = new List<Component>();
		[NonSerialized] internal bool _activeSelf = true, _keepOnLoad, _asset;
		[NonSerialized] Transform _transform;

		/// <summary>
		/// Any integer is accepted as a layer in this stub, unlike Unity, which only allows 0 to 31
		/// and logs an error for anything else.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (var t in components) AddComponent(t);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			_asset = asset;
			if (!asset) all.Add(this);
			_transform = new Transform();
			Attach(_transform);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public bool activeInHierarchy
		{
			get
			{
				if (_destroyed || !_activeSelf) return false;
				var p = _transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			if (_asset) return;
			if (!wasActive && activeInHierarchy) Activated();
			else if (wasActive && !activeInHierarchy) Deactivated();
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform c in _transform) c.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		internal void Activated()
		{
			foreach (var c in _components.ToArray())
				if (c is MonoBehaviour mb && c)
				{
					mb.Awaken();
					if (mb.enabled && activeInHierarchy) mb.Enable();
				}
			foreach (var child in _transform.ChildList())
				if (child.gameObject._activeSelf && activeInHierarchy) child.gameObject.Activated();
		}

		internal void Deactivated()
		{
			foreach (var child in _transform.ChildList())
				if (child.gameObject._activeSelf) child.gameObject.Deactivated();
			foreach (var c in _components.ToArray())
				if (c is MonoBehaviour mb)
				{
					mb.Disable();
					foreach (var co in mb._coroutines.ToArray()) co.Stop();
				}
		}

		internal void Attach(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			if (!_asset) Cloner.FillDefaults(c);
			Attach(c);
			if (!_asset && c is MonoBehaviour mb && activeInHierarchy)
			{
				mb.Awaken();
				if (mb.enabled && activeInHierarchy) mb.Enable();
			}
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			if (c is MonoBehaviour mb) DestroyBehaviour(mb);
			c._destroyed = true;
			_components.Remove(c);
		}

		static void DestroyBehaviour(MonoBehaviour mb)
		{
			mb.Disable();
			foreach (var co in mb._coroutines.ToArray()) co.Stop();
			mb.CancelInvoke();
			if (mb._awoken) EngineLoop.Call(mb, "OnDestroy");
			EngineLoop.live.Remove(mb);
		}

		internal void DestroyTree()
		{
			if (_destroyed) return;
			if (activeInHierarchy) Deactivated();
			DestroySubtree();
			_transform.SetParent(null, false);
		}

		void DestroySubtree()
		{
			foreach (var child in _transform.ChildList()) child.gameObject.DestroySubtree();
			foreach (var c in _components.ToArray())
			{
				if (c is MonoBehaviour mb) DestroyBehaviour(mb);
				c._destroyed = true;
			}
			_destroyed = true;
			all.Remove(this);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			// Calls on a destroyed object give null in this stub, unlike Unity, which throws a
			// MissingReferenceException.
			if (_destroyed) return null;
			foreach (var c in _components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			return _components.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);
		}

		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return _components.Where(type.IsInstanceOfType).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var found = new List<Component>();
			Collect(type, includeInactive, found);
			return found.ToArray();
		}

		void Collect(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !_asset && !activeInHierarchy) return;
			if (!includeInactive && _asset && !_activeSelf) return;
			found.AddRange(_components.Where(type.IsInstanceOfType));
			foreach (var child in _transform.ChildList()) child.gameObject.Collect(type, includeInactive, found);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = _transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		/// <summary>
		/// includeInactive is ignored, so components on inactive parents are always gathered,
		/// unlike Unity, which skips inactive objects unless it is true.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			for (var t = _transform; t != null; t = t.parent) found.AddRange(t.gameObject.GetComponents<T>());
			return found.ToArray();
		}

		/// <summary>
		/// A plain string compare, so a tag that is not defined just gives false here, unlike
		/// Unity, which logs an error.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (var t = _transform; t != null; t = t.parent) received |= t.gameObject.Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			bool received = Deliver(methodName, parameter);
			foreach (var child in _transform.ChildList()) received |= child.gameObject.Broadcast(methodName, parameter);
			return received;
		}

		internal bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool received = false;
			foreach (var c in _components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || !c) continue;
				var result = EngineLoop.CallWith(mb, methodName, value, out bool found);
				received |= found;
				if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
			}
			return received;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var go in all.ToArray())
					if (go && go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
					{
						var t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return all.FirstOrDefault(go => go && go.name == name && go.activeInHierarchy);
		}

		/// <summary>
		/// For a tag that is not defined, these lookups give null or an empty array in this stub,
		/// unlike Unity, which throws a UnityException.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return all.FirstOrDefault(go => go && go.tag == tag && go.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return all.Where(go => go && go.tag == tag && go.activeInHierarchy).ToArray(); }
	}
}
