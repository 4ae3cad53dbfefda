/*
 * Button for one league filter. A click sends SelectLeagueFilter with this button to the
 * _customization object, which can then read index and call Select to show this button's selected
 * state.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UILeagueFilterButton : MonoBehaviour
    {
        [SerializeField]
        private int _index;

        [SerializeField]
        private GameObject _selected;

        [SerializeField]
        private GameObject _unselected;

        [SerializeField]
        private GameObject _customization;

        public int index
        {
            get
            {
                return _index;
            }
        }

        void OnClick()
        {
            _customization.SendMessage("SelectLeagueFilter", this);
        }

        public void Select(bool selected)
        {
            _selected.SetActive(selected);
        }
    }
}
