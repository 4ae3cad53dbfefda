/*
 * Routes the UI between the main menu, the ride screens and the tutorial. While enabled, it
 * listens to Ride.rideCreated and picks which ride frame to show for the ride just created. The
 * tutorial runs in two steps. After the first ride, a message leads to the choose-controls frame,
 * which then starts a ride against a dummy ghost. After the second ride, a loss replays the dummy
 * ride and a win loads the main menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Vellatix.Gui;
using Vellatix.Json;
namespace Vellatix.TrialXtreme.Gui
{
    [RequireComponent(typeof(UI))]
    public class UIController : MonoBehaviour
    {
        [SerializeField]
        UIFrameInfo _ride;
        [SerializeField]
        UIFrameInfo _rideObserver;
        [SerializeField]
        UIFrameInfo _rideOffline;
        [SerializeField]
        UIFrameInfo _rideOpponentInfo;
        [SerializeField]
        UIFrameInfo _mainMenu;
        [SerializeField]
        UIFrameInfo _tutorialStub;
        [SerializeField]
        UIFrameInfo _chooseControls;
        [SerializeField]
        GhostDummy _dummyGhost;
        [SerializeField]
        List<Color> _leagueColorsOverGrey;
        [SerializeField]
        MotoInfo _secondTutorialLevelMoto;
        [SerializeField]
        CharacterInfo _secondTutorialLevelCharacter;

        static Action dgs;

        /// <summary>
        /// Looks up the component on UI.instance's GameObject on every access, so this controller
        /// must live on that same object.
        /// </summary>
        public static UIController instance
        {
            get
            {
                return UI.instance.GetComponent<UIController>();
            }
        }

        public List<Color> leagueColorsOverGrey
        {
            get
            {
                return _leagueColorsOverGrey;
            }
        }

        void Start()
        {
            // Counts one launch each time this component starts.
            Config.launchCount++;
            Shader.globalMaximumLOD = 500;
        }

        void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable means ride events only reach an
            // enabled controller, and the handler is not left attached.
            Ride.rideCreated += rideCreated;
        }

        void OnDisable()
        {
            Ride.rideCreated -= rideCreated;
        }

        public void ShowMainMenu()
        {
            UI.instance.LoadSceneAndShow("_Main", _mainMenu);
        }

        public void ShowMainMenuLight()
        {
            UI.instance.Show(_mainMenu);
        }
		
        /// <summary>
        /// Checks run in order: an observer ride shows the observer frame. A tournament ride with a
        /// ghost shows opponent info only on a clean first attempt. Any other ride shows the ride
        /// frame if there is no ghost character, a checkpoint, a restart or a fail; otherwise it
        /// shows opponent info. For example, a tournament ride with RestartCount 0 and failsCount 1
        /// gets the ride frame.
        /// </summary>
        void rideCreated(Ride obj)
        {
            Debug.Log("Show ride");
            if (Ride.concreteRide is ViewShadowRide) {
                _rideObserver.Show();
            } else if (Ride.concreteRide is TournamentRide && Ride.concreteRide.ghost != null) {
                if (UIHelper.instance.RestartCount == 0 && Ride.instance.failsCount == 0) {
                    _rideOpponentInfo.Show();
                } else {
                    // The ride frame is picked by login state, and AllowInput is only sent
                    // alongside it; the opponent-info paths send nothing.
                    if (GameServer.loggedIn) {
                        _ride.Show();
                    } else {
                        _rideOffline.Show();
                    }
                    Messenger.Invoke(Ride.RideMessage.AllowInput);
                }
            } else if (Ride.concreteRide.ghost == null || Ride.concreteRide.ghost.character == null
                       || Ride.lastCheckpoint != null
                       || UIHelper.instance.RestartCount > 0
                       || (Ride.instance && Ride.instance.failsCount > 0)) {
                if (GameServer.loggedIn) {
                    _ride.Show();
                } else {
                    _rideOffline.Show();
                }
                Messenger.Invoke(Ride.RideMessage.AllowInput);
            } else {
                _rideOpponentInfo.Show();
            }
        }
		
		public void FinishFirstRide() {
			// The fullscreen ad is shown only when the A/B flag is set, before the
			// tutorial-finished message.
			if (Config.abAdAfterFirstTutorial) {
				AdsController.ShowFullscreen();
			}

            UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("tutorialFinishSolo"), () => {
                // The choose-controls frame receives rideWithDummy as its argument, to be invoked
                // to start the second tutorial ride.
                UI.instance.Show(_chooseControls, new Action(rideWithDummy));
            });
		}

		/// <summary>
		/// Resets the selected level, checkpoints and restart count, then builds a local ghost from
		/// the dummy's JSON moto and character and sets up a TutorialRide. Finally it loads the
		/// level's scene.
		/// </summary>
		void rideWithDummy() {
            Ride.selectedLevel = _dummyGhost.levelInfo;
			Ride.CleanCheckpoints();
			UIHelper.instance.RestartCount = 0;

            // If either JSON string is empty, this returns after the level and checkpoints have
            // been reset but without creating a ride or loading a scene.
            if (string.IsNullOrEmpty(_dummyGhost.moto) || string.IsNullOrEmpty(_dummyGhost.character)) {
                Debug.LogError("Error. Moto or character in ghost dummy is null or empty");
                return;
            }
            MotoInfo.Descriptor r1 = new MotoInfo.Descriptor(JsonHash.FromString(_dummyGhost.moto));
            CharacterInfo.Descriptor r2 = new CharacterInfo.Descriptor(JsonHash.FromString(_dummyGhost.character));
            // The icon and the id are each picked at random from the dummy's lists, so repeated
            // tutorial rides can show a different opponent.
            r2.icon = _dummyGhost.icons.RandomItem();
            LocalGhost ghost = new LocalGhost(r1, r2, _dummyGhost.time, 
                _dummyGhost.levelInfo, _dummyGhost.record, _dummyGhost.fbIds.RandomItem());
            
            // With the A/B flag on, the tutorial ride gets the second-level moto and character;
            // otherwise both are passed as null.
            if (Config.abTutorialTrain) {
                Ride.concreteRide = new TutorialRide(ghost, 
                new MotoInfo.Descriptor(_secondTutorialLevelMoto), 
                new CharacterInfo.Descriptor(_secondTutorialLevelCharacter));
            } else {
                Ride.concreteRide = new TutorialRide(ghost, null, null);
            }
            
            UI.instance.LoadScene(_dummyGhost.levelInfo.name, () => { });
		}
		
		public void FinishSecondRide(bool win) {
			if (!win) {
                // A lost second ride shows a message whose callback runs rideWithDummy again, so
                // the tutorial repeats until it is won.
                UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("tutorialFinishShadowLose"), 
				                               rideWithDummy);
			} else {
				ShowMainMenu();
			}
		}
    }
}
