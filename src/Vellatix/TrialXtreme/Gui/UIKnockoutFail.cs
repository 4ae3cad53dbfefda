/*
 * Handles the failure screen of a knockout ride. Showing it pauses the EveryplayController, and
 * Continue sends OnExit to the current frame's context and resumes from the last checkpoint. Exit
 * asks for confirmation first: a yes stops the controller, runs the knockout give-up check and
 * returns to the knockouts list, while a no falls back to Continue.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIKnockoutFail : MonoBehaviour
    {
        [SerializeField] private UIFrameInfo _uiRide;
        [SerializeField] private UIFrameInfo _uiMenu;

        private void G_GetMoreGames()
        {
            UIHelper.instance.HandleGmg();
        }

        void Start()
        {
            // Turning off useGUILayout lets Unity skip the immediate-mode GUI layout pass for this
            // behaviour.
            useGUILayout = false;
        }

        void OnShow()
        {
            EveryplayController.Pause();
            var pos = Camera.main.transform.TransformPoint(new Vector3(0, 0, 10));
        }

        void Continue()
        {
            Vellatix.Gui.UI.instance.currentFrame.SendMessageToContext("OnExit");
            UIHelper.instance.ContinueFromCheckpoint();
        }

        void Restart()
        {
            EveryplayController.Stop();
        }

        void Exit()
        {
            // Sends OnExit before the question is asked; a refusal goes through Continue, which
            // sends it again before resuming.
            Vellatix.Gui.UI.instance.currentFrame.SendMessageToContext("OnExit");

            UIHelper.instance.AskExit(answer =>
            {
                if (answer)
                {
                    ProcessExit();
                }
                else
                {
                    Continue();
                }
            });
        }

        void ProcessExit()
        {
            EveryplayController.Stop();
            UIHelper.instance.CheckKnockoutGiveup();
            UIHelper.instance.ExitToKnockouts();
        }

        private void G_TakePhoto()
        {
            Debug.LogError("G_TakePhoto not implemented");
        }
    }
}
