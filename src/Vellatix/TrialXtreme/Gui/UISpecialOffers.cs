/*
 * Builds the special-offers screen and handles package presses. OnShow keeps only the shop's live
 * offers and clears any entries left from an earlier show. It then clones one prefab per offer,
 * chosen by offer type, into the paged grid and lays out the grid and its choose list. Start logs
 * the button click to analytics and leaves for the main menu when nothing can be shown. Start
 * reads _soList, so OnShow must have run before it.
 */
using Vellatix.Gui;
using Vellatix.TrialXtreme.Analytics;
using System;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UISpecialOffers : MonoBehaviour
    {
        [SerializeField]
        private UIBikeSo _bikeSo;
        [SerializeField]
        private UIIapSo _iapSo;
        [SerializeField]
        private UIPackageSo _packageSo;
        [SerializeField]
        private UIFreeBikeSo _freeBikeSo;
        [SerializeField]
        private UIFreeDuelSo _freeDuelSo;
        [SerializeField]
        private UIBonusDuelsSo _duelsBonusSo;
        [SerializeField]
        private UIBonusTournamentsSo _tournamentsBonusSo;
        [SerializeField]
        private UISaleAllSo _saleAllSo;
        [SerializeField]
        private UIDoubleCoinsSo _doubleCoinsSo;
        [SerializeField]
        private UIFreeBikeUpgradeSo _freeBikeUpgradeSo;
        [SerializeField]
        private UIFreeCustomizationSo _freeCustomizationSo;
        [SerializeField]
        private UIBonusRaceForCashSo _bonusRaceForCashSo;
        [SerializeField]
        private UIPagedGrid _grid;

        /// <summary>
        /// Live offers from the last OnShow, in shop order; null until OnShow runs.
        /// </summary>
        private SpecialOffer[] _soList;

        private void OnShow()
        {
            // A null shop list gives an empty array; otherwise only offers whose isLive is true
            // are kept.
            _soList = Shop.specialOffersList == null ? new SpecialOffer[0] : ClrUnityUtils.ToArray(ClrUnityUtils.Where(Shop.specialOffersList, so => so.isLive));

            // DestroyImmediate removes old entries at once rather than at frame end, so they are
            // no longer children when Reposition runs below.
            foreach (UISpecialOffer item in _grid.GetComponentsInChildren<UISpecialOffer>())
                DestroyImmediate(item.gameObject);

            var chooseList = _grid.GetComponent<UIChooseList>();
            var trans = _grid.transform;
            int i = 0;
            foreach (SpecialOffer specialOffer in _soList)
            {
                var preafb = GetSpecialOfferPrefab(specialOffer);
                var item = ComponentUtils.Clone(preafb, trans);
                item.transform.localScale = Vector3.one;
                // Names run Pack000, Pack001 and so on in list order; the three-digit padding
                // keeps text order equal to list order up to 999 items.
                item.name = string.Format("Pack{0:000}", i++);
                item.Init(chooseList, specialOffer);
                item.UpdateItem(this);
            }

            // Layout runs only after every item exists, and the choose list is then set up with
            // the grid's arrangement and page size.
            _grid.Reposition();
            chooseList.Init(_grid.arrangement, _grid.pageRealWidth, _grid.pageRealHeight);
        }

        private void Start()
        {
            AnalyticsHelper.instance.ProcessClickSOButton();
            // An empty offer list or a failed billing inventory query sends the player straight
            // back to the main menu.
            if (_soList.Length == 0 || !Billing.isInventoryQueryOk)
            {
                PressBack();
                return;
            }
        }

        public void PressBack()
        {
            UIController.instance.ShowMainMenuLight();
        }

        /// <summary>
        /// Обработка нажатия на пакет
        /// </summary>
        public void SelectPackage(Package pack)
        {
            // A package not yet bought opens its shop; a bought one becomes the selected package
            // for the ride.
            if (!pack.isBought)
                UIHelper.instance.ShowPackageShop(pack);
            else
            {
                Ride.selectedPackage = pack;
                // DontRequireReceiver means no error is raised when the current frame has no
                // PackageSelected method.
                UI.instance.currentFrame.SendMessage("PackageSelected", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Returns actual UISpecialOffer instance to create based on current offer type.
        /// </summary>
        /// <param name="specialOffer">SpecialOffer that needs to be converted.</param>
        /// <returns>UISpecialOffer prefab.</returns>
        private UISpecialOffer GetSpecialOfferPrefab(SpecialOffer specialOffer)
        {
            // A null offer returns null, while any offer type not listed below throws
            // NotImplementedException rather than returning null.
            UISpecialOffer result = null;
            if (specialOffer != null)
            {
                switch (specialOffer.type)
                {
                    case SoType.Bike:
                        result = _bikeSo;
                        break;
                    case SoType.FreeBike:
                        result = _freeBikeSo;
                        break;
                    case SoType.FreeDuel:
                        result = _freeDuelSo;
                        break;
                    case SoType.Iap:
                        result = _iapSo;
                        break;
                    case SoType.Package:
                        result = _packageSo;
                        break;
                    case SoType.DuelsBonus:
                        result = _duelsBonusSo;
                        break;
                    case SoType.TournamentsBonus:
                        result = _tournamentsBonusSo;
                        break;
                    case SoType.SaleAll:
                        result = _saleAllSo;
                        break;
                    case SoType.DoubleCoins:
                        result = _doubleCoinsSo;
                        break;
                    case SoType.FreeBikeUpgrade:
                        result = _freeBikeUpgradeSo;
                        break;
                    case SoType.FreeCustomization:
                        result = _freeCustomizationSo;
                        break;
                    case SoType.RaceForCashBonus:
                        result = _bonusRaceForCashSo;
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
            return result;
        }
    }
}
