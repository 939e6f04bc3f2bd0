/*
 * Event payload carrying the enemy object that was destroyed.
 */
using UnityEngine;

namespace RocketMan.GameScene.EventData
{
    public class EnemyDestroyedEventData
    {
        public GameObject Enemy { get; set; }
    }
}
