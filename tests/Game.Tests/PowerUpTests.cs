/*
 * Exercises the power-up system end to end. It covers the manager's weighted choice of type, and
 * the message, icon and flashing label each type shows on collection. It also checks the expiry
 * messages of timed types, the turbo score rate, and where and how fast a spawned power-up moves.
 * The manager is disabled so random spawns cannot disturb the collection checks. Its private pick
 * method is called by reflection to sample its choices.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RocketMan.Common;
using RocketMan.GameScene.GamePlay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RocketMan.Tests
{
    public class PowerUpTests : Harness
    {
        /// <summary>
        /// Per type: the collection message, the expiry message or null for untimed types, and the
        /// label expected to flash or null. An icon is expected only where an expiry message
        /// exists.
        /// </summary>
        private static readonly (PowerUpType Type, string Collected, string Expired, string Flashes)[] Kinds =
        {
            (PowerUpType.UnlimitedFuel, "Unlimited fuel for 10s", "Unlimited fuel has expired", "fuelText"),
            (PowerUpType.PlayerTurbo, "Going turbo for 10s", "Turbo has expired", "scoreText"),
            (PowerUpType.WeaponUpgrade, "Weapon upgraded for 10s", "Weapon upgrade has expired", null),
            (PowerUpType.SpeedReset, "Speed reset back to 5mph", null, "speedText"),
            (PowerUpType.SpeedSlowDown, "Speed reduced for 10s", "Speed reduction has expired", "speedText"),
            (PowerUpType.ExtraFuel, "Fuel increased by 50", null, "fuelText"),
            (PowerUpType.Invincibility, "Invincible for 10s", "Invincibility has expired", null),
        };

        [Fact]
        public void PowerUpsSpawnByWeightAndShowMessagesIconsAndExpiries()
        {
            StartGame();
            var manager = Find("PowerUpManager").GetComponent<PowerUpManager>();
            manager.enabled = false;                         // no random power-ups until the end
            var picks = Picks(manager);
            Assert.Equal(7, picks.Count);
            // Out of 4000 picks, weight 2 of 8 expects about 1000, and each weight-1 type about
            // 500; the ranges allow for sampling spread.
            Assert.InRange(picks["powerUpExtraFuel"], 850, 1150);   // weight 2 of 8
            Assert.All(picks.Where(p => p.Key != "powerUpExtraFuel"), p => Assert.InRange(p.Value, 380, 620));

            Do("press Z");
            foreach (var kind in Kinds)
            {
                Collect(kind.Type);
                Assert.Empty(Named("powerUp" + kind.Type));
                Assert.Equal(kind.Collected, TextOf("messageText"));
                Assert.Equal(kind.Expired != null, IsShown("icon" + kind.Type));
                // Right after collection the flashing label's Text is expected to be disabled;
                // after all collections every such label must be enabled again.
                Assert.True(kind.Flashes == null || !Find(kind.Flashes).GetComponent<Text>().enabled);
                Do("wait 0.15");
            }
            Assert.Equal(7, Log.Count(l => l == "♪ powerUpCollected"));
            Assert.All(new[] { "fuelText", "scoreText", "speedText" }, t => Assert.True(Find(t).GetComponent<Text>().enabled));

            var score = Number("scoreText");
            Do("wait 1");
            // While turbo is active, a one-second wait must add between 1.45 and 1.55 to the
            // score.
            Assert.InRange(Number("scoreText") - score, 1.45f, 1.55f);   // turbo

            var seen = new HashSet<string>();
            Do("wait 7.5");
            // Polls every 0.05 s, up to 60 times (3 s), recording each message until all icons are
            // gone, since expiry messages can replace one another before a single read would see
            // them all.
            for (var i = 0; i < 60 && Kinds.Any(k => IsShown("icon" + k.Type)); i++)
            {
                seen.Add(TextOf("messageText"));
                Do("wait 0.05");
            }
            seen.Add(TextOf("messageText"));
            Assert.All(Kinds, k => Assert.False(IsShown("icon" + k.Type)));
            Assert.All(Kinds.Where(k => k.Expired != null), k => Assert.Contains(k.Expired, seen));

            KeepFlying();                                    // unlimited fuel held: extra fuel is left out
            picks = Picks(manager);
            Assert.False(picks.ContainsKey("powerUpExtraFuel"));
            // With extra fuel excluded, the six remaining equal weights each expect about 667 of
            // 4000 picks.
            Assert.All(picks, p => Assert.InRange(p.Value, 540, 800));

            manager.enabled = true;                          // its first spawn is long due, if a lane is free
            // Steps one frame at a time, up to 600 frames, until any object with a
            // PowerUpController exists; Single then requires exactly one.
            for (var i = 0; i < 600 && !Engine.SceneObjects.Any(g => g.GetComponent<PowerUpController>() != null); i++)
            {
                Frames(1);
            }
            var spawned = Engine.SceneObjects.Single(g => g.GetComponent<PowerUpController>() != null);
            var x = spawned.transform.position.x;
            Assert.True(x > 80f / 9f);                       // just off the right edge
            var fastest = 1.2f * Number("speedText");
            Do("wait 0.5");                                  // at 5 to 1.2 times the game speed
            // Over 0.5 s the object must move between half of the lower and half of the higher of
            // 5 and 1.2 times the shown speed, with 0.1 slack. For example, at speed 5 the bound
            // is 6, so the range is 2.4 to 3.1.
            Assert.InRange(x - spawned.transform.position.x, System.Math.Min(5, fastest) / 2 - 0.1f, System.Math.Max(5, fastest) / 2 + 0.1f);
        }

        /// <summary>The types the manager picks to spawn, 4000 times over.</summary>
        private static Dictionary<string, int> Picks(PowerUpManager manager)
        {
            // Reflection ties this call to the private method's name and to it taking no
            // arguments; if the method is not found, pick is null and Invoke throws.
            var pick = typeof(PowerUpManager).GetMethod("GetSpawnableObject", BindingFlags.NonPublic | BindingFlags.Instance);
            // Each call returns a GameObject, and grouping by its name counts how often each type
            // was chosen.
            return Enumerable.Range(0, 4000).Select(_ => ((GameObject)pick.Invoke(manager, null)).name)
                .GroupBy(n => n).ToDictionary(g => g.Key, g => g.Count());
        }
    }
}
