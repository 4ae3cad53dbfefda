/*
 * Shows one bet choice in a choose list and passes a tap on to the UIKnockoutsCreator above it.
 * UpdateItem must run first, because it caches the bet. Select passes that bet on, and PlaySelect
 * and PlayDeselect compare it with the chosen bet.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIBet : UIChooseListItem
    {
        [SerializeField]
        UILabel _label;

        [SerializeField]
        Color _inactiveColor = Color.gray;

        [SerializeField]
        Color _selectedColor;

        [SerializeField]
        Color _selectedTextColor;

        [SerializeField]
        UISprite _coinsIcon;

        BetInfo _bet;
        TweenScale _selectEffect;

        void Awake()
        {
            _selectEffect = GetComponent<TweenScale>();
        }

        public void UpdateItem(bool isActive)
        {
            _bet = (BetInfo)item;

            // A positive value shows the amount with thousands separators and the coin icon, so
            // 12500 becomes "12,500". Zero or less shows the localized free text and hides the
            // icon.
            if (_bet.value > 0)
            {
                _coinsIcon.gameObject.SetActive(true);
                _label.text = StringUtils.Fmt("{0:#,##0}", _bet.value);
            }
            else
            {
                _coinsIcon.gameObject.SetActive(false);
                _label.text = LanguageUtils.Localize("free");
            }

            _label.color = isActive ? _label.color : Color.gray;

            _coinsIcon.color = isActive ? _coinsIcon.color : Color.gray;
        }

        public override void Select()
        {
            ComponentUtils.GetParentComponent<UIKnockoutsCreator>(chooseList).SelectBet(_bet);
        }

        /// <summary>
        /// Called with the one chosen bet: only the matching item scales up, while PlayDeselect
        /// rewinds and stops the effect on the others.
        /// </summary>
        public void PlaySelect(BetInfo selectedBet)
        {
            if (_bet == selectedBet)
            {
                _selectEffect.Play(true);
            }
        }

        public void PlayDeselect(BetInfo selectedBet)
        {
            if (_bet != selectedBet)
            {
                _selectEffect.ResetToBeginning();
                _selectEffect.enabled = false;
            }
        }
    }
}
