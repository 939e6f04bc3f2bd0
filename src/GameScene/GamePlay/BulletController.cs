/*
 * Moves a bullet horizontally each physics step while the game is in progress, mirroring its
 * sprite whenever its direction switches between left and right.
 */
using RocketMan.Common;
using UnityEngine;

namespace RocketMan.GameScene.GamePlay
{
    public class BulletController : MonoBehaviour
    {
        public Direction Direction { get; private set; }

        void Awake()
        {
            Direction = Direction.Right;
        }

        void FixedUpdate()
        {
            if (GameManager.State == GameState.InProgress)
            {
                Move();
            }
        }

        internal void SetDirection(Direction direction)
        {
            // The sprite is mirrored only on a left/right reversal; setting the same direction
            // again leaves the scale unchanged.
            if ((Direction == Direction.Right && direction == Direction.Left) ||
                (Direction == Direction.Left && direction == Direction.Right))
            {
                var scale = transform.localScale;
                scale.x *= -1;
                transform.localScale = scale;
            }

            Direction = direction;
        }

        /// <summary>
        /// Scales x and y by the same factor, so a negative x from an earlier flip keeps its sign.
        /// </summary>
        internal void MultiplyScale(float multiplier)
        {
            var currentLocalScale = transform.localScale;
            currentLocalScale.x = currentLocalScale.x * multiplier;
            currentLocalScale.y = currentLocalScale.y * multiplier;
            transform.localScale = currentLocalScale;
        }

        void Move()
        {
            var r2d = GetComponent<Rigidbody2D>();

            // Left-moving bullets also travel at the world's scroll speed: with ScaledSpeed 5 they
            // move 20 units/s left, while right-moving bullets move a flat 15 units/s.
            var x = (Direction == Direction.Left) ?
                (-15f - GameManager.ScaledSpeed) * Time.fixedDeltaTime :
                15f * Time.fixedDeltaTime;

            r2d.MovePosition(r2d.position + new Vector2(x, 0f));
        }
    }
}
