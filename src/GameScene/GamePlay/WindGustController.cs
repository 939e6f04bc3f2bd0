/*
 * Moves a wind gust rightward on each physics step at a speed set by WindManager, and destroys it
 * once its next position reaches x = 0; MultiplyScale sizes it at spawn.
 */
using RocketMan.Common;
using UnityEngine;

namespace RocketMan.GameScene.GamePlay
{
    public class WindGustController : MonoBehaviour
    {
        float _speed;
        
        private void FixedUpdate()
        {
            if (GameManager.State == GameState.InProgress)
            {
                Move();
            }
        }

        private void Move()
        {
            Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
            var pos = rb2d.position + new Vector2(_speed * Time.fixedDeltaTime, 0);
            // Gusts start at x = -12, so at speed 10 a gust lasts about 1.2 seconds.
            if (pos.x >= 0)
            {
                Destroy(gameObject);
            }
            rb2d.MovePosition(pos);

        }

        internal void SetSpeed(float speed)
        {
            _speed = speed;
        }

        internal void MultiplyScale(float multiplier)
        {
            var scale = transform.localScale;
            // Only x and y are scaled; z keeps its prefab value.
            scale.x = scale.x * multiplier;
            scale.y = scale.y * multiplier;
            transform.localScale = scale;
        }
    }
}
