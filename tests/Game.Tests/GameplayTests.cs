/*
 * Plays the game scene through scripted key presses, waits and frame steps, and checks the rules
 * of play by measuring positions, animator states, texts and the sound lines in the log. The tests
 * cover the countdown, score and speed growth, jetpack flight and fuel, platform and enemy
 * spawning and scrolling, bullets, wind, background looping and sound pausing. Positions are in
 * world units, measured against a screen running from ScreenLeft to ScreenRight. Most asserts use
 * ranges because time moves in frame-sized steps. Some cases that play would rarely give are set
 * up directly, by spawning a prefab at the player or by setting private lane state through
 * reflection.
 */
using System.Collections.Generic;
using System.Linq;
using RocketMan.Common;
using RocketMan.GameScene;
using RocketMan.GameScene.GamePlay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RocketMan.Tests
{
    public class GameplayTests : Harness
    {
        /// <summary>
        /// The half-width is the camera's orthographic size times its aspect; with the engine
        /// defaults of 5 and 1280/720 this gives 5 × 16/9 = 80/9, about 8.89.
        /// </summary>
        private const float ScreenLeft = -80f / 9f, ScreenRight = 80f / 9f;

        private static float X(GameObject g) => g.transform.position.x;

        private static float Y => Player.transform.position.y;

        private static string State(GameObject g) => g.GetComponent<Animator>().CurrentState;

        private static bool Gone(GameObject g) => !Engine.SceneObjects.Contains(g);

        /// <summary>
        /// Counts exact log lines, so each play of a sound can be counted, since AudioSource.Play
        /// writes "♪ " and the clip name.
        /// </summary>
        private int Count(string line) => Log.Count(l => l == line);

        [Fact]
        public void CountdownChimesThreeTwoOneThenStartsTheGame()
        {
            // The game scene is loaded directly rather than through StartGame, so the countdown is
            // seen from its first number.
            Load(Scenes.GAME);
            Assert.True(IsShown("startGameCountdownDialog"));
            Assert.Contains(TextOf("titleText"), Captions.START_GAME);
            Assert.Equal("3", TextOf("countdownText"));
            Assert.False(Find("pauseButton").GetComponent<Button>().interactable);

            // The chimes for "3" at the start and "2" after one second make two by 1.5 s; the
            // chime for "1" makes three by 2.5 s, and no fourth chime comes when play begins at
            // about 3 s.
            Do("wait 1.5");
            Assert.Equal("2", TextOf("countdownText"));
            Assert.Equal(2, Count("♪ countdownTimer"));
            Do("wait 1");
            Assert.Equal("1", TextOf("countdownText"));
            Assert.Equal(3, Count("♪ countdownTimer"));
            Assert.DoesNotContain("♪ music", Log);

            Do("wait 1");
            Assert.False(IsShown("startGameCountdownDialog"));
            Assert.True(Find("pauseButton").GetComponent<Button>().interactable);
            Assert.Equal(3, Count("♪ countdownTimer"));
            Assert.True(Log.IndexOf("♪ countdownStart") > Log.LastIndexOf("♪ countdownTimer"));
            Assert.Contains("♪ music", Log);
        }

        [Fact]
        public void ScoreGrowsOnePerSecondAndSpeedGrows()
        {
            StartGame();
            var (score, speed) = (Number("scoreText"), Number("speedText"));
            Do("wait 2");
            Assert.Matches(@"^Score: \d+\.\d\ds$", TextOf("scoreText"));
            Assert.Matches(@"^Speed: \d+\.\d\dmph$", TextOf("speedText"));
            // A rise of 2 over 2 s, give or take one frame, is one point per second; the speed
            // rises 0.05 to 0.2 over the same time.
            Assert.InRange(Number("scoreText") - score, 1.95f, 2.05f);
            Assert.InRange(Number("speedText") - speed, 0.05f, 0.2f);
        }

        [Fact]
        public void FlightLiftsBurnsFuelLandsIsCarriedStaysOnScreenAndFallsOut()
        {
            StartGame();
            var ground = Y;
            Do("press Z", "wait 0.4", "release Z");
            // Holding thrust for 0.4 s lifts the player more than 3 units and leaves the fuel
            // reading between 75 and 85.
            Assert.True(Y > ground + 3);
            Assert.InRange(Number("fuelText"), 75, 85);

            Do("wait 0.5");                                  // falls back onto the starting platform
            // Compared to 3 decimal places: the player lands back at the height it started from.
            Assert.Equal(ground, Y, 3);
            Do("wait 0.5");
            Assert.Equal("Fuel: 100", TextOf("fuelText"));   // refilled there
            var platform = Find("startingPlatform");
            var (px, fx) = (X(Player), X(platform));
            Do("wait 0.2");
            // Standing on the scrolling platform, the player is carried by the same x change, to 2
            // decimal places.
            Assert.Equal(X(platform) - fx, X(Player) - px, 2);

            px = X(Player);
            Do("press RightArrow", "wait 0.2");
            // A movement of 1.6 to 2.1 units in 0.2 s is 8 to 10.5 world units a second, measured
            // in world space while the platform underneath scrolls.
            Assert.InRange(X(Player) - px, 1.6f, 2.1f);
            Assert.True(Player.transform.localScale.x > 0);
            Do("release RightArrow", "press LeftArrow", "wait 0.6");
            Assert.True(Player.transform.localScale.x < 0);  // turned
            // The x ends between 0.19 and 0.51 inside ScreenLeft, so the player stops about half a
            // unit from the edge instead of leaving the screen.
            Assert.InRange(X(Player), ScreenLeft + 0.5f - 0.31f, ScreenLeft + 0.51f);

            Do("press Z", "wait 1.2");                       // the top stops it
            // 1.2 s of thrust is more than enough to reach the top, where y is held between 4.49
            // and 4.71, just under the camera's half-height of 5.
            Assert.InRange(Y, 4.49f, 4.71f);

            Do("release Z", "release LeftArrow");
            WaitFor(() => Log.Contains("♪ gameOver"), 20);
            Assert.InRange(Y, -5.91f, -5.5f);               // a sprite height below the lowest place on screen
        }

        [Fact]
        public void PlatformsSpawnAtTheRightScrollLeftAndLeave()
        {
            StartGame();
            var platform = Named("platform").First();
            // The +2 used for the right edge below treats 2 as the platform's half-width, so X - 2
            // is its left edge, which starts past the right of the screen.
            Assert.True(X(platform) - 2 > ScreenRight - 0.5f);
            var (x, speed) = (X(platform), Number("speedText"));
            Do("wait 1");
            // Moving left by about the displayed speed in one second shows that the speed reading
            // in mph is the scroll rate in world units per second.
            Assert.InRange(x - X(platform), speed - 0.1f, speed + 0.15f);

            var rightEdge = 0f;
            // The || stops rightEdge from being updated once the platform is gone, so it keeps the
            // last edge seen before removal.
            FlyUntil(() => Gone(platform) || (rightEdge = X(platform) + 2) < ScreenLeft, 15);
            Assert.True(Gone(platform));
            Assert.InRange(rightEdge, ScreenLeft, ScreenLeft + 0.6f);   // kept until wholly off screen

            // Lanes are given back: platforms still come long after each lane could have been used once.
            FlyUntil(() => false, 24);
            var late = Named("platform").ToList();
            // Any platform not in this snapshot is a new spawn, which can only come once a lane
            // has been freed.
            FlyUntil(() => Named("platform").Any(p => !late.Contains(p)), 8);
            Assert.Contains(Named("platform"), p => !late.Contains(p));
        }

        [Fact]
        public void EnemiesFlyLeftExplodeOnBulletsAndKnockThePlayerDown()
        {
            StartGame();
            var prefab = Find("EnemyManager").GetComponent<EnemyManager>().enemyPrefab;
            Do("press Z", "wait 0.3");
            // Spawning the enemy on the player's position makes their boxes overlap at once, so
            // the next physics step reports the contact.
            var touched = Object.Instantiate(prefab, Player.transform.position, Quaternion.identity);
            // Three frames leave room for a fixed step to run and for both objects to react to the
            // contact.
            Frames(3);
            Assert.Equal("EnemyExplode", State(touched));
            Assert.Equal("PlayerFallDown", State(Player));
            Assert.Contains("♪ enemyHitByPlayer", Log);
            var y = Y;
            Do("wait 0.1");
            // Z is still held from before, so a drop of more than half a unit in 0.1 s shows that
            // the knock-down overrides thrust.
            Assert.True(Y < y - 0.5f);                       // falls though thrust is held

            Do("wait 0.5");
            // The second contact comes about 0.6 s after the first, within the time the player
            // cannot be hurt.
            KeepFlying();
            var harmless = Object.Instantiate(prefab, Player.transform.position, Quaternion.identity);
            Frames(3);
            Assert.Equal("EnemyExplode", State(harmless));
            Assert.Equal("PlayerFlyUp", State(Player));       // invincible: only the enemy explodes
            Assert.Equal(1, Count("♪ enemyHitByPlayer"));

            Do("wait 1");
            var target = Object.Instantiate(prefab, Player.transform.position + new Vector3(4, 0, 0), Quaternion.identity);
            // The target is 4 units ahead of a player facing right, so one shot reaches it well
            // within 0.3 s; the bullet is used up by the hit.
            Do("press X", "wait 0.05", "release X", "wait 0.3");
            Assert.Equal("EnemyExplode", State(target));
            Assert.Empty(Named("bullet"));
            Assert.Contains("♪ enemyHitByBullet", Log);
            Do("wait 0.6");
            Assert.True(Gone(target));

            var mine = new[] { touched, harmless, target };
            // The three enemies placed by hand are left out, so that only an enemy spawned by the
            // game near the right edge is timed.
            WaitFor(() => Named("enemy").Any(e => X(e) > ScreenRight - 1 && !mine.Contains(e)), 10);
            var enemy = Named("enemy").First(e => X(e) > ScreenRight - 1 && !mine.Contains(e));
            var (x, fastest) = (X(enemy), 1.2f * Number("speedText"));
            Do("wait 0.5");                                  // at 5 to 1.2 times the game speed
            // Enemy speed lies between 5 and 1.2 times the game speed, so half a second covers
            // half of that. For example, a speed reading of 4 gives fastest = 4.8, so the expected
            // range is 2.4 - 0.1 to 2.5 + 0.1.
            Assert.InRange(x - X(enemy), System.Math.Min(5, fastest) / 2 - 0.1f, System.Math.Max(5, fastest) / 2 + 0.1f);

            // Every lane blocked by other managers' objects before any enemy came: no enemy, and no error each frame.
            Load(Scenes.GAME);
            // The lane table is a private static field read by reflection, so it is shared by
            // every SidewaysScrollingObjectManager; if the field is renamed, GetField returns null
            // and this line throws.
            var lanes = (Dictionary<string, SpawnLane[]>)typeof(SidewaysScrollingObjectManager)
                .GetField("_spawnLaneDictionary", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            foreach (var lane in lanes["POWER_UPS"].Concat(lanes["PLATFORMS"]))
            {
                // Any nonzero instance id marks a lane as taken; the lanes are never freed,
                // because no object with id 1 exists to leave them.
                lane.OccupiedByInstance = 1;
            }
            Do("wait 8");
            Assert.Empty(Named("enemy"));
            // Eight seconds of play must pass with no error lines logged, so having nowhere to
            // spawn has to be handled quietly every frame.
            Assert.DoesNotContain(Log, l => l.StartsWith("error:"));
        }

        [Fact]
        public void BulletsFlyTheWayThePlayerFacesGrowWithUpgradeAndLeave()
        {
            StartGame();
            Do("press X", "wait 0.05", "release X", "wait 0.05");
            var right = Named("bullet").Single();
            Assert.True(X(right) > X(Player));
            Assert.True(right.transform.localScale.x > 0);
            var x = X(right);
            Do("wait 0.2");
            // 2.9 to 3.1 units in 0.2 s is 15 units a second for a bullet going right.
            Assert.InRange(X(right) - x, 2.9f, 3.1f);

            // A short tap turns the player to face left before the next shot.
            Do("press LeftArrow", "wait 0.05", "release LeftArrow");
            Do("press X", "wait 0.05", "release X", "wait 0.05");
            var left = Named("bullet").Single(b => b != right);
            Assert.True(X(left) < X(Player));
            Assert.True(left.transform.localScale.x < 0);
            x = X(left);
            Do("wait 0.1");
            // A movement of 1.9 to 2.1 in 0.1 s is 19 to 21 units a second, which holds while the
            // game speed is about 4 to 6.
            Assert.InRange(x - X(left), 1.9f, 2.1f);      // 15 plus the game speed

            var leftEdge = 0f;
            for (var i = 0; i < 60 && !Gone(right); i++)
            {
                // Read before each frame step, so the last value kept is the bullet's left edge, x
                // minus its 0.2 half-width, on the frame before it was removed.
                leftEdge = X(right) - 0.2f;
                Frames(1);
            }
            Assert.True(Gone(right));
            Assert.InRange(leftEdge, ScreenRight - 0.31f, ScreenRight);   // removed once wholly off screen
            Assert.True(Gone(left));

            Collect(PowerUpType.WeaponUpgrade);
            Do("press X", "wait 0.05", "release X", "wait 0.05");
            var big = Named("bullet").Single();
            // Doubled in size by the upgrade, and x is negative because the player still faces
            // left from the earlier turn.
            Assert.Equal(new Vector3(-2, 2, 1), big.transform.localScale);
        }

        [Fact]
        public void WindBlowsGustsHalvesSpeedThenStops()
        {
            StartGame();
            KeepFlying();
            // kept is when KeepFlying was last called, and it is renewed every 8 s while no wind
            // has come; speed keeps the last reading taken before the wind.
            var (kept, speed) = (Time.time, 0f);
            // The loop stops at 31 s of game time even if no wind has come, and the range check
            // below then fails.
            while (!Log.Contains("♪ wind") && Time.time < 31)
            {
                speed = Number("speedText");
                Do("wait 0.1");
                if (Time.time - kept > 8 && !Log.Contains("♪ wind"))
                {
                    KeepFlying();
                    kept = Time.time;
                }
            }
            var start = Time.time;
            Assert.InRange(start, 15, 30.2f);
            Assert.Equal("Ride the jet stream dude!", TextOf("messageText"));
            Do("wait 0.1");
            // Within one 0.1 s step of the wind sound, the speed falls to half of the last reading
            // taken before it.
            Assert.InRange(Number("speedText") / speed, 0.48f, 0.52f);
            var gust = Named("windGust").First();
            var x = X(gust);
            Assert.True(x < 0);
            Frames(2);
            // A gust starts left of centre and moves right across the screen.
            Assert.True(X(gust) > x);

            KeepFlying();
            var wind = Find("windSource").GetComponent<AudioSource>();
            Do("click pauseButton", "wait 0.5");
            Assert.False(wind.isPlaying);
            Do("click continueButton", "wait 0.1");
            // Pausing stops the wind sound, and continuing plays it again.
            Assert.True(wind.isPlaying);

            // The wait is formatted with the invariant culture, so the command always carries a
            // decimal point, e.g. "wait 2.35" and never "wait 2,35", whatever the machine's
            // culture.
            Do(System.FormattableString.Invariant($"wait {start + 7.8f - Time.time}"));
            Assert.NotEmpty(Named("windGust"));
            speed = Number("speedText");
            Do("wait 0.3");
            // Just under 8 s after the wind began, the speed doubles back to its earlier value
            // within 0.3 s.
            Assert.InRange(Number("speedText") / speed, 1.95f, 2.1f);
            Do("wait 2.3");
            // By about 10.4 s after the wind began, all gusts are gone and the wind sound has
            // stopped.
            Assert.Empty(Named("windGust"));
            Assert.False(wind.isPlaying);
        }

        [Fact]
        public void BackgroundScrollsAtAQuarterOfTheSpeedAndLoops()
        {
            StartGame();
            var (one, two, platform) = (Find("backgroundTile1"), Find("backgroundTile2"), Find("startingPlatform"));
            // The starting gap between the two tiles is taken as the tile width.
            var width = X(two) - X(one);
            var (tile, ground) = (X(one), X(platform));
            Do("wait 1");
            // In the same second, the tile moves 0.24 to 0.26 of the distance the platform moves.
            Assert.InRange((tile - X(one)) / (ground - X(platform)), 0.24f, 0.26f);

            FlyUntil(() => X(one) > X(two), 25);            // the first tile went behind the second
            // When it loops, tile one is placed exactly one width to the right of tile two, to 2
            // decimal places.
            Assert.Equal(width, X(one) - X(two), 2);
            Assert.True(X(two) - width / 2 < ScreenLeft);   // which still covers the screen
        }

        [Fact]
        public void SoundsPlayMusicAndJetpackPausedAndResumedWithTheGame()
        {
            StartGame();
            var music = Find("musicSource").GetComponent<AudioSource>();
            var jetpack = Find("rocketPackSource").GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            Assert.False(jetpack.isPlaying);

            Do("press Z", "wait 0.2");
            Assert.Contains("♪ jetpack", Log);
            Assert.True(jetpack.isPlaying);
            Do("release Z");
            Frames(4);
            // Four frames after release the jetpack is still playing but quieter, so its sound
            // fades rather than stopping at once.
            Assert.True(jetpack.isPlaying && jetpack.volume < 1);   // fading out
            Do("wait 0.2");
            Assert.False(jetpack.isPlaying);
            // Once the fade ends, the source is stopped and its volume is set back to 1 for the
            // next burn.
            Assert.Equal(1f, jetpack.volume);

            Do("press Z", "wait 0.2", "click pauseButton");
            var played = Count("♪ jetpack");
            Do("wait 0.5");
            Assert.False(music.isPlaying);
            Assert.False(jetpack.isPlaying);
            Assert.Equal(played, Count("♪ jetpack"));
            Do("click continueButton", "wait 0.1");
            Assert.True(music.isPlaying);
            Assert.True(jetpack.isPlaying);
            // In the engine, Play writes a "♪" line but UnPause writes none, so an unchanged count
            // shows that the jetpack was unpaused and not played again.
            Assert.Equal(played, Count("♪ jetpack"));       // resumed, not restarted

            Do("release Z");
            WaitFor(() => Log.Contains("♪ gameOver"), 20);
            // Game over stops the music.
            Assert.False(music.isPlaying);
        }
    }
}
