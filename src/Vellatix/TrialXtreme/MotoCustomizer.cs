/*
 * Garage view that shows one moto from the catalogue, sorted by coin price, together with the
 * player's rider. It edits a working copy of that moto's saved descriptor. When a user logs in, or
 * in Start if one already has, it loads the moto set in Config and respawns the rider. The
 * descriptor is cloned on load so HasChanges has a baseline to compare against. Part changes
 * update the descriptor first and then the skin. The static instance holds whichever instance
 * awoke last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Vellatix.TrialXtreme
{
	public class MotoCustomizer : MonoBehaviour
	{
        public static MotoCustomizer instance;
        [SerializeField] private Transform _characterPosition;
        [SerializeField] private Transform _characterPositionSecond;
        [SerializeField] private Transform _motoPosition;
        [SerializeField] private Transform _motoboardPosition;

        private MotoInfo _info;
        private MotoInfo.Descriptor _original;
        private MotoInfo.Descriptor _descriptor;
        private MotoSkin _skin;
        private CharacterSkin _characterSkin;
        private CharacterSkin _characterSkinSecond;
        private List<MotoInfo> _motos;
        private int _index;
        public CharacterSkin CharacterSkin { get { return _characterSkin; } }
        private void OnEnable()
        {
            GameServer.userLogged += OnUserLogged;
        }

        private void OnDisable()
        {
            GameServer.userLogged -= OnUserLogged;
        }

        private void Awake()
        {
            instance = this;
        }

		private void Start ()
		{
			// This list must exist before Reset or SelectBike run, since both index into it.
			_motos = ArrayUtils.SortToList(Assets.GetItems<MotoInfo>(), m => m.priceCoins);
			if(GameServer.loggedIn)
			{
				OnUserLogged();
			}
		}

		private void OnUserLogged()
		{
			Reset();
			ResetRider();
		}

		public MotoInfo moto { get { return _info; } }

		public void Reset()
		{
			// Config.moto must be in the sorted list. Otherwise IndexOf gives -1 and the lookup in
			// updateMoto throws.
			_index = _motos.IndexOf(Config.moto);
			updateMoto();
		}

		public void SelectBike(MotoInfo motoInfo)
		{
			_index = _motos.IndexOf(motoInfo);
			updateMoto();
		}

		public int partsPrice
		{
			get
			{
				return _descriptor.CalculateParts();
			}
		}

		public int partsPriceFame
        {
            get { return _descriptor.CalculatePartsFame(); }
        }

		public int bikePrice { get { return _descriptor.GetBikePrice(); } }

		public IEnumerable<MotoPartInfo> newParts { get { return _descriptor.GetNewParts(); } }

		public string title { get { return _info.GetString("title"); } }

		public MotoInfo.Descriptor descriptor { get { return _descriptor; } }

		public bool HasChanges()
		{
			return !_original.Equals(_descriptor);
		}

        public IEnumerable<MotoPartInfo> GetParts(MotoPartType type)
        {
            return ArrayUtils.SortToList(_info.parts.Where(p=>p.type==type), p => p.priceCoins);
        }

        public void AddPart(MotoPartInfo part, bool needAnimation = true)
        {
            _descriptor.SetActivePart(part);
            _skin.SetParts(_descriptor.activeParts, part, needAnimation);
        }
        

        public IEnumerable <MotoPartInfo> activeParts { get { return _descriptor.activeParts; } }

        public MotoSkin skin
        {
            get { return _skin; }
        }

		public Asset[] unboughtAssets
		{
			get
			{
				// Unbought active parts come first, then the moto itself if it is not bought.
				List<Asset> assets = new List<Asset>();
				foreach(var part in activeParts.Where(p => !p.isBought))
				{
					assets.Add(part);
				}
				if(!moto.isBought)
				{
					assets.Add(moto);
				}
				return assets.ToArray();
			}
		}

		public bool CanApply()
		{
			int parts = _descriptor.CalculateParts();
			// The check is strictly less than, so parts costing 500 cannot be applied with exactly
			// 500 coins.
			return parts<Config.coins;
		}

		private void updateMoto()
		{
			// Destroys the previous model before spawning the next one.
			if(_skin)
			{
				Destroy(_skin.gameObject);
			}
			_info = _motos[_index];
			_descriptor = Config.GetMotoDescriptor(_info);
			_original = _descriptor.Clone();
			_skin = _descriptor.CreateMoto().GetComponent<MotoSkin>();
            // Motos whose asset name starts with Motoboard go to their own anchor, and every other
            // moto uses the bike anchor.
            if (_info.name.StartsWith("Motoboard"))
            {
                _skin.transform.PutTo(_motoboardPosition).ResetPR();
            }
            else
            {
                _skin.transform.PutTo(_motoPosition).ResetPR();
            }

            // Locks Z movement on the body's rigidbody and X rotation on each wheel's rigidbody.
            _skin.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionZ;
            _skin.GetComponentsInChildren<MotoWheel>().ForEach(wheel => wheel.GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezeRotationX);
            

        }

        public CharacterSkin ResetRider()
        {
            if (_characterSkin)
            {
                Destroy(_characterSkin.gameObject);
            }
            var character = Config.currentCharacterDescriptor;
            _characterSkin = character.CreateCharacter();
            _characterSkin.transform.PutTo(_characterPosition).ResetPR();
            return _characterSkin;       
        }

        public CharacterSkin GenerateSecondRider()
        {
            if (_characterSkinSecond)
            {
                Destroy(_characterSkinSecond.gameObject);
            }
            // Picks the first character asset whose info differs from the current character's.
            CharacterInfo def = Assets.GetItems<CharacterInfo>().FirstOrDefault(character => character != Config.currentCharacterDescriptor.info);
            CharacterInfo.Descriptor characterDescriptor = Config.GetCharacterDescriptor(def);
            _characterSkinSecond = characterDescriptor.CreateCharacter();
            _characterSkinSecond.transform.PutTo(_characterPositionSecond).ResetPR();
            return _characterSkinSecond;
        }
    }
}
