/// <summary>
/// Controls the gameplay dialog that prompts the player for the initials they should be associated with their high score.
/// </summary>

using System;
using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    /// <summary>
    /// Lets the player pick three initials, each cycled through AVAILABLE_CHARACTERS by its own
    /// forward and backward buttons. Submitting saves the initials to PlayerPrefs and raises
    /// SaveHighScoreRequested, and skipping raises GameEnded.
    /// </summary>
    public class HighScoreDialogController : MonoBehaviour
    {
        /// <summary>
        /// Holds 36 characters, A–Z at indices 0–25 and 0–9 at 26–35, so the valid indices run from
        /// 0 to 35. GetNextLetter and GetPreviousLetter wrap around at both ends.
        /// </summary>
        private static char[] AVAILABLE_CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".ToCharArray();

        public Text letterOneText;
        public Text letterTwoText;
        public Text letterThreeText;
        public Button letterOneForwardButton;
        public Button letterOneBackwardButton;
        public Button letterTwoForwardButton;
        public Button letterTwoBackwardButton;
        public Button letterThreeForwardButton;
        public Button letterThreeBackwardButton;
        public Button submitButton;
        public Button dontBotherButton;

        // Trigger button logic and setup.
        private void Awake()
        {
            this.letterOneForwardButton.onClick.AddListener(this.MoveLetterOneForward);
            this.letterOneBackwardButton.onClick.AddListener(this.MoveLetterOneBackward);
            this.letterTwoForwardButton.onClick.AddListener(this.MoveLetterTwoForward);
            this.letterTwoBackwardButton.onClick.AddListener(this.MoveLetterTwoBackward);
            this.letterThreeForwardButton.onClick.AddListener(this.MoveLetterThreeForward);
            this.letterThreeBackwardButton.onClick.AddListener(this.MoveLetterThreeBackward);
            this.submitButton.onClick.AddListener(this.SubmitScore);
            this.dontBotherButton.onClick.AddListener(this.EndGame);

            // The stored value is written by SubmitScore as three one-character texts. The
            // Substring calls below rely on it having at least three characters.
            var initials = PlayerPrefs.GetString(PlayerPrefKeys.PLAYER_INITIALS, string.Empty);

            // The empty default means no initials have been saved yet, so the letters start as A,
            // B and C.
            if (initials != string.Empty)
            {
                this.letterOneText.text = initials.Substring(0, 1);
                this.letterTwoText.text = initials.Substring(1, 1);
                this.letterThreeText.text = initials.Substring(2, 1);
            }
            else
            {
                this.letterOneText.text = "A";
                this.letterTwoText.text = "B";
                this.letterThreeText.text = "C";
            }
        }

        // Ends the current game session, sends back to main menu.
        private void EndGame()
        {
            // GameEnded goes out before ButtonClicked, matching the give-up path in
            // SaveHighScoreFailedDialogController.
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.GameEnded));
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        public void MoveLetterOneForward()
        {
            // Only the first character of the label is read. The label holds one character because
            // every write to it is a single-character string.
            this.letterOneText.text = this.GetNextLetter(this.letterOneText.text[0]).ToString();
        }

        public void MoveLetterOneBackward()
        {
            this.letterOneText.text = this.GetPreviousLetter(this.letterOneText.text[0]).ToString();
        }

        public void MoveLetterTwoForward()
        {
            this.letterTwoText.text = this.GetNextLetter(this.letterTwoText.text[0]).ToString();
        }

        public void MoveLetterTwoBackward()
        {
            this.letterTwoText.text = this.GetPreviousLetter(this.letterTwoText.text[0]).ToString();
        }

        public void MoveLetterThreeForward()
        {
            this.letterThreeText.text = this.GetNextLetter(this.letterThreeText.text[0]).ToString();
        }

        public void MoveLetterThreeBackward()
        {
            this.letterThreeText.text = this.GetPreviousLetter(this.letterThreeText.text[0]).ToString();
        }

        public void SubmitScore()
        {
            // Every control is locked while the save is pending, so the score can't be submitted
            // twice and the initials can't change mid-request. This dialog is never re-enabled. On
            // SaveHighScoreFailed, UIManager hides it and shows the failure dialog, which does the
            // retrying.
            this.submitButton.GetComponentInChildren<Text>().text = "Working on it...";
            this.submitButton.interactable = false;
            this.dontBotherButton.interactable = false;
            this.letterOneBackwardButton.interactable = false;
            this.letterOneForwardButton.interactable = false;
            this.letterTwoBackwardButton.interactable = false;
            this.letterTwoForwardButton.interactable = false;
            this.letterThreeBackwardButton.interactable = false;
            this.letterThreeForwardButton.interactable = false;

            // Remember the initials for the next time.
            var initials = this.letterOneText.text + this.letterTwoText.text + this.letterThreeText.text;
            // The initials are stored before the request is raised, so Awake preloads them next
            // time, even if the save fails.
            PlayerPrefs.SetString(PlayerPrefKeys.PLAYER_INITIALS, initials);

            // SaveHighScoreRequested is raised without any data, so whatever handles it must read
            // the score and initials from elsewhere.
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.SaveHighScoreRequested));
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ButtonClicked));
        }

        // Returns the next letterOrDigit in the available characters array.
        private char GetNextLetter(char letter)
        {
            // Array.IndexOf gives the position of the current character. At the upper bound (35,
            // '9') it wraps to 0, 'A'. For example, 'Z' at 25 becomes 26, '0'. A character not in
            // the array gives -1, which steps to 0 and returns 'A'.
            var indexOfCurrentCharacter = Array.IndexOf(AVAILABLE_CHARACTERS, letter);
            var indexOfNextCharacter = indexOfCurrentCharacter == AVAILABLE_CHARACTERS.GetUpperBound(0) ? 0 : indexOfCurrentCharacter + 1;

            return AVAILABLE_CHARACTERS[indexOfNextCharacter];
        }

        // Returns the previous letterOrDigit in the available characters array.
        private char GetPreviousLetter(char letter)
        {
            var indexOfCurrentCharacter = Array.IndexOf(AVAILABLE_CHARACTERS, letter);
            // At index 0 ('A') it wraps to the upper bound, 35, '9'. Otherwise it steps back one,
            // so '0' at 26 becomes 'Z' at 25.
            var indexOfNextCharacter = indexOfCurrentCharacter == 0 ? AVAILABLE_CHARACTERS.GetUpperBound(0) : indexOfCurrentCharacter - 1;

            return AVAILABLE_CHARACTERS[indexOfNextCharacter];
        }
    }
}
