/*
 * Event payload naming the type of power-up that has expired.
 */
using RocketMan.Common;

namespace RocketMan.GameScene.EventData
{
    public class PowerUpExpiredEventData
    {
        public PowerUpType Type { get; set; }
    }
}
