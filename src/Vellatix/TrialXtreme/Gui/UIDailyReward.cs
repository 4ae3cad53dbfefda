/*
 * Drives the daily reward screen. OnShowArgs fills the day items and shows either the take or the
 * continue button, depending on whether today is a prize day. ShowRewardItem swaps the calendar
 * for the prize icon and plays its animation. Continue hands control back through the stored close
 * callback.
 */
using UnityEngine;
using Vellatix.Gui;
using System;

namespace Vellatix.TrialXtreme.Gui {
	public class UIDailyReward : MonoBehaviour
	{
        [SerializeField]
        UIRewardDayItem[] _dayItems;
        [SerializeField]
        GameObject _dayItemsObject;
        [SerializeField]
        GameObject _continueButton;
        [SerializeField]
        GameObject _takeButton;
        [SerializeField]
        GameObject _rewardTitle;
        [SerializeField]
        GameObject _takeTitle;
        [SerializeField]
        Animation _showIconAnimation;
        [SerializeField]
        UITexture _itemIcon;
        
        Action _onClose;

        void OnShowArgs(object arg)
        {
			// _onClose is replaced only when arg is an Action; otherwise the previously stored
			// callback stays.
			if (arg is Action) {
                _onClose = arg as Action;
			}

            _dayItemsObject.SetActive(true);
            _itemIcon.gameObject.SetActive(false);
            _rewardTitle.SetActive(true);
            _takeTitle.SetActive(false);

			if (RewardDayInfo.isPrizeDay) {
				_continueButton.SetActive (false);
				_takeButton.SetActive (true);
			} else {
				_continueButton.SetActive (true);
				_takeButton.SetActive (false);
			}

			RewardDayInfo[] days = RewardDayInfo.GetRewardDays();
			// The loop is bounded by days.Length, so _dayItems needs at least that many entries or
			// the index throws.
			for (int i = 0; i < days.Length; ++i) {
				_dayItems[i].info = days[i];
			}
		}

        void ShowRewardItem()
        {
            _dayItemsObject.SetActive(false);
            _itemIcon.gameObject.SetActive(true);
            _continueButton.SetActive(true);
            _takeButton.SetActive(false);

            // Cloning gives this widget its own material, so assigning mainTexture does not change
            // other widgets that shared the original.
            _itemIcon.material = _itemIcon.material.Clone();
            Debug.LogError(_dayItems[6].info.icon);
            // The prize icon comes from index 6, the seventh day item, which must have been filled
            // by OnShowArgs.
            _itemIcon.material.mainTexture = _dayItems[6].info.icon;
            
            _rewardTitle.SetActive(false);
            _takeTitle.SetActive(true);
            
            _showIconAnimation.Play();
        }

		void Continue()
		{
            // Without a stored callback, Continue does nothing.
            if (_onClose != null) {
			    _onClose();
            }
		}
	}
}
