/*
 * Shows a special offer's remaining time and notifies the owning frame when it runs out.
 */
using System.Collections;
namespace Vellatix.TrialXtreme.Gui
{
    using UnityEngine;

    public class UISoTimer : MonoBehaviour
    {
        [SerializeField]
        private UILabel _timerLabel;

        private GameObject _frameObject;

        private SpecialOffer _so;

        IEnumerator UpdateSeconds ()
        {
            // The label refreshes every 0.2 seconds. Once no time remains, the frame receives
            // OnShow and can rebuild itself.
            while (_so.secondsRemain > 0f)
            {
                _timerLabel.text = StringUtils.HoursToString(_so.secondsRemain);
                yield return new WaitForSeconds(0.2f);
            }
            _frameObject.SendMessage("OnShow");
        }

        public void InitTimer (GameObject frame, SpecialOffer so)
        {
            _frameObject = frame;
            _so = so;
            // If no time remains, OnShow is sent right away, inside this call, because the
            // coroutine runs up to its first yield immediately.
            StartCoroutine(UpdateSeconds());
        }
    }
}
