/*
 * Drives screen navigation for the game. It is a single persistent object that swaps frames, keeps
 * a back-stack of frame infos, loads scenes behind faders with a progress bar, shows one modal
 * message or notification at a time on the current frame, and stores JsonHash data per key until
 * the next scene load. Awake must run first: it sets the shared instance and hides any child
 * frames, and Start then shows the login frame. The showing flags, the current frame and the
 * message-box instance are shared by every Show, LoadScene and message path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;
using Vellatix.Json;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using UnityEngine;
namespace Vellatix.Gui {
	public class UI : MonoBehaviour {
		/// <summary>
		/// Raised once a frame cloned through the UIFrameInfo overloads of Show is active and has
		/// had OnShow or OnShowArgs sent; the UIFrame overloads never raise it.
		/// </summary>
		public static event Action<UIFrameInfo> currentFrameChanged;

		/// <summary>
		/// Raised at the end of COLoadScene, after that load's onLoad callback has run.
		/// </summary>
		public static event Action levelLoaded;

		public static UI instance { get; private set; }

		/// <summary>
		/// Created lazily on first access as a context panel of the current frame and cached after
		/// that, so a frame must be current the first time a toast is shown.
		/// </summary>
		private UIToast _toast {
			get {
				if (_toastPrefab == null) {
					_toastPrefab = UIContextPanelContainer.ShowContextPanel(_toastAsset, currentFrame.gameObject).GetComponent<UIToast>();
				}
				return _toastPrefab;
			}
		}

		/// <summary>
		/// Null while no frame is current, for example during a UIFrameInfo transition.
		/// </summary>
		public UIFrameInfo currentFrameInfo { get { return (_currentFrame) ? AssetResourceUtils.GetAsset<UIFrameInfo>(_currentFrame) : null; } }
		public UIFrame currentFrame { get { return _currentFrame; } }
		public List<UIFrameInfo> stack { get { return _stack; } }
		public UIFrameInfo showcase { get { return _showcase; } }

		[SerializeField]
		UITexture _betweenSceneFader;
		[SerializeField]
		UILabel _tips;
		[SerializeField]
		UISprite _betweenSceneBottomFader;
		[SerializeField]
		UISprite _inSceneFader;
		[SerializeField]
		GameObject _progressBar, _endlessProgress;
		[SerializeField]
		UISprite _progress;

		[SerializeField]
		Asset _unifiedQuestionBox;
		[SerializeField]
		Asset _specialServerMessage;
		[SerializeField]
		Asset _levelCupsNotification;

		[SerializeField]
		private UIFrameInfo _loginFrame;
		[SerializeField]
		private UIFrameInfo _mainMenu;

		[SerializeField]
		private UIFrameInfo _firstFrameToShow;

		[SerializeField]
		private Asset _toastAsset;

		private GameObject _messageBoxInstance;
		private UIToast _toastPrefab;

		/// <summary>
		/// Navigation history. AddToStack and RemoveFromStack only touch the top, so the same info
		/// never sits twice in a row.
		/// </summary>
		private readonly List<UIFrameInfo> _stack = new List<UIFrameInfo>();
		/// <summary>
		/// Cleared after every scene load, so entries live only for the scene they were made in.
		/// </summary>
		private readonly Dictionary<string, JsonHash> _framesData = new Dictionary<string, JsonHash>();
		public bool makeScreenshot;

		[SerializeField]
		private UIFrameInfo _showcase;

		UIFrame _currentFrame;

		/// <summary>
		/// Lets ShowStartedFrame run once. Show and LoadScene reset it, and ShowStartedFrame sets
		/// it again.
		/// </summary>
		private bool _showAfterStart;
		/// <summary>
		/// Blocks a second UIFrameInfo show. It is cleared when handleNewFrame finishes, which is
		/// right after checkScene starts any scene load, not when that load completes.
		/// </summary>
		private bool _showing;

		
		public UI() {
		}

		/// <summary>
		/// Any duplicate destroys itself, so only the first instance survives scene loads. Child
		/// frames are deactivated so that none shows until Show activates it.
		/// </summary>
		void Awake() {
			if (instance != null && instance != this) {
				DestroyImmediate(gameObject);
				return;
			}
			instance = this;
			DontDestroyOnLoad(gameObject);
			VellatixCommonWrapper.RequestWritePermission();

			foreach (UIFrame frame in GetComponentsInChildren<UIFrame>()) {
				frame.gameObject.SetActive(false);
			}
		}

		void OnEnable() {
			// Subscriptions are paired with OnDisable so a disabled UI stops reacting.
			levelLoaded += EnableShadows;
			Config.shadowsEnabledChanged += EnableShadows;
		}

		void OnDisable() {
			levelLoaded -= EnableShadows;
			Config.shadowsEnabledChanged -= EnableShadows;
		}

		/// <summary>
		/// Gives every Light found in the loaded scenes hard shadows or none, following Config. It
		/// runs at Start, after each level load and whenever the setting changes.
		/// </summary>
		private void EnableShadows() {
			Light[] lights = GameObject.FindObjectsOfType<Light>();
			foreach(Light light in lights) {
				light.shadows = Config.enableShadows ? LightShadows.Hard : LightShadows.None;
			}
		}

		private Color createColor(Color source, float a) {
			return new Color(source.r, source.g, source.b, a);
		}

		void Start() {
			// The between-scene faders start fully opaque; in this class only COLoadScene and
			// TryStopExecutionInFade fade them back to zero.
			_betweenSceneBottomFader.color = createColor(_betweenSceneBottomFader.color, 1.0f);
			_betweenSceneFader.color = createColor(_betweenSceneFader.color, 1.0f);
			_progressBar.SetActive(false);
			_endlessProgress.SetActive(false);
			Time.timeScale = 1.0f;

			ShowLoginFrame();

			Shader.globalMaximumLOD = 500;
			Application.targetFrameRate = 60;
			Screen.sleepTimeout = 160;

			// When the "soChanged" profile key is set to true, the special offers are pulled from
			// the server.
			Profile.keyChanged += (key, value) => {
				if (key == "soChanged") {
					if (value is bool && (bool)value) {
						GameServer.PullSpecialOffers(null);
					}
				}
			};
			EnableShadows();
		}

		public void ShowLoginFrame() {
			Show(_loginFrame);
		}

		/// <summary>
		/// With true, the main menu becomes the frame shown after login; with false, the earlier
		/// target is kept.
		/// </summary>
		public void ShowLoginFrame(bool showMainMenu) {
			if (showMainMenu)
				_firstFrameToShow = _mainMenu;
			ShowLoginFrame();
		}

		public void ShowLoginFrameOnScene() {
			LoadSceneAndShow("_Main", _loginFrame);
		}

		public void ShowLoginFrame(UIFrameInfo firstFrameInfo) {
			_firstFrameToShow = firstFrameInfo;
			Show(_loginFrame);
		}

		public void ShowLoginFrameOnScene(UIFrameInfo firstFrameInfo) {
			_firstFrameToShow = firstFrameInfo;
			LoadSceneAndShow("_Main", _loginFrame);
		}

		/// <summary>
		/// Show returns at once when no target was set.
		/// </summary>
		public void ShowFirstFrameAfterLogin() {
			Show(_firstFrameToShow);
		}

		/// <summary>
		/// Changes only alpha, and uses real time so it still runs when timeScale is 0. With
		/// duration 0.1, after 0.05 s the color is halfway. The object is activated first and
		/// deactivated if the final alpha is about zero.
		/// </summary>
		private IEnumerator COFadeTo(UISprite sprite, float alpha, float duration) {
			float startTime = Time.realtimeSinceStartup;
			var startColor = sprite.color;
			var targetColor = createColor(startColor, alpha);
			float time = Time.realtimeSinceStartup - startTime;
			sprite.gameObject.SetActive(true);
			while(time < duration) {
				sprite.color = Color.Lerp(startColor, targetColor, time / duration);
				yield return 0;
				time = Time.realtimeSinceStartup - startTime;
			}
			sprite.color = targetColor;
			if(sprite.color.a < float.Epsilon) {
				sprite.gameObject.SetActive(false);
			}
		}

		private IEnumerator COFadeTo(UITexture texture, float alpha, float duration) {
			float startTime = Time.realtimeSinceStartup;
			var startColor = texture.color;
			var targetColor = createColor(startColor, alpha);
			float time = Time.realtimeSinceStartup - startTime;
			texture.gameObject.SetActive(true);
			while(time < duration) {
				texture.color = Color.Lerp(startColor, targetColor, time / duration);
				yield return 0;
				time = Time.realtimeSinceStartup - startTime;
			}
			texture.color = targetColor;
			if(texture.color.a < float.Epsilon) {
				texture.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Waits by unscaled real time, so pausing with timeScale does not stretch it.
		/// </summary>
		public IEnumerator WaitForSecondsRealTime(float duration) {
			float time = 0f;
			float startTime = Time.realtimeSinceStartup;
			while(time < duration) {
				yield return null;
				time = Time.realtimeSinceStartup - startTime;
			}
		}

		// ReSharper disable MemberCanBePrivate.Global (for framework)
		// ReSharper disable UnusedMember.Global (for framework)

		public void Show(string frameName, object args, Func<ServerResponse> onPreLoad) {
			Show(Assets.GetItem<UIFrameInfo>(frameName), args, onPreLoad);
		}

		/// <summary>
		/// The first call shows the frame. Later calls only log a warning until some Show or
		/// LoadScene clears _showAfterStart.
		/// </summary>
		public void ShowStartedFrame(UIFrame frame) {
			if(_showAfterStart) {
				Debug.LogWarning("Can't Show: " + frame, frame);
				return;
			}
			Show(frame, true);
			_showAfterStart = true;
		}

		public void ShowStartedFrame(UIFrameInfo frame, object arg, Func<ServerResponse> onPreLoad) {
			if(_showAfterStart) {
				Debug.LogWarning("Can't Show: " + frame, frame);
				return;
			}
			Show(frame, arg, onPreLoad);
			_showAfterStart = true;
		}

		public void Show(UIFrameInfo info) {
			Show(info, true, null, null);
		}

		public void Show(UIFrameInfo info, object arg, Func<ServerResponse> onPreLoad = null) {
			Show(info, true, arg, onPreLoad);
		}

		/// <summary>
		/// Ignores a null info, a call while another show is running, and the info that is already
		/// current. The old frame's OnBeforeHide decides when hiding is done; only then is the old
		/// frame sent OnHide and destroyed and the new prefab cloned under this object, and
		/// checkScene may load the frame's scene before it is shown.
		/// </summary>
		public void Show(UIFrameInfo info, bool immediate, object arg, Func<ServerResponse> onPreLoad = null) {
			if (!info)
				return;
			if (_showing) {
				Debug.LogError("showing was started " + info.name);
				return;
			}
			if(_currentFrame && _currentFrame.info == info) {
				return;
			}
			_showing = true;
			_showAfterStart = false;
			UIFrame oldFrame = _currentFrame;
			// Cleared so that nothing treats the outgoing frame as current while it hides.
			_currentFrame = null;
			Action handleNewFrame = () => {
				if (info) {
					_currentFrame = info.GetComponent<UIFrame>("prefab").Clone();
					_currentFrame.transform.PutTo(transform).ResetPRS();
				}
				if(_currentFrame) {
					checkScene(_currentFrame, () => {
						// If the frame is already on top it is popped first, so prev points at the
						// frame beneath it. With stack [A,B] and showing B: pop gives [A], prev =
						// A, and a stacking B gives [A,B] again.
						if(LastFrame() == info) {
							RemoveFromStack(info);
						}
						_currentFrame.prev = LastFrame();
						if (info.needStacking) {
							AddToStack(info);
						}
						_currentFrame.gameObject.SetActive(true);
						// A non-null arg goes to OnShowArgs instead of OnShow. Both receivers are
						// optional.
						if (arg != null) {
							_currentFrame.SendMessage("OnShowArgs", arg, SendMessageOptions.DontRequireReceiver);
						}
						else {
							_currentFrame.SendMessage("OnShow", SendMessageOptions.DontRequireReceiver);
						}
						if (currentFrameChanged != null) {
							currentFrameChanged(AssetResourceUtils.GetAsset<UIFrameInfo>(_currentFrame));
						}
					}, onPreLoad);
				}
				_showing = false;
				info.HandleAfterShow();
			};
			UIFrameInfo oldFrameInfo = null;
			if (oldFrame) {
				oldFrame.OnBeforeHide(immediate, () => {
					oldFrameInfo = oldFrame.info;
					oldFrame.SendMessage("OnHide", SendMessageOptions.DontRequireReceiver);
					Destroy(oldFrame.gameObject);
					handleNewFrame();
				});
			}
			else {
				handleNewFrame();
			}
		}

		/// <summary>
		/// Completes at once when the frame has no scene or its scene is already loaded; otherwise
		/// completed runs once the scene load finishes.
		/// </summary>
		private void checkScene(UIFrame frame, Action completed, Func<ServerResponse> onPreLoad) {
			if(!frame || !frame.scene || Application.loadedLevelName == frame.scene.name) {
				completed();
			}
			else {
				LoadScene(frame.scene.name, completed, onPreLoad);
			}
		}

		/// <summary>
		/// Pops only when the info is on top; otherwise nothing changes.
		/// </summary>
		public void RemoveFromStack(UIFrameInfo frameInfo) {
			if(frameInfo != null && _stack.LastOrDefault() == frameInfo) {
				_stack.RemoveAt(_stack.Count - 1);
			}
		}

		public void AddToStack(UIFrameInfo frameInfo) {
			if(frameInfo != null && _stack.LastOrDefault() != frameInfo) {
				_stack.Add(frameInfo);
			}
		}

		/// <summary>
		/// Falls back to the main menu when the stack is empty, so prev is never left empty by an
		/// empty stack.
		/// </summary>
		public UIFrameInfo LastFrame() {
			return (_stack.Count > 0) ? _stack.LastOrDefault() : _mainMenu;
		}

		/// <summary>
		/// Second entry from the top. With a stack of [A] or an empty stack it returns the main
		/// menu.
		/// </summary>
		public UIFrameInfo PrevFrame() {
			return (_stack.Count >= 2) ? _stack[_stack.Count - 2] : _mainMenu;
		}

		public void CleanFrameStack() {
			_stack.Clear();
		}

		public void Show(UIFrame frame) {
			Show(frame, true);
		}

		/// <summary>
		/// For frames that already exist in the hierarchy. The old frame is deactivated, not
		/// destroyed. There is no scene check, no _showing guard, no argument and no
		/// currentFrameChanged, and _currentFrame changes before the hide completes.
		/// </summary>
		public void Show(UIFrame frame, bool immediate) {
			if(_currentFrame == frame) {
				return;
			}
			_showAfterStart = false;
			UIFrame oldFrame = _currentFrame;
			_currentFrame = frame;
			Action handleNewFrame = () => {
				if(_currentFrame) {
					var frameInfo = frame.info;
					if(LastFrame() == frameInfo) {
						RemoveFromStack(frameInfo);
					}
					_currentFrame.prev = LastFrame();
					if (frameInfo.needStacking) {
						AddToStack(frameInfo);
					}
					_currentFrame.gameObject.SetActive(true);
					_currentFrame.SendMessage("OnShow", SendMessageOptions.DontRequireReceiver);
				}
			};
			if (oldFrame) {
				oldFrame.OnBeforeHide(immediate, () => {
					oldFrame.SendMessage("OnHide", SendMessageOptions.DontRequireReceiver);
					oldFrame.gameObject.SetActive(false);
					handleNewFrame();
				});
			}
			else {
				handleNewFrame();
			}
		}

		/// <summary>
		/// Without includeInactive, GetComponentsInChildren finds only frames on active objects.
		/// Returns null when no name matches.
		/// </summary>
		public UIFrame GetFrame(string frameName) {
			foreach (UIFrame frame in GetComponentsInChildren<UIFrame>()) {
				if (frame.name == frameName)
					return frame;
			}
			return null;
		}

		public void LoadScene(string sceneName, Action onLoad) {
			LoadScene(sceneName, onLoad, null);
		}

		public void LoadScene(string sceneName, Action onLoad, Func<ServerResponse> onPreLoad) {
			_showAfterStart = false;
			Debug.Log("LoadScene:" + sceneName);
			// Stops every coroutine on this object, including running fades and earlier loads,
			// before starting the new load.
			StopCoroutines();
			StartCoroutine(COLoadScene(sceneName, onLoad, onPreLoad));
		}

		public void LoadSceneAndShow(string sceneName, UIFrameInfo frame) {
			LoadSceneAndShow(sceneName, frame, (Func<ServerResponse>)null);
		}

		public void LoadSceneAndShow(string sceneName, UIFrameInfo frame, object arg) {
			LoadSceneAndShow(sceneName, frame, arg, null);
		}

		public void LoadSceneAndShow(string sceneName, UIFrameInfo frame, Func<ServerResponse> onPreLoad) {
			LoadSceneAndShow(sceneName, frame, null, onPreLoad);
		}

		public void LoadSceneAndShow(string sceneName, UIFrameInfo frame, object arg, Func<ServerResponse> onPreLoad) {
			print("LoadScene:" + sceneName);
			StopCoroutines();
			// Stays true during the load; the callback clears it so ShowStartedFrame passes its
			// own guard.
			_showAfterStart = true;
			StartCoroutine(COLoadScene(sceneName, () => {
				_showAfterStart = false;
				Debug.LogWarning("Show After Start: " + frame, frame);
				ShowStartedFrame(frame, arg, onPreLoad);
			}, onPreLoad));
		}

		// ReSharper restore MemberCanBePrivate.Global
		// ReSharper restore UnusedMember.Global

		private IEnumerator COLoadScene(string sceneName, Action onLoad, Func<ServerResponse> onPreLoad) {
			StartCoroutine(COFadeTo(_inSceneFader, 0.0f, 0.1f));
			StartCoroutine(COFadeTo(_betweenSceneBottomFader, 1.0f, 0.1f));
			yield return StartCoroutine(COFadeTo(_betweenSceneFader, 1.0f, 0.1f));

			_progress.fillAmount = 0.1f;
			_progressBar.SetActive(true);
			_tips.gameObject.SetActive(false);
			// Random.Range with ints excludes the upper bound, so the tip number is 1 to 11,
			// formatted with two digits.
			_tips.text = "tips_{0:00}".Fmt(UnityEngine.Random.Range(1, 12)).Localize();
			yield return StartCoroutine(WaitForSecondsRealTime(0.1f));

			float preLoadFill = 0.0f;
			// While a pre-load is pending, the bar holds at 0.5 and the wait has no timeout.
			if(onPreLoad != null) {
				preLoadFill = 0.5f;
				ServerResponse response = onPreLoad();
				while(!response.done) {
					_progress.fillAmount = preLoadFill;
					yield return null;
				}
			}
			preLoadFill = Mathf.Max(preLoadFill, 0.1f);

			AsyncOperation op = Application.LoadLevelAsync(sceneName);
			while(!op.isDone) {
				// Load progress fills the range above preLoadFill. With a pre-load, 0.6 progress
				// gives 0.6*0.5+0.5 = 0.8; without one, the floor is 0.1 and it gives 0.6*0.9+0.1
				// = 0.64.
				_progress.fillAmount = op.progress * (1.0f - preLoadFill) + preLoadFill;
				yield return 0;
			}
			if (onLoad != null) {
				onLoad();
			}
			if (levelLoaded != null) {
				levelLoaded();
			}
			// Runs after the onLoad and levelLoaded handlers, so entries they add are discarded
			// too.
			_framesData.Clear();
			StartCoroutine(COFadeTo(_betweenSceneFader, 0.0f, 0.1f));
			StartCoroutine(COFadeTo(_betweenSceneBottomFader, 0.0f, 0.1f));
			_progressBar.SetActive(false);
			_tips.gameObject.SetActive(false);
			AudioListener.pause = false;
		}

		/// <summary>
		/// Dims the scene to 0.8 alpha and shows the endless spinner until the returned response
		/// reports done.
		/// </summary>
		public void ExecuteInFade(Func<ServerResponse> longAction) {
			StartCoroutine(C_ExecuteInFade(longAction));
		}

		/// <summary>
		/// Stops all coroutines, including a pending ExecuteInFade or scene load, hides the
		/// progress bar and fades all three faders to transparent.
		/// </summary>
		public void TryStopExecutionInFade() {
			StopCoroutines();
			_progressBar.SetActive(false);
			StartCoroutine(COFadeTo(_betweenSceneFader, 0.0f, 0.1f));
			StartCoroutine(COFadeTo(_betweenSceneBottomFader, 0.0f, 0.1f));
			StartCoroutine(COFadeTo(_inSceneFader, 0.0f, 0.1f));
		}

		private IEnumerator C_ExecuteInFade(Func<ServerResponse> longAction) {
			_endlessProgress.SetActive(true);
			StartCoroutine(COFadeTo(_inSceneFader, 0.8f, 0.1f));
			ServerResponse response = longAction();
			while (!response.done) {
				yield return null;
			}
			_endlessProgress.SetActive(false);
			StartCoroutine(COFadeTo(_inSceneFader, 0.0f, 0.1f));
		}

		// ReSharper disable MemberCanBePrivate.Global (for framework)
		// ReSharper disable UnusedMember.Global (for framework)

		public void FadeScreen(bool show) {
			StartCoroutine(C_FadeScreen(show));
		}

		public IEnumerator C_FadeScreen(bool show) {
			_endlessProgress.SetActive(show);
			if(show) {
				StartCoroutine(COFadeTo(_inSceneFader, 0.8f, 0.1f));
			}
			else {
				StartCoroutine(COFadeTo(_inSceneFader, 0.0f, 0.1f));
			}
			// WaitForSeconds uses scaled time, unlike the real-time waits above.
			yield return new WaitForSeconds(0.1f);
		}

		// ReSharper restore MemberCanBePrivate.Global
		// ReSharper restore UnusedMember.Global

		void StopCoroutines() {
			// The spinner is hidden here because stopping C_ExecuteInFade would otherwise leave it
			// on.
			StopAllCoroutines();
			_endlessProgress.SetActive(false);
		}

		/// <summary>
		/// Only one message box at a time: returns false and logs while the previous one is still
		/// active in the hierarchy. The panel attaches to the current frame. okHandler runs
		/// whatever bool the box reports, and the cancel text is empty.
		/// </summary>
		bool ShowUnifiedMessage(string title, string text, string okText, Action okHandler, Asset contextPanel, bool disableFrame) {
			if (_messageBoxInstance && _messageBoxInstance.gameObject.activeInHierarchy) {
				Debug.LogError("Trying to show message while one already on screen.");
				return false;
			}
			_messageBoxInstance = UIContextPanelContainer.ShowContextPanel(contextPanel, _currentFrame.gameObject);
			var contextUnifiedMessage = _messageBoxInstance.GetComponent<UIContextUnifiedMessage>();
			contextUnifiedMessage.Init(_currentFrame, (yes) => {
				if (okHandler != null) {
					okHandler();
				}
			}, text, okText, string.Empty, true);
			// Hides the current frame and its context so that only the message stays visible.
			if(disableFrame) {
				_currentFrame.gameObject.SetActive(false);
				_currentFrame.ShowContext(false);
			}
			_messageBoxInstance.SetActive(true);
			return true;
		}

		public bool ShowUnifiedMessage(string text, Action okHandler, bool disableFrame) {
			return ShowUnifiedMessage(string.Empty, text, "ok".Localize(), okHandler, _unifiedQuestionBox, disableFrame);
		}

		public bool ShowUnifiedMessage(string text, Action okHandler, string okText) {
			return ShowUnifiedMessage(string.Empty, text, okText, okHandler, _unifiedQuestionBox, false);
		}

		public bool ShowUnifiedMessage(string text, Action okHandler = null) {
			return ShowUnifiedMessage(text, okHandler, "ok".Localize());
		}

		/// <summary>
		/// Registers the tip with TipController for the current frame, then shows its localized,
		/// formatted text.
		/// </summary>
		public bool ShowTip(string key, Action okHandler, params object[] args) {
			TipController.AddTip(key, UI.instance.currentFrameInfo, null, args);
			return ShowUnifiedMessage(key.Localize(args), okHandler);
		}

		// ReSharper disable MemberCanBePrivate.Global (for framework)
		// ReSharper disable UnusedMember.Global (for framework)

		public void UpdateTipArgs(string key, int index, params object[] args) {
			TipController.UpdateTipArgs(key, UI.instance.currentFrameInfo, index, args);
		}

		/// <summary>
		/// Unlike the other messages, this one is cloned under the UI's own transform rather than
		/// the current frame, with its scale reset to one.
		/// </summary>
		public bool ShowSpecialServerMessage(string text, string imageName, Action<bool> answerHandler) {
			if (_messageBoxInstance && _messageBoxInstance.activeInHierarchy) {
				Debug.LogError("Trying to show special server message while some message is already on screen.");
				return false;
			}
			var prefab = _specialServerMessage;
			_messageBoxInstance = prefab.GetComponent<UIPanel>("prefab").Clone(instance.transform).gameObject;
			_messageBoxInstance.transform.localScale = Vector3.one;
			var specialServerMessage = _messageBoxInstance.GetComponent<UISpecialServerMessage>();
			specialServerMessage.Init(answerHandler, text, imageName);
			_messageBoxInstance.SetActive(true);
			return true;
		}

		bool AskUnifiedQuestion(string title, string text, Action<bool> answerHandler, Asset contextPanel, bool disableFrame, string acceptText, string cancelText) {
			if(_messageBoxInstance && _messageBoxInstance.activeInHierarchy) {
				Debug.LogError("Trying to show message while one already on screen.");
				return false;
			}
			// A null panel falls back to the default question box.
			if(!contextPanel) {
				contextPanel = _unifiedQuestionBox; //by default
			}
			_messageBoxInstance = UIContextPanelContainer.ShowContextPanel(contextPanel, _currentFrame.gameObject);
			var unifiedMessageBox = _messageBoxInstance.GetComponent<UIContextUnifiedMessage>();
			unifiedMessageBox.Init(_currentFrame, answerHandler, text, acceptText, cancelText, false);
			if(disableFrame) {
				_currentFrame.gameObject.SetActive(false);
				_currentFrame.ShowContext(false);
			}
			_messageBoxInstance.SetActive(true);
			return true;
		}

		public bool AskUnifiedQuestion(string text, Action<bool> answerHandler, bool disableFrame, string acceptText, string cancelText) {
			return AskUnifiedQuestion(string.Empty, text, answerHandler, _unifiedQuestionBox, disableFrame, acceptText, cancelText);
		}

		public bool AskUnifiedQuestion(string text, Action<bool> answerHandler, bool disableFrame) {
			return AskUnifiedQuestion(text, answerHandler, disableFrame, "yes".Localize(), "no".Localize());
		}

		public bool AskUnifiedQuestion(string text, Action<bool> answerHandler) {
			return AskUnifiedQuestion(text, answerHandler, false);
		}

		public bool ShowLevelCupsNotification(Action<bool> okHandler, bool disableFrame) {
			return ShowCustomNotification(okHandler, _levelCupsNotification, disableFrame, null);
		}

		/// <summary>
		/// The panel must carry a UIContextNotificationBase. arg is passed through to its Init.
		/// </summary>
		public bool ShowCustomNotification(Action<bool> okHandler, Asset contextPanel, bool disableFrame = false, object arg = null) {
			if(_messageBoxInstance && _messageBoxInstance.gameObject.activeInHierarchy) {
				Debug.LogError("Trying to show message while one already on screen.");
				return false;
			}
			_messageBoxInstance = UIContextPanelContainer.ShowContextPanel(contextPanel, _currentFrame.gameObject);
			var unifiedMessageBox = _messageBoxInstance.GetComponent<UIContextNotificationBase>();
			unifiedMessageBox.Init(_currentFrame, okHandler, arg);
			if(disableFrame) {
				_currentFrame.gameObject.SetActive(false);
				_currentFrame.ShowContext(false);
			}
			_messageBoxInstance.SetActive(true);
			return true;
		}

		/// <summary>
		/// Leaves back handling to the current frame; does nothing when none is current.
		/// </summary>
		public void Back() {
			if(_currentFrame) {
				_currentFrame.Back();
			}
		}

		public void ShowToast(string text) {
			_toast.ShowToast(text, 1.5f);
		}

		public void ShowToast(string text, float time) {
			_toast.ShowToast(text, time);
		}

		/// <summary>
		/// An object key becomes hash code, "@", then ToString: hash 42 and "Foo" give "42@Foo".
		/// GetOrCreateJsonHash and RemoveCoder build the same string, so all three reach the same
		/// entry.
		/// </summary>
		public JsonHash GetJsonHash(object key, bool removeAfter) {
			return GetJsonHash(key.GetHashCode() + "@" + key, removeAfter);
		}

		public JsonHash GetJsonHash(string key, bool removeAfter) {
			var result = _framesData.GetValue(key);
			// With removeAfter the entry is read once and then dropped.
			if (removeAfter) {
				_framesData.Remove(key);
			}
			return result;
		}

		public JsonHash GetOrCreateJsonHash(object key) {
			return GetOrCreateJsonHash(key.GetHashCode() + "@" + key);
		}

		/// <summary>
		/// The first request stores a new empty hash; later requests get that same instance until
		/// it is removed or a scene load clears it.
		/// </summary>
		public JsonHash GetOrCreateJsonHash(string key) {
			JsonHash result;
			if (_framesData.TryGetValue(key, out result)) {
				return result;
			}
			result = new JsonHash();
			_framesData.Add(key, result);
			return result;
		}

		public void RemoveCoder(object key) {
			RemoveCoder(key.GetHashCode() + "@" + key);
		}

		public void RemoveCoder(string key) {
			_framesData.Remove(key);
		}
	}
}
