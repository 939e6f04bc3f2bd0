/*
 * Moves an enemy left each physics step at a speed fixed when it spawns, and stops it while it
 * explodes or once the game is over. Contact with a bullet raises EnemyHitByBullet with both
 * objects so the bullet can be destroyed. Contact with the player raises EnemyHitByPlayer. Either
 * contact plays the explosion animation and disables the collider. DestroyEnemy raises
 * EnemyDestroyed, which EnemyManager handles by removing the object.
 */
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;

namespace RocketMan.GameScene.GamePlay
{
    public class EnemyController : MonoBehaviour
    {
        private bool _isExploding;
        private float _speed;

        public Direction Direction { get; private set; }

        /// <summary>
        /// One static Random is shared by every enemy, so spawn speeds come from a single sequence.
        /// </summary>
        private static System.Random _random = new System.Random();

        private static class AnimationStates
        {
            public const string EXPLODE = "EnemyExplode";
        }

        void Awake()
        {
            // The speed comes from the scaled speed at spawn, not after: at 10 it is drawn from 5
            // to 12, and at the base 5 from 5 to 6.
            _speed = _random.NextFloat(5f, GameManager.ScaledSpeed * 1.2f);
        }

        void FixedUpdate()
        {
            if (GameManager.State == GameState.InProgress && !_isExploding)
            {
                Move();
            }

            // Disabling the animator freezes the enemy's current frame once the game is over.
            if (GameManager.State == GameState.GameOver)
            {
                var animator = GetComponent<Animator>();
                animator.enabled = false;
            }
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            // The bullet test comes first, so a bullet hit never also counts as a player hit in
            // the same contact.
            if(collision.gameObject.layer == LayerMask.NameToLayer(Layers.BULLET))
            {
                var enemyHitEventData = new EnemyHitEventData()
                {
                    Enemy = gameObject,
                    Bullet = collision.gameObject
                };

                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.EnemyHitByBullet, enemyHitEventData));

                Explode();
            }
            else if (collision.gameObject.layer == LayerMask.NameToLayer(Layers.PLAYER))
            {
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.EnemyHitByPlayer));

                Explode();
            }
        }

        void Move()
        {
            var r2d = GetComponent<Rigidbody2D>();

            // The fixed speed is negated so enemies always travel left, unaffected by later speed
            // changes, slowdown or wind.
            var x = _speed * Time.fixedDeltaTime * -1;

            r2d.MovePosition(r2d.position + new Vector2(x, 0f));
        }

        void Explode()
        {
            var animator = GetComponent<Animator>();
            animator.Play(AnimationStates.EXPLODE);

            // Disabling the collider prevents further trigger events while the explosion plays.
            GetComponent<BoxCollider2D>().enabled = false;

            _isExploding = true;
        }

        void DestroyEnemy()
        {
            var eventData = new EnemyDestroyedEventData()
            {
                Enemy = gameObject
            };

            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.EnemyDestroyed, eventData));
        }
    }
}
