/*
 * Lists every visible level package in a paged grid and routes a chosen package to the shop, the
 * bike setup or the levels frame. OnShow rebuilds the grid from scratch and starts a one-time
 * subscription prompt check. SelectPackage decides where a tapped package leads. SelectSpecialBike
 * is static and shared, so the package shop can finish a bike-only purchase the same way.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIPackages : MonoBehaviour
    {
        /// <summary>
        /// Protected, like _grid, so UIVehicleStages can reuse them.
        /// </summary>
        [SerializeField]
        protected UIFrameInfo _levelsFrame;

        [SerializeField]
        UIFrameInfo _extraPackages;

        [SerializeField]
        UIFrameInfo _vehiclePackages;

        [SerializeField]
        protected UIPagedGrid _grid;

        [SerializeField]
        UIPackageInfo _packageViewSource;

        [SerializeField]
        UIFrameInfo _subscriptionInfo;

        [SerializeField]
        UIFrameInfo _halloweenSo;

        [SerializeField]
        UIFrameInfo _motoUpgradeFrame;

        [SerializeField]
        UIFrameInfo _motoChangeFrame;

        void OnShow()
        {
            StartCoroutine(C_CheckSubscriptionsInfo());
            foreach (var pack in _grid.GetComponentsInChildren<UIPackageInfo>())
            {
                // Immediate destruction removes the old views at once, so the rebuilt grid and its
                // reposition do not see them.
                Object.DestroyImmediate(pack.gameObject);
            }

            UIChooseList chooseList = _grid.GetComponent<UIChooseList>();
            Transform gParent = _grid.transform;
            int i = 0;
            foreach (var pack in Package.allVisible)
            {
                UIPackageInfo go2 = _packageViewSource.Clone(gParent);
                go2.transform.localScale = Vector3.one;

                // Only the first package pulses.
                go2.Pulse(i == 0);

                // Names run Pack000, Pack001 and so on in package order.
                go2.name = string.Format("Pack{0:000}", i++);

                go2.Init(chooseList, pack);
                go2.UpdateItem(this);
                
            }

            _grid.Reposition();
            // The choose list is set up after Reposition, from the grid's final arrangement and
            // page size.
            chooseList.Init(_grid.arrangement, _grid.pageRealWidth, _grid.pageRealHeight);
        }

        System.Collections.IEnumerator C_CheckSubscriptionsInfo()
        {
            yield return null;

            // The prompt shows at most once. It needs subscriptions to be available but inactive,
            // at least three races, and no earlier viewing; the seen flag is set before showing.
            if (Subscription.isAvailable
                && !Subscription.isActive
                && Config.racesCount >= 3
                && !Subscription.seenSubscriptionInfo)
            {
                Subscription.seenSubscriptionInfo = true;
                Vellatix.TrialXtreme.Analytics.AnalyticsHelper.instance.SubscriptionPopupInLevelPacksReceived();
                _subscriptionInfo.Show();
            }

        }

        public void SelectPackage(Package pack)
        {
            // A locked package needs a login. The Halloween package opens its own offer frame
            // while the first Halloween offer is live, and any other locked package opens the
            // package shop.
            if (!pack.isUnlocked)
            {
                if (!GameServer.loggedIn)
                {
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("offlineMode_buyPackage"));
                    return;
                }
                if (pack.name == "_Halloween" && ShopHalloween.specialOffers.Count > 0)
                {
                    if (ShopHalloween.specialOffers.First().Value.isLive)
                    {
                        _halloweenSo.Show();
                        return;
                    }
                }

                UIHelper.instance.ShowPackageShop(pack);
            }
            else if (pack.onlyForBike)
            {
                SelectSpecialBike(pack, _motoUpgradeFrame);
            }
            else
            {
                Ride.selectedPackage = pack;
                PackageSelected();
            }
        }

        public static void SelectSpecialBike(Package pack, UIFrameInfo frameToShow)
        {
            MotoCustomizer.instance.SelectBike(pack.onlyForBike);
            MotoUpgradeFake.instance.SelectBike(pack.onlyForBike);

            // The package is selected and the frame shown inside the server callback, whatever its
            // done value, so both wait for the customization update to answer.
            GameServer.UpdateCustomization(MotoCustomizer.instance.descriptor.info, MotoCustomizer.instance.descriptor,
                (done) =>
                {
                    Ride.selectedPackage = pack;
                    frameToShow.Show(pack);
                }
            );
        }

        void PackageSelected()
        {
            _levelsFrame.Show();
        }

        void PressBack()
        {
            UIController.instance.ShowMainMenuLight();
        }

        void G_ShowExtra() 
        {
            UI.instance.Show(_extraPackages);
        }

        void G_ShowVehicle()
        {
            UI.instance.Show(_vehiclePackages);
        }
    }
}
