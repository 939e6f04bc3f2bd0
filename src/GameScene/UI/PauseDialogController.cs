/// <summary>
/// Controls the pause dialog that is displayed during gameplay when the player pauses the game.
/// </summary>

using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class PauseDialogController : MonoBehaviour
    {
        public Button continueButton;
        public Button endGameButton;

        // Sets the event handlers for the buttons.
        private void Awake()
        {
            // Both buttons only raise events; UIManager shows and hides the dialogs in response.
            this.continueButton.onClick.AddListener(this.HandleContinueButtonClick);
            this.endGameButton.onClick.AddListener(this.HandleEndGameButtonClick);
        }

        // Handle player tapping the continue button.
        private void HandleContinueButtonClick()
        {
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.GameUnpaused));
        }

        // Handle player tapping the end game button.
        private void HandleEndGameButtonClick()
        {
            // This does not end the game directly; UIManager responds by opening a confirmation
            // dialog.
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.EndGameRequested));
        }
    }
}
