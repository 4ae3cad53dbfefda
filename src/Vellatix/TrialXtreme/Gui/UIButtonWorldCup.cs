/*
 * Opens one world cup contest, chosen by stage and contest index, when clicked.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIButtonWorldCup : MonoBehaviour
    {
        [SerializeField]
        private int _stage;

        [SerializeField]
        private int _contest;

        public UIWorldCup _worldCup;

        private void OnClick ()
        {
            // Unity's SendMessage also reaches disabled scripts, so the enabled check stops clicks
            // from acting while this component is off.
            if (enabled)
                _worldCup.ShowContest(_stage, _contest);
        }
    }
}
