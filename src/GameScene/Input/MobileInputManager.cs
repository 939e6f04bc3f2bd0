/*
 * Turns touch and tilt input into the same game events as keyboard play. Device acceleration is
 * smoothed toward the sensor reading and reported as PlayerMove whenever its smoothed x changes. A
 * touch on the right half outside pauseButton engages thrust until no such touch remains, and
 * lifting every left-half touch raises WeaponTriggerPulled. The Acceleration properties are public
 * so tuning tools can change them at run time, and Awake sets their starting values.
 */
using System.Linq;
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;

namespace RocketMan.GameScene.Input
{
    public class MobileInputManager : MonoBehaviour
    {
        /// <summary>
        /// Last smoothed acceleration. Only x is read, and assigning a Vector3 here drops z.
        /// </summary>
        private Vector2 _currentAcceleration;
        private bool _isThrustAreaTouched;
        private bool _isWeaponTriggerAreaTouched;

        public RectTransform pauseButton;
        public float AccelerationSmoothing { get; set; }
        public float AccelerationSensitivity { get; set; }
        public float AccelerationTiltRange { get; set; }

        void Awake()
        {
            _currentAcceleration = Vector3.zero;
            _isThrustAreaTouched = false;
            _isWeaponTriggerAreaTouched = false;
            AccelerationSmoothing = 0.1f;
            AccelerationSensitivity = 5.5f;
            AccelerationTiltRange = 2f;
        }

        void Update()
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
            var isWeaponTriggerAreaTouched = false;

            foreach (var touch in UnityEngine.Input.touches)
            {
                // Screen.width / 2 is integer division; a touch at exactly that x counts as
                // neither the weapon half nor the thrust half.
                if (touch.position.x < Screen.width / 2)
                {
                    isWeaponTriggerAreaTouched = true;

                    if (!_isWeaponTriggerAreaTouched)
                    {
                        _isWeaponTriggerAreaTouched = true;
                    }

                    break;
                }
            }

            // Fires on release, not on touch: only when this frame has no left-half touch but the
            // previous frame had one.
            if (!isWeaponTriggerAreaTouched && _isWeaponTriggerAreaTouched)
            {
                _isWeaponTriggerAreaTouched = false;
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.WeaponTriggerPulled));
            }
        }

        private void CheckForSidewaysMovement()
        {
            // The Lerp factor is deltaTime / smoothing. At 60 fps with 0.1 smoothing it is about
            // 0.17, so each frame covers about a sixth of the gap to the sensor reading; Lerp
            // clamps factors above 1.
            var smoothedInput = Vector3.Lerp(_currentAcceleration, UnityEngine.Input.acceleration, Time.deltaTime / AccelerationSmoothing);

            if (smoothedInput.x != _currentAcceleration.x)
            {
                // The amount comes from the value stored before this frame's smoothing, scaled and
                // then clamped to plus or minus the tilt range. A stored x of 0.2 gives 1.1, while
                // 0.5 gives 2.75, which is clamped to 2.
                var eventAmount = Mathf.Clamp(_currentAcceleration.x * AccelerationSensitivity, AccelerationTiltRange * -1, AccelerationTiltRange);

                var eventData = new PlayerMoveEventData
                {
                    Amount = eventAmount
                };

                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.PlayerMove, eventData));

                _currentAcceleration = smoothedInput;
            }
        }

        private void CheckForThrust()
        {
            // Engages only on the transition into being touched, so ThrustEngaged is raised once
            // per touch rather than every frame.
            if (!_isThrustAreaTouched)
            {
                foreach (var touch in UnityEngine.Input.touches)
                {
                    if (IsInThrustArea(touch))
                    {
                        _isThrustAreaTouched = true;
                        EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ThrustEngaged));

                        break;
                    }
                }
            }

            // Disengages once no finger remains in the thrust area, even while the left half is
            // still touched.
            if (_isThrustAreaTouched && !UnityEngine.Input.touches.Any(IsInThrustArea))
            {
                _isThrustAreaTouched = false;
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.ThrustDisengaged));
            }
        }

        /// <summary>
        /// The right half of the screen outside the pause button.
        /// </summary>
        private bool IsInThrustArea(Touch touch)
        {
            return touch.position.x > Screen.width / 2 && !pauseButton.Contains(touch.position);
        }
    }
}
