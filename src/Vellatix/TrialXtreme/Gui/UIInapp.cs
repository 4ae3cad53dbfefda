/*
 * Shop screen that lists in-app purchases and shows either the subscriber or the non-subscriber
 * block. Each enable, and each resume from pause, reloads the list through a coroutine. The first
 * load fades the screen and waits until Billing reports a finished inventory query; later loads
 * refill the list at once. Subscription state is applied immediately and then followed through a
 * static event while the screen is enabled. Back navigation depends on a flag taken from UIHelper
 * when the screen is shown.
 */
using Vellatix.Gui;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIInapp : MonoBehaviour
    {
        #region Inspector
        [SerializeField]
        UIList _list;

        [SerializeField]
        UIFrameInfo _levels;
        
        [SerializeField]
        InappItem _subscriptionItem;
        
        [SerializeField]
        private GameObject _subsriberObject;
        
        [SerializeField]
        private GameObject _nonSubsriberObject;

        #endregion    

        private bool _alreadyQueried;
        bool _needSuggestUnlock;

        #region MonoBehaviour messages
        /// <summary>
        /// Consumes the global flag so that this screen alone remembers it; PressBack hands it back
        /// to UIHelper before returning to the levels frame.
        /// </summary>
        private void OnShow() {
            if (UIHelper.needSuggestUnlock) {
                UIHelper.needSuggestUnlock = false;
                _needSuggestUnlock = true;
            }
        }

        void ReloadInappList()
        {
            StartCoroutine(C_ReloadInappList());
        }
        
        IEnumerator C_ReloadInappList()
        {
           // Only the first reload blocks behind the fade, polling the inventory flag once per
           // frame; _alreadyQueried then lets later reloads skip the wait.
           if(!_alreadyQueried) {
                UI.instance.FadeScreen(true);
                
                while(!Billing.isInventoryQueryOk)
                    yield return 0;
                
                _alreadyQueried = true;
                _list.UpdateList(InappItem.GetInapps());
                UI.instance.FadeScreen(false);
            }else{
                Debug.LogError("UPDATE LIST");
                _list.UpdateList(InappItem.GetInapps());
            }            
        }
        
        private void OnEnable()
        {
            ReloadInappList();
            // Applies the current state before subscribing, so both objects are correct even if no
            // change event ever arrives.
            SubscriptionStateChanged(Subscription.isActive);
            Subscription.OnSubscriptionStateChange += SubscriptionStateChanged;
        }
        
        private void OnDisable()
        {
            // Removing the handler keeps the static event from calling into a disabled screen.
            Subscription.OnSubscriptionStateChange -= SubscriptionStateChanged;
        }
        #endregion
            
        public void Buy(InappItem item)
        {
            UIHelper.Buy(item);
        }

        public void BuySubscription()
        {
            UIHelper.BuySubscription(_subscriptionItem);
        }

        void SubscriptionStateChanged(bool isActive) {
            _subsriberObject.SetActive(isActive);
            _nonSubsriberObject.SetActive(!isActive);
        }

        private void OnApplicationPause(bool pause)
        {
            // A pause value of false means the app has resumed, so prices and offers are
            // refreshed.
            if(!pause)
                ReloadInappList();
        }   

        void PressBack() {
            if(_needSuggestUnlock) {
                UIHelper.needSuggestUnlock = true;
                UI.instance.LoadSceneAndShow("_Main", _levels);
            }else{
                UI.instance.Back();
            }
        }
    }
}
