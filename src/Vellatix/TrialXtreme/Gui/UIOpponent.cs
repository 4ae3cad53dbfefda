using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    /// <summary>
    /// The friend picked in UIOpponentSelect and the time to beat; the race is a duel for the
    /// level's bet against that friend's score.
    /// </summary>
    public class UIOpponent : MonoBehaviour
    {
        [SerializeField] UILabel _name;
        [SerializeField] UILabel _time;

        Score _score;

        void OnShowArgs(object score)
        {
            _score = (Score)score;
            _name.text = _score.userName;
            _time.text = StringUtils.SecondsToString(_score.time);
        }

        void G_Race()
        {
            UIHelper.instance.PlayRegular(Ride.selectedLevel.name, _score.playerId, null);
        }
    }
}
