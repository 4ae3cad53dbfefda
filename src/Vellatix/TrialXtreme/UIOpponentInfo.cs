/*
 * Pre-race screen that shows the player and the ghost opponent side by side, then counts down and
 * starts the ride. Awake removes layer 30 from the culling mask of directional lights not on that
 * layer, and the riders and motos built here are put on layer 30, so those lights do not light
 * them. OnShow fills both avatars, requests their pictures, and starts two coroutines together:
 * one builds both characters and motos, the other counts 3, 2, 1, then shows the ride frame and
 * sends AllowInput. G_Skip starts the ride at once.
 */
using System.Collections;
using Vellatix;
using Vellatix.Social;
using UnityEngine;


namespace Vellatix.TrialXtreme
{
    public class UIOpponentInfo : MonoBehaviour
    {
        [SerializeField] Vellatix.TrialXtreme.Gui.UIPlayerAvatar _playerAvatar;
        [SerializeField] Transform _playerPosition;
        [SerializeField] Transform _playerMotoPosition;
        [SerializeField] Transform _playerMotoboardPosition;
        [SerializeField] Vellatix.TrialXtreme.Gui.UIPlayerAvatar _opponentAvatar;
        [SerializeField] Transform _opponentPosition;
        [SerializeField] Transform _opponentMotoPosition;
        [SerializeField] Transform _opponentMotoboardPosition;

        [SerializeField] Vellatix.Gui.UIFrameInfo _rideFrame;

        [SerializeField] UILabel _countdownLabel;

        [SerializeField] AudioClip _countdownClip;
        [SerializeField] AudioClip _countdownClip0;


        [SerializeField] MotoInfo _motoboard;

        void Awake()
        {
            foreach (var light in GameObject.FindObjectsOfType<Light>())
            {
                if (light.type == LightType.Directional && light.gameObject.layer != 30)
                {
                    // Clears only bit 30 and leaves the other layers as they were; a mask of -1
                    // (all layers) becomes every layer except 30.
                    light.cullingMask &= ~(1<<30);
                }
            }
        }

        void OnShow()
        {
            var ghost = Ride.concreteRide.ghost;
            var playerFlag = CountryDetection.instance.LoadFlag(CountryDetection.instance.countryCode);
            var opponentFlag = CountryDetection.instance.LoadFlag(ghost.country);
            _playerAvatar.Init(GameServer.userName, playerFlag, Config.leagueIndex, null);
            _opponentAvatar.Init(ghost.playerName, opponentFlag, ghost.league, null);

            // Pictures are requested only when a SocialManager instance exists; otherwise the
            // avatars keep what Init gave them.
            if (SocialManager.instance)
            {
                SocialManager.GetAvatar((avatar) =>
                {
                    // The picture can arrive after this object is destroyed, so the Unity null
                    // check returns early then.
                    if (this == null) return;
                    _playerAvatar.UpdateAvatar(avatar);
                });
                SocialManager.GetAvatar(ghost.playerIds, (avatar) =>
                {
                    if (this == null) return;
                    _opponentAvatar.UpdateAvatar(avatar);
                });
            }

            StartCoroutine(CreateRiders(ghost));
            StartCoroutine(C_Countdown());
        }

        IEnumerator CreateRiders(IGhost ghost)
        {
            yield return new WaitForEndOfFrame();

            // forceCharacter and forceMoto, when not null, override the player's configured
            // character and moto through ??.
            var playerSkin = CreateSkin(Ride.concreteRide.forceCharacter ?? Config.currentCharacterDescriptor, _playerPosition);
            var opponentSkin = CreateSkin(ghost.character, _opponentPosition);

            var playerAnimator = playerSkin.GetComponent<CharacterAnimator>();
            if (playerAnimator)
            {
                playerAnimator.PlayAnimation(0.0f, "idle03");
            }

            var opponentAnimator = opponentSkin.GetComponent<CharacterAnimator>();
            if (opponentAnimator)
            {
                opponentAnimator.PlayAnimation(0.0f, "idle04");
            }

            var playerMotoDescriptor = Ride.concreteRide.forceMoto ?? Config.currentMotoDescriptor;
            // A moto whose info is the _motoboard asset goes to the motoboard slot, and any other
            // goes to the regular moto slot; the ghost's moto is placed the same way.
            CreateMoto(playerMotoDescriptor, playerMotoDescriptor.info == _motoboard ? _playerMotoboardPosition : _playerMotoPosition);
            CreateMoto(ghost.moto, ghost.moto.info == _motoboard ? _opponentMotoboardPosition : _opponentMotoPosition);
        }

        void CreateMoto(MotoInfo.Descriptor descroptor, Transform position)
        {
            // The slot's children are destroyed first, so showing the screen again replaces the
            // model instead of stacking a second one.
            TransformUtils.DestroyChildren(position, true);

            var playerMoto = descroptor.CreateMoto();
            foreach (var rigidbody in playerMoto.GetComponentsInChildren<Rigidbody>())
            {
                // Every position and rotation axis is frozen on each rigidbody, so physics does
                // not move the displayed moto.
                rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
            }
            playerMoto.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
            TransformUtils.ResetPR(TransformUtils.PutTo(playerMoto.transform, position));
            
            // GetComponentsInChildren includes the moto's own transform, so the moto and its
            // active children all go onto layer 30.
            foreach (var t in playerMoto.transform.GetComponentsInChildren<Transform>())
            {
                t.gameObject.layer = 30;
            }
        }

        CharacterSkin CreateSkin(CharacterInfo.Descriptor descriptor, Transform position)
        {
            TransformUtils.DestroyChildren(position, true);
            var skin = (CharacterSkin)descriptor.CreateCharacter();
            TransformUtils.ResetPR(TransformUtils.PutTo(skin.transform, position));
            
            ClrUnityUtils.ForEach(TransformUtils.GetChildren(position), (Transform t) => t.gameObject.layer = 30);

            return skin;
        }

        IEnumerator C_Countdown()
        {
            // Delays the first tick by one frame.
            yield return 0;
            int loop = 3;
            // Takes the AnimationState of the label's default clip so each tick can rewind it to
            // time 0 and replay it from the start, even if the previous play is still running.
            AnimationState state = _countdownLabel.GetComponent<Animation>()[_countdownLabel.GetComponent<Animation>().clip.name];
            // Runs three ticks showing 3, 2 and 1, each with the tick clip and one second apart.
            // After the third wait the zero clip plays and the ride starts, about three seconds
            // after OnShow.
            while (loop != 0)
            {
                Sfx.PlayClipAtPoint(_countdownClip, transform.position);
                _countdownLabel.text = loop.ToString();
                state.time = 0;
                _countdownLabel.GetComponent<Animation>().Play();
                yield return new WaitForSeconds(1);
                loop--;
            }
            Sfx.PlayClipAtPoint(_countdownClip0, transform.position);
            this.StartRide();
        }

        void StartRide()
        {
            _rideFrame.Show(null, true);
            Messenger.Invoke(Ride.RideMessage.AllowInput);
        }

        void G_Skip()
        {
            this.StartRide();
        }
    }
}
