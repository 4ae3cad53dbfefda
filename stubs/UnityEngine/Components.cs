// Stand-in for the Unity engine's built-in components: rendering, physics, camera, light, audio, animation and particles hold their values; nothing is simulated or drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials = { new Material((Shader)null) };
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Follows enabled only, unlike Unity, where this is true only while some camera sees the
		/// renderer.
		/// </summary>
		public bool isVisible { get { return enabled; } }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		/// <summary>
		/// A fixed 1 x 1 x 1 box at the transform's position, unlike Unity, which derives bounds
		/// from the mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
		public Material material { get { return _materials.Length > 0 ? _materials[0] : null; } set { _materials = new[] { value }; } }
		/// <summary>
		/// Returns the same object as material, unlike Unity, whose material getter makes a
		/// per-renderer copy.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return _materials; } set { _materials = value ?? new Material[0]; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public int sortingOrder { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public bool updateWhenOffscreen { get; set; }
		public void BakeMesh(Mesh mesh) { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; } = new Mesh();
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class LineRenderer : Renderer
	{
		public void SetPosition(int index, Vector3 position) { }
		public void SetVertexCount(int count) { }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public PhysicMaterial material { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
	}

	public class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
		public float dynamicFriction { get; set; }
		public float staticFriction { get; set; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool detectCollisions { get; set; } = true;
		public bool freezeRotation { get; set; }
		public float maxAngularVelocity { get; set; } = 7f;
		public float sleepVelocity { get; set; }
		public float sleepAngularVelocity { get; set; }
		public Vector3 centerOfMass { get; set; }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
		public Vector3 inertiaTensor { get; set; } = Vector3.one;
		public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
		public int solverIterationCount { get; set; } = 6;
		public RigidbodyConstraints constraints { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Changes velocity at once instead of at the next physics step, and treats Acceleration
		/// like Force by dividing by mass, unlike Unity. With mass 2 and force (10,0,0): Impulse
		/// adds (5,0,0), Force with fixedDeltaTime 0.02 adds (0.1,0,0), and VelocityChange adds
		/// (10,0,0).
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { velocity += mode == ForceMode.VelocityChange ? force : force / mass * (mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		/// <summary>
		/// Divides torque by mass, unlike Unity, which uses the inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += mode == ForceMode.VelocityChange ? torque : torque / mass * (mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime); }
		public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.TransformDirection(torque)); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.TransformDirection(torque), mode); }
		/// <summary>
		/// Ignores the position, so no torque arises, unlike Unity.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
		public void AddExplosionForce(float force, Vector3 position, float radius) { }
		/// <summary>
		/// Returns velocity whatever the point, unlike Unity, which adds the spin from
		/// angularVelocity.
		/// </summary>
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity; }
		public Vector3 GetRelativePointVelocity(Vector3 relativePoint) { return velocity; }
		public bool IsSleeping() { return false; }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() { }
		public void SetDensity(float density) { }
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public Vector3 connectedAnchor { get; set; }
		public bool autoConfigureConnectedAnchor { get; set; } = true;
		public float breakForce { get; set; } = float.PositiveInfinity;
		public float breakTorque { get; set; } = float.PositiveInfinity;
		public bool enableCollision { get; set; }
	}

	public class HingeJoint : Joint
	{
		public JointMotor motor { get; set; }
		public bool useMotor { get; set; }
		public JointSpring spring { get; set; }
		public bool useSpring { get; set; }
		public JointLimits limits { get; set; }
		public bool useLimits { get; set; }
		public float angle { get; set; }
		public float velocity { get; set; }
	}

	public class FixedJoint : Joint { }

	public class ConfigurableJoint : Joint
	{
		public Vector3 targetPosition { get; set; }
		public Vector3 targetVelocity { get; set; }
		public Quaternion targetRotation { get; set; } = Quaternion.identity;
		public Vector3 targetAngularVelocity { get; set; }
		public JointDrive xDrive { get; set; }
		public JointDrive yDrive { get; set; }
		public JointDrive zDrive { get; set; }
		public JointDrive angularXDrive { get; set; }
		public JointDrive angularYZDrive { get; set; }
		public ConfigurableJointMotion xMotion { get; set; }
		public ConfigurableJointMotion yMotion { get; set; }
		public ConfigurableJointMotion zMotion { get; set; }
		public ConfigurableJointMotion angularXMotion { get; set; }
		public ConfigurableJointMotion angularYMotion { get; set; }
		public ConfigurableJointMotion angularZMotion { get; set; }
	}

	public struct JointMotor
	{
		public float targetVelocity, force;
		public bool freeSpin;
	}

	public struct JointSpring
	{
		public float spring, damper, targetPosition;
	}

	public struct JointLimits
	{
		public float min, max, bounciness;
	}

	public struct JointDrive
	{
		public float positionSpring, positionDamper, maximumForce;
		public JointDriveMode mode;
	}

	public enum JointDriveMode { None, Position, Velocity, PositionAndVelocity }
	public enum ConfigurableJointMotion { Locked, Limited, Free }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider ? collider.transform : null; } }
		public GameObject gameObject { get { return collider ? collider.gameObject : null; } }
		public Vector3 relativeVelocity { get; set; }
		public Vector3 impactForceSum { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		/// <summary>
		/// NameToLayer always gives 0 and GetMask always gives an empty mask, unlike Unity, which
		/// looks up the named layers and returns -1 from NameToLayer for unknown names.
		/// </summary>
		public static int NameToLayer(string name) { return 0; }
		public static string LayerToName(int layer) { return "Default"; }
		public static int GetMask(params string[] names) { return 0; }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		public static int solverIterationCount { get; set; } = 6;
		/// <summary>
		/// Every Raycast overload reports no hit and RaycastAll returns an empty array, since
		/// nothing is simulated.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { hit = default(RaycastHit); return false; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -1) { return new RaycastHit[0]; }
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, -1); }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			// Tests only each collider's transform position, not its shape, so a large collider
			// whose centre lies outside the radius is missed. A collider on layer 8 passes the
			// mask 256, since 1 << 8 is 256.
			return Object.FindObjectsOfType<Collider>().Where(c => ((1 << c.gameObject.layer) & layerMask) != 0 && Vector3.Distance(c.transform.position, position) <= radius).ToArray();
		}

		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
		public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { }
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>(); } }
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public RenderTexture targetTexture { get; set; }
		public float[] layerCullDistances { get; set; } = new float[32];
		public bool layerCullSpherical { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }
		public Vector3 WorldToScreenPoint(Vector3 p) { return WorldToViewportPoint(p); }
		/// <summary>
		/// Returns the point in the camera's local space with no projection, so WorldToScreenPoint
		/// gives the same value, unlike Unity.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p) { return transform.InverseTransformPoint(p); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return transform.TransformPoint(p); }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return transform.TransformPoint(p); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		/// <summary>
		/// Ignores the point and always casts from the camera along its forward axis, unlike Unity.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(transform.position, transform.forward); }
		public Ray ViewportPointToRay(Vector3 p) { return new Ray(transform.position, transform.forward); }
		public void Render() { }
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	[Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public LightShadows shadows { get; set; }
		public float shadowStrength { get; set; } = 1f;
		public int cullingMask { get; set; } = -1;
		public LightType type { get; set; } = LightType.Point;
		public float shadowBias { get; set; }
	}

	public enum LightShadows { None, Hard, Soft }
	public enum LightType { Spot, Directional, Point, Area }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		float _volume = 1f;
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public float time { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float spatialBlend { get; set; }
		public float panStereo { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public int priority { get; set; } = 128;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool isPlaying { get; private set; }
		public AudioClip lastPlayedOneShot { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop or Pause even after the clip's length has passed, unlike
		/// Unity.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip clip) { lastPlayedOneShot = clip; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastPlayedOneShot = clip; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip ? clip.length : 0f);
		}
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
		public bool isReadyToPlay { get { return true; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public bool isPlaying { get { return _states.Any(s => s.enabled); } }

		/// <summary>
		/// An unknown name adds a new state whose clip has length 0, unlike Unity, which returns
		/// null.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				var state = _states.FirstOrDefault(s => s.name == name);
				if (state == null)
				{
					state = new AnimationState { name = name, clip = new AnimationClip { name = name } };
					_states.Add(state);
				}
				return state;
			}
		}

		public int GetClipCount() { return _states.Count; }
		public IEnumerator GetEnumerator() { return _states.ToList().GetEnumerator(); }
		public void AddClip(AnimationClip clip, string newName) { this[newName].clip = clip; }
		public AnimationClip GetClip(string name) { return this[name].clip; }
		public void RemoveClip(string name) { _states.RemoveAll(s => s.name == name); }
		/// <summary>
		/// Always returns true, even when no clip exists, in which case it plays an empty name and
		/// adds a state for it, unlike Unity, which returns false.
		/// </summary>
		public bool Play() { return Play(clip ? clip.name : _states.Select(s => s.name).FirstOrDefault() ?? ""); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			Stop();
			var state = this[animation];
			state.enabled = true;
			state.time = state.speed < 0 ? state.length : 0f;
			return true;
		}

		/// <summary>
		/// Starts the animation at once with no fade, and PlayQueued below plays at once instead of
		/// queueing, unlike Unity.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
		public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation); }
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) { this[animation].enabled = true; }
		public bool IsPlaying(string name) { return _states.Any(s => s.name == name && s.enabled); }
		public void Stop() { foreach (var s in _states) s.enabled = false; }
		public void Stop(string name) { this[name].enabled = false; }
		public void Rewind() { foreach (var s in _states) s.time = 0f; }
		public void Rewind(string name) { this[name].time = 0f; }
		public void Sample() { }

		void Update()
		{
			foreach (var s in _states.Where(s => s.enabled))
			{
				// Moves time by deltaTime times speed and disables a non-Loop state once time
				// leaves 0 to length, so a state made through the indexer, whose length is 0, ends
				// on the first frame with positive deltaTime. A 1-second clip at speed 1 ends on
				// the first frame after time passes 1.
				s.time += Time.deltaTime * s.speed;
				if (s.wrapMode != WrapMode.Loop && (s.time > s.length || s.time < 0f)) s.enabled = false;
			}
		}
	}

	public class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public float length { get { return clip ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }
		public void AddMixingTransform(Transform mix, bool recursive = true) { }
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public float frameRate { get; set; } = 60f;
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public int length { get { return keys.Length; } }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
		/// <summary>
		/// Gives a straight line, unlike Unity, which eases in and out.
		/// </summary>
		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) { return Linear(t0, v0, t1, v1); }

		/// <summary>
		/// Interpolates linearly between neighbouring keys and ignores tangents, unlike Unity. With
		/// keys (0,0) and (2,10), time 0.5 gives 2.5; times before the first key or after the last
		/// give that key's value.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
			return keys[keys.Length - 1].value;
		}
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend, Additive }

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _params = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public void SetTrigger(string name) { _params[name] = true; }
		public void SetBool(string name, bool value) { _params[name] = value; }
		public void SetFloat(string name, float value) { _params[name] = value; }
		public void SetInteger(string name, int value) { _params[name] = value; }
		public bool GetBool(string name) { return _params.TryGetValue(name, out var v) && (bool)v; }
		public void Play(string stateName) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool loop { get; set; }
		public float emissionRate { get; set; }
		public bool enableEmission { get; set; } = true;
		public float startSpeed { get; set; }
		public float startSize { get; set; }
		public float startLifetime { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float duration { get; set; }
		/// <summary>
		/// Always 0, and Emit adds nothing, unlike Unity.
		/// </summary>
		public int particleCount { get { return 0; } }
		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void Clear() { }
		public void Emit(int count) { }
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; }
		public bool enabled { get; set; } = true;
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
		public float minSize { get; set; }
		public float maxSize { get; set; }
		public float minEnergy { get; set; }
		public float maxEnergy { get; set; }
		public Vector3 worldVelocity { get; set; }
		public Vector3 localVelocity { get; set; }
		public Vector3 rndVelocity { get; set; }
		public bool useWorldSpace { get; set; }
		public int particleCount { get { return 0; } }
		public void Emit() { }
		public void Emit(int count) { }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { }
		public void ClearParticles() { }
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct { get; set; }
		public Color[] colorAnimation { get; set; } = new Color[5];
		public Vector3 force { get; set; }
		public float damping { get; set; } = 1f;
	}

	public class ParticleRenderer : Renderer { }

	public class LODGroup : Component
	{
		public void ForceLOD(int index) { }
	}
}
