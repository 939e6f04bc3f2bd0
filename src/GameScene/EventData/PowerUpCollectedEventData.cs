/*
 * Event payload naming the collected power-up's type and the scene object that was picked up.
 */
using UnityEngine;
using RocketMan.Common;

namespace RocketMan.GameScene.EventData
{
    public class PowerUpCollectedEventData
    {
        public PowerUpType Type { get; set; }

        public GameObject PowerUp { get; set; }
    }
}
