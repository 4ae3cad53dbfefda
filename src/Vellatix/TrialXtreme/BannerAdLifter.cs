/*
 * Moves a UIAnchor by the estimated banner height when BannerAdController reports a loaded banner,
 * and resets the offset when the UI frame changes. Awake computes the shift once from screen
 * height and dpi, and OnEnable and OnDisable pair the event subscriptions. The wasLifted flag
 * makes a reset happen only after a lift.
 */
namespace Vellatix.TrialXtreme
{
    using Vellatix.Gui;
    using UnityEngine;

    public class BannerAdLifter : MonoBehaviour
    {
        #region Fields

        private UIAnchor anchor;

        private bool wasLifted = false;

        private float delta;

        #endregion

        #region Monobehaviour

        void Awake()
        {
            this.anchor = this.GetComponent<UIAnchor>();
            // Integer arithmetic, then stored as float: at 160 dpi on a 1080-pixel screen the
            // banner is 105, so 900*105/1080 gives 87.
            this.delta = 900 * CalculateBannerHeight() / Screen.height;
        }

        void OnEnable()
        {
            BannerAdController.OnBannerShow += BannerShow;
            UI.currentFrameChanged += OnFrameChanged;
        }

        void OnDisable()
        {
            BannerAdController.OnBannerShow -= BannerShow;
            UI.currentFrameChanged -= OnFrameChanged;
        }

        #endregion Monobehaviour

        #region Private

        private void BannerShow()
        {
            if (BannerAdController.bannerView != null) {
                this.wasLifted = true;
                // Passed negative; ChangeOffset sets the offset outright rather than adding, so
                // repeated shows do not stack.
                this.ChangeOffset(-delta);
            }
        }

        private void BannerHide()
        {
            if (this.wasLifted) {
                this.wasLifted = false;
                this.ChangeOffset(delta);
            }
        }

        private void OnFrameChanged(UIFrameInfo info)
        {
            // Any frame change undoes the lift, whether or not the banner is still shown.
            this.BannerHide();
        }

        private void ChangeOffset(float delta)
        {
            if (this.anchor != null) {
                // The sign picks the case: negative sets the offset, anything else resets it to
                // zero.
                if (delta < 0) {
                    this.anchor.pixelOffset = new Vector2(0, delta);
                } else {
                    this.anchor.pixelOffset = Vector2.zero;
                }

                this.anchor.enabled = true;
            }
        }

        private static int CalculateBannerHeight()
        {
            int baseHeight = 1;

            // Example: at 320 dpi the factor is 2, so an 800-pixel screen passes this check and
            // gets 47*2 = 94. If Screen.dpi is 0 every factor is 0 and the result is 0.
            if (Screen.height <= 400 * Mathf.RoundToInt(Screen.dpi / 160)) {
                return 47 * Mathf.RoundToInt(Screen.dpi * baseHeight / 160);
            }

            if (Screen.height <= 720 * Mathf.RoundToInt(Screen.dpi / 160)) {
                return 65 * Mathf.RoundToInt(Screen.dpi * baseHeight / 160);
            }

            return 105 * Mathf.RoundToInt(Screen.dpi * baseHeight / 160);
        }

        #endregion //Private
    }
}
