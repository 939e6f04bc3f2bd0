/// <summary>
/// This dialog is shown when there has been a network failure or malfunction when attempting to submit a high score from the HighScoreDialogController.
/// </summary>

using RocketMan.Common;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class SaveHighScoreFailedDialogController : UnityEngine.MonoBehaviour
    {
        public Button tryAgainButton;
        public Button giveUpButton;

        private void Awake()
        {
            EventManager.RegisterListener(RocketManEventType.SaveHighScoreFailed, this.OnSaveHighScoreFailed);
            this.tryAgainButton.onClick.AddListener(this.SubmitScore);
            this.giveUpButton.onClick.AddListener(this.EndGame);
        }

        // Unregister event handlers.
        private void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.SaveHighScoreFailed, this.OnSaveHighScoreFailed);
        }

        // Event when high score fails.
        private void OnSaveHighScoreFailed(RocketManEvent e)
        {
            // Resets the label and controls left by a previous failed retry, in case this dialog
            // is still active.
            this.tryAgainButton.GetComponentInChildren<Text>().text = "Try Again";
            this.tryAgainButton.interactable = true;
            this.giveUpButton.interactable = true;
        }

        // Ends the current game session, sends back to main menu.
        private void EndGame()
        {
            // Raises the same two events as the give-up path in HighScoreDialogController.
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.GameEnded));
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }
        
        public void SubmitScore()
        {
            // Controls stay locked until the next SaveHighScoreFailed event turns them back on.
            this.tryAgainButton.GetComponentInChildren<Text>().text = "Working on it...";
            this.tryAgainButton.interactable = false;
            this.giveUpButton.interactable = false;

            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.SaveHighScoreRequested));
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }
    }
}
