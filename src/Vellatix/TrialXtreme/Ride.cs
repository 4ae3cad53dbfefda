/*
 * Runs one ride session. Start builds the rider and bike, or uses the ones forced by concreteRide.
 * It places the bike at the start or a restored checkpoint, spawns the opponent replay, creates
 * task checkers and starts the camera and recording coroutines, then raises rideCreated and hands
 * control to concreteRide. Start, checkpoint and finish triggers, bike death and ragdoll events
 * arrive through static events subscribed in OnEnable. The checkpoint and fail count are static,
 * so they survive a scene reload, and give the restored ride its base time. Input stays blocked
 * until AllowInput runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Vellatix.TrialXtreme
{

using Ghost;

public class Ride : MonoBehaviour
{
	/// <summary>
	/// Counts finished rides across every instance; it is incremented only when the finish is
	/// reached after the start.
	/// </summary>
	public static int ridesCount { get; private set; }
	
	public enum State
	{
		Undefined,
		Victory,
		Defeat,
		Draft,
		Single
	}
	
	public enum RideMessage
	{
		AllowInput
	};
	
	public interface IRide
	{
		IContext context { get; }
		IGhost ghost { get; }
		State state { get; }
		bool vsFriend { get; }
		void Finish();
		void Start(Ride ride);
		bool CanRestart(int restartCount);
		int RestartsLeft(int restartCount);
		string displayType { get; }
		
		MotoInfo.Descriptor forceMoto { get; }
		CharacterInfo.Descriptor forceCharacter { get; }
	}
	
	/// <summary>
	/// Null whenever no concrete ride is set.
	/// </summary>
	public static IContext context
	{
		get
		{
			return concreteRide != null ? concreteRide.context : null;
		}
	}

	[SerializeField]
	private MotoInfo _debugMoto;
	
	private LevelInfo _level;
	private RideStartPoint _startPoint;
	private RideFinishPoint _finishPoint;
	private Character _character;
	private Moto _moto;
	/// <summary>
	/// Seconds added to elapsed time, taken from a restored checkpoint or from accumulated fail
	/// penalties.
	/// </summary>
	private float _baseTime;
	private float _startTime;
	/// <summary>
	/// Stays 0 until the finish is reached; after that distanceTime stops advancing.
	/// </summary>
	private float _finishTime;
	private GhostWriter _characterWriter;
	private GhostReader _opponentReader;
	private Moto _opponent;
	private bool _isStarted;
	private bool _finished;
	/// <summary>
	/// Until this is set, updateControls ignores the player and holds the brake.
	/// </summary>
	private bool _inputAllowed;
	
	private float _bikePower;
	private float _bikeSpeed;
	private float _bikeJump;
	
	private Transform _motoTransform;
	private CharacterRagdoll _ragdoll;

	private CharacterInfo.Descriptor _characterDescriptor;
	/// <summary>
	/// Holds a checker enumerator for each task not yet completed. checkTasks steps each one and
	/// drops it once it yields true.
	/// </summary>
	private Dictionary<Task, IEnumerator<bool>> _taskCheckers = new Dictionary<Task, IEnumerator<bool>>();
	private List<Task> _taskCompleted = new List<Task>(); 

	private Vector3 hitVector3;

	public static Ride instance;
	
	public static event System.Action<Ride> rideCreated;
	public static event System.Action<Ride> rideStarted;
	public static event System.Action<Ride> rideFinished;
	public static event System.Action<Ride> rideFailed;
	public static event System.Action<Ride, int> ridePositionReceived;
	public static event System.Action<LevelInfo> selectedLevelChanged;
	public static event System.Action<Ride, bool> tiltTooHigh;
	public static event System.Action<Ride> tiltReturnedToNormal;
	
	/// <summary>
	/// Setting true stamps _startTime with the current time. Setting false leaves the last stamp in
	/// place.
	/// </summary>
	private bool started
	{
		get
		{
			return _isStarted;
		}
		set
		{
			_isStarted = value;
			if (_isStarted)
				_startTime = Time.time;
		}
	}
	
	/// <summary>
	/// Fraction of the track covered along z, clamped to 0..1. With start 0, finish 200 and bike at
	/// 50 it is 0.25. The value is -1 for shadow viewing and 0 once the bike is gone.
	/// </summary>
	public float distanceProgress
	{
		get
		{
			if (concreteRide is ViewShadowRide)
				return -1;
			
			return (_startPoint && _finishPoint && _moto) 
				? Mathf.InverseLerp(_startPoint.positionZ, _finishPoint.positionZ, _moto.positionZ) : 0;
		}
	}
	
	public float opponentProgress
	{
		get
		{
			// -1 signals that there is no opponent.
			return _opponent ? Mathf.InverseLerp(_startPoint.positionZ, _finishPoint.positionZ, _opponent.positionZ) : -1;
		}
	}
	
	public bool finished
	{
		get 
		{
			return _finished;
		}
	}
	
	/// <summary>
	/// Truncated to milliseconds. For example, 12.34567 s elapsed plus a base of 2 gives
	/// floor(14345.67)/1000 = 14.345. Once finished, the frozen finish time is used; while running,
	/// fixedTime is used. It is 0 before the start.
	/// </summary>
	public float distanceTime
	{
		get
		{
			if(_finishTime > 0)
			{
				return Mathf.Floor((_finishTime - _startTime + _baseTime) * 1000) * 0.001f;
			}
			if (_startTime > 0)
			{
				return Mathf.Floor((Time.fixedTime - _startTime + _baseTime) * 1000) * 0.001f;
			}
			return 0;
		}
	}
	
	public float distancePoints
	{
		get
		{
			return 1000;
		}
	}
	
	public int failsCount
	{
		get
		{
			return _failsCount;
		}
	}
	
	public LevelInfo level
	{
		get 
		{
			return _level;
		}
	}
	
	public Moto moto
	{
		get
		{
			return _moto;
		}
	}
	
	/// <summary>
	/// Every assignment raises selectedLevelChanged, even when the value is unchanged.
	/// </summary>
	public static LevelInfo selectedLevel
	{
		get { return _selectedLevel; }
		set 
		{
			_selectedLevel = value;
			if (selectedLevelChanged != null)
				selectedLevelChanged(_selectedLevel);
		}
	}
	
	public static Package selectedPackage;
	
	public static Knockout selectedKnockout;
	
	public CharacterInfo.Descriptor characterDescriptor
	{
		// Read from Config on first access and cached for the rest of the ride.
		get
		{
			if (_characterDescriptor == null)
				_characterDescriptor = Config.currentCharacterDescriptor;
			return _characterDescriptor;
		}
	}
	
	public State state
	{
		get 
		{
			// Before the finish the state is always Undefined; afterwards it comes from the
			// concrete ride, or is Single when there is none.
			if (!_finished)
				return State.Undefined;
			
			return concreteRide != null ? concreteRide.state : State.Single;
			
		}
	}
	
	public IEnumerable<float> checkpoints
	{
		get
		{
			// Maps each checkpoint to its track fraction on the same scale as distanceProgress.
			return Find.All<RideCheckpoint>().Select(cp => Mathf.InverseLerp(_startPoint.positionZ, _finishPoint.positionZ, cp.positionZ));
		}
	}
	
	public static IRide concreteRide;
	
	public Vector3 startPos
	{
		get 
		{
			// A ride resumes from the stored checkpoint when one exists, otherwise from the start
			// point.
			return _lastCheckpoint != null ? _lastCheckpoint.position : _startPoint.transform.position;
		}
	}
	
	public string startNote
	{
		get
		{
			// A note appears only after a fail whose penalty has not yet been acknowledged through
			// ResetPenalty.
			if(_failsCount > 0 && !_penaltyHandled)
			{
				return StringUtils.Fmt(LanguageUtils.Localize("penalty"), CHECKPOINT_PENALTY);
			}
			else
			{
				return null;
			}
		}
	}
	
	void Awake()
	{
		instance = this;
		
		// Clearing bits 1 to 4 removes layers 1 to 4 from every light's culling mask.
		FindObjectsOfType<Light>().ForEach(l => l.cullingMask &= ~30);
	}
	
	void Start ()
	{
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;

		_level = LevelInfo.currentLevel;
		_startPoint = Find.First<RideStartPoint>();
		_finishPoint = Find.First<RideFinishPoint>();

		// The concrete ride may force a rider or bike; otherwise the player's configured ones are
		// used.
		if (concreteRide != null && concreteRide.forceCharacter != null)
			_character = concreteRide.forceCharacter.CreateRider();
		else
			_character = Config.currentCharacterDescriptor.CreateRider();

		_character.GetComponent<CharacterSkin>().bakeSkinMesh = false;

		_moto = concreteRide != null && concreteRide.forceMoto != null ? concreteRide.forceMoto.CreateMoto() : Config.currentMotoDescriptor.CreateMoto();

		MotoSkin ms = _moto.GetComponent<MotoSkin>();
		if(ms)
			ms.bakeMesh = false;

		_motoTransform = _moto.transform;
		
		_motoTransform.position = _startPoint.respawn.position;

		_character.moto = _moto;
		_moto.character = _character;

		_characterWriter = new GhostWriter();

		Features features = _moto.GetComponent<Features>();
		_bikeJump = features.GetValue(Feature.Key.Jump);
		_bikePower = features.GetValue(Feature.Key.Power);
		_bikeSpeed = features.GetValue(Feature.Key.Speed);

		// Order matters here: restoreCheckpoint needs _characterWriter to assign saved frames, and
		// ResetBikeY must run after it so the vertical snap uses the final position.
		restoreCheckpoint();
		ResetBikeY(0.5F);
		// When viewing a shadow replay, the player's own bike and rider are hidden.
		if (concreteRide is ViewShadowRide)
		{
			_moto.gameObject.SetActive(false);
			_character.gameObject.SetActive(false);
		}
		
		initGhost();
		
		initializeTasks();
		
		if (concreteRide is ViewShadowRide)
		{
			// This path relies on initGhost having created _opponent.
			StartCoroutine(cameraFollowNormal(_opponent.transform, _opponent.riderTransform));
		}
		else
		{
			StartCoroutine(cameraFollowNormal(_moto.transform, _moto.riderTransform));
			StartCoroutine(writeGhost());
		}

		// Directional lights get brighter hard shadows, and point lights are switched off.
		foreach (Light l in FindObjectsOfType(typeof(Light)))
		{
			if (l.type == LightType.Directional)
			{
				l.intensity *= 1.3F;
				l.shadowStrength = 0.5F;
				l.shadowBias = 0.0F;
				l.shadows = LightShadows.Hard;
			}
			else if (l.type == LightType.Point)
			{
				l.enabled = false;
			}
		}

		if (rideCreated != null)
			rideCreated(this);

		// The concrete ride starts only after rideCreated listeners have seen the new ride.
		if (concreteRide != null)
			concreteRide.Start(this);

		System.GC.Collect();
		
		// Without a concrete ride, input is allowed immediately; otherwise it waits for the
		// AllowInput message.
		if (concreteRide == null)
		{
			AllowInput();
		}
	}

	void ResetBikeY(float sy)
	{
		// The ray starts 1 unit above the bike and reaches 9 units down, so it finds ground up to
		// 8 units below. A hit at y 3.2 with sy 0.5 puts the bike at 3.7. On a miss the position
		// is left unchanged.
		Ray ray = new Ray(_motoTransform.position + Vector3.up, Vector3.down);
		RaycastHit raycastHit;
		if (Physics.Raycast(ray, out raycastHit, 9f, 1025))
		{
			hitVector3 = raycastHit.point;
			_motoTransform.position = new Vector3(_motoTransform.position.x, raycastHit.point.y + sy, _motoTransform.position.z);
		}
	}

	void OnDrawGizmos ()
	{
		Gizmos.color = new Color(1, 0, 0, 1f);
		Gizmos.DrawSphere(hitVector3, 0.2f);
	}

	void OnEnable ()
	{
		// Each subscription here is removed in OnDisable, so a disabled ride gets no further
		// events.
		RideCheckpoint.enter += checkpointEnter;
		RideStartPoint.enter += startPointEnter;
		RideFinishPoint.enter += finishPointEnter;
		Moto.motoDied += motoDied;
		CharacterRagdoll.ragdollStarted += ragdollStarted;
		Messenger.AddListener(RideMessage.AllowInput, new System.Action(AllowInput));
	}

	void OnDisable ()
	{
		RideCheckpoint.enter -= checkpointEnter;
		RideStartPoint.enter -= startPointEnter;
		RideFinishPoint.enter -= finishPointEnter;
		Moto.motoDied -= motoDied;
		CharacterRagdoll.ragdollStarted -= ragdollStarted;
		Messenger.RemoveListener(RideMessage.AllowInput, new System.Action(AllowInput));
	}
	
	void AllowInput()
	{
		_inputAllowed = true;
	}

	void initializeTasks()
	{
		_taskCheckers = new Dictionary<Task, IEnumerator<bool>>();
		// Tasks already completed get no checker; each checker is created for this ride.
		foreach (Task task in _level.allTasks)
		{
			if (!task.isCompleted)
			{
				IEnumerator<bool> checker = task.GetChecker(this);
				_taskCheckers[task] = checker ;
			}
		}
	}
	
	void checkTasks ()
	{
		List<Task> forRemove = new List<Task>();
		
		// Each checker advances one step per call, and true means its task just completed.
		foreach (KeyValuePair<Task, IEnumerator<bool>> pair in _taskCheckers)
		{
			pair.Value.MoveNext();
			if(pair.Value.Current == true)
			{
				_taskCompleted.Add(pair.Key);
				forRemove.Add(pair.Key);
			}
		}

		// Removal happens after the loop, because changing a Dictionary while enumerating it
		// throws.
		forRemove.ForEach(t => _taskCheckers.Remove(t));
	}
	
	void ragdollStarted (CharacterRagdoll ragdoll)
	{
		// The ragdoll camera starts alongside the normal follow coroutine, which ends once its
		// targets are destroyed.
		_ragdoll = ragdoll;
		StartCoroutine(cameraFollowRagdoll(ragdoll));
	}
	
	void startPointEnter (RideStartPoint startPoint)
	{
		Debug.Log("Start point entered");
		// Entering the start again restamps _startTime through the setter, restarting the clock.
		started = true;
		if(rideStarted != null)
			rideStarted(this);
	}
	
	void motoDied (Moto moto)
	{
		// Deaths after the finish are ignored. Clearing _moto ends writeGhost, stops control
		// updates and makes distanceProgress 0.
		if (!_finished)
		{
			_moto = null;
			if (rideFailed != null)
				rideFailed(this);
		}
	}
	
	void finishPointEnter (RideFinishPoint finishPoint)
	{
		// Ignored unless the start was crossed first.
		if(started)
		{
			Debug.Log("Finish point entered");
			ridesCount++;
			started = false;
			_finished = true;
			// The time is frozen before tasks are checked and the last ghost frame is written, so
			// both see the final time.
			_finishTime = Time.time;
			checkTasks();
			_characterWriter.Put(distanceTime, _moto);
			// The checkpoint is cleared so the next ride starts fresh. The fail count is left for
			// CleanCheckpoints.
			_lastCheckpoint = null;
			// Finish runs before rideFinished, so listeners see the concrete ride's final state.
			if (concreteRide != null)
				concreteRide.Finish();
			if (rideFinished != null)
				rideFinished(this);
			
			// The final animation plays only if the rider has not ragdolled.
			if(!_ragdoll)
			{
				if(state == State.Victory || state == State.Defeat || state == State.Single)
				{
					if (finishPoint.GetComponentInChildren<RideFinalAnimation>())
					{
						GameObject character = _character.gameObject;
						finishPoint.GetComponentInChildren<RideFinalAnimation>().Execute(state, _moto.transform, () => 
						{
							// When the animation completes, a rider that is still up is removed
							// along with any ragdoll, and the callback returns false. If a ragdoll
							// began meanwhile, it returns true and leaves everything in place.
							bool result = false;
							if (!_ragdoll)
							{
								StopAllCoroutines();
								Destroy(character);
								result = false;
								if (FindObjectOfType<CharacterRagdoll>())
									Destroy(FindObjectOfType<CharacterRagdoll>().gameObject);
							}
							else
							{
								result = true;
							}
							return result;
						});
					}
				}
			}
		}
	}
	
	public RideData GetData()
	{
		// The snapshot reads rider and bike from Config, not any forced ones. The record is the
		// compressed ghost written during the ride.
		RideData data = new RideData()
		{
			level = _level,
			time = distanceTime,
			character = Config.currentCharacterDescriptor,
			moto = Config.currentMotoDescriptor,
			bikePower = _bikePower,
			bikeSpeed = _bikeSpeed,
			bikeJump = _bikeJump,
			record = _characterWriter.Compress(),
			isFriend = (concreteRide != null && concreteRide.vsFriend),
			completedTasks = _taskCompleted.ToArray()
		};
		
		// Opponent identity is filled in only when racing a ghost.
		if(concreteRide != null && concreteRide.ghost != null)
		{
			data.opponentId = concreteRide.ghost.playerId;
			data.opponentIds = concreteRide.ghost.playerIds;
			data.opponentName = concreteRide.ghost.playerName; 
		}
		
		return data;
	}
	
	// Checkpoints
	
	private static int _failsCount;
	/// <summary>
	/// These fields are static so that restarting by reloading the scene keeps the checkpoint and
	/// fail count.
	/// </summary>
	private static bool _penaltyHandled;
	private const float CHECKPOINT_PENALTY = 2;
	private static RideCheckpointData _lastCheckpoint = null;
	private static LevelInfo _selectedLevel;

	public static RideCheckpointData lastCheckpoint
	{
		get { return _lastCheckpoint; }
	}
	
	void checkpointEnter (RideCheckpoint checkpoint)
	{
		// The checkpoint stores a copy of the recorded frames, so later writing does not alter it.
		_lastCheckpoint = new RideCheckpointData()
		{
			level = _level,
			position = checkpoint.transform.position,
			distanceTime = distanceTime,
			frames = _characterWriter.frames.ToArray(),
			failsCount = _failsCount
		};
	}

	void restoreCheckpoint()
	{
		// A checkpoint from another level is discarded along with the fail count.
		if (_lastCheckpoint != null && _lastCheckpoint.level != _level)
			CleanCheckpoints();

		RideCheckpointData checkpoint = _lastCheckpoint;
		if (checkpoint != null && checkpoint.level == _level)
		{
			_motoTransform.position = checkpoint.position;
			// Resuming adds 2 seconds to the saved time. A saved 30.5 s gives a base of 32.5, and
			// the clock starts immediately with one more fail counted.
			_baseTime = checkpoint.distanceTime + 2;
			_characterWriter.frames = checkpoint.frames;
			started = true;
			_failsCount = checkpoint.failsCount + 1;
		}
		else if (_failsCount > 0)
		{
			// With no checkpoint but earlier fails, each fail costs CHECKPOINT_PENALTY: 3 fails
			// start the clock at 6 seconds.
			_baseTime = (_failsCount * CHECKPOINT_PENALTY);
			started = true;
		}
	}
	
	public void PreparePenalty()
	{
		// The next restoreCheckpoint either uses this count directly or replaces it with the
		// checkpoint's count plus one.
		_failsCount++;
		_penaltyHandled = false;
	}

	public void ResetPenalty()
	{
		_penaltyHandled = true;
	}

	//Ghost
	public void initGhost()
	{
		// Each failed check logs a warning and returns, leaving _opponent null, so no opponent is
		// spawned or replayed.
		if (concreteRide == null || concreteRide.ghost == null)
		{
			Debug.LogWarning(string.Format("Ghost is null..."));
			return;
		}
		
		if (concreteRide.ghost.level != _level.name)
		{
			Debug.LogWarning(string.Format("Level for ghost {0} doesn't match {1}", concreteRide.ghost.level, _level.name));
			return;
		}
		
		if (concreteRide.ghost.record == null || concreteRide.ghost.record.Length <= 0)
		{
			Debug.LogWarning(string.Format("Record for {0} was not found...", concreteRide.ghost.playerName));
			return;
		}

		if (concreteRide.ghost.moto == null || concreteRide.ghost.character == null)
		{
			Debug.LogWarning(string.Format("Customization for {0} was not found...", concreteRide.ghost.playerName));
			return;
		}

		_opponent = concreteRide.ghost.moto.CreateMoto();
		_opponent.GetComponent<MotoSkin>().bakeMesh = false;
		_opponentReader = GhostReader.Decompress(concreteRide.ghost.record);
		// Replayed positions are shifted to the start point's x. Anything but a motoboard is set
		// 0.5 further along negative x.
		Vector3 offset = new Vector3(_opponent.isMotoboard ? _startPoint.transform.position.x : _startPoint.transform.position.x - 0.5f, 0, 0);
		_opponentReader.SetOffset(offset);
		Character rider = concreteRide.ghost.character.CreateRider();
		rider.GetComponent<CharacterSkin>().bakeSkinMesh = false;
		rider.transform.parent = _opponent.transform;
		// Outside shadow viewing, the opponent waits 100 units above the start until the replay
		// positions it.
		_opponent.transform.position = _startPoint.respawn.position + (concreteRide is ViewShadowRide ? Vector3.zero : Vector3.up * 100);
		rider.moto = _opponent;
		_opponent.character = rider;
		// Colliders off the ghost layer are removed immediately, so they are gone before OnGhost
		// reaches the wheels.
		_opponent.GetComponentsInChildren<Collider>().ForEach(
			collider => {
				if (collider.gameObject.layer != (int)TrialXtreme.Layer.MotoGhost)
					DestroyImmediate(collider);
			}
		);
		_opponent.BroadcastMessage("OnGhost", SendMessageOptions.DontRequireReceiver);
		
	}
	
	void updateGhost()
	{
		// The reader returns false when the replay runs out. The opponent is then removed, and in
		// shadow viewing that ends the ride.
		if (started && _opponent && !_opponentReader.Get(distanceTime, _opponent))
		{
			Destroy(_opponent.gameObject);
			_opponent = null;

			if (concreteRide is ViewShadowRide && rideFinished != null)
				rideFinished(this);
		}
	}

	IEnumerator writeGhost()
	{
		// Samples every 0.25 s while the bike exists, but only after the start. The loop ends once
		// motoDied clears _moto.
		while (_moto)
		{
			if (started)
				_characterWriter.Put(distanceTime, _moto);
			yield return new WaitForSeconds(0.25F);
		}
	}
	
	// Controls
	
	void Update ()
	{	
		// Reloading the scene keeps the static checkpoint data, so the ride resumes from it.
		if(Input.GetKeyDown(KeyCode.R))
		{
			Debug.LogError("up");
			Application.LoadLevel(Application.loadedLevelName);
		}
		
		if (!_moto)
			return;
		
		MotoDynamic dynamic = _moto.GetComponent<MotoDynamic>();
		if (!dynamic)
			return;
		
		updateControls(dynamic);

		// eulerAngles.x lies in 0..360, so 60 to 300 means pitched past 60 degrees either way. For
		// example, 250 raises tiltTooHigh with true. The relief event repeats every frame while
		// the lean opposes the pitch.
		if(_motoTransform.eulerAngles.x > 60)
		{
			if(_motoTransform.eulerAngles.x < 300)
			{
				if(tiltTooHigh != null)
					tiltTooHigh(this, _motoTransform.eulerAngles.x > 180);

				if((_motoTransform.eulerAngles.x > 180 && dynamic.tilt > 0.6F) || (_motoTransform.eulerAngles.x < 180 && dynamic.tilt < 0.4F))
				{
					if(tiltReturnedToNormal != null)
						tiltReturnedToNormal(this);
				}
			}
		}
	}

	void FixedUpdate()
	{
		if(started)
			checkTasks();
		updateGhost();
	}

	void updateControls (MotoDynamic dynamic)
	{
		// Defaults are a neutral tilt and no throttle. Later sources override earlier ones: arrow
		// keys, then RideInput, then the accelerometer, which replaces any tilt. Left beats right,
		// and down cancels throttle.
		float tilt = 0.5F;
		float throttle = 0;
		int brake = 0;
		
		if (!_finished && _inputAllowed)
		{
			if (Input.GetKey(KeyCode.RightArrow))
			{
				tilt = 1;
			}
			if (Input.GetKey(KeyCode.LeftArrow))
			{
				tilt = 0;
			}
			
			if (Input.GetKey(KeyCode.UpArrow))
			{
				throttle = 1;
			}
			if (Input.GetKey(KeyCode.DownArrow))
			{
				throttle = 0;
				brake = 1;
			}
			
			if (RideInput.GetKey("throttle") > 0)
			{
				throttle = RideInput.GetKey("throttle");
			}
			if (RideInput.GetKey("brake") > 0)
			{
				brake = 1;
			}

			if (Config.useAccelerometer)
			{
				// Doubles the sideways tilt and clamps it to ±0.5 around 0.5. An x of 0.1 gives
				// 0.7, and 0.3 or more gives 1.
				tilt = Mathf.Clamp(Input.acceleration.x * 2, -0.5F, 0.5F) + 0.5F;
			}
			else
			{
				if (RideInput.GetKey("tiltLeft") > 0)
				{
					tilt = 0;
				}
				if (RideInput.GetKey("tiltRight") > 0)
				{
					tilt = 1;
				}
			}
			
		}
		else
		{
			// Outside active play the bike holds the brake with neutral tilt and no throttle.
			brake = 1;
		}
		
		dynamic.tilt = tilt;
		dynamic.throttle = throttle;
		dynamic.brake = brake;
		
		if (Input.GetKey(KeyCode.Space))
		{
			dynamic.Jump();
		}

		if (RideInput.GetKey("jump") > 0)
		{
			dynamic.Jump();
		}
	}
	
	IEnumerator cameraFollowNormal (Transform rider, Object trigger)
	{
		
		Vector3 direction = new Vector3(1, 0.3f, 0).normalized;
		Vector3 offset = new Vector3(0, 0, 0.35f);
		Quaternion rot = Quaternion.AngleAxis(20, Vector3.up);
		
		Camera camera = Camera.main;
		Transform cameraTransform = camera.transform;
		
		// Follows the nearest Rigidbody up the hierarchy; one is added kinematically if it goes
		// missing.
		Rigidbody body = rider.GetParentComponent<Rigidbody>();
		
		float distance = 10;
		cameraTransform.position = body.position + direction * distance;

		// A random direction, renewed each second and eased in, adds a slight wobble to the look
		// target.
		Vector3 error = Random.onUnitSphere;
		Vector3 targetError = Vector3.zero;
		float errorTime = Time.time;

		Vector3 kinematicPos0 = body.position;
		Vector3 characterPos = body.position;
		
		while (rider && trigger)
		{
			if (!body)
			{
				body = rider.gameObject.AddComponent<Rigidbody>();
				body.isKinematic = true;
			}

			kinematicPos0 = characterPos;
			if (Time.time - errorTime > 1)
			{
				error = Random.onUnitSphere;
				errorTime = Time.time;
			}
			
			targetError = Vector3.Lerp(targetError, error, Time.deltaTime);

			characterPos = body.position + rider.transform.up;

			// In shadow viewing, velocity is estimated from position change per fixed step.
			Vector3 velocity =  concreteRide is ViewShadowRide 
				? (characterPos - kinematicPos0) / Mathf.Max(0.001F, Time.fixedDeltaTime) : body.velocity;
			
			float speed = velocity.magnitude;
			
			// Distance eases from minimum to maximum as speed rises to 20: a speed of 10 gives the
			// midpoint, and higher speeds give the maximum.
			float targetDistance = Mathf.Lerp(CameraArea.MinDistance, CameraArea.MaxDistance, speed / 20);
			distance = Mathf.Lerp(distance, targetDistance, Time.fixedDeltaTime * 2);
			
			Vector3 pos = characterPos + direction * distance;
			
			pos = CameraArea.Check(pos);
			
			// The follow rate never drops below CameraArea.LagLimit.
			cameraTransform.position = Vector3.Lerp(cameraTransform.position, pos, Mathf.Max(Time.fixedDeltaTime * 5, CameraArea.LagLimit));
			
			Quaternion rotation = Quaternion.LookRotation(characterPos + targetError * 0.5F - cameraTransform.position) * rot;
			
			cameraTransform.rotation = Quaternion.Lerp(cameraTransform.rotation, rotation, Time.fixedDeltaTime * 5);
			
			yield return new WaitForFixedUpdate();
		}
	}
	
	IEnumerator cameraFollowRagdoll (CharacterRagdoll ragdoll)
	{
		Vector3 offset = new Vector3(3, 3, -1);
		
		Camera mainCamera = Camera.main;
		Transform cameraTransform = mainCamera.transform;
		
		Transform target = ragdoll.root;
		
		while (mainCamera && target)
		{
			Vector3 newPos = target.position + offset;
			
			// Below y -75 the camera stops following but keeps turning toward the ragdoll.
			if(newPos.y > -75)
			{
				cameraTransform.position = Vector3.Lerp(cameraTransform.position, newPos, Time.fixedDeltaTime * 3);
			}
			
			Quaternion newRot = Quaternion.LookRotation(target.position - cameraTransform.position, target.forward);
			cameraTransform.rotation = Quaternion.Lerp(cameraTransform.rotation, newRot, Time.fixedDeltaTime);
			yield return new WaitForFixedUpdate();
		}
	}

	public static void CleanCheckpoints()
	{
		// Resets both the checkpoint and the fail count; the penalty note flag is left as it is.
		_lastCheckpoint = null;
		_failsCount = 0;
	}
	
	public void KillRider ()
	{
		// Goes through the moto property, so it needs the bike to still exist.
		MotoRider rider = moto.GetComponentInChildren<MotoRider>();
		if (rider)
			rider.KillRider();
		else
			Debug.LogWarning("No MotoRider");
	}
}

}
