/*
 * Shows the bonus duels offer. UpdateItem starts the countdown and writes the remaining time, in
 * minutes, into the text. G_Select opens the knockout type selection only once the player has
 * finished at least three races.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{

    public class UIBonusDuelsSo : UISpecialOffer
    {
        [SerializeField]
        private UILabel _offerTitle;
        [SerializeField]
        private UILabel _offerText;
        [SerializeField]
        private UIFrameInfo _knockoutOpponentSelect;
        [SerializeField]
        private UIFrameInfo _knockoutCreator;
        [SerializeField]
        private UIFrameInfo _knockoutSelectType;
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
            // Seconds are divided by 60 before rounding, so 3600 remaining seconds shows 60.
            _offerText.text = LanguageUtils.Localize("specialOfferDuelsBonusText", Mathf.RoundToInt(_specialOffer.secondsRemain / 60));
        }

        void G_Select()
        {
            if (Config.racesCount < 3)
            {
                // The number of races still needed is 3 minus racesCount, and the plural key is
                // used when that is above one: 1 race done gives 2 and the plural text, while 2
                // races done give 1 and the singular text.
                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize(3 - Config.racesCount > 1 ? "tutorialCantPlayKnockout" : "tutorialCantPlayKnockoutSingular", 3 - Config.racesCount), () =>
                {
                });
                return;
            }

            _knockoutSelectType.Show(null);
        }

    }

}
