/*
 * String constants grouped by purpose, so other classes refer to tags, scene names, spawner ids,
 * layers and saved-preference keys by one shared value; Scenes.GAME, for example, is passed to
 * SceneManager.LoadScene, so it must match a scene name in the build.
 */
using UnityEngine;

namespace RocketMan.Common
{
    public static class Tags
    {
        public const string PLAYER = "Player";
        public const string PLATFORM = "Platform";
        public const string BACKGROUND_TILE = "BackgroundTile";
    }

    public static class Scenes
    {
        public const string GAME = "GameScene";
        public const string MAIN_MENU = "MainMenuScene";
    }

    public static class SpawnerIds
    {
        public const string PLATFORM_SPAWNER = "PLATFORMS";
        public const string ENEMY_SPAWNER = "ENEMIES";
        public const string POWER_UP_SPAWNER = "POWER_UPS";
    }

    public static class Layers
    {
        public const string PLATFORM = "Platform";
        public const string BULLET = "Bullet";
        public const string ENEMY = "Enemy";
        public const string PLAYER = "Player";
    }

    /// <summary>
    /// Keys for PlayerPrefs; UIManager reads HIGH_SCORE and LAST_SCORE as floats, with 0 as the
    /// default.
    /// </summary>
    public static class PlayerPrefKeys
	{
        public const string HIGH_SCORE = "HighScore";
        public const string LAST_SCORE = "LastScore";
        public const string PLAYER_INITIALS = "Initials";
	}
}
