/*
 * Shows the current scaled game speed to two decimals, refreshed every frame from
 * GameManager.ScaledSpeed. The text flashes when SpeedReset or SpeedSlowDown is collected, when
 * SpeedSlowDown expires, and when wind starts or stops blowing; both wind events share one
 * handler. Each listener registered in Awake is unregistered in OnDestroy.
 */
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class GameSpeedTextController : MonoBehaviour
    {
        void Awake()
        {
            EventManager.RegisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
            EventManager.RegisterListener(RocketManEventType.PowerUpExpired, OnPowerUpExpired);
            EventManager.RegisterListener(RocketManEventType.WindStartedBlowing, OnWindStartStopBlowing);
            EventManager.RegisterListener(RocketManEventType.WindStoppedBlowing, OnWindStartStopBlowing);

            // Initial text of 5.00mph, replaced by the first Update.
            GetComponent<Text>().text = $"Speed: {5f.ToString("0.00")}mph";
        }

        void Update()
        {
            UpdateUI();
        }

        void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
            EventManager.UnregisterListener(RocketManEventType.PowerUpExpired, OnPowerUpExpired);
            EventManager.UnregisterListener(RocketManEventType.WindStartedBlowing, OnWindStartStopBlowing);
            EventManager.UnregisterListener(RocketManEventType.WindStoppedBlowing, OnWindStartStopBlowing);
        }

        private void OnPowerUpCollected(RocketManEvent e)
        {
            var powerUpCollectedEventData = e.GetData<PowerUpCollectedEventData>();
            // Only speed-related power-ups flash the text; other collected types are ignored here.
            if (powerUpCollectedEventData.Type == PowerUpType.SpeedReset || powerUpCollectedEventData.Type == PowerUpType.SpeedSlowDown)
            {
                StartCoroutine(GetComponent<Text>().Flash(2, 0.1f));
            }
        }

        private void OnPowerUpExpired(RocketManEvent e)
        {
            var powerUpExpiredEventData = e.GetData<PowerUpExpiredEventData>();
            if (powerUpExpiredEventData.Type == PowerUpType.SpeedSlowDown)
            {
                StartCoroutine(GetComponent<Text>().Flash(2, 0.1f));
            }
        }

        private void OnWindStartStopBlowing(RocketManEvent e)
        {
            StartCoroutine(GetComponent<Text>().Flash(2, 0.1f));
        }

        private void UpdateUI()
        {
            GetComponent<Text>().text = $"Speed: {GameManager.ScaledSpeed.ToString("0.00")}mph";
        }
    }
}
