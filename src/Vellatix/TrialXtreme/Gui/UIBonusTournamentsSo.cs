/*
 * Shows the bonus tournaments offer with its countdown and the remaining time in minutes. G_Select
 * requires three finished races before it opens the contests frame inside a fade.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{

    public class UIBonusTournamentsSo : UISpecialOffer
    {
        [SerializeField]
        private UILabel _offerTitle;
        [SerializeField]
        private UILabel _offerText;
        [SerializeField]
        private UIFrameInfo _contests;
        [SerializeField]
        private UISoTimer _timer;

        private SpecialOffer _specialOffer;


        public override void UpdateItem(UISpecialOffers specialOffersFrame)
        {
            _specialOffer = (SpecialOffer)item;
            _timer.InitTimer(specialOffersFrame.gameObject, _specialOffer);

            InitFields();
        }

        void InitFields()
        {
            _offerText.text = LanguageUtils.Localize("specialOfferTournamentsBonusText", Mathf.RoundToInt(_specialOffer.secondsRemain / 60));
        }

        void G_Select()
        {
            if (Config.racesCount < 3)
            {
                // Same gate as the duels offer: with 0 races done, 3 remain and the plural key is
                // used. The empty callback does nothing after the message closes.
                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize(3 - Config.racesCount > 1 ? "tutorialCantPlayContest" : "tutorialCantPlayContestSingular", 3 - Config.racesCount), () =>
                {
                });
                return;
            }

            UI.instance.ExecuteInFade(() =>
            {
                // One response object, with done starting as false, is passed to the contests
                // frame and also returned to ExecuteInFade, so both work on the same object.
                var fade = new ServerResponse { done = false };
                _contests.Show(fade);

                return fade;
            });
        }

    }

}
