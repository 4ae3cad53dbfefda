/*
 * Draws one day of a daily-reward streak. Assigning info reads the day number and compares it with
 * RewardDayInfo.currentComboDay to pick a Complete, Current or Incomplete state. It then calls
 * UpdateItem, which sets the text, turns decoration objects on or off, and tints the label, number
 * and background. Bonus-day items use the bonus decoration and color whatever their state.
 */
using System;
using UnityEngine;
using Object = System.Object;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIRewardDayItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject _complete;
        [SerializeField]
        private GameObject _current;
        [SerializeField]
        private GameObject _incomplete;
        [SerializeField]
        private GameObject _regular;
        [SerializeField]
        private GameObject _bonus;
        [SerializeField]
        private GameObject _bonusCurrent;
        [SerializeField]
        private GameObject _bonusRegular;

        [SerializeField]
        private Color _completeColor;
        [SerializeField]
        private Color _currentColor;
        [SerializeField]
        private Color _incompleteColor;
        [SerializeField]
        private Color _bonusColor;

        [SerializeField]
        private UISprite _background;
        [SerializeField]
        private UILabel _coinsCount;
        [SerializeField]
        private UILabel _dayLabel;
        [SerializeField]
        private UILabel _dayNumber;
        [SerializeField]
        private bool _isBonusDay;

        /// <summary>
        /// Mirrors info.dayNumber; set only by the info setter.
        /// </summary>
        private int _day;

        private State _state;

        RewardDayInfo _info;


        private int day { get { return _day; } set { _day = value; } }

        /// <summary>
        /// Setting state alone does not redraw; call UpdateItem afterwards.
        /// </summary>
        public State state
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// For example, with currentComboDay 3, days 1 and 2 are Complete, day 3 is Current and
        /// days 4 to 7 are Incomplete. With currentComboDay 9, day 7 stays Current, since the
        /// streak continues past it, and days 1 to 6 are Complete.
        /// </summary>
        public RewardDayInfo info
        {
            get { return _info; }
            set 
            { 
                _info = value;

                day = _info.dayNumber;

                if (RewardDayInfo.currentComboDay > 7 && day == 7) {
                    state = State.Current;
                } else if (day < RewardDayInfo.currentComboDay) {
                    state = State.Complete;
                } else if (day > RewardDayInfo.currentComboDay) {
                    state = State.Incomplete;
                } else {
                    state = State.Current;
                }
                UpdateItem();
            }
        }

        public enum State
        { 
            Complete, 
            Current, 
            Incomplete,
        }

        public void UpdateItem()
        {
            // Days above 6 get a plus sign, so day 7 reads "7+".
            _dayNumber.text = _info.dayNumber > 6 ? day.ToString() + "+" : day.ToString();
            _coinsCount.text = info.rewardCoins.ToString();
            // Every decoration is switched off first so that only those chosen below stay visible.
            _regular.SetActive(false);
            _bonus.SetActive(false);
            _bonusCurrent.SetActive(false);
            _bonusRegular.SetActive(false);
            _complete.SetActive(false);
            _current.SetActive(false);
            _incomplete.SetActive(false);

            if (_isBonusDay) {
                _bonus.SetActive(true);
                if (_state == State.Current) {
                    _bonusCurrent.SetActive(true);
                } else {
                    _bonusRegular.SetActive(true);
                } 
            } else {
                // All three State values pass this test, so a non-bonus item always shows
                // _regular.
                if (_state == State.Complete || _state == State.Current || _state == State.Incomplete) {
                    _regular.SetActive(true);
                }
            }

            // One shared color keeps the label, number and background consistent.
            _dayLabel.color = currentColor;
            _dayNumber.color = currentColor;
            _background.color = currentColor;
            // For bonus days this object is _bonus, which is already active.
            _currentDecoration.SetActive(true);
        }

        private Color currentColor
        {
            get
            {
                // Priority order: the bonus color wins, then Current, then Incomplete. The
                // Complete color covers the remaining case.
                return _isBonusDay ? _bonusColor : _state == State.Current ? _currentColor : _state == State.Incomplete ? _incompleteColor : _completeColor;
            }
        }
        
        private GameObject _currentDecoration
        {
            get
            {
                return _isBonusDay ? _bonus : _state == UIRewardDayItem.State.Current ? _current : _state == UIRewardDayItem.State.Incomplete ? _incomplete : _complete;
            }
        }
    }
}
