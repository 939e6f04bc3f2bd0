/// <summary>
/// This class is responsible for displaying the correct dialogs and screens in response to events.
/// </summary>

using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class UIManager : MonoBehaviour
    {
        public Button pauseButton;
        public GameObject pauseDialog;
        public GameObject endGameConfirmationDialog;
        public GameObject startGameCountdownDialog;
        public GameObject gameOverDialog;
        public GameObject highScoreDialog;
        public GameObject saveHighScoreFailedDialog;

        // Register event handlers.
        private void Awake()
        {
            EventManager.RegisterListener(RocketManEventType.GamePaused, this.OnGamePaused);
            EventManager.RegisterListener(RocketManEventType.GameUnpaused, this.OnGameUnpaused);
            EventManager.RegisterListener(RocketManEventType.EndGameRequested, this.OnEndGameRequested);
            EventManager.RegisterListener(RocketManEventType.EndGameRequestCancelled, this.OnEndGameRequestCancelled);
            EventManager.RegisterListener(RocketManEventType.GameStarted, this.OnGameStarted);
            EventManager.RegisterListener(RocketManEventType.GameOver, this.OnGameOver);
            EventManager.RegisterListener(RocketManEventType.SaveHighScoreFailed, this.OnSaveHighScoreFailed);
        }

        // Unregister event handlers.
        private void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.GamePaused, this.OnGamePaused);
            EventManager.UnregisterListener(RocketManEventType.GameUnpaused, this.OnGameUnpaused);
            EventManager.UnregisterListener(RocketManEventType.EndGameRequested, this.OnEndGameRequested);
            EventManager.UnregisterListener(RocketManEventType.EndGameRequestCancelled, this.OnEndGameRequestCancelled);
            EventManager.UnregisterListener(RocketManEventType.GameStarted, this.OnGameStarted);
            EventManager.UnregisterListener(RocketManEventType.GameOver, this.OnGameOver);
            EventManager.UnregisterListener(RocketManEventType.SaveHighScoreFailed, this.OnSaveHighScoreFailed);
        }

        // Save high score failed event.
        private void OnSaveHighScoreFailed(RocketManEvent e)
        {
            // Replaces the initials dialog with the retry dialog; the retry dialog then handles
            // later attempts.
            this.saveHighScoreFailedDialog.SetActive(true);
            this.highScoreDialog.SetActive(false);
        }

        // Pause gameplay when player paused game.
        private void OnGamePaused(RocketManEvent e)
        {
            this.pauseButton.interactable = false;
            this.pauseDialog.SetActive(true);
            // Each handler here raises ButtonClicked because the button that caused it only raises
            // its own event.
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        // Display gameplay dialog when game starts.
        private void OnGameStarted(RocketManEvent e)
        {
            // The countdown dialog is hidden and pausing is allowed only once play has actually
            // started.
            this.startGameCountdownDialog.SetActive(false);
            this.pauseButton.interactable = true;
        }

        // Restart gameplay when player unpauses game.
        private void OnGameUnpaused(RocketManEvent e)
        {
            this.pauseDialog.SetActive(false);
            this.pauseButton.interactable = true;
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        // Prompt player for confirmation when player requests to end game session.
        private void OnEndGameRequested(RocketManEvent e)
        {
            this.pauseDialog.SetActive(false);
            this.endGameConfirmationDialog.SetActive(true);
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        // Display game over dialog when game ends.
        private void OnGameOver(RocketManEvent e)
        {
            // After a brief pause, the results dialog is shown.
            if (GameManager.IsHighScoreBeaten)
            {
                // Invoke takes the method name as a string, so renaming this method breaks the
                // call without a compile error.
                this.Invoke("OpenHighScoreDialog", 0.5f);
            }
            else
            {
                this.Invoke("OpenGameOverDialog", 0.5f);
            }
            // Pausing is turned off at once, while the dialog appears only after the half-second
            // delay.
            this.pauseButton.interactable = false;
        }

        // Open game over dialog.
        private void OpenGameOverDialog()
        {
            this.gameOverDialog.SetActive(true);
        }

        // Open high score dialog.
        private void OpenHighScoreDialog()
        {
            this.highScoreDialog.SetActive(true);
        }

        // Handler for when game over confirmation has been cancelled.
        private void OnEndGameRequestCancelled(RocketManEvent e)
        {
            this.endGameConfirmationDialog.SetActive(false);
            // Cancelling returns to the pause dialog, which is the dialog the end-game request was
            // made from.
            this.pauseDialog.SetActive(true);
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }
    }
}
