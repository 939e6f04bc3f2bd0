/*
 * Scrolls the game-scene background at a quarter of GameManager.ScaledSpeed (2 when that is 8),
 * and only while the game is in progress.
 */
using RocketMan.Common;
using UnityEngine;


namespace RocketMan.GameScene
{
    /// <summary>
    /// GameScene version of the BackgroundManager.
    /// </summary>
    public class GameSceneBackgroundManager : BackgroundManager
    {
        protected override float GetScrollSpeed()
        {
            return GameManager.ScaledSpeed / 4;
        }

        protected override bool ShouldUpdate()
        {
            return GameManager.State == GameState.InProgress;
        }
    }
}
