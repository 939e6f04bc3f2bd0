/*
 * Turns keyboard input into game events while the game is in progress. The horizontal axis becomes
 * PlayerMove, holding Z becomes ThrustEngaged and releasing it ThrustDisengaged, and releasing X
 * becomes WeaponTriggerPulled. Events are sent on changes, not every frame.
 */
using RocketMan.Common;
using UnityEngine;
using RocketMan.GameScene.EventData;

namespace RocketMan.GameScene.Input
{
    public class KeyboardInputManager : MonoBehaviour
    {
        // PC keyboard control inputs.
        private float _currentXMovement;
        /// <summary>
        /// Remembers whether Z was down on the last check, so each press and each release sends
        /// exactly one event.
        /// </summary>
        private bool _isThrustKeyPressed;

        private void Update()
        {
            if (GameManager.State == GameState.InProgress)
            {
                CheckForSidewaysMovement();
                CheckForThrust();
                CheckForWeaponTriggerPulled();
            }
        }

        private void CheckForWeaponTriggerPulled()
        {
            // Fires on key release, so holding X produces one shot.
            if (UnityEngine.Input.GetKeyUp(KeyCode.X))
            {
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.WeaponTriggerPulled));
            }
        }

        private void CheckForSidewaysMovement()
        {
            // GetAxisRaw gives -1, 0 or 1 for keys, so with PlayerController's 0.3 dead zone any
            // held key moves at full speed. The player keeps the last amount until a new event
            // arrives.
            float keyboardXMovement = UnityEngine.Input.GetAxisRaw("Horizontal");
            if (keyboardXMovement != _currentXMovement)
            {
                PlayerMoveEventData data = new PlayerMoveEventData
                {
                    Amount = keyboardXMovement
                };
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.PlayerMove, data));
                _currentXMovement = keyboardXMovement;
            }
        }

        private void CheckForThrust()
        {
            if (!_isThrustKeyPressed && UnityEngine.Input.GetKey(KeyCode.Z))
            {

                _isThrustKeyPressed = true;
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ThrustEngaged));
            }
            if (_isThrustKeyPressed && !UnityEngine.Input.GetKey(KeyCode.Z))
            {
                _isThrustKeyPressed = false;
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ThrustDisengaged));
            }
        }
    }
}
