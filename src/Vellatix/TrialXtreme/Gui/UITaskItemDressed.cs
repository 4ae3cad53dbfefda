/*
 * Shows a task card whose condition is a particular rider or bike part, and lets the player buy or
 * apply that part from the card. Init and UpdateItem cast the list item to TaskFinishWithItem and
 * route it to the rider or bike view. That view sets the icon, hides the item view once the task
 * is complete, and shows a buy, apply or dressed state. C_BuyItem hands off to BuyRiderItem or
 * BuyMotoItem, which either open a selection or customization frame, or send the changed
 * customization to GameServer inside a fade and refresh the skin and card when the server answers.
 */
using System.Linq;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    [UIListItemType(typeof (Task))]
    public class UITaskItemDressed : UITask
    {
        [SerializeField] private UITexture _itemTexture;
        [SerializeField] private GameObject _buyButton;
        [SerializeField] private GameObject _dressedView;
        [SerializeField] private UILabel _buyLabel;
        [SerializeField] private GameObject _itemView;
        [SerializeField] private UIFrameInfo _customization;
        [SerializeField] private UIFrameInfo _characterSelect;
        [SerializeField] private UIFrameInfo _motoSelect;
        [SerializeField] private UIFrameInfo _motoUpgrade;

        /// <summary>
        /// Filled in Awake; _skin and _riderDescriptor are replaced after server updates, so later
        /// character comparisons use the rebuilt rider.
        /// </summary>
        private CharacterSkin _skin;
        private CharacterInfo.Descriptor _riderDescriptor;
        private TaskFinishWithItem _task;
        private CharacterPartInfo _riderTaskCondition;
        private MotoPartInfo _bikeTaskCondition;
        private MotoCustomizer _custom;
        private MotoUpgradeFake _motoUpgradeFake;

        private void Awake()
        {
            _custom = MotoCustomizer.instance;
            _motoUpgradeFake = MotoUpgradeFake.instance;
            _skin = Find.First<MotoCustomizer>().CharacterSkin;
            _riderDescriptor = Config.currentCharacterDescriptor;

            // Unity null test on the optional coinsAnimation: it starts hidden, and its
            // TurnClockwise2 clip is set to play at twice normal speed.
            if (coinsAnimation)
            {
                coinsAnimation.gameObject.SetActive(false);
                coinsAnimation["TurnClockwise2"].speed = 2;
            }
        }

        public override void UpdateItem()
        {
            base.UpdateItem();
            UpdateItemView();
        }

        public override void Init()
        {
            base.Init();
            UpdateItemView();
        }

        private void UpdateItemView()
        {
            // Expects every item on this card to be a TaskFinishWithItem; any part that is not a
            // CharacterPartInfo is treated as a MotoPartInfo.
            _task = (TaskFinishWithItem) item;

            if (_task.item is CharacterPartInfo)
            {
                _riderTaskCondition = (CharacterPartInfo) _task.item;
                _bikeTaskCondition = null;
                UpdateRiderItemView();
            }
            else
            {
                _bikeTaskCondition = (MotoPartInfo) _task.item;
                _riderTaskCondition = null;
                UpdateBikeItemView();
            }
        }

        private void UpdateRiderItemView()
        {
            UIUtils.SetTexture(_itemTexture, AssetUtils.GetIcon(_riderTaskCondition));
            var itemsIsDressed = false;

            // The part counts as dressed when any active part of the cached rider descriptor
            // equals it.
            foreach (var part in _riderDescriptor.activeParts)
            {
                if (part == _riderTaskCondition)
                {
                    itemsIsDressed = true;
                }
            }

            _itemView.SetActive(!_task.isCompleted);
            _buyLabel.text = _riderTaskCondition.isBought
                ? LanguageUtils.Localize("CharacterCustomization_apply")
                : LanguageUtils.Localize("buy");

            // Three cases: bought and dressed hides the button and shows the dressed view; bought
            // but not worn shows the button as "apply"; not bought shows it as "buy".
            _buyButton.SetActive(!itemsIsDressed || !_riderTaskCondition.isBought);
            _dressedView.SetActive(itemsIsDressed);
        }

        private void UpdateBikeItemView()
        {
            UIUtils.SetTexture(_itemTexture, AssetUtils.GetIcon(_bikeTaskCondition));
            var itemsIsDressed = false;

            // Unlike the rider view, the bike view reads the current bike descriptor from Config
            // each time rather than a cached field.
            foreach (var part in Config.currentMotoDescriptor.activeParts)
            {
                if (part == _bikeTaskCondition)
                {
                    itemsIsDressed = true;
                }
            }

            _itemView.SetActive(!_task.isCompleted);
            _buyLabel.text = _bikeTaskCondition.isBought
                ? LanguageUtils.Localize("CharacterCustomization_apply")
                : LanguageUtils.Localize("buy");

            _buyButton.SetActive(!itemsIsDressed || !_bikeTaskCondition.isBought);
            _dressedView.SetActive(itemsIsDressed);
        }

        /// <summary>
        /// The check relies on the rider field being set. UpdateItemView sets one field and
        /// clears the other, so a reused card follows its current task.
        /// </summary>
        private void C_BuyItem()
        {
            if (_riderTaskCondition)
            {
                BuyRiderItem();
            }
            else
            {
                BuyMotoItem();
            }
        }

        /// <summary>
        /// There are three paths. A locked character opens character selection. An unbought part
        /// opens the customization frame, after switching rider through the server when the part
        /// belongs to a different character. A bought part is set active and sent to the server,
        /// and the card is then refreshed.
        /// </summary>
        private void BuyRiderItem()
        {
            if (!_riderTaskCondition.character.isUnlocked)
            {
                _characterSelect.Show();
                return;
            }

            if (!_riderTaskCondition.isBought) // show info for buy
            {
                // When the part belongs to a character other than the one on the skin, the server
                // is first told to switch to that character with its stored descriptor, and the
                // skin is rebuilt before the frame opens.
                if (_skin.characterInfo != _riderTaskCondition.character) // no dressing
                {
                    UI.instance.ExecuteInFade(() =>
                    {
                        var response = new ServerResponse {done = false};
                        GameServer.UpdateCustomization(_riderTaskCondition.character,
                            Config.GetCharacterDescriptor(_riderTaskCondition.character), done =>
                            {
                                _skin = MotoCustomizer.instance.ResetRider();
                                _riderDescriptor = Config.GetCharacterDescriptor(_riderTaskCondition.character);
                                _skin.SetParts(Config.currentCharacterDescriptor.activeParts);
                                _customization.Show(_riderTaskCondition);
                                // Setting done only after the frame is shown keeps the fade up
                                // until the rider switch is complete.
                                response.done = true;
                            });

                        return response;
                    });
                }
                else // dressed
                {
                    _customization.Show(_riderTaskCondition);
                }
            }
            else // show info for change
            {
                if (_skin.characterInfo != _riderTaskCondition.character) // no dressing
                {
                    // For another character, that character's stored descriptor is edited instead
                    // of the one cached in Awake.
                    _riderDescriptor = Config.GetCharacterDescriptor(_riderTaskCondition.character);
                }

                // The part is made active before the request, so the descriptor sent to the server
                // already carries it.
                _riderDescriptor.SetActivePart(_riderTaskCondition);

                UI.instance.ExecuteInFade(() =>
                {
                    var response = new ServerResponse {done = false};
                    GameServer.UpdateCustomization(_riderTaskCondition.character, _riderDescriptor, done =>
                    {
                        _skin = MotoCustomizer.instance.ResetRider();
                        _skin.SetParts(Config.currentCharacterDescriptor.activeParts);
                        // Refreshing after the server answers moves the card to its dressed state
                        // using the reset skin.
                        UpdateRiderItemView();
                        response.done = true;
                    });

                    return response;
                });
            }
        }

        /// <summary>
        /// Works like the rider flow: a bike not yet bought is stored as the test-drive bike and
        /// opens bike selection, an unbought part opens the upgrade frame (switching bike first
        /// when needed), and a bought part is applied through the server.
        /// </summary>
        private void BuyMotoItem()
        {
            if (!_bikeTaskCondition.moto.isBought)
            {
                Config.testDriveMoto = _bikeTaskCondition.moto;
                _motoSelect.Show();
                return;
            }

            if (!_bikeTaskCondition.isBought) // show info for buy
            {
                if (_custom.moto != _bikeTaskCondition.moto) // no dressing
                {
                    UI.instance.ExecuteInFade(() =>
                    {
                        var response = new ServerResponse {done = false};
                        GameServer.UpdateCustomization(_bikeTaskCondition.moto,
                            Config.GetMotoDescriptor(_bikeTaskCondition.moto), done =>
                            {
                                // Both the customizer and the upgrade preview are reset after the
                                // server answers, so they rebuild from the updated bike before the
                                // frame opens.
                                _custom.Reset();
                                _motoUpgradeFake.Reset();
                                _motoUpgrade.Show(_bikeTaskCondition);
                                response.done = true;
                            });

                        return response;
                    });
                }
                else // dressed
                {
                    _motoUpgrade.Show(_bikeTaskCondition);
                }
            }
            else // show info for change
            {
                // Starts from the current bike's descriptor and switches to the part's own bike's
                // stored descriptor when the customizer shows a different bike.
                var descriptor = Config.currentMotoDescriptor;
                if (_custom.moto != _bikeTaskCondition.moto)
                {
                    descriptor = Config.GetMotoDescriptor(_bikeTaskCondition.moto);
                }

                descriptor.SetActivePart(_bikeTaskCondition);

                UI.instance.ExecuteInFade(() =>
                {
                    var response = new ServerResponse {done = false};
                    GameServer.UpdateCustomization(_bikeTaskCondition.moto, descriptor, done =>
                    {
                        _custom.Reset();
                        _motoUpgradeFake.Reset();
                        UpdateBikeItemView();
                        response.done = true;
                    });

                    return response;
                });
            }
        }
    }
}
