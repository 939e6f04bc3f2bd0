using System.Collections.Generic;

namespace RocketMan.Common
{
    /// <summary>
    /// How a power-up behaves: how long it lasts (0 = used at once, no timer), its modifier, how
    /// often it spawns and which types may not spawn while it is held.
    /// </summary>
    public class PowerUpConfiguration
    {
        public PowerUpType Type { get; set; }

        public float Duration { get; set; }

        public float Modifier { get; set; }

        public float SpawnWeight { get; set; }

        public IEnumerable<PowerUpType> Blocks { get; set; } = new PowerUpType[0];
    }
}
