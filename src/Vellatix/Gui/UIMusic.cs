/*
 * Plays the assigned clip through Music when OnShow is invoked.
 */
using UnityEngine;

namespace Vellatix.Gui
{
    public class UIMusic : MonoBehaviour
    {
        public AudioClip music;

        void OnShow()
        {
            Music.PlayMusic(music);
        }
    }
}
