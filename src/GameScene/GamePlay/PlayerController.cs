/*
 * Drives the player character on each physics step while the game is in progress. Input, weapon
 * and power-up events arrive through EventManager and only set flags and fields. FixedUpdate then
 * derives one PlayerState from those flags and from platform raycasts, updates fuel, flashing,
 * platform collision and animation, checks for falling off screen, uses up extra fuel and finally
 * moves the Rigidbody2D. The order matters because every later step reads the _state written by
 * UpdateState. Fuel changes are broadcast through SetFuelLevel, and power-up effects are read
 * directly from PowerUpInventoryManager.Inventory.
 */
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static RocketMan.Common.Extensions;

namespace RocketMan.GameScene.GamePlay
{
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Only TurnAround changes this, and it mirrors the sprite at the same time, so the stored
        /// facing and the drawn facing stay in step.
        /// </summary>
        private Direction _facing = Direction.Right;
        private PlayerMovement _moving = PlayerMovement.Still;
        private PlayerState _state = PlayerState.OnPlatform;
        /// <summary>
        /// Signed amount from the last PlayerMove event that passed the dead zone, and zero
        /// otherwise; its magnitude scales horizontal speed in CalculateXMovement.
        /// </summary>
        private float _movementAmount;
        private bool _isThrustEngaged;
        /// <summary>
        /// Cleared when fuel reaches zero and set again only once fuel has refilled to at least 10,
        /// so thrust cannot resume on a nearly empty tank.
        /// </summary>
        private bool _isFuelEnabled;
        /// <summary>
        /// Set by an enemy hit taken without invincibility, and cleared only when UpdateState finds
        /// the player back on a platform.
        /// </summary>
        private bool _isHit;
        private float _fuelLevel;
        /// <summary>
        /// Filled in Start from the main camera and this sprite; used as the movement limits and
        /// for the game-over check.
        /// </summary>
        private Bounds _screenLimits;
        /// <summary>
        /// Handles of the running flash coroutines; null means not running, which lets the start
        /// and stop code avoid launching a second copy.
        /// </summary>
        private Coroutine _collisionFlash;
        private Coroutine _invincibilityFlash;
        /// <summary>
        /// Captured in Awake so that InvincibilityFlash and OnPowerUpExpired can restore it after
        /// swapping shaders.
        /// </summary>
        private Shader _defaultShader;

        /// <summary>
        /// Dead zone for PlayerMove amounts, set to 0.3 in Awake: amounts above -0.3 and below 0.3
        /// leave the player still, and exactly 0.3 counts as movement.
        /// </summary>
        public float AccelerationActiveThreshold { get; set; }

        public Transform bulletSpawnPoint;

        public PlayerState State { get { return _state; } }

        /// <summary>
        /// State names passed to Animator.Play; each must match a state name in the Animator on
        /// this object.
        /// </summary>
        private static class PlayerAnimationStates
        {
            public const string FLY_UP = "PlayerFlyUp";
            public const string FLY_FORWARD = "PlayerFlyForward";
            public const string FLOAT_DOWN = "PlayerFloatDown";
            public const string FLOAT_FORWARD = "PlayerFloatForward";
            public const string FALL_DOWN = "PlayerFallDown";
            public const string FALL_FORWARD = "PlayerFallForward";
            public const string WALK = "PlayerWalk";
            public const string IDLE = "PlayerIdle";
        }

        /// <summary>
        /// Screen limits are computed here from Camera.main and this object's SpriteRenderer.
        /// </summary>
        private void Start()
        {
            _screenLimits = Camera.main.GetScreenLimitsForSprite(GetComponent<SpriteRenderer>());
        }

        /// <summary>
        /// Registers the same set of handlers that OnDestroy removes, and resets to a full tank of
        /// 100 with thrust off and no hit.
        /// </summary>
        private void Awake()
        {
            EventManager.RegisterListener(RocketManEventType.PlayerMove, OnPlayerMove);
            EventManager.RegisterListener(RocketManEventType.ThrustDisengaged, OnPlayerThrust);
            EventManager.RegisterListener(RocketManEventType.ThrustEngaged, OnPlayerThrust);
            EventManager.RegisterListener(RocketManEventType.WeaponTriggerPulled, OnWeaponTriggerPulled);
            EventManager.RegisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
            EventManager.RegisterListener(RocketManEventType.PowerUpExpired, OnPowerUpExpired);
            EventManager.RegisterListener(RocketManEventType.EnemyHitByPlayer, OnEnemyHitByPlayer);
            _fuelLevel = 100f;
            _isThrustEngaged = false;
            _isFuelEnabled = true;
            _isHit = false;
            _collisionFlash = null;
            _invincibilityFlash = null;
            // Read before any flash coroutine can swap the material's shader, so this is the
            // unflashed one.
            _defaultShader = GetComponent<SpriteRenderer>().material.shader;
            AccelerationActiveThreshold = 0.3f;
        }

        /// <summary>
        /// Runs only in GameState.InProgress, so the player is frozen in every other game state.
        /// </summary>
        private void FixedUpdate()
        {
            if (GameManager.State == GameState.InProgress)
            {
                // UpdateState must run first, because fuel, flash, collider, animation and
                // movement all branch on the state it sets.
                UpdateState();
                UpdateFuel();
                UpdateFlash();
                UpdateCollider();
                UpdateAnimator();
                CheckForGameOver();
                UseAvailablePowerUps();
                Move();
            }
        }

        private void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.PlayerMove, OnPlayerMove);
            EventManager.UnregisterListener(RocketManEventType.ThrustDisengaged, OnPlayerThrust);
            EventManager.UnregisterListener(RocketManEventType.ThrustEngaged, OnPlayerThrust);
            EventManager.UnregisterListener(RocketManEventType.WeaponTriggerPulled, OnWeaponTriggerPulled);
            EventManager.UnregisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
            EventManager.UnregisterListener(RocketManEventType.PowerUpExpired, OnPowerUpExpired);
            EventManager.UnregisterListener(RocketManEventType.EnemyHitByPlayer, OnEnemyHitByPlayer);
        }

        /// <summary>
        /// A hit counts only when no Invincibility power-up is held; the flag takes effect at the
        /// next UpdateState.
        /// </summary>
        private void OnEnemyHitByPlayer(RocketManEvent e)
        {
            if (!PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.Invincibility))
            {
                _isHit = true;
            }
        }

        private void OnPlayerMove(RocketManEvent e)
        {
            PlayerMoveEventData data = e.GetData<PlayerMoveEventData>();
            // Example with a threshold of 0.3: an amount of -0.5 passes and is stored, giving half
            // speed later, while 0.2 sets Still and stores zero. Left or right comes from
            // data.Direction, not from the sign of the amount.
            if (data.Amount < (AccelerationActiveThreshold * -1) || data.Amount >= AccelerationActiveThreshold )
            {
                _moving = data.Direction == Direction.Left ? PlayerMovement.Left : PlayerMovement.Right;
                _movementAmount = data.Amount;
            }
            else
            {
                _moving = PlayerMovement.Still;
                _movementAmount = 0f;
            }
            // Turning needs only a nonzero amount, so an input inside the dead zone can turn the
            // player without moving them.
            if (data.Amount != 0 && data.Direction != _facing)
            {
                TurnAround();
            }
        }

        private void OnPlayerThrust(RocketManEvent e)
        {
            // ThrustEngaged always sets the flag. The other registered event, ThrustDisengaged,
            // inverts the current value, so an engage followed by a disengage leaves the flag
            // false.
            _isThrustEngaged = e.Type == RocketManEventType.ThrustEngaged ? true : !_isThrustEngaged;
        }

        private void OnWeaponTriggerPulled(RocketManEvent e)
        {
            // No shots while hit; the WeaponFired event carries the spawn point position and the
            // current facing.
            if (!_isHit)
            {
                WeaponFiredEventData data = new WeaponFiredEventData
                {
                    SpawnPoint = bulletSpawnPoint.position,
                    Direction = _facing
                };
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.WeaponFired, data));
            }
        }

        private void OnPowerUpCollected(RocketManEvent e)
        {
            PowerUpCollectedEventData data = e.GetData<PowerUpCollectedEventData>();
            // Starting only when no flash is running stops a second Invincibility pickup from
            // adding a second coroutine.
            if (data.Type == PowerUpType.Invincibility && _invincibilityFlash == null)
            {
                _invincibilityFlash = StartCoroutine(InvincibilityFlash());
            }
        }

        private void OnPowerUpExpired(RocketManEvent e)
        {
            PowerUpExpiredEventData data = e.GetData<PowerUpExpiredEventData>();
            // The flash may be stopped while the swapped shader is showing, so the default shader
            // is put back explicitly.
            if(data.Type == PowerUpType.Invincibility && _invincibilityFlash != null)
            {
                StopCoroutine(_invincibilityFlash);
                _invincibilityFlash = null;
                GetComponent<SpriteRenderer>().material.shader = _defaultShader;
            }
        }

        /// <summary>
        /// Priority is Hit, then Flying (thrust held and fuel enabled), then OnPlatform, then
        /// Falling. Touching a platform clears a hit first, so a hit player falls until landing and
        /// then recovers.
        /// </summary>
        private void UpdateState()
        {
            bool onPlatform = IsOnPlatform();
            if(onPlatform && _isHit)
            {
                _isHit = false;
            }
            _state = _isHit ? PlayerState.Hit : (_isThrustEngaged && _isFuelEnabled ? PlayerState.Flying : 
                (onPlatform ? PlayerState.OnPlatform : PlayerState.Falling));
        }

        /// <summary>
        /// Starts the alpha flash on entering Hit and stops it on leaving. Alpha is reset to 1
        /// because the coroutine may be stopped during its dimmed half.
        /// </summary>
        private void UpdateFlash()
        {
            if(_state == PlayerState.Hit && _collisionFlash == null)
            {
                _collisionFlash = StartCoroutine(CollisionFlash());
            }
            else if(_state != PlayerState.Hit && _collisionFlash != null)
            {
                StopCoroutine(_collisionFlash);
                SpriteRenderer renderer = GetComponent<SpriteRenderer>();
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 1f);
                _collisionFlash = null;
            }
        }

        /// <summary>
        /// Without UnlimitedFuel, fuel drops by 1 on each physics step while Flying and refills by
        /// 1 per step on a platform, up to 100. For example, flying from 100 lasts 100 steps. At 0,
        /// thrust is disabled and the state leaves Flying, and 10 refill steps on a platform are
        /// then needed before thrust works again.
        /// </summary>
        private void UpdateFuel()
        {
            if (!PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.UnlimitedFuel))
            {
                if (_state == PlayerState.Flying)
                {
                    SetFuelLevel(_fuelLevel - 1);
                }
                else if (_state == PlayerState.OnPlatform && _fuelLevel < 100)
                {
                    SetFuelLevel(_fuelLevel + 1);
                }
                if (_fuelLevel <= 0)
                {
                    _isFuelEnabled = false;
                }
                if (!_isFuelEnabled && _fuelLevel >= 10)
                {
                    _isFuelEnabled = true;
                }
            }
            else 
            {
                // UnlimitedFuel keeps the tank at 100 and re-enables thrust; the event is sent
                // only when the level actually changes.
                if(_fuelLevel != 100f)
                {
                    SetFuelLevel(100f);
                    _isFuelEnabled = true;
                }
            }
        }

        private void UpdateCollider()
        {
            // The Player and Platform layers collide only while OnPlatform, so the player passes
            // through platforms when flying, falling or hit. The setting applies to the layer
            // pair, and so to every object on those layers.
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(Layers.PLAYER), LayerMask.NameToLayer(Layers.PLATFORM), _state != PlayerState.OnPlatform);
        }

        /// <summary>
        /// Picks one clip from the state and from whether there is horizontal input; any case not
        /// matched above, such as standing still on a platform, plays Idle.
        /// </summary>
        private void UpdateAnimator()
        {
            Animator animator = GetComponent<Animator>();
            if (_state == PlayerState.Flying && _moving == PlayerMovement.Still)
            {
                animator.Play(PlayerAnimationStates.FLY_UP);
            }
            else if (_state == PlayerState.Flying && _moving != PlayerMovement.Still)
            {
                animator.Play(PlayerAnimationStates.FLY_FORWARD);
            }
            else if (_state == PlayerState.Hit && _moving == PlayerMovement.Still)
            {
                animator.Play(PlayerAnimationStates.FALL_DOWN);
            }
            else if (_state == PlayerState.Hit && _moving != PlayerMovement.Still)
            {
                animator.Play(PlayerAnimationStates.FALL_FORWARD);
            }
            else if (_state == PlayerState.Falling && _moving == PlayerMovement.Still)
            {
                animator.Play(PlayerAnimationStates.FLOAT_DOWN);
            }
            else if (_state == PlayerState.Falling && _moving != PlayerMovement.Still)
            {
                animator.Play(PlayerAnimationStates.FLOAT_FORWARD);
            }
            else if (_state == PlayerState.OnPlatform && _moving != PlayerMovement.Still)
            {
                animator.Play(PlayerAnimationStates.WALK);
            }
            else
            {
                animator.Play(PlayerAnimationStates.IDLE);
            }
            
        }

        private void CheckForGameOver()
        {
            Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            // Game over fires once the body is a full sprite height below the bottom screen limit.
            // Example: with min.y at -5 and a sprite height of 1, it fires at y of -6 or lower.
            bool departedScreen = rb2d.position.y <= _screenLimits.min.y - spriteRenderer.bounds.size.y;
            if (departedScreen)
            {
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.GameOver));
            }
        }

        /// <summary>
        /// Each ExtraFuel item is used up through UseItem and adds its Modifier to the current
        /// fuel, which SetFuelLevel stores as given.
        /// </summary>
        private void UseAvailablePowerUps()
        {
            if (PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.ExtraFuel))
            {
                PowerUpInventoryManager.UseItem(PowerUpType.ExtraFuel, item => {
                    SetFuelLevel(_fuelLevel + item.Modifier);
                });
            }
        }

        private void Move()
        {
            Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
            // Base speed is 10 units per second, multiplied by the PlayerTurbo Modifier while that
            // power-up is held. Example: a Modifier of 1.5 gives 15, which with a 0.02 s step is
            // 0.3 units per step.
            float speed = PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.PlayerTurbo) ?
                10f * PowerUpInventoryManager.Inventory[PowerUpType.PlayerTurbo].Modifier : 10f;
            float xMovement = CalculateXMovement(speed);
            float yMovement = CalculateYMovement(speed);
            rb2d.MovePosition(rb2d.position 
                + new Vector2(xMovement, yMovement) * Time.fixedDeltaTime);
        }

        /// <summary>
        /// Loops until UpdateFlash stops it, switching alpha between 0.4 and 1 every 0.1 s and
        /// keeping the RGB values.
        /// </summary>
        IEnumerator CollisionFlash()
        {
            SpriteRenderer renderer = this.GetComponent<SpriteRenderer>();
            while (true)
            {
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0.4f);
                yield return new WaitForSeconds(0.1f);
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 1f);
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Loops until OnPowerUpExpired stops it, swapping between Unity's built-in GUI/Text Shader
        /// and the cached default shader every 0.15 s.
        /// </summary>
        IEnumerator InvincibilityFlash()
        {
            SpriteRenderer renderer = this.GetComponent<SpriteRenderer>();
            Shader textShader = Shader.Find("GUI/Text Shader");
            while (true)
            {
                renderer.material.shader = textShader;
                yield return new WaitForSeconds(0.15f);
                renderer.material.shader = _defaultShader;
                yield return new WaitForSeconds(0.15f);
            }
        }

        /// <summary>
        /// Returns a vertical velocity: up at speed while Flying below the top limit, down at speed
        /// when Falling or Hit, and zero otherwise. When Falling, both bottom corners are linecast
        /// over this step's drop, and on a hit the velocity is cut so the step ends on the
        /// platform. Example: speed 10 and a 0.02 s step give a 0.2 drop, and a platform 0.05 below
        /// gives -0.05 / 0.02 = -2.5. Hit is not shortened this way.
        /// </summary>
        private float CalculateYMovement(float speed)
        {
            Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
            bool atTopOfScreen = rb2d.position.y >= _screenLimits.max.y;
            float yMovement = _state == PlayerState.Flying && !atTopOfScreen ? speed :
                (_state == PlayerState.Falling || _state == PlayerState.Hit ? speed * -1 : 0);
            if (_state == PlayerState.Falling)
            {
                Bounds worldBounds = GetComponent<BoxCollider2D>().GetWorldBounds();
                Vector2 bottomLeft = new Vector2(worldBounds.min.x, worldBounds.min.y);
                Vector2 bottomRight = new Vector2(worldBounds.max.x, worldBounds.min.y);
                Vector2 bottomLeft2 = new Vector2(bottomLeft.x, bottomLeft.y + (yMovement * Time.fixedDeltaTime));
                Vector2 bottomRight2 = new Vector2(bottomRight.x, bottomRight.y + (yMovement * Time.fixedDeltaTime));
                RaycastHit2D leftHit = Physics2D.Linecast(bottomLeft, bottomLeft2, 1 << LayerMask.NameToLayer(Layers.PLATFORM));
                RaycastHit2D rightHit = Physics2D.Linecast(bottomRight, bottomRight2, 1 << LayerMask.NameToLayer(Layers.PLATFORM));
                if (leftHit)
                {
                    yMovement = (leftHit.distance * -1) / Time.fixedDeltaTime;
                }
                else if (rightHit)
                {
                    yMovement = (rightHit.distance * -1) / Time.fixedDeltaTime;
                }
            }
            return yMovement;
        }

        /// <summary>
        /// Returns ±speed in the held direction unless the player is already at that screen edge,
        /// scaled by the input magnitude. On a platform, without moving right and away from the
        /// left edge, GameManager.ScaledSpeed is also subtracted. Example: speed 10 and an amount
        /// of -0.5 give -5; on a platform with ScaledSpeed 4 this becomes -9.
        /// </summary>
        private float CalculateXMovement(float speed)
        {
            Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
            bool atLeftEdgeOfScreen = rb2d.position.x <= _screenLimits.min.x;
            bool atRightEdgeOfScreen = rb2d.position.x >= _screenLimits.max.x;
            float xMovement = _moving == PlayerMovement.Right && !atRightEdgeOfScreen ? speed :
                _moving == PlayerMovement.Left && !atLeftEdgeOfScreen ? speed * -1 : 0;
            if (_movementAmount != 0)
            {
                xMovement *= Math.Abs(_movementAmount);
            }
            if (_state == PlayerState.OnPlatform && _moving != PlayerMovement.Right
                && !atLeftEdgeOfScreen)
            {
                xMovement -= GameManager.ScaledSpeed;
            }
            return xMovement;
        }
         
        /// <summary>
        /// Mirrors the sprite by negating its x scale, and also negates the bullet spawn point's
        /// own x scale.
        /// </summary>
        private void TurnAround()
        {
            _facing = _facing == Direction.Right ? Direction.Left : Direction.Right;
            Vector3 scale = transform.localScale;
            scale.x *= -1;
            transform.localScale = scale;
            Vector3 bulletSpawnScale = bulletSpawnPoint.localScale;
            bulletSpawnScale.x *= -1;
            bulletSpawnPoint.localScale = bulletSpawnScale;
        }

        /// <summary>
        /// The player counts as grounded when a 0.1-unit downward linecast from either bottom
        /// corner of the collider's world bounds touches the Platform layer.
        /// </summary>
        private bool IsOnPlatform()
        {
            Bounds worldBounds = GetComponent<BoxCollider2D>().GetWorldBounds();
            var bottomLeft = worldBounds.min;
            var bottomRight = new Vector2(worldBounds.max.x, worldBounds.min.y);
            bool isOnPlatform = Physics2D.Linecast(bottomLeft, new Vector2(bottomLeft.x, bottomLeft.y - 0.1f), 1 << LayerMask.NameToLayer(Layers.PLATFORM))
                || Physics2D.Linecast(bottomRight, new Vector2(bottomRight.x, bottomRight.y - 0.1f), 1 << LayerMask.NameToLayer(Layers.PLATFORM));
            return isOnPlatform;
        }

        /// <summary>
        /// Every fuel change passes through here so that listeners receive FuelLevelChanged with
        /// the new value; no clamping is applied.
        /// </summary>
        private void SetFuelLevel(float fuelLevel)
        {
            _fuelLevel = fuelLevel;
            FuelLevelChangedEventData data = new FuelLevelChangedEventData
            {
                NewFuelLevel = fuelLevel
            };
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.FuelLevelChanged, data));
        }
    }
}
