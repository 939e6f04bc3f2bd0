/*
 * Plays a one-shot click clip on fxSource each time a ButtonClicked event is raised anywhere in
 * the scene.
 */
using UnityEngine;
using RocketMan.Common;
using UnityEngine.Events;

namespace RocketMan.MainMenuScene
{
    public class AudioManager : MonoBehaviour
    {
        public AudioSource fxSource;
        public AudioClip buttonClickedClip;

        private void Awake() 
        {
            EventManager.RegisterListener(RocketManEventType.ButtonClicked, OnButtonClicked);
        }

        /// <summary>
        /// Unregistering keeps EventManager from invoking the handler of a destroyed component.
        /// </summary>
        private void OnDestroy() 
        {
            EventManager.UnregisterListener(RocketManEventType.ButtonClicked, OnButtonClicked);
        }

        private void OnButtonClicked(RocketManEvent e)
        {
            fxSource.PlayOneShot(buttonClickedClip);
        }
    }
}
