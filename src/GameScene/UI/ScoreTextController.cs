/// <summary>
/// This screen component displays the current score of the player while they are playing the game.
/// </summary>

using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;
using RocketMan.GameScene.EventData;

namespace RocketMan.GameScene.UI
{
    public class ScoreTextController : MonoBehaviour
    {
        // Sets the event handlers used on this component.
        private void Awake()
        {
            EventManager.RegisterListener(RocketManEventType.PowerUpCollected, this.OnPowerUpCollected);
            EventManager.RegisterListener(RocketManEventType.PowerUpExpired, this.OnPowerUpExpired);
            // The trailing s shows the score is a time in seconds, with two decimals, such as
            // Score: 12.34s.
            this.GetComponent<Text>().text = string.Format("Score: {0}s", 0.ToString("0.00"));
        }

        // Update the UI each frame.
        private void Update()
        {
            this.UpdateUI();
        }

        // Unregisters the event handlers.
        private void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.PowerUpCollected, this.OnPowerUpCollected);
            EventManager.UnregisterListener(RocketManEventType.PowerUpExpired, this.OnPowerUpExpired);
        }
        
        // Trigger flash effect when the player collects a power up of the given type.
        private void OnPowerUpCollected(RocketManEvent e)
        {
            var data = e.GetData<PowerUpCollectedEventData>();

            if(data.Type == PowerUpType.PlayerTurbo)
            {
                // Turbo is the only power-up that makes the score flash, both when it starts and
                // when it ends.
                StartCoroutine(this.GetComponent<Text>().Flash(2, 0.1f));
            }
        }

        // Trigger flash effect when player's power up ends of the correct type.
        private void OnPowerUpExpired(RocketManEvent e)
        {
            var data = e.GetData<PowerUpExpiredEventData>();

            if(data.Type == PowerUpType.PlayerTurbo)
            {
                StartCoroutine(this.GetComponent<Text>().Flash(2, 0.1f));
            }
        }

        // Updates the label from the GameManager singleton.
        private void UpdateUI()
        {
            // Calls GetComponent and formats a new string every frame.
            this.GetComponent<Text>().text = string.Format("Score: {0}s", GameManager.Score.ToString("0.00"));
        }
    }
}
