/// <summary>
/// Controlls the dialog that is displayed to the user at the beginning of each game session.
/// </summary>

using System;
using System.Linq;
using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class StartGameDialogController : MonoBehaviour
    {
        public Text titleText;
        public Text countdownText;

        // Used to select a random title/caption for the dialog.
        private System.Random _random = new System.Random();

        private void Awake()
        {
            // The first number shown is the literal 3, until Update starts copying the GameManager
            // countdown.
            this.countdownText.text = string.Format("{0}", 3f.ToString("0"));
            // The upper bound of Next is exclusive, so any caption index can be picked and none is
            // out of range.
            this.titleText.text = Captions.START_GAME[this._random.Next(0, Captions.START_GAME.Count)];
        }

        private void Update()
        {
            // Update the countdown clock each frame.
            if(GameManager.State == GameState.Starting)
            {
                this.UpdateCountdownText();
            }
        }

        private void UpdateCountdownText()
        {
            // Rounds up, so 2.1 seconds left shows as 3, and the text reaches 0 only when no time
            // is left.
            this.countdownText.text = string.Format("{0}", Math.Ceiling(GameManager.SecondsTillGameStart).ToString("0"));
        }
    }
}
