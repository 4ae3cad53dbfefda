/*
 * Shows the first Xmas offer that is live or has no limit. It also shows its price and how many
 * Snow package levels are not in the CanPlay state. The offer is bought for coins on request, and
 * the screen goes back when the offer ends or is bought.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UISpecialOfferXmas : MonoBehaviour
    {
        [SerializeField]
        private UILabel _priceLabel;

        [SerializeField]
        private UILabel _timerLabel;

        [SerializeField]
        private UILabel _levelsCountLabel;

        [SerializeField]
        private GameObject _soSticker;

        private SpecialOffer[] _soList;
        private SpecialOffer _specialOffer;

        private void Start ()
        {
            // A negative limit marks an offer with no time limit, and such offers pass the filter
            // even when they are not live.
            _soList = ShopXmas2016.specialOffersList == null ? 
                new SpecialOffer[0] : 
                ShopXmas2016.specialOffersList.Where(so => (so.isLive || so.limit < 0)).ToArray();

            // 1 спецпредложение
            if (_soList.Length <= 0)
            {
                StartCoroutine(C_Back());
                return;
            }
            _specialOffer = _soList[0];
            
            // Offers with no limit hide both the timer and the sticker.
            _timerLabel.gameObject.SetActive(_specialOffer.limit >= 0);
            _soSticker.SetActive(_specialOffer.limit >= 0);

            _priceLabel.text = StringUtils.FormatPrice(_specialOffer.newPrice);

            var package = Assets.GetItem<Package>("_Snow");
            // For example, 12 levels that are not CanPlay give "12 levels".
            _levelsCountLabel.text = string.Format("{0} levels", package.levels.Where(level => (level.playState != LevelPlayState.CanPlay)).Count());
            StartCoroutine(UpdateSeconds());
        }

        private void G_Buy ()
        {
            UIHelper.instance.CheckMoney(Mathf.RoundToInt(_specialOffer.newPrice), () =>
            {
                GameServer.BuyPackageForCoins(_specialOffer.itemsAssets.ToArray(), false, isCompleted =>
                    {
                        if (!this) return;
                        _specialOffer.isBought = true;
                        StartCoroutine(C_Back());
                    });
            });
        }

        private IEnumerator C_Back ()
        {
            // Navigation is delayed by one frame so that it does not run inside Start or a
            // purchase callback.
            yield return null;
            UI.instance.Back();
        }

        private IEnumerator UpdateSeconds ()
        {
            // For an offer with no limit, the loop keeps running until the object is destroyed and
            // never navigates back by itself.
            while (_specialOffer.secondsRemain > 0f || _specialOffer.limit < 0f)
            {
                _timerLabel.text = StringUtils.HoursToStringFull(_specialOffer.secondsRemain);
                yield return new WaitForSeconds(1f);
            }
            StartCoroutine(C_Back());
        }
    }
}
