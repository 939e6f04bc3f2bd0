/// <summary>
/// Displays messages on the screen that correspond to in game events.
/// </summary>

using System;
using System.Linq;
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    /// <summary>
    /// Shows a text message for each power-up collected, power-up expired and wind event. Each
    /// message is cleared 5.2 seconds after the most recent one.
    /// </summary>
    public class MessageTextController : MonoBehaviour
    {
        /// <summary>
        /// SetMessage and ClearMessage stop this coroutine and set it to null before changing the
        /// text.
        /// </summary>
        private Coroutine _flashCoroutine;

        // Setup the event handlers for in game events.
        private void Awake()
        {
            // Each listener added here is removed in OnDestroy using the same method group.
            EventManager.RegisterListener(RocketManEventType.PowerUpCollected, this.OnPowerUpCollected);
            EventManager.RegisterListener(RocketManEventType.PowerUpExpired, this.OnPowerUpExpired);
            EventManager.RegisterListener(RocketManEventType.WindStartedBlowing, this.OnWindStartedBlowing);
            // Starts with an empty label, so nothing shows until the first event.
            this.ClearMessage();
        }

        // Unregister event handlers.
        private void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.PowerUpCollected, this.OnPowerUpCollected);
            EventManager.UnregisterListener(RocketManEventType.PowerUpExpired, this.OnPowerUpExpired);
            EventManager.UnregisterListener(RocketManEventType.WindStartedBlowing, this.OnWindStartedBlowing);
        }

        // Handle event when wind starts blowing.
        private void OnWindStartedBlowing(RocketManEvent e)
        {
            var message = "Ride the jet stream dude!";
            this.SetMessage(message);
        }

        // Handle event when player collects a power up.
        private void OnPowerUpCollected(RocketManEvent e)
        {
            var data = e.GetData<PowerUpCollectedEventData>();
            // Single throws unless exactly one configuration matches the collected type.
            var powerUpConfiguration = Configuration.POWER_UP_CONFIGURATIONS.Single(config => config.Type == data.Type);

            // Messages for timed power-ups show Duration rounded to a whole number by the "0"
            // format, so a Duration of 7.6 shows as "8s". SpeedReset always shows a fixed 5.
            // ExtraFuel shows Modifier in its default format. Any other type gets an empty string,
            // which still blanks the label and restarts the timer.
            string message =
                powerUpConfiguration.Type == PowerUpType.SpeedReset ? string.Format("Speed reset back to {0}mph", 5f.ToString("0")) :
                powerUpConfiguration.Type == PowerUpType.SpeedSlowDown ? string.Format("Speed reduced for {0}s", powerUpConfiguration.Duration.ToString("0")) :
                powerUpConfiguration.Type == PowerUpType.PlayerTurbo ? string.Format("Going turbo for {0}s", powerUpConfiguration.Duration.ToString("0")) :
                powerUpConfiguration.Type == PowerUpType.ExtraFuel ? string.Format("Fuel increased by {0}", powerUpConfiguration.Modifier.ToString()) :
                powerUpConfiguration.Type == PowerUpType.Invincibility ? string.Format("Invincible for {0}s", powerUpConfiguration.Duration.ToString("0")) :
                powerUpConfiguration.Type == PowerUpType.UnlimitedFuel ? string.Format("Unlimited fuel for {0}s", powerUpConfiguration.Duration.ToString("0")) :
                powerUpConfiguration.Type == PowerUpType.WeaponUpgrade ? string.Format("Weapon upgraded for {0}s", powerUpConfiguration.Duration.ToString("0")) :
                string.Empty;

            this.SetMessage(message);
        }

        // Handle event when a power up expires.
        private void OnPowerUpExpired(RocketManEvent e)
        {
            var data = e.GetData<PowerUpExpiredEventData>();
            var powerUpConfiguration = Configuration.POWER_UP_CONFIGURATIONS.Single(config => config.Type == data.Type);

            // Only power-ups with an expiry message get text. Every other type maps to an empty
            // string, which clears the current message.
            string message =
                powerUpConfiguration.Type == PowerUpType.SpeedSlowDown ? "Speed reduction has expired" :
                powerUpConfiguration.Type == PowerUpType.PlayerTurbo ? "Turbo has expired" :
                powerUpConfiguration.Type == PowerUpType.Invincibility ? "Invincibility has expired" :
                powerUpConfiguration.Type == PowerUpType.UnlimitedFuel ? "Unlimited fuel has expired" :
                powerUpConfiguration.Type == PowerUpType.WeaponUpgrade ? "Weapon upgrade has expired" :
                string.Empty;

            this.SetMessage(message);
        }

        // Update UI text element with a message that is cleared after 5.2 seconds.
        private void SetMessage(string message)
        {
            // Needs a Text component on this GameObject.
            this.GetComponent<Text>().text = message;

            if(this._flashCoroutine != null)
            {
                this.StopCoroutine(this._flashCoroutine);
                this._flashCoroutine = null;
            }

            // CancelInvoke with no arguments drops every pending Invoke on this component, so each
            // new message gets the full 5.2 seconds. For example, a message at 0 s followed by one
            // at 4 s is cleared at 9.2 s, not at 5.2 s.
            this.CancelInvoke();
            this.Invoke("ClearMessage", 5.2f);
        }

        // Clear message on screen.
        private void ClearMessage()
        {
            // ClearMessage runs both from Awake and as the delayed Invoke target, which is why it
            // is looked up by name.
            if (this._flashCoroutine != null)
            {
                this.StopCoroutine(this._flashCoroutine);
                this._flashCoroutine = null;
            }

            this.GetComponent<Text>().text = string.Empty;
        }
    }
}
