/*
 * Debug panel that shows the tilt tuning values of MobileInputManager and PlayerController each
 * frame to two decimals, with buttons that raise or lower each value by 0.1.
 */
using RocketMan.GameScene.GamePlay;
using RocketMan.GameScene.Input;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class AccelerationDevToolsController : MonoBehaviour
    {
        public PlayerController playerController;
        public MobileInputManager inputManager;
        public Text sensitivityText;
        public Text smoothingText;
        public Text tiltRangeText;
        public Text activeThresholdText;

        void Update()
        {
            // Repeated 0.1 steps build up float rounding, which the two-decimal format hides.
            sensitivityText.text = inputManager.AccelerationSensitivity.ToString("0.00");
            smoothingText.text = inputManager.AccelerationSmoothing.ToString("0.00");
            tiltRangeText.text = inputManager.AccelerationTiltRange.ToString("0.00");
            activeThresholdText.text = playerController.AccelerationActiveThreshold.ToString("0.00");
        }

        /// <summary>
        /// No bounds are applied. At zero or below, MobileInputManager's Lerp factor deltaTime /
        /// smoothing becomes infinite or negative; Lerp clamps this to 1 or 0, so smoothing turns
        /// off or the tilt value stops moving.
        /// </summary>
        public void IncreaseSmoothing()
        {
            inputManager.AccelerationSmoothing += 0.1f;
        }

        public void DecreaseSmoothing()
        {
            inputManager.AccelerationSmoothing -= 0.1f;
        }

        public void IncreaseSensitivity()
        {
            inputManager.AccelerationSensitivity += 0.1f;
        }

        public void DecreaseSensitivity()
        {
            inputManager.AccelerationSensitivity -= 0.1f;
        }

        public void IncreaseTiltRange()
        {
            inputManager.AccelerationTiltRange += 0.1f;
        }

        public void DecreaseTiltRange()
        {
            inputManager.AccelerationTiltRange -= 0.1f;
        }

        public void IncreaseActiveThreshold()
        {
            playerController.AccelerationActiveThreshold += 0.1f;
        }

        public void DecreaseActiveThreshold()
        {
            playerController.AccelerationActiveThreshold -= 0.1f;
        }
    }
}
