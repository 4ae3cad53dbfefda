/*
 * Base for special offer cards that fill themselves from their item when the offers frame asks.
 */
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public abstract class UISpecialOffer : UIChooseListItem
    {
        public abstract void UpdateItem (UISpecialOffers specialOffersFrame);
    }
}
