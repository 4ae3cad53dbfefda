/*
 * Shows the result screen of a knockout round. OnShow stops EveryplayController, restores normal
 * time scale, reads the current Knockout from the concrete ride's context and sets the title from
 * its state. It then subscribes to the KnockoutRide result with two callbacks: one passes a
 * Knockout to AnimateResult, the other shows a localized message and, once that message is closed,
 * sets the state label to the lose text. Both win and lose play _winAnimation and a clip from
 * their sound array, and a win also starts the particle emitters and tweeners from a coroutine.
 * Next and Back both return to the knockouts frame on _Main after UIHelper's between-levels check.
 */
using Vellatix;
using Vellatix.Gui;
using System.Collections;
using UnityEngine;


namespace Vellatix.TrialXtreme.Gui
{
    public class UIKnockoutFastFinish : MonoBehaviour
    {
        [SerializeField] private Color _winColor = new Color32(16, 152, 41, 255);
        [SerializeField] private Color _looseColor = new Color32(194, 10, 0, 255);
        [SerializeField] AudioClip[] _goods;
        [SerializeField] AudioClip[] _bads;

        [SerializeField] UILabel _moneyLabel;
        [SerializeField] UILabel _ratingLabel;
        [SerializeField] UILabel _ratingChangeLabel;
        [SerializeField] UILabel _positionLabel;
        [SerializeField] GameObject _positionGameObject;

        [SerializeField] Vellatix.Gui.UIFrameInfo _knockouts;



        [SerializeField] UIPlayerAvatar _playerAvatar;
        [SerializeField] UIPlayerAvatar _opponentAvatar;
        [SerializeField] UILabel _stateLabel;
        
        [SerializeField] Animation _winAnimation;
        [SerializeField] System.Collections.Generic.List<ParticleSystem> _winEffects;
        [SerializeField] System.Collections.Generic.List<ParticleEmitter> _winEffectsEmminters;
        [SerializeField] System.Collections.Generic.List<UITweener> _winEffectsTweeners;

        [SerializeField] GameObject _nextButton;

        /// <summary>
        /// Set in OnShow and read by UpdateTitle, so OnShow must assign it before the title is
        /// built.
        /// </summary>
        private Knockout _knockout;


        public void OnShow()
        {
            EveryplayController.Stop();
            // The pause screen sets Time.timeScale to 0, and WaitForSeconds in PlayWinAnimation
            // runs on scaled time, so resetting it here keeps that coroutine from stalling.
            Time.timeScale = 1;
            _knockout = Ride.concreteRide.context as Knockout;
            Init();
            UpdateTitle();



		    // The first callback takes the result Knockout; the second shows the message keyed
		    // knockoutExpiredMessage.
		    KnockoutRide ride = Ride.concreteRide as KnockoutRide;
		    ride.SubscribeResult(AnimateResult, () =>
		    {
		        UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("knockoutExpiredMessage"), () =>
		        {
		            // The message callback can run after this component is destroyed or disabled.
		            // Unity's overloaded == makes this == null true for a destroyed object, so the
		            // label is only touched while the screen is alive and enabled.
		            if (this == null || enabled == false) return;
		            _stateLabel.text = LanguageUtils.Localize("ULose");
		        });
		    });
        }

        private void Init()
        {

        }

        private void AnimateResult(Knockout knockout)
        {
            // Guards against a result delivered after the screen was destroyed or disabled, before
            // any coroutine is started on it.
            if (this.gameObject == null || enabled == false) return;
			StartCoroutine(C_AnimateResult(knockout));
        }

        private IEnumerator C_AnimateResult(Knockout knockout)
        {
            yield return null;
        }

        private void UpdateTitle()
        {
            // White is the default and only the finished branches override it, so a color from an
            // earlier showing does not carry over.
            _stateLabel.color = Color.white;
            // Any state other than Finished shows only the round_completed text, with no sound or
            // animation.
            if (_knockout.state != KnockoutState.Finished)
            {
                _stateLabel.text = LanguageUtils.Localize("round_completed");
            }
            else if (_knockout.mine == false)
            {
                _stateLabel.text = LanguageUtils.Localize("ULose");
                _stateLabel.color = _looseColor;
                // _winAnimation plays on both outcomes; only the win branch adds the particle and
                // tweener effects.
                _winAnimation.Play();
                Sfx.PlayClipAtPoint(_bads, Camera.main.transform.position);
            }
            else
            {
                _stateLabel.text = LanguageUtils.Localize("UWin");
                _stateLabel.color = _winColor;
                _winAnimation.Play();
                StartCoroutine(PlayWinAnimation());
                Sfx.PlayClipAtPoint(_goods, Camera.main.transform.position);
            }
        }

        private IEnumerator PlayWinAnimation()
        {
            // WaitForSeconds(0) still suspends the coroutine, so the effects start in a later
            // frame than the title and animation.
            yield return new WaitForSeconds(0.0f);
            PlayEffects(true);
        }

        /// <summary>
        /// With play true, each legacy emitter emits and each tweener plays forward. With play
        /// false, the ParticleSystem list is stopped and cleared, emitter particles are cleared and
        /// tweeners are rewound. The ParticleSystem list is used only in the stop branch.
        /// </summary>
        private void PlayEffects(bool play)
        {
            if (play)
            {
                _winEffectsEmminters.ForEach((effect) =>
                {
                    effect.Emit();
                });
                _winEffectsTweeners.ForEach((tweener) =>
                {
                    tweener.Play(true);
                });
            }
            else
            {
                _winEffects.ForEach((effect) =>
                {
                    effect.Stop();
                    effect.Clear();
                });
                _winEffectsEmminters.ForEach((effect) =>
                {
                    effect.ClearParticles();
                });
                _winEffectsTweeners.ForEach((tweener) =>
                {
                    tweener.ResetToBeginning();
                });
            }
        }


        public void PressNext()
        {
            PressBack();
        }

        public void PressBack()
        {
            // The frame switch is passed as a callback, so it happens only when the between-levels
            // check invokes it.
            UIHelper.instance.CheckBetweenLevelsStuff(() => _knockouts.ShowOnScene("_Main"));
        }
    }
}
