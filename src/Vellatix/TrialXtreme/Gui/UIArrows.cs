/*
 * Shows or hides a left and right arrow object in response to static broadcast delegates, and
 * raises turnLeft or turnRight when an arrow is pressed. Each enabled instance subscribes to
 * activateArrows and turnPage, so one invocation updates every active arrow pair. Clicks are
 * forwarded only when _clickable is set in the inspector.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIArrows : MonoBehaviour
    {
        [SerializeField]
        private GameObject _leftArrow;
        [SerializeField]
        private GameObject _rightArrow;

        [SerializeField]
        private bool _clickable;

        /// <summary>
        /// Each static delegate starts with an empty handler, so invoking it with no subscribers
        /// does nothing instead of throwing on null.
        /// </summary>
        public static System.Action<bool> activateArrows = delegate(bool isActive) { };
        public static System.Action<int, int> turnPage = delegate(int index, int count) {};
        public static System.Action turnLeft = delegate() { };
        public static System.Action turnRight = delegate() { };

        private void OnEnable() {
            activateArrows += OnActivateArrows;
            turnPage += OnTurnPage;
        }

        /// <summary>
        /// Unsubscribing on disable stops the static delegates from calling back into inactive or
        /// destroyed components.
        /// </summary>
        private void OnDisable() {
            activateArrows -= OnActivateArrows;
            turnPage -= OnTurnPage;
        }

        private void OnActivateArrows(bool isActive) {
            _leftArrow.SetActive(isActive);
            _rightArrow.SetActive(isActive);
        }

        private void OnTurnPage(int index, int count) {
            // With one page or none both arrows hide; for count 3, index 0 shows only the right
            // arrow, index 2 only the left, and index 1 both.
            if (count > 1) {
                if (index == 0) {
                    _leftArrow.SetActive(false);
                    _rightArrow.SetActive(true);
                }
                else
                    if (index == count - 1) {
                        _rightArrow.SetActive(false);
                        _leftArrow.SetActive(true);
                    }
                    else
                        OnActivateArrows(true);
            }
            else
                OnActivateArrows(false);
        }

        private void G_Left()
        {
            if (_clickable)
                turnLeft();
        }

        private void G_Right()
        {
            if (_clickable)
                turnRight();
        }
    }
}
