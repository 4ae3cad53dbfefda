/*
 * Queues short text messages and shows them one at a time by sliding a label in with a position
 * tween, holding it, then playing the tween back out. ShowToast only enqueues; display begins when
 * the OnShow message arrives, which starts a coroutine that checks the queue every frame for the
 * rest of the object's life. The coroutine and OnTweenFinished share the _isRunning flag: the
 * coroutine sets it before each tween direction and waits frame by frame until OnTweenFinished
 * clears it for this component's own tweener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.Gui
{
    public class UIToast : MonoBehaviour
    {
        private bool _isRunning = false;
        [SerializeField]
        private TweenPosition _tweenPosition = null;
        [SerializeField]
        private UILabel _toastTextLabel = null;
        private Queue<Toast> _toasts;

        private void Awake()
        {
            _toasts = new Queue<Toast>();
        }

        private void OnEnable()
        {
         
        }

		private void OnDisable()
		{
         
        }


		void OnShow()
		{
            // The tween stays disabled until a toast is dequeued, which then enables it and plays
            // it forward.
            _tweenPosition.enabled = false;
            StartCoroutine(C_WaitNShow());
        }

        /// <summary>
        /// Only enqueues. Time is the hold in seconds between the slide in and the slide out.
        /// </summary>
        public void ShowToast(string text, float time)
        {
            _toasts.Enqueue(new Toast
            {
                text = text,
                time = time
            });
        }

        private IEnumerator C_WaitNShow()
        {
            while (true)
            {
                if (_toasts.Count > 0)
                {
                    var currentToast = _toasts.Dequeue();

                    if (currentToast != null)
                    {
                        _toastTextLabel.text = currentToast.text;
                        _tweenPosition.enabled = true;
                        _tweenPosition.Play(true);
                        _isRunning = true;
                        while (_isRunning)
                        {
                            yield return null;
                        }

                        // The toast stays fully shown for its time before the reverse play starts.
                        yield return new WaitForSeconds(currentToast.time);

                        _tweenPosition.Play(false);
                        _isRunning = true;
                        while (_isRunning)
                        {
                            yield return null;
                        }
                    }
                }


                yield return null;
            }
        }

        private void OnTweenFinished(UITweener tween)
        {
            // Finishes from other tweeners are ignored, so only this toast's movement releases the
            // wait loops.
            if (_tweenPosition == tween)
            {
                _isRunning = false;
            }
        }

        public class Toast
        {
            public string text;
            public float time;
        }
    }
}
