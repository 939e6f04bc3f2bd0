/*
 * Event payload giving the point where a fired bullet spawns and the direction it travels.
 */
using RocketMan.Common;
using UnityEngine;

namespace RocketMan.GameScene.EventData
{
    public class WeaponFiredEventData
    {
        public Vector2 SpawnPoint { get; set; }

        public Direction Direction { get; set; }
    }
}
