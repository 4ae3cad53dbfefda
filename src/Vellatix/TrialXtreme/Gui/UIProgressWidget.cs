/*
 * Animated progress bar built from four sprites driven by fill amount instead of by the UISlider.
 * Each SetProgress call drops the foreground at once to the lower of its old and new value, leaves
 * a shrink trail at the old fill and puts a growth trail at the new value. It then replays all
 * child tweeners, and after 0.3 s the foreground catches up to the new value.
 */
using UnityEngine;
using System.Collections;

namespace Vellatix.TrialXtreme.Gui
{
	[RequireComponent(typeof(UISlider))]
	public class UIProgressWidget : MonoBehaviour
	{
		[SerializeField]
		private UISprite _foregroundShrinkTrail;
		
		[SerializeField]
		private UISprite _foregroundGrowthTrail;
		
		[SerializeField]
		private UISprite _foreground;
		
		[SerializeField]
		private UISprite _indication;
		
		/// <summary>
		/// Collected once in Awake and replayed from the start on every SetProgress call.
		/// </summary>
		private UITweener[] _tweeners;
		
		/// <summary>
		/// Target the delayed coroutine writes into the foreground.
		/// </summary>
		private float _lastValue;

		/// <summary>
		/// Detaches the slider's foreground and thumb so the slider no longer moves these sprites,
		/// and starts all four sprites hidden at a sliver of fill.
		/// </summary>
		protected void Awake()
		{
			_tweeners = GetComponentsInChildren<UITweener>();
			UISlider slider = GetComponent<UISlider>();
			slider.foregroundWidget = null;
			slider.thumb = null;
			
			_foreground.gameObject.SetActive(false);
			_indication.gameObject.SetActive(false);
			_foregroundShrinkTrail.gameObject.SetActive(false);
			_foregroundGrowthTrail.gameObject.SetActive(false);
			
			_foreground.fillAmount = 0.01f;
			_indication.fillAmount = 0.01f;
			_foregroundShrinkTrail.fillAmount = 0.01f;
			_foregroundGrowthTrail.fillAmount = 0.01f;
		}
		
		public void SetProgress(float progress)
		{
			// With no possible value given, the indication shows only a 0.01 sliver.
			SetProgress(progress, 0.01f);
		}

        public void SetProgress(float progress, float possibleProgress)
        {
            // Stopping first restarts the 0.3 s delay, so only the last of several quick calls
            // updates the foreground.
            StopAllCoroutines();
            
            _lastValue = progress;
            _foregroundShrinkTrail.fillAmount = _foreground.fillAmount;
            // Example: going from 0.6 to 0.4 drops the foreground to 0.4 at once while the shrink
            // trail stays at 0.6; going from 0.6 to 0.8 keeps the foreground at 0.6 until the
            // coroutine moves it to 0.8.
            _foreground.fillAmount = Mathf.Min(_foreground.fillAmount, progress);
            
            _foregroundGrowthTrail.fillAmount = progress;
            _indication.fillAmount = possibleProgress;
            
            StartCoroutine(ResetForground());
            
            ClrUnityUtils.ForEach<UITweener> ( _tweeners, delegate(UITweener tweener) {
                tweener.ResetToBeginning();
                tweener.Play();
            });
            _foreground.gameObject.SetActive(true);
            _indication.gameObject.SetActive(true);
            _foregroundShrinkTrail.gameObject.SetActive(true);
            _foregroundGrowthTrail.gameObject.SetActive(true);
            
        }
        
        /// <summary>
        /// The delay is in scaled time, so it follows Time.timeScale.
        /// </summary>
        IEnumerator ResetForground()
        {
            yield return new WaitForSeconds(0.3f);
            _foreground.fillAmount = _lastValue;
        }
	}
}
