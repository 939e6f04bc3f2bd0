/*
 * Event payload pairing the hit enemy with the bullet object involved.
 */
using UnityEngine;

namespace RocketMan.GameScene.EventData
{
    public class EnemyHitEventData
    {
        public GameObject Enemy { get; set; }
        public GameObject Bullet { get; set; }
    }
}
