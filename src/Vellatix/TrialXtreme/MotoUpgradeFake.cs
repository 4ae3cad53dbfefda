/*
 * Display-only moto that shows a catalogue bike under this object's transform. It loads on login
 * the same way MotoCustomizer does, but builds a fresh descriptor from the MotoInfo instead of the
 * player's saved one. Parts are swapped without animation, and ResetParts rebuilds the descriptor
 * from the MotoInfo. The rigidbody has all three position axes frozen.
 */
using System.Collections.Generic;
using  Vellatix;
using Vellatix.TrialXtreme;
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace Vellatix.TrialXtreme
{
    public class MotoUpgradeFake : MonoBehaviour
    {
        public static MotoUpgradeFake instance;

        private MotoInfo _info;
        private MotoInfo.Descriptor _original;
        private MotoInfo.Descriptor _descriptor;
        private MotoSkin _skin;
        private List<MotoInfo> _motos;
        private int _index;

        private void Awake()
        {
            instance = this;
       }
        
        private void OnEnable()
        {
            GameServer.userLogged += OnUserLogged;
        }

        private void OnDisable()
        {
            GameServer.userLogged -= OnUserLogged;
        }

        private void Start()
        {
            _motos = ArrayUtils.SortToList(Assets.GetItems<MotoInfo>(), m => m.priceCoins);
            if (GameServer.loggedIn)
            {
                OnUserLogged();
            }
        }

        private void OnUserLogged()
        {
            Reset();
        }

        public MotoInfo moto { get { return _info; } }

        public void Reset()
        {
            // Config.moto must be in the price-sorted list, otherwise IndexOf gives -1.
            _index = _motos.IndexOf(Config.moto);
            updateMoto();
        }

        public void SelectBike(MotoInfo motoInfo)
        {
            _index = _motos.IndexOf(motoInfo);
            updateMoto();
        }

        public void AddPart(MotoPartInfo part)
        {
            _descriptor.SetActivePart(part);
            _skin.SetParts(_descriptor.activeParts, part, false);
        }
        
        public MotoSkin skin
        {
            get { return _skin; }
        }


        public void ResetParts()
        {
            // Replaces the descriptor with a fresh one for the current bike. Its parts are then
            // reapplied with no highlighted part and with animation on.
            _descriptor = new MotoInfo.Descriptor(_motos[_index]);
            _skin.SetParts(_descriptor.activeParts, null, true);

        }
        
        private void updateMoto()
        {
            if (_skin)
            {
                Destroy(_skin.gameObject);
            }
            _info = _motos[_index];
            _descriptor = new MotoInfo.Descriptor(_info);
            _original = _descriptor.Clone();
            _skin = _descriptor.CreateMoto().GetComponent<MotoSkin>();
            // Parents the model under this object and resets it with ResetPRS.
            _skin.transform.PutTo(transform).ResetPRS();

            _skin.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionZ;
            _skin.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionY;
            _skin.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionX;
        }

    }
}
