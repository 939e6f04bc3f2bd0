namespace RocketMan.Common
{
    /// <summary>
    /// Game settings; one power-up configuration per PowerUpType.
    /// </summary>
    public static class Configuration
    {
        public static readonly PowerUpConfiguration[] POWER_UP_CONFIGURATIONS =
        {
            new PowerUpConfiguration { Type = PowerUpType.Invincibility, Duration = 10, Modifier = 0, SpawnWeight = 1 },
            // Modifier is the fuel added.
            new PowerUpConfiguration { Type = PowerUpType.ExtraFuel, Duration = 0, Modifier = 50, SpawnWeight = 2 },
            new PowerUpConfiguration { Type = PowerUpType.UnlimitedFuel, Duration = 10, Modifier = 0, SpawnWeight = 1, Blocks = new[] { PowerUpType.ExtraFuel } },
            // Modifier multiplies speed and score rate.
            new PowerUpConfiguration { Type = PowerUpType.PlayerTurbo, Duration = 10, Modifier = 1.5f, SpawnWeight = 1 },
            // Modifier is the bullet scale.
            new PowerUpConfiguration { Type = PowerUpType.WeaponUpgrade, Duration = 10, Modifier = 2, SpawnWeight = 1 },
            // Modifier divides the speed.
            new PowerUpConfiguration { Type = PowerUpType.SpeedSlowDown, Duration = 10, Modifier = 2, SpawnWeight = 1 },
            new PowerUpConfiguration { Type = PowerUpType.SpeedReset, Duration = 0, Modifier = 0, SpawnWeight = 1 }
        };
    }
}
