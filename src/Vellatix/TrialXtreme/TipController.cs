/*
 * Stores tips for each frame in Registry.settings under indexed keys, with optional sprite and
 * argument keys, and caches the parsed arrays in the first TipController to awake. When a frame
 * with tips is shown, the controller shows a context tip button. The static methods all go through
 * that _instance, so one controller must have run Awake before they are used. ShowNextTip walks
 * through a frame's tips by passing itself as each message's close callback.
 */
using Vellatix.Gui;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Vellatix.TrialXtreme
{
    public class TipController : MonoBehaviour
    {

        /// <summary>
        /// Creates the button lazily under the current frame on first access. It returns null while
        /// UI or its current frame is missing.
        /// </summary>
        private GameObject _tipButton
        {
            get
            {
                if( _tipBtn == null && UI.instance != null && UI.instance.currentFrame != null)
                    _tipBtn =  UIContextPanelContainer.ShowContextPanel(_tipContext, UI.instance.currentFrame.gameObject);

                return _tipBtn;
            }
        }

        /// <summary>
        /// Only the first controller to awake is kept. Later ones skip the event subscriptions in
        /// OnEnable.
        /// </summary>
        private static TipController _instance = null;
        [SerializeField]
        private UIContextItemInfo _tipContext;

        [SerializeField]
        private UIFrameInfo[] _exceptionalFrames;
        private GameObject _tipBtn;

        /// <summary>
        /// Static and shared by all frames. It is reset to 0 whenever a frame is shown.
        /// </summary>
        private static int _currentTipIndex = 0;

        /// <summary>
        /// Filled only by ReloadTips, because GetTipStrings reads from the cache but never adds to
        /// it.
        /// </summary>
        private Dictionary<UIFrameInfo, Tip[]> _tipStrings;

        private void Awake()
        {
            if (transform.parent == null)
            {
                // DontDestroyOnLoad works only on root objects, hence the parent check.
                DontDestroyOnLoad(gameObject);
            }

            if (_instance == null)
            {
            	_instance = this;
            }

            _tipStrings = new Dictionary<UIFrameInfo,Tip[]>();
        }

        private void OnEnable()
        {
            if (_instance != this) return;
            UIFrame.onShow += OnFrameShow;
            UIFrame.onHide += OnFrameHide;
            UIFrame.onEnable += OnFrameEnable;
            UIFrame.onDisable += OnFrameDisable;
        }

        private void OnDisable()
        {
            UIFrame.onShow -= OnFrameShow;
            UIFrame.onHide -= OnFrameHide;
            UIFrame.onEnable -= OnFrameEnable;
            UIFrame.onDisable -= OnFrameDisable;
        }
        
        private void OnFrameShow( UIFrameInfo frame )
        {
            // Resetting here makes the tip sequence start again from the first tip each time a
            // frame appears.
            _currentTipIndex = 0;
            if ( GetTipStrings(frame).Count() > 0 )
            {
                _tipButton.SetActive(true);
            }
        }

        private void OnFrameHide( UIFrameInfo frame )
        {
            if ( _tipButton != null )
            {
                _tipButton.SetActive(false);
            }
        }

        private void OnFrameEnable( UIFrameInfo frame )
        {
            // Only the frame that is current in UI toggles the button, so enabling frames in the
            // background leaves it alone.
            if (UI.instance && frame && (frame == UI.instance.currentFrameInfo) && GetTipStrings( frame ).Length > 0 )
            {
                _tipButton.SetActive(true);
            }
        }

        private void OnFrameDisable (UIFrameInfo frame)
        {
            if ( frame == UI.instance.currentFrameInfo && GetTipStrings( frame ).Length > 0 )
            {
                _tipButton.SetActive(false);
            }
        }

        /// <summary>
        /// For a frame named Main and index 2, these give "Tips.Main.2", "Tips.Main.2.Sprite" and
        /// "Tips.Main.2.Args".
        /// </summary>
        private const string _template = "Tips.{0}.{1}";
        private const string _templateSprite = "Tips.{0}.{1}.Sprite";
        private const string _templateArgs = "Tips.{0}.{1}.Args";
        
        public static void UpdateTipArgs(string key, UIFrameInfo frame, int index, params object[] args)
        {
        	// Empty args leave any stored arguments unchanged. Otherwise they are overwritten for
        	// that index and the registry is saved.
        	if (args != null && args.Length > 0)
        	{
	            Registry.settings.Set(string.Format(_templateArgs, frame.name, index), args);
	            Registry.Save();
	        }
        }

        /// <summary>
        /// Shows the tip at _currentTipIndex and advances the index. Closing a message calls this
        /// again, which shows the next tip, until the index passes the end and resets to 0 without
        /// showing anything. A tip with a sprite shows no message here; only the index moves on.
        /// </summary>
        public static void ShowNextTip(UIFrameInfo frame)
        {
            Tip[] tips = GetTipStrings(frame);
            if (_currentTipIndex >= 0 && _currentTipIndex < tips.Length)
            {
                Tip t = tips[_currentTipIndex];

                if (String.IsNullOrEmpty(t.sprite))
                {
                    if (Registry.settings.ContainsKey(string.Format(_templateArgs, frame.name, _currentTipIndex)))
                    {
                        IList l = Registry.settings.GetList(string.Format(_templateArgs, frame.name, _currentTipIndex));

                        // Only the first stored argument is passed to Localize.
                        UI.instance.ShowUnifiedMessage(LanguageUtils.Localize(t.tip, l[0]), () => { ShowNextTip(frame); });
                    }
                    else
                    {
                        UI.instance.ShowUnifiedMessage(LanguageUtils.Localize(t.tip), () => { ShowNextTip(frame); });
                    }
                }

                _currentTipIndex++;
            }
            else
                _currentTipIndex = 0;
        }

        public static void AddTip(string tipString, UIFrameInfo frame, string spriteName, params System.Object[] args)
        {
            // A tip whose text is already stored is ignored.
            Tip[] tips = GetTipStrings(frame);

            foreach (Tip t in tips)
            {
                if (t.tip == tipString) return;
            }

            // For example, with three tips at indices 0 to 2 the new tip goes to index 3. With no
            // tips it goes to index 0.
            int index = LastTipIndexOfFrame(frame) + 1;

            if (!string.IsNullOrEmpty(spriteName))
                Registry.settings.Set(string.Format(_templateSprite, frame.name, index), spriteName);

            if (args != null && args.Length > 0)
                Registry.settings.Set(string.Format(_templateArgs, frame.name, index), args);

            // The text is written after the sprite and args, because text presence is what makes
            // GetTipStrings read an index.
            Registry.settings.Set(string.Format(_template, frame.name, index), tipString);
            Registry.Save();
            ReloadTips(frame);
            // Resets the tip index and shows the button for the frame.
            _instance.OnFrameShow( frame );
        }

        public static void CleanupTips( UIFrameInfo frame, int count )
        {
            // Only the text keys from 0 to count - 1 are removed; sprite and args keys stay.
            // Because GetTipStrings stops at the first empty index, removing index 0 hides every
            // later tip.
            for ( int i = 0; i < count; i++ ) 
            {
                if ( Registry.settings.ContainsKey(string.Format(_template, frame.name, i)) )
                {
                    Registry.settings.Remove(string.Format(_template, frame.name, i));
                }
            }
            _instance._tipStrings.Remove( frame );
        }

        public static void ReloadTips(UIFrameInfo frame)
        {
            if (_instance == null)
            {
                Debug.LogError("Tip controller is not exist!");
                return;
            }
            // The old entry must be dropped first, or GetTipStrings would just return the cached
            // array.
            if (_instance._tipStrings.ContainsKey(frame))
            {
                _instance._tipStrings.Remove(frame);
            }

            _instance._tipStrings.Add(frame, GetTipStrings(frame));
            
            
        }
        
        public static Tip[] GetTipStrings(UIFrameInfo frame)
        {
            if (_instance == null)
            {
                Debug.LogError("Tip controller is not exist!");
                return new Tip[0];
            }

            // Frames listed in _exceptionalFrames never report tips, even when tips are cached.
            if ( _instance != null && _instance._exceptionalFrames != null && _instance._exceptionalFrames.Length > 0 && _instance._exceptionalFrames.Contains( frame ) ) 
            {
            	return new Tip[0];
            }

            if (_instance._tipStrings.ContainsKey(frame))
            {
                Debug.Log("EXIST");
                return _instance._tipStrings[frame];
            }

            int idx = 0;
            List<Tip> result = new List<Tip>();
            // Reads indices 0, 1, 2 and so on until the first missing or empty text, so any gap
            // hides the tips after it.
            while (!string.IsNullOrEmpty(Registry.settings.GetString(string.Format(_template, frame.name, idx))))
            {
                Tip t = new Tip
                {
                    tip = Registry.settings.GetString(string.Format(_template, frame.name, idx))
                };

                string s = Registry.settings.GetString(string.Format(_templateSprite, frame.name, idx));

                if (!string.IsNullOrEmpty(s)) t.sprite = s;

                result.Add(t);

                idx++;
            }

            return result.ToArray();
        }
       
        public static int LastTipIndexOfFrame(UIFrameInfo frame)
        {
            // Returns -1 when the frame has no tips.
            return GetTipStrings(frame).Count() - 1;
        }

        public class Tip
        {
            public string tip;
            public string sprite;
        }
    }
    
}
