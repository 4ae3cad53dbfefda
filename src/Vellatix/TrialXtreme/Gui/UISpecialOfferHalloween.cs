/*
 * Shows the first live Halloween offer with its price and countdown, and buys it for coins on
 * request. When the offer ends, is bought, or is missing, it navigates back.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UISpecialOfferHalloween : MonoBehaviour
    {
        [SerializeField]
        private UILabel _priceLabel;

        [SerializeField]
        private UILabel _timerLabel;

        private SpecialOffer[] _soList;
        private SpecialOffer _specialOffer;

        private void OnEnable ()
        {
            // The subscription lives only while the object is enabled, so OnDisable removes it.
            Messenger.AddListener<InappItem>(Billing.EventType.Success, OnInappSuccess);
        }

        private void OnDisable ()
        {
            Messenger.RemoveListener<InappItem>(Billing.EventType.Success, OnInappSuccess);
        }

        private void Start ()
        {
            _soList = ShopHalloween.specialOffersList == null ? new SpecialOffer[0] : ShopHalloween.specialOffersList.Where(so => so.isLive).ToArray();

            // 1 спецпредложение
            if (_soList.Length <= 0)
            {
                // With no live offer, the screen closes right away.
                StartCoroutine(C_Back());
                return;
            }
            _specialOffer = _soList[0];
            _priceLabel.text = StringUtils.FormatPrice(_specialOffer.newPrice);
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
                    // The offer is marked as bought only after the server callback, and only if
                    // this object still exists.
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
            while (_specialOffer.secondsRemain > 0f)
            {
                _timerLabel.text = StringUtils.HoursToString(_specialOffer.secondsRemain);
                // The label updates once a second. When time runs out, the screen closes.
                yield return new WaitForSeconds(1f);
            }
            StartCoroutine(C_Back());
        }

        private void OnInappSuccess (InappItem item)
        {
            // Stats are updated even when this object is already destroyed, because the destroyed
            // check comes after.
            GameServer.UpdateSpecialOfferStats();
            if (!this) return;
            _specialOffer.isBought = true;
            StartCoroutine(C_Back());
        }
    }
}
