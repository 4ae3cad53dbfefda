/*
 * Pause menu for a knockout ride. OnShow freezes game time and pauses audio. The handlers either
 * resume through UIHelper.Continue, exit after confirmation, or resume and then kill the rider.
 * Exit first sends OnExit to the current frame's context and then asks the player: yes stops
 * EveryplayController, runs the knockout give-up check and goes to the knockouts list, while no
 * continues.
 */
using Vellatix;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIKnockoutPause : MonoBehaviour
    {
        void OnApplicationFocus(bool inFocus)
        {
            // Both application callbacks set the audio pause regardless of the flag passed in.
            AudioListener.pause = true;
        }
        
        void OnApplicationPause(bool isPaused)
        {
            AudioListener.pause = true;
        }
        
        protected void OnShow()
        {
            Time.timeScale = 0;
            AudioListener.pause = true;
        }

        void G_GetMoreGames()
        {
            UIHelper.instance.HandleGmg();
        }

        void Exit()
        {
            UI.instance.currentFrame.SendMessageToContext("OnExit", null);
            UIHelper.instance.AskExit((answer) =>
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

        void Restart()
        {
            EveryplayController.Stop();
        }
    
        void Continue()
        {
            UIHelper.instance.Continue();
        }

        void G_Crash()
        {
            // Continue runs before KillRider, so the rider is killed in a ride that
            // UIHelper.Continue has already resumed.
            UIHelper.instance.Continue();
            Ride.instance.KillRider();
        }

        void G_TakePhoto()
        {
            Debug.LogError("G_TakePhoto not implemented");
        }
    }
}
