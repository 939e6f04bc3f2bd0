/*
 * Moves a collectible power-up leftward at a speed fixed when it is created. When a collider on
 * the player layer enters its trigger, it announces itself through a PowerUpCollected event
 * carrying its object and type. Removal is left to PowerUpManager, which listens for that event.
 */
using System;
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;

namespace RocketMan.GameScene.GamePlay
{
    public class PowerUpController : MonoBehaviour
    {

        /// <summary>
        /// One generator shared by all instances, so power-ups created close together still get
        /// different speeds.
        /// </summary>
        private static System.Random _random = new System.Random();

        private float _speed;
        
        public PowerUpType type;

        private void Awake()
        {
            // Speed is drawn once, from 5 up to 1.2 times the current ScaledSpeed, and does not
            // follow later speed changes.
            _speed = _random.NextFloat(5f, GameManager.ScaledSpeed * 1.2f);
        }

        private void FixedUpdate()
        {
            if (GameManager.State == GameState.InProgress)
            {
                Move();
            }
            // On game over the animator is disabled, so the pickup stops animating.
            if (GameManager.State == GameState.GameOver)
            {
                Animator animator = GetComponent<Animator>();
                animator.enabled = false;
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer(Layers.PLAYER))
            {
                // Power-up will be destroyed by the Power-Up manager. Simpler and centralised destroy and respawn
                // strategy to avoid issues and complexities.
                PowerUpCollectedEventData data = new PowerUpCollectedEventData
                {
                    PowerUp = this.gameObject,
                    Type = this.type
                };
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.PowerUpCollected, data));
            }
        }

        private void Move()
        {
            Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
            float xMovement = _speed * Time.fixedDeltaTime * -1;

            rb2d.MovePosition(rb2d.position + new Vector2(xMovement, 0));
        }
    }
    
}
