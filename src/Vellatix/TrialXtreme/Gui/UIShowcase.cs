/*
 * Displays another player's showcase: name, flag, avatar, rating, cups, league, and their 3D rider
 * and bike. OnShowArgs hides the local player's bike renderers and character, fills the widgets
 * from a ShowcaseInfo and starts CreateRiders, which builds the models at the anchors a frame
 * later. OnHide restores the local models. The info is kept in a static field so OnShow can redraw
 * the last showcase when the screen reappears.
 */
using System.Collections;
using System.Collections.Generic;
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIShowcase : MonoBehaviour
    {
        [SerializeField]
        private UIPlayerAvatar _opponentAvatar;
        [SerializeField]
        private Transform _opponentPosition;
        [SerializeField]
        private Transform _opponentMotoPosition;
        [SerializeField]
        private UILabel _rating;
        [SerializeField]
        private UILabel _levelCups;
        [SerializeField]
        private UILabel _position;
        [SerializeField]
        private GameObject _screenshotButton;
        [SerializeField]
        private UIFrameInfo _mainMenu;
        [SerializeField]
        private List<GameObject> _buttons;
        [SerializeField]
        private UILeagueIcon _leagueIcon;
        /// <summary>
        /// Static, so it survives this component and feeds OnShow.
        /// </summary>
        private static ShowcaseInfo _lastShowcase;

        void OnShowArgs(object playerViewInfo)
        {
            // Only the bike's renderers are turned off, leaving its objects active, while the
            // character is deactivated whole.
            if (MotoCustomizer.instance && MotoCustomizer.instance.skin)
            {
                MotoCustomizer.instance.skin.GetComponentsInChildren<Renderer>().ForEach(rend => rend.enabled = false);
            }

            if (MotoCustomizer.instance && MotoCustomizer.instance.CharacterSkin)
            {
                MotoCustomizer.instance.CharacterSkin.gameObject.SetActive(false);
            }

            // The cast throws if the argument is not a ShowcaseInfo.
            ShowcaseInfo showcaseInfo = _lastShowcase = (ShowcaseInfo) playerViewInfo;

            Texture2D flag = CountryDetection.instance.LoadFlag(showcaseInfo.country);
            _opponentAvatar.Init(showcaseInfo.playerName, flag, showcaseInfo.league, null);

            // load avatars
            if (SocialManager.instance)
            {
                // The avatar arrives later; the callback does nothing if this screen has been
                // destroyed by then.
                SocialManager.GetAvatar(showcaseInfo.playerIds, avatar =>
                {
                    if (!this)
                    {
                        return;
                    }
                    _opponentAvatar.UpdateAvatar(avatar);
                });
            }

            _rating.text = showcaseInfo.rating.FormatPrice();
            _levelCups.text = showcaseInfo.levelCups.FormatPrice();
            // position is zero-based, so a stored 0 is shown as 1.
            _position.text = (showcaseInfo.position + 1).FormatPrice();
            _leagueIcon.Init(showcaseInfo.league, showcaseInfo.division, showcaseInfo.rating, showcaseInfo.levelCups);
            // Passing true includes inactive views, so views hidden for a previous player are
            // checked again. Each view's GameObject name serves as the cup category.
            foreach (UICupView cupView in GetComponentsInChildren<UICupView>(true))
            {
                CupInfo cup = CupInfo.GetMaxCupForCategory(showcaseInfo.profile, cupView.name);
                if (cup != null)
                {
                    cupView.gameObject.SetActive(true);
                    // League cups also pass their league to the view.
                    if (cup is CupLeagueInfo)
                    {
                        cupView.Init(cup.GetPlace(showcaseInfo.profile), (cup as CupLeagueInfo).league);
                    }
                    else
                    {
                        cupView.Init(cup.GetPlace(showcaseInfo.profile));
                    }
                }
                else
                {
                    // Categories with no cup are hidden; they are shown again for a player who
                    // has one.
                    cupView.gameObject.SetActive(false);
                }
            }

            StartCoroutine(CreateRiders(showcaseInfo));
        }

        void OnShow()
        {
            if (_lastShowcase != null)
            {
                OnShowArgs(_lastShowcase);
            }
            else
            {
                Debug.LogError("Error. Showcase opened without showcase info.");
            }
        }

        /// <summary>
        /// Reverses the hiding in OnShowArgs, reactivating the local character and re-enabling the
        /// bike's renderers.
        /// </summary>
        void OnHide()
        {
            if (MotoCustomizer.instance && MotoCustomizer.instance.CharacterSkin)
            {
                MotoCustomizer.instance.CharacterSkin.gameObject.SetActive(true);
            }

            if (MotoCustomizer.instance && MotoCustomizer.instance.skin)
            {
                MotoCustomizer.instance.skin.GetComponentsInChildren<Renderer>().ForEach(rend => rend.enabled = true);
            }
        }

        private IEnumerator CreateRiders(ShowcaseInfo showcaseInfo)
        {
            // Models are built after the current frame finishes rendering rather than during
            // OnShowArgs.
            yield return new WaitForEndOfFrame();

            if (showcaseInfo.character != null)
            {
                CharacterSkin opponentSkin = CreateSkin(showcaseInfo.character, _opponentPosition);
                CharacterAnimator opponentAnimator = opponentSkin.GetComponent<CharacterAnimator>();
                if (opponentAnimator)
                {
                    opponentAnimator.PlayAnimation(0f, "idle04");
                }
            }

            if (showcaseInfo.moto != null)
            {
                CreateMoto(showcaseInfo.moto, _opponentMotoPosition);
            }
        }

        private void CreateMoto(MotoInfo.Descriptor descroptor, Transform position)
        {
            // Clearing the anchor first keeps repeated shows from stacking models.
            TransformUtils.DestroyChildren(position, true);
            Moto moto = descroptor.CreateMoto();
            // Every rigidbody on the bike is frozen so physics cannot move the displayed model.
            moto.GetComponentsInChildren<Rigidbody>().ForEach(r => r.constraints = RigidbodyConstraints.FreezeAll);
            moto.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            moto.transform.PutTo(position).ResetPRS();
        }

        /// <summary>
        /// Clears the anchor like CreateMoto, then places the new character there and returns it
        /// for animation setup.
        /// </summary>
        private CharacterSkin CreateSkin(CharacterInfo.Descriptor descriptor, Transform position)
        {
            TransformUtils.DestroyChildren(position, true);
            CharacterSkin skin = descriptor.CreateCharacter();
            skin.transform.PutTo(position).ResetPRS();
            return skin;
        }

        void G_TakePhoto()
        {
            // Buttons are hidden before the screenshot and are not turned back on here.
            _buttons.ForEach(button => button.SetActive(false));
            // The saved file path is handed on to the screenshot frame.
            UIHelper.instance.TakeScreenshot(screenshotFilePath => UIHelper.instance.ShowScreenshotFrame(screenshotFilePath));
        }
    }
}
