/*
 * Drives the main menu: shows the saved high and last scores, and wires the start, how-to-play and
 * rankings buttons. Opening a dialog disables all three buttons until that dialog raises its
 * closed event, when they are enabled again. Each button action and each dialog close raises
 * ButtonClicked, which AudioManager turns into a click sound.
 */
using RocketMan.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace RocketMan.MainMenuScene
{
    public class UIManager : MonoBehaviour
    {
        public Text highScoreText;
        public Text lastScoreText;
        public Button startNewGameButton;
        public Button howToPlayButton;
        public GameObject howToPlayDialog;
        public Button rankingsButton;
        public GameObject rankingsDialog;

        /// <summary>
        /// Listeners are registered in Awake so they exist before any dialog can be opened or
        /// closed.
        /// </summary>
        private void Awake()
        {
            EventManager.RegisterListener(RocketManEventType.HelpDialogClosed, OnHelpDialogClosed);
            EventManager.RegisterListener(RocketManEventType.RankingsDialogClosed, OnRankingsDialogClosed);
            startNewGameButton.onClick.AddListener(StartGame);
            howToPlayButton.onClick.AddListener(OpenHowToPlayDialog);
            rankingsButton.onClick.AddListener(OpenRankingsDialog);
            SetHighScoreText();
            SetLastScoreText();
        }

        private void OnDestroy() 
        {
            EventManager.UnregisterListener(RocketManEventType.HelpDialogClosed, OnHelpDialogClosed);
            EventManager.UnregisterListener(RocketManEventType.RankingsDialogClosed, OnRankingsDialogClosed);
        }

        /// <summary>
        /// SceneManager.LoadScene finishes in the next frame, so the ButtonClicked event raised
        /// after it still reaches listeners in this scene.
        /// </summary>
        private void StartGame()
        {
            SceneManager.LoadScene(Scenes.GAME);
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        private void OpenHowToPlayDialog()
        {
            howToPlayDialog.SetActive(true);
            DisableButtons();
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        /// <summary>
        /// Closing a dialog also raises ButtonClicked, so the close plays the same click as
        /// opening.
        /// </summary>
        private void OnHelpDialogClosed(RocketManEvent e)
        {
            EnableButtons();
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        private void OpenRankingsDialog()
        {
            rankingsDialog.SetActive(true);
            DisableButtons();
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        private void OnRankingsDialogClosed(RocketManEvent e)
        {
            EnableButtons();
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        private void SetHighScoreText()
        {
            // A missing key returns 0, which is shown as "n/a"; a stored 42.5 shows as "High
            // Score: 42.50s".
            var highScore = PlayerPrefs.GetFloat(PlayerPrefKeys.HIGH_SCORE, 0f);

            highScoreText.text = highScore == 0f
                ? "High Score: n/a"
                : $"High Score: {highScore.ToString("0.00")}s";
        }

        private void SetLastScoreText()
        {
            var lastScore = PlayerPrefs.GetFloat(PlayerPrefKeys.LAST_SCORE, 0f);

            // As with the high score, 0 is treated as no score, so a stored 0 also reads "n/a".
            lastScoreText.text = lastScore == 0f
                ? "Last Score: n/a"
                : $"Last Score: {lastScore.ToString("0.00")}s";
        }

        /// <summary>
        /// Keeps the menu from starting a game or opening a second dialog while one is showing.
        /// </summary>
        private void DisableButtons()
        {
            howToPlayButton.interactable = false;
            startNewGameButton.interactable = false;
            rankingsButton.interactable = false;
        }

        private void EnableButtons()
        {
            howToPlayButton.interactable = true;
            startNewGameButton.interactable = true;
            rankingsButton.interactable = true;
        }
    }
}
