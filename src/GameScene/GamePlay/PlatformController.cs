/*
 * Scrolls a platform left each physics step at the game's current scaled speed while the game is
 * in progress.
 */
using RocketMan.Common;
using UnityEngine;

namespace RocketMan.GameScene.GamePlay
{
    public class PlatformController : MonoBehaviour
    {
        void FixedUpdate()
        {
            if (GameManager.State == GameState.InProgress)
            {
                Move();
            }
        }

        void Move()
        {
            var r2d = GetComponent<Rigidbody2D>();

            // For example, with speed 5 and a 0.02 s fixed step, the platform moves 0.1 units left
            // per step.
            var x = GameManager.ScaledSpeed * Time.fixedDeltaTime * -1;

            r2d.MovePosition(r2d.position + new Vector2(x, 0f));
        }
    }
}
