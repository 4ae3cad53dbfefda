/*
 * Shows a cup as earned or not. UpdateItem reads gotCup from Ride.selectedLevel, not from a bound
 * item, and Init puts the cup back into the not-earned view.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    [UIListItemType(typeof(Task))]
    public class UILevelCup : MonoBehaviour
    {
        [SerializeField]
        private GameObject _enabledView;

        [SerializeField]
        private GameObject _disabledView;

        [SerializeField]
        private Animation _animation;

        [SerializeField]
        private UILabel _rewardLabel;

        public void UpdateItem()
        {
            // After either method exactly one of the two views is active.
            bool completed = Ride.selectedLevel.gotCup;

            _enabledView.SetActive(completed);
            _disabledView.SetActive(!completed);
        }

        public void Init()
        {
            _enabledView.SetActive(false);
            _disabledView.SetActive(true);
        }
    }
}
