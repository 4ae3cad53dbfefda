using Vellatix;
using Vellatix.Gui;
using UnityEngine;


namespace Vellatix.TrialXtreme.Gui
{
    public class UIOpponentSelect : MonoBehaviour
    {
        [SerializeField] UIFrameInfo _opponent;
        [SerializeField] UIList _uiList;

        void OnShow()
        {
            this.updateScores();
        }

        /// <summary>
        /// Selection events for items other than a Score are ignored; a Score opens the opponent
        /// frame with that score.
        /// </summary>
        void SelectedItemChanged(Vellatix.Gui.UIList list)
        {
            Debug.Log("Score selected");
            var item = list.selectedItem as Score;
            if (item != null)
            {
                _opponent.Show(item);
            }
        }

        void updateScores()
        {
        }
    }
}
