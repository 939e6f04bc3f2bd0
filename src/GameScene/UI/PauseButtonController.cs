/// <summary>
/// Controls the pause button in the top left corner of the screen. This is only visible while gameplaying.
/// </summary>

using RocketMan.Common;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class PauseButtonController : UnityEngine.MonoBehaviour
    {
        // Sets the event handlers for the button.
        private void Awake()
        {
            // The button starts disabled; UIManager enables it only after the game has started.
            this.gameObject.GetComponent<Button>().onClick.AddListener(this.HandlePauseButtonClick);
            this.gameObject.GetComponent<Button>().interactable = false;
        }

        // Handle player tapping the pause button.
        private void HandlePauseButtonClick()
        {
            // This only raises the event; UIManager reacts by disabling this button and showing
            // the pause dialog.
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.GamePaused));
        }
    }
}
