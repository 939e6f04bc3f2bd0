/*
 * Shows "Game Over" with a caption picked at random from Captions.GAME_OVER, then raises GameEnded
 * three seconds later.
 */
using System;
using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class GameOverDialogController : MonoBehaviour
    {
        public Text titleText;
        private System.Random _random = new System.Random();

        void Awake()
        {
            titleText.text = "Game Over\n\n" + Captions.GAME_OVER[_random.Next(0, Captions.GAME_OVER.Count)];
            // Invoke looks up EndGame by its name as a string, so renaming the method stops the
            // call from being made.
            Invoke("EndGame", 3);
        }

        private void EndGame()
        {
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.GameEnded));
        }
    }
}
