/*
 * List entry for a Task. UpdateItem shows its description, switches between the completed and
 * not-completed views and, when the task hands out its prize, plays a reward animation with the
 * prize amount. Init shows the description in the not-completed state. A null item shows the
 * localized "None" text and counts as not completed.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    [UIListItemType(typeof(Task))]
    public class UITask : UIListItem
    {
        [SerializeField]
        private UILabel _description;
        
        [SerializeField]
        private GameObject _enabledView;
        
        [SerializeField]
        private GameObject _disabledView;
        
        [SerializeField]
        private Animation _animation;
        
        [SerializeField]
        private UILabel _rewardLabel;
        
        /// <summary>
        /// Gives subclasses access to the reward animation.
        /// </summary>
        protected Animation coinsAnimation
        {
            get
            {
                return _animation;
            }
        }

        public bool showPrize
        {
            get;
            set;
        }
        
        #region MonoBehaviour
        
        /// <summary>
        /// The reward animation starts hidden, and its TurnClockwise2 clip plays at double speed;
        /// both steps are skipped when no Animation is assigned.
        /// </summary>
        private void Awake()
        {
            if (_animation)
            {
                _animation.gameObject.SetActive(false);
                _animation["TurnClockwise2"].speed = 2;
            }
        }
        
        #endregion
        
        #region UIListItem
        public virtual void UpdateItem()
        {
            Task task = (Task)item;
            bool completed = task != null && task.isCompleted;
            
            _description.text = task != null ? task.GetDescription() : LanguageUtils.Localize("None");
            _description.gameObject.SetActive(true);
            
            _enabledView.SetActive(completed);
            _disabledView.SetActive(!completed);
            
            // ConsumePrize is evaluated before the checks on _animation and _rewardLabel, so it is
            // called for any non-null task even when those fields are unassigned.
            if (task != null && task.ConsumePrize() && _animation && _rewardLabel)
            {
                _rewardLabel.text = StringUtils.FormatPrice(task.prize);
                _animation.gameObject.SetActive(true);
                _animation.Play();
            }
        }

        /// <summary>
        /// Resets the entry to the not-completed view without looking at isCompleted or the prize.
        /// </summary>
        public virtual void Init()
        {
            Task task = (Task)item;
            _description.text = task != null ? task.GetDescription() : LanguageUtils.Localize("None");
            _description.text = task != null ? task.GetDescription() : LanguageUtils.Localize("None");
            _description.gameObject.SetActive(true);
            _enabledView.SetActive(false);
            _disabledView.SetActive(true);
        }
        #endregion
    }
}
