namespace RocketMan.Common
{    
    /// <summary>
    /// Enums shared by the game scene and menu; reordering members changes their numeric values.
    /// </summary>
    public enum Direction 
    {
        Left,
        Right
    }

    public enum GameState
    {
        /// <summary>
        /// initial setup of game scene
        /// </summary>
        Loading,

        /// <summary>
        /// Sits between Loading and InProgress.
        /// </summary>
        Starting,

        /// <summary>
        /// gameplay is underway
        /// </summary>
        InProgress,

        /// <summary>
        /// player has paused gameplay
        /// </summary>
        Paused,

        /// <summary>
        /// player has lost 
        /// </summary>
        GameOver
    }

    public enum PlayerState
    {
        /// <summary>
        /// player is in freefall 
        /// </summary>
        Flying,

        /// <summary>
        /// player is falling to the ground 
        /// </summary>
        Falling,

        /// <summary>
        /// player has landed on a platform
        /// </summary>
        OnPlatform,

        /// <summary>
        /// player has been sent flying to the ground because they were left on a platform for too long
        /// </summary>
        Dropping,
        /// <summary>
        /// Has no description yet, unlike the other player states.
        /// </summary>
        Hit
    }

    public enum PlayerMovement
    {
        Left,
        Right,
        Still
    }

    /// <summary>
    /// Power-ups the game scene can spawn and apply.
    /// </summary>
    public enum PowerUpType
    {
        Invincibility,
        ExtraFuel,
        UnlimitedFuel,
        PlayerTurbo,
        WeaponUpgrade,
        SpeedSlowDown,
        SpeedReset
    }
}
