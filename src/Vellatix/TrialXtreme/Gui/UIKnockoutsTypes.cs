/*
 * Choose-list items for knockout duel types that fill bet and coin labels from the current league
 * config. The select item also holds a relegation check that compares cups and rating against the
 * next league to decide whether to ask, warn or go straight on.
 */
using System;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIKnockoutsTypeFree : UIChooseListItem
    {
        [SerializeField] private DuelCreationView _quickDuel;
        [SerializeField] private DuelCreationView _normalDuel;
        private UIKnockouts _knockouts;

        public void UpdateItem(UIKnockouts knockouts)
        {
            _knockouts = knockouts;
            // The free type shows a zero bet and the league's free coins.
            _quickDuel.bet.text = 0.FormatPrice();
            _quickDuel.coins.text = (Config.league.freeCoins.FormatPrice());
        }
        private void G_SelectFastDuel()
        {
        }
    }

    /// <summary>
    /// Serializable so the two labels can be assigned in the inspector as one nested group per duel
    /// kind.
    /// </summary>
    [Serializable]
    public class DuelCreationView
    {
        public UILabel bet;
        public UILabel coins;
    }
    
    public class UIKnockoutsTypeSelect : UIChooseListItem
    {
        [SerializeField] private DuelCreationView _quickDuel;
        [SerializeField] private DuelCreationView _normalDuel;
        private UIKnockouts _knockouts;

        public void UpdateItem(UIKnockouts knockouts)
        {
            _knockouts = knockouts;
            // Each duel kind is filled only when both of its labels are assigned and not
            // destroyed.
            if (_quickDuel.bet && _quickDuel.coins)
            {
                _quickDuel.bet.text = Config.league.fastBet.FormatPrice();
                _quickDuel.coins.text = (Config.league.fastCoins.FormatPrice());
            }
            if (_normalDuel.bet && _normalDuel.coins)
            {
                _normalDuel.bet.text = Config.league.knockoutBet.FormatPrice();
                _normalDuel.coins.text = (Config.league.knockoutCoins.FormatPrice());
            }
        }
        
        private void G_SelectFastDuel()
        {
        }

        private void G_SelectNormalDuel()
        {
        }

        private void CheckRelegation(Action okHandler, Action cancelHandler)
        {
            var newLeague = Assets.GetSingleton<Leagues>().NextLeague(Config.league);

            // Only players short of the next league's cups are asked or warned; everyone else goes
            // straight to okHandler.
            if (Config.levelCups < newLeague.levelCups)
            {
                // Example with a next league rating of 500: rating 499 (gap 1) asks a question
                // whose answer picks the handler, 450 (gap 50) shows a warning and then calls
                // okHandler, and 350 falls through to okHandler.
                if (newLeague.rating - Config.rating < 2)
                {
                    UI.instance.AskUnifiedQuestion(
                        LanguageUtils.Localize("relegation_wontGetRating", Config.league.GetName()), (ok) =>
                        {
                            if (ok)
                            {
                                okHandler();
                            }
                            else
                            {
                                cancelHandler();
                            }
                        });
                    return;
                }

                if (Assets.GetSingleton<Leagues>().NextLeague(Config.league).rating - Config.rating < 100)
                {
                    UI.instance.ShowUnifiedMessage(
                        LanguageUtils.Localize("relegation_closeToNextLeague", newLeague.GetName()), () => okHandler());
                    return;
                }
            }

            okHandler();
        }
    }
}
