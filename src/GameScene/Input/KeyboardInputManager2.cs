/*
 * Turns keyboard state into game events each frame while the game is in progress. The horizontal
 * axis becomes PlayerMove events, sent only when its value changes. The space bar has two roles,
 * split by how long it is held: a press released in under THRUST_KEY_HOLD_SECONDS raises
 * WeaponTriggerPulled, while a hold that reaches that time raises ThrustEngaged once and
 * ThrustDisengaged on release. CheckSpaceBarState must run first in Update, because the thrust and
 * weapon checks read the pressed flag and held time it writes that frame.
 */
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;

namespace RocketMan.GameScene.Input
{
    public class KeyboardInputManager2 : MonoBehaviour
    {
        /// <summary>
        /// Hold time that separates a tap from a thrust. A press of 0.15 s then released fires the
        /// weapon; a press of 0.3 s engages thrust at about 0.2 s and fires no weapon on release.
        /// </summary>
        private const float THRUST_KEY_HOLD_SECONDS = 0.2f;

        private float _currentXMovement;
        private bool _isThrustKeyPressed;
        private bool _isThrustEventTriggered;
        private bool _isFingerOnTrigger;
        /// <summary>
        /// Reset only when a new press starts, so after release it still holds the final duration
        /// that CheckForWeaponTriggerPulled tests.
        /// </summary>
        private float _spaceBarHeldFor;

        void Update()
        {
            if (GameManager.State == GameState.InProgress)
            {
                CheckSpaceBarState();
                CheckForSidewaysMovement();
                CheckForThrust();
                CheckForWeaponTriggerPulled();
            }
        }

        private void CheckSpaceBarState()
        {
            var spacebarKeyIsHeld = UnityEngine.Input.GetKey(KeyCode.Space);

            if (spacebarKeyIsHeld)
            {
                if (!_isThrustKeyPressed)
                {
                    _spaceBarHeldFor = 0;
                    _isThrustKeyPressed = true;
                }

                _spaceBarHeldFor += Time.deltaTime;
            }
            else
            {
                if (_isThrustKeyPressed)
                {
                    _isThrustKeyPressed = false;
                }
            }
        }

        private void CheckForWeaponTriggerPulled()
        {
            if (_isThrustKeyPressed && !_isFingerOnTrigger)
            {
                _isFingerOnTrigger = true;
            }
            else
            {
                // Release edge: _isFingerOnTrigger was set while the key was held, so this branch
                // runs at most once per press.
                if (!_isThrustKeyPressed && _isFingerOnTrigger)
                {
                    if (_spaceBarHeldFor < THRUST_KEY_HOLD_SECONDS)
                    {
                        EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.WeaponTriggerPulled));
                    }

                    _isFingerOnTrigger = false;
                }
            }
        }

        private void CheckForSidewaysMovement()
        {
            var horizontalInput = UnityEngine.Input.GetAxisRaw("Horizontal");

            if (horizontalInput != _currentXMovement)
            {
                var eventData = new PlayerMoveEventData
                {
                    Amount = horizontalInput
                };

                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.PlayerMove, eventData));

                _currentXMovement = horizontalInput;
            }
        }

        private void CheckForThrust()
        {
            if (_isThrustKeyPressed && _spaceBarHeldFor >= THRUST_KEY_HOLD_SECONDS && !_isThrustEventTriggered)
            {
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ThrustEngaged));
                _isThrustEventTriggered = true;
            }

            if (!_isThrustKeyPressed && _isThrustEventTriggered)
            {
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ThrustDisengaged));
                _isThrustEventTriggered = false;
            }
        }
    }
}
