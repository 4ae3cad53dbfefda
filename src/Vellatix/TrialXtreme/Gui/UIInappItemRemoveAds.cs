/*
 * Fixed tile for a single remove-ads product. It shows the product's price and hides itself once
 * that product is bought.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIInappItemRemoveAds : MonoBehaviour
    {
        #region Inspector
        [SerializeField]
        UILabel _currency;
        
        [SerializeField]
        UILabel _localPrice;
        
        [SerializeField]
        InappItem _inapp;
        #endregion

        #region MonoBehaviour messages
        private void Awake()
        {
            // The tile starts hidden and appears only when another script activates it; each
            // activation refreshes the price through OnEnable.
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            Messenger.AddListener<InappItem>(Billing.EventType.Success, OnInappSuccess);
            UpdateItem();
        }
        
        private void OnDisable()
        {
            Messenger.RemoveListener<InappItem>(Billing.EventType.Success, OnInappSuccess);
        }
        #endregion

        void UpdateItem() {
            _currency.text = _inapp.currencyCode;
            _localPrice.text = _inapp.localPrice;
        }

        void G_Buy() {
            UIHelper.Buy(_inapp);
        }

        private void OnInappSuccess(InappItem item)
        {
            if(!this)
                return;

            // Only a purchase of this tile's product hides it.
            if(item == _inapp)
                gameObject.SetActive(false);
        }
    }
}
