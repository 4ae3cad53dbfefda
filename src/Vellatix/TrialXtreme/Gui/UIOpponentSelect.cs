/*
 * Lists friends' scores on the selected level and opens the opponent frame for the one chosen.
 * OnShow fetches friend ids, requests their scores from GameServer and fills the list. Selecting
 * an item that is a Score shows _opponent with it.
 */
using Vellatix;
using Vellatix.Gui;
using Vellatix.Social;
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

        void SelectedItemChanged(Vellatix.Gui.UIList list)
        {
            Debug.Log("Score selected");
            var item = list.selectedItem as Score;
            if (item != null)
            {
                _opponent.Show(item);
            }
        }

        /// <summary>
        /// Lists the player's friends' scores on the selected level.
        /// </summary>
        void updateScores()
        {
            SocialManager.GetFriends(friendIds =>
            {
                GameServer.FetchScores(Ride.selectedLevel.name, friendIds, scores =>
                {
                    // The fetch can finish after this object is destroyed; the Unity null check
                    // skips the update then.
                    if (this == null)
                    {
                        return;
                    }
                    _uiList.UpdateList(scores);
                });
            });
        }
    }
}
