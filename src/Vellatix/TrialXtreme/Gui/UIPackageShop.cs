/*
 * Shows the purchase screen for one level package, choosing between a plain layout and a
 * two-package special offer layout from the offer the shop returns for it. OnShowArgs stores the
 * package, also in a static field that lets a later OnShow reopen it, and InitUI builds the
 * layout. A coroutine counts the offer down each second and rebuilds the layout when the count
 * ends. Buy and BuySO both go through ProcessPurchase, which checks the player's coins, asks the
 * game server to buy, and on success opens the package's levels or bike frame.
 */
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;
using UnityEngine;
using Vellatix.TrialXtreme.Analytics;
using System;
using System.Linq;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIPackageShop : MonoBehaviour
    {
        [SerializeField]
        private GameObject _normal;

        [SerializeField]
        private UILabel _normalTitle;

        [SerializeField]
        private UILabel _normalDescription;

        [SerializeField]
        private UITexture _normalPackageTexture;

        [SerializeField]
        private UILabel _priceCoinsLabel;

        [SerializeField]
        private GameObject _coins;

        [SerializeField]
        private UILabel _coinsLabel;

        [SerializeField]
        private GameObject _specialOfferObject;

        [SerializeField]
        private UILabel _specialOfferTitle;

        [SerializeField]
        private UILabel _specialOfferBonusTitle;

        [SerializeField]
        private UILabel _specialOfferBonusTitleAdditional;

        [SerializeField]
        private UILabel _specialOfferDescription;

        [SerializeField]
        private UILabel _specialOfferBonusDescription;

        [SerializeField]
        private UITexture _specialOfferPackageTexture;

        [SerializeField]
        private UITexture _specialOfferPackageTextureBonus;

        [SerializeField]
        private UITexture _specialOfferPackageTextureBonusAdditional;

        [SerializeField]
        private UILabel _soPriceNormalLabel;
        [SerializeField]
        private UILabel _soPriceTwoPacksLabel;

        [SerializeField]
        private GameObject _specialOfferTimerObject;

        [SerializeField]
        private UILabel _specialOfferTimerLabel;

        [SerializeField]
        private UIFrameInfo _levelsFrame;

        [SerializeField]
        private UIButton _testDriveButton;

        [SerializeField]
        private GameObject _singlePackageSpecialOfferObject;

        [SerializeField]
        private UILabel _singlePackageSpecialOfferTime;

        [SerializeField]
        private GameObject _buyButton;

        [SerializeField]
        private GameObject _buySOButton;

        [SerializeField]
        private UIFrameInfo _motoUpgradeFrame;

        /// <summary>
        /// Static so it outlives this component; OnShow needs it when the screen is shown without a
        /// package argument.
        /// </summary>
        static Package _lastPackage = null;
        Package _package;
        Package _otherPackage;
        SpecialOffer _specialOffer;
        /// <summary>
        /// Local copy of the offer's remaining seconds, decremented once per second by
        /// UpdateSeconds.
        /// </summary>
        float _secondsRemain;
        private void OnShowArgs(Package level)
        {
            _package = level;
            _lastPackage = _package;
            InitUI();
        }

        void OnEnable()
        {
            // Checked once on enable as well as subscribed, so a subscription that is already
            // active leaves the screen at once.
            OnSubscriptionStateChange(Subscription.isActive);
            Subscription.OnSubscriptionStateChange += OnSubscriptionStateChange;
        }
        void OnDisable()
        {
            Subscription.OnSubscriptionStateChange -= OnSubscriptionStateChange;
        }
        void OnSubscriptionStateChange(bool isActive)
        {
            if (isActive)
            {
                UI.instance.Back();
            }
        }
        void OnShow()
        {
            // An OnShow that has no earlier OnShowArgs has no package to show, so it throws.
            if(_lastPackage == null)
            {
                throw new UnityException("Last level is not assigned");
            }
            OnShowArgs(_lastPackage);
        }

        void SetTexture(UITexture uiTex, Texture tex)
        {
            uiTex.mainTexture = tex;
        }

        private void InitUI()
        {
            // Stops any countdown from an earlier call, so rebuilding never leaves two coroutines
            // decrementing the same counter.
            StopAllCoroutines();

            Package package = _package;
            _specialOffer = Shop.GetSpecialOffer(package);

            // Must follow the line above, since GetOtherPackage reads _specialOffer.
            _otherPackage = GetOtherPackage(package);

            // The two-package layout needs an unbought offer with time left, a second package and
            // a successful billing inventory query. Failing any of these falls back to the plain
            // layout.
            if (_specialOffer == null || _specialOffer.secondsRemain <= 0f || _otherPackage == null || _specialOffer.isBought || !Billing.isInventoryQueryOk)
            {
                _normal.SetActive(true);
                _specialOfferObject.SetActive(false);

                _normalTitle.text = package.GetString("title");
                SetTexture(_normalPackageTexture, package.Load<Texture>("icon"));

                // An offer for this package alone still shows its countdown and offer price in the
                // plain layout, with the offer buy button in place of the normal one.
                if (this.isSingleSpecialOffer)
                {
                    _singlePackageSpecialOfferObject.SetActive(true);
                    _secondsRemain = _specialOffer.secondsRemain;
                    _singlePackageSpecialOfferTime.text = StringUtils.HoursToString(_secondsRemain);
                    StartCoroutine(UpdateSeconds());
                    _priceCoinsLabel.text = StringUtils.FormatPrice(GetSpecialOfferPrice(_specialOffer)); 

                    _buyButton.SetActive(false);
                    _buySOButton.SetActive(true);
                }
                else
                {
                    _singlePackageSpecialOfferObject.SetActive(false);

                    _priceCoinsLabel.text = StringUtils.FormatPrice(_package.priceCoins);
                    _buyButton.SetActive(true);
                    _buySOButton.SetActive(false);
                }
            }
            else
            {
                _normal.SetActive(false);
                _specialOfferObject.SetActive(true);

                _specialOfferTitle.text = package.GetString("title");
                _specialOfferBonusTitle.text = package.GetString("title");
                _specialOfferBonusTitleAdditional.text = string.Format(LanguageUtils.Localize("bonusPackage"), _otherPackage.GetString("title"));
                SetTexture(_specialOfferPackageTexture, package.Load<Texture>("icon"));
                SetTexture(_specialOfferPackageTextureBonus, package.Load<Texture>("icon"));
                SetTexture(_specialOfferPackageTextureBonusAdditional, _otherPackage.Load<Texture>("icon"));

                // Both prices are shown side by side: the regular package price and the offer
                // price from GetSpecialOfferPrice.
                _secondsRemain = _specialOffer.secondsRemain;
                _specialOfferTimerLabel.text = StringUtils.HoursToString(_secondsRemain);
                _soPriceNormalLabel.text = StringUtils.FormatPrice(_package.priceCoins);
                _soPriceTwoPacksLabel.text = StringUtils.FormatPrice(GetSpecialOfferPrice(_specialOffer));
                StartCoroutine(UpdateSeconds());
            }
        }

        IEnumerator UpdateSeconds()
        {
            bool update = true;

            while (update)
            {
                _secondsRemain--;

                // The last step waits only for the time left, so InitUI runs once the offer's
                // time is up.
                if (_secondsRemain <= 0f)
                {
                    update = false;
                }
                else
                {
                    // Both timer labels are written each tick, whichever layout is visible.
                    _specialOfferTimerLabel.text = StringUtils.HoursToString(_secondsRemain);
                    _singlePackageSpecialOfferTime.text = StringUtils.HoursToString(_secondsRemain);

                    yield return new WaitForSeconds(1f);
                }
                
            }

            yield return new WaitForSeconds(_secondsRemain + 1f);

            InitUI();
        }

        /// <summary>
        /// True for a live offer that names no second package, provided the billing inventory query
        /// succeeded.
        /// </summary>
        bool isSingleSpecialOffer
        {
            get
            {
                return _specialOffer != null && _specialOffer.isLive && _otherPackage == null && Billing.isInventoryQueryOk;
            }
        }

        public void Buy()
        {
            ProcessPurchase(false);
        }
        public void TestDrive()
        {
            UIHelper.instance.TestLevel(_package.testDriveLevel);
        }
        public void BuySO()
        {
            ProcessPurchase(true);
        }

        /// <summary>
        /// For SaleAll the offer value is a percentage off the package price, rounded down. For
        /// example, newPrice 25 on a 400-coin package keeps 75 percent, 300 coins before rounding.
        /// Other offer types carry the final price itself, rounded to the nearest coin.
        /// </summary>
        int GetSpecialOfferPrice(SpecialOffer so)
        {
            if (so.type == SoType.SaleAll)
            {
                return Mathf.FloorToInt((100 - so.newPrice) * 0.01f * _package.priceCoins);
            }
            else
            {
                return Mathf.RoundToInt(so.newPrice);
            }
        }

        void ProcessPurchase(bool useSo)
        {
            // The offer price applies only when buying through the offer while it is live;
            // otherwise the regular coin price is charged.
            int price = _specialOffer != null && _specialOffer.isLive && useSo ? GetSpecialOfferPrice(_specialOffer) : _package.priceCoins;
            Package packageToBuy = _package;
            var spo = _specialOffer as SpecialOfferPackage;
            if(useSo && spo != null)
            {

                // A package-type offer buys the first Package among its item assets instead of the
                // shown one. If none is a Package, packageToBuy becomes null.
                packageToBuy = spo.itemsAssets.FirstOrDefault(item => item is Package) as Package;
            }

            UIHelper.instance.CheckMoney(price, () => GameServer.BuyPackageForCoins(new Package[]{ packageToBuy }, !useSo, 
                (bool isCompleted) => {
                    // The server callback can arrive after this component is destroyed; Unity's
                    // overloaded bool check returns early then.
                    if(!this)
                    {
                        return;
                    }

                    if(_specialOffer != null && useSo && isCompleted)
                    {
                        // Marks the offer bought so the next InitUI shows the plain layout.
                        _specialOffer.isBought = true;
                    }

                    if(isCompleted)
                    {
                        AnalyticsHelper.instance.CurrencyFlowSink(_package.priceCoins, "LevelPack", _package.name);

                        // Bike-only packages take the bike selection path shared with UIPackages;
                        // others set the selected package and open the levels frame.
                        if (_package.onlyForBike)
                        {
                            UIPackages.SelectSpecialBike(_package, _motoUpgradeFrame);
                        }
                        else
                        {
                            Ride.selectedPackage = _package;
                            _levelsFrame.Show();
                        }
                    }
                    else
                    {
                        // A purchase that did not complete leaves the shop screen.
                        UI.instance.Back();
                    }
                    
                }));
        }

        /// <summary>
        /// Returns the first non-hidden, non-consumable in-app item whose item list contains the
        /// package, or null when none does.
        /// </summary>
        InappItem GetInapp(Package pack)
        {
            InappItem item = Assets.GetItems<InappItem>()
                .Where(i => !i.hidden && i.nonConsumable && i.items.Length > 0 && i.items.Contains(pack))
                .FirstOrDefault();

            return item;
        }

        /// <summary>
        /// Returns the first reward item of the current offer that is a Package other than
        /// currentPackage. Returns null when there is no offer, no reward list or no such package.
        /// </summary>
        Package GetOtherPackage(Package currentPackage)
        {
            if (_specialOffer == null || _specialOffer.rewardItems == null)
            {
                return null;
            }

            foreach (var ri in _specialOffer.rewardItems)
            {
                if(ri != currentPackage && ri is Package)
                {
                    return ri as Package;
                }
            }

            return null;
        }

        void OnApplicationPause(bool pause)
        {
            // On resume the layout is rebuilt from the offer's own remaining time, since the
            // countdown coroutine does not advance while the app is paused.
            if (!pause)
            {
                InitUI();
            }
        }
    }
}
