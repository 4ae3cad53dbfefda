/*
 * Builds the special offers screen from the live offers in ShopXmas and lays them out in a paged
 * grid. OnShow sets the title, rebuilds one view per offer, and sets up the grid's chooser. When
 * the starter pack is on and the Christmas event is off, it shows a countdown that leaves the
 * screen when time runs out. Start also leaves when there are no offers or the billing inventory
 * query failed.
 */
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using Vellatix;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
public class UISpecialOffersXmas : MonoBehaviour
{

    [SerializeField]
    UIPagedGrid                         _grid;
    [SerializeField]
    UISpecialOfferXmas                  _specialOfferViewSource;

    [SerializeField]
    GameObject                          _specialOffersStarterPackTimerGameObject;
    [SerializeField]
    UILabel                             _specialOffersStarterPackTimer;
    float _secondsRemain = 0;

    SpecialOffer[]  _soList;
    void OnShow()
    {
        UICurrentFrameLabel.changeTitle(Config.globalSettings.ContainsKey("xmasActive") && Config.globalSettings["xmasActive"] > 0 ? "Happy New Year" : LanguageUtils.Localize("SpecialOffers_title"));
        // A null offer list becomes an empty array, so the later loops and Length checks run with
        // zero items.
        _soList = (ShopXmas.specialOffersList == null ? new SpecialOffer[0] : ShopXmas.specialOffersList.Where((SpecialOffer so) => so.isLive).ToArray());
        foreach(var _go in _grid.GetComponentsInChildren<UISpecialOffer>())
        {
            // DestroyImmediate removes old views now, so Reposition below does not count them
            // again.
            GameObject.DestroyImmediate(_go.gameObject);
        }
        UIChooseList _cl = _grid.GetComponent<UIChooseList>();
        Transform _t = _grid.transform;
        int _i = 0;
        foreach(var _offer in _soList)
        {
            var _view = _specialOfferViewSource.Clone<UISpecialOfferXmas>(_t);
            _view.transform.localScale = Vector3.one;
            // Views are named Pack000, Pack001 and so on, in offer order.
            _view.name = String.Format("Pack{0:000}", _i++);
        }

        _grid.Reposition();
        // The chooser is set up after Reposition and takes the grid's arrangement and page size.
        _cl.Init(_grid.arrangement, _grid.pageRealWidth, _grid.pageRealHeight);

        bool _xmasActive = Config.globalSettings.ContainsKey("xmasActive") && Config.globalSettings["xmasActive"] > 0;
        bool _starterPackActive = Config.globalSettings.ContainsKey("starterPackActive") && Config.globalSettings["starterPackActive"] > 0;
        _specialOffersStarterPackTimerGameObject.SetActive(_starterPackActive && !_xmasActive);

        if (_starterPackActive && !_xmasActive)
        {
            // Every entry in _soList is already live, so this is the first offer, or null on an
            // empty list, which gives zero seconds.
            var _starterPackOffer = _soList.FirstOrDefault(x => x.isLive);
            _secondsRemain = _starterPackOffer != null ? _starterPackOffer.secondsRemain : 0;
            StartCoroutine(UpdateSeconds());
        }
    }

    void Start ()
    {        
        if(_soList.Length == 0 || !Billing.isInventoryQueryOk)
        {
            PressBack();
            return;
        }
    }

    public void PressBack()
    {
        Debug.LogError("PressBack");
        UIController.instance.ShowMainMenuLight();
    }

    public void SelectPackage(Package pack)
    {
        // An offer that has not been bought opens the shop; a bought one is stored and sent to the
        // current frame.
        if (!pack.isBought)
            UIHelper.instance.ShowPackageShop(pack);
        else
        {
            Ride.selectedPackage = pack;
            UI.instance.currentFrame.SendMessage("PackageSelected", SendMessageOptions.DontRequireReceiver);
        }
    }

    IEnumerator UpdateSeconds()
    {
        bool _update = true;
        while (_update)
        {
            // The count drops before the first display, so 3 seconds shows 2, then 1, then leaves;
            // 0 leaves at once.
            _secondsRemain -= 1;

            if (_secondsRemain <= 0)
            {
                _update = false;
                continue;
            }

            _specialOffersStarterPackTimer.text = StringUtils.HoursToStringFull(_secondsRemain);
            yield return new WaitForSeconds(1);
        }

        PressBack();
    }
}
}
