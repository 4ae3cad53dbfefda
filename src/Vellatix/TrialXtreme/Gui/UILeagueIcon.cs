/*
 * Draws a league badge: the league sprite, exactly one active division widget, optional name,
 * rating and cups labels, and optional tinted backgrounds. The index overload resolves the league
 * from the Leagues singleton and delegates to the LeagueInfo overload.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Vellatix.TrialXtreme.Gui
{
    public class UILeagueIcon : MonoBehaviour
    {
        #region Inspector
        [SerializeField]
        private List<GameObject> _divisionsWidgetsList;

        [SerializeField]
        private UISprite _legueSprite;
        
        [SerializeField]
        private UILabel _leagueNameLabel;

        [SerializeField]
        private UILabel _ratingLabel;

        [SerializeField]
        private UILabel _levelCupsLabel;

        [SerializeField]
        private List<UIWidget> _backgrounds;
        #endregion

        #region Public methods
        public void Init(int leagueIndex, int division, float rating, int levelCups)
        {
			var league = Assets.GetSingleton<Leagues>().GetLeague(leagueIndex);
			Init(league, division, rating, levelCups);
        }

        public void Init(LeagueInfo league, int division, float rating, int levelCups)
        {
            _legueSprite.spriteName = league.GetSpriteName();

            for (int i = 0; i < _divisionsWidgetsList.Count; ++i)
            {
                // Only the widget whose index equals division stays active; a division outside the
                // list hides them all.
                _divisionsWidgetsList[i].SetActive(i == division);
            }

            // Labels are optional, and Unity's null check skips any that are unassigned.
            if (_leagueNameLabel)
            {
                _leagueNameLabel.text = league.GetName();
            }

            if (_ratingLabel)
            {
                _ratingLabel.text = StringUtils.FormatPrice(rating);
            }

            if (_levelCupsLabel)
            {
                _levelCupsLabel.text = StringUtils.FormatPrice(levelCups);
            }

			if (_backgrounds != null)
			{
				foreach (var b in _backgrounds)
				{
					// The tint is indexed by the league's position in Leagues.all. The league must
					// be in that list so that IndexOf yields a valid index into
					// leagueColorsOverGrey.
					b.color = UIController.instance.leagueColorsOverGrey[Assets.GetSingleton<Leagues>().all.IndexOf(league)];
				}
			}
        }
        #endregion
    }
}
