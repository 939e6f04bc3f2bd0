/*
 * Event kinds carried by RocketManEvent through EventManager; listeners register a handler per
 * kind, and raising an event reaches only handlers registered for that kind, as with
 * ButtonClicked, HelpDialogClosed and RankingsDialogClosed in the main menu.
 */
namespace RocketMan.Common
{
    public enum RocketManEventType
    {
        FuelLevelChanged,
        ThrustEngaged,
        ThrustDisengaged,
        WeaponTriggerPulled,
        WeaponFired,
        EnemyHitByBullet,
        EnemyDestroyed,
        PowerUpCollected,
        PowerUpExpired,
        WindStoppedBlowing,
        WindStartedBlowing,
        PlayerMove,
        GameStarted,
        GamePaused,
        GameUnpaused,
        GameOver,
        GameEnded,
        EndGameRequested,
        EndGameRequestCancelled,
        HelpDialogClosed,
        SaveHighScoreRequested,
        SaveHighScoreFailed,
        RankingsDialogClosed,
        EnemyHitByPlayer,
        ButtonClicked
    }
}
