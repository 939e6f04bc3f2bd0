/*
 * Checks gameplay rules. Spawn lanes are tested for overlap, and platforms, enemies and power-ups
 * must never share a lane. Power-up timers must restart on recollection, and speed reset must end
 * a slow-down. Thrust stays locked out until fuel refills to ten. A Space press must be held long
 * enough to thrust instead of fire. Lifting the thrust finger must stop thrust while another
 * finger stays down. Most tests start a game, script input through Do and frame stepping, then
 * read the player's height, labels and shot count.
 */
using System.Collections.Generic;
using System.Linq;
using RocketMan.Common;
using RocketMan.GameScene;
using RocketMan.GameScene.GamePlay;
using UnityEngine;
using Xunit;

namespace RocketMan.Tests
{
    public class RulesTests : Harness
    {
        private static float Y => Player.transform.position.y;

        private int Shots => Log.Count(l => l == "♪ weaponFired");

        [Fact]
        public void SpawnLanesIntersectRangesTouchingOrEnclosingThem()
        {
            var lane = new SpawnLane(9f, 0f, 1f);            // -0.5 to 0.5
            Assert.True(lane.Intersects(0.5f, 1.5f));        // touching its top
            Assert.True(lane.Intersects(-1.5f, -0.5f));      // touching its bottom
            Assert.True(lane.Intersects(-2f, 2f));           // enclosing it
            Assert.True(lane.Intersects(-0.2f, 0.2f));       // inside it
            Assert.True(lane.Intersects(0.2f, 0.9f));
            Assert.False(lane.Intersects(0.6f, 1.5f));
            Assert.False(lane.Intersects(-1.5f, -0.6f));
            // Lanes centred at 0 and 1, each of height 1, touch at 0.5, which counts as
            // intersecting; one at -1.2 spans -1.7 to -0.7 and misses.
            Assert.True(lane.Intersects(new SpawnLane(9f, 1f, 1f)));
            Assert.False(lane.Intersects(new SpawnLane(9f, -1.2f, 1f)));
        }

        [Fact]
        public void SpawnedObjectsOfAllManagersNeverShareALane()
        {
            StartGame();
            var seen = new HashSet<GameObject>();
            // The callback always returns false, so the flight never stops early and every frame
            // up to the limit is checked.
            FlyUntil(() =>
            {
                var live = Engine.SceneObjects.Where(g => g.activeInHierarchy && (g.name == "startingPlatform" || g.name == "platform"
                    || g.GetComponent<EnemyController>() != null || g.GetComponent<PowerUpController>() != null)).ToList();
                seen.UnionWith(live);
                foreach (var a in live)
                {
                    foreach (var b in live.Where(b => b != a))
                    {
                        var (ba, bb) = (a.GetComponent<SpriteRenderer>().bounds, b.GetComponent<SpriteRenderer>().bounds);
                        // Two vertical spans overlap when each starts below the other's top; the
                        // 1e-3 margin lets spans that only touch, or overlap by less than that,
                        // pass.
                        Assert.False(ba.min.y < bb.max.y - 1e-3f && bb.min.y < ba.max.y - 1e-3f, $"{a.name} at {ba.center} shares a lane with {b.name} at {bb.center}");
                    }
                }
                return false;
            }, 30);
            // These counts show the run spawned enough objects for the pairwise check to mean
            // something.
            Assert.True(seen.Count(g => g.name == "platform") >= 5);
            Assert.True(seen.Count(g => g.name == "enemy") >= 5);
            Assert.Contains(seen, g => g.GetComponent<PowerUpController>() != null);
        }

        [Fact]
        public void PowerUpTimersRestartOnRecollectUntimedOnesNeverExpireAndSpeedResetEndsSlowDown()
        {
            StartGame();
            Find("PowerUpManager").GetComponent<PowerUpManager>().enabled = false;
            KeepFlying();
            Collect(PowerUpType.PlayerTurbo);

            Collect(PowerUpType.ExtraFuel);
            Do("wait 1");
            Assert.Equal("Fuel increased by 50", TextOf("messageText"));

            var speed = Number("speedText");
            Collect(PowerUpType.SpeedSlowDown);
            // Slow-down is expected to halve the shown speed, within one percent either way.
            Assert.InRange(Number("speedText") / speed, 0.49f, 0.51f);
            Collect(PowerUpType.SpeedReset);
            // Speed reset ends the active slow-down at once, hiding its icon and showing its
            // expiry message.
            Assert.Equal("Speed: 5.00mph", TextOf("speedText"));
            Assert.False(IsShown("iconSpeedSlowDown"));
            Assert.Equal("Speed reduction has expired", TextOf("messageText"));
            Do("wait 0.5");
            Collect(PowerUpType.PlayerTurbo);                // 1.7 s after the first
            Do("wait 7");
            KeepFlying();
            Do("wait 1.5");                                  // over 10 s after the first
            // Recollecting restarted the 10 s timer, so turbo is still active more than ten
            // seconds after the first collection.
            Assert.True(IsShown("iconPlayerTurbo"));
            Assert.NotEqual("Turbo has expired", TextOf("messageText"));
            Do("wait 2");
            Assert.False(IsShown("iconPlayerTurbo"));
            Assert.Equal("Turbo has expired", TextOf("messageText"));
        }

        [Fact]
        public void FuelLocksThrustOutUntilTenAndShowsBonusAndUnlimited()
        {
            StartGame();
            Do("press Z", "press LeftArrow");
            // Fuel drains while LeftArrow is held; WaitFor allows up to 3 s for the label to reach
            // zero.
            WaitFor(() => TextOf("fuelText") == "Fuel: 000", 3);
            Do("release LeftArrow");
            var y = Y;
            Do("wait 0.1");
            Assert.True(Y < y - 0.5f);                       // thrust held, but no fuel

            WaitFor(() => Number("fuelText") > 0, 1);         // landed and refilling
            var ground = Y;
            // While fuel is below ten, the player must stay at ground height to four decimals on
            // every frame, even though thrust is still held.
            while (Number("fuelText") < 10)
            {
                Assert.Equal(ground, Y, 4);
                Frames(1);
            }
            Frames(5);
            // Five more frames after reaching ten are enough for the player to rise.
            Assert.True(Y > ground);                         // lifts again at 10

            Collect(PowerUpType.ExtraFuel);
            Collect(PowerUpType.ExtraFuel);
            // Two extra-fuel pickups push past 100, and the label then shows a bracketed
            // three-digit bonus starting with 0.
            Assert.Matches(@"^Fuel: 100 \[\+0\d\d\]$", TextOf("fuelText"));
            Collect(PowerUpType.UnlimitedFuel);
            Assert.Equal("Fuel: Unlimited!", TextOf("fuelText"));
        }

        [Fact]
        public void SpaceBarUnderTwoTenthsOfASecondFiresOverItThrusts()
        {
            StartGame();
            var ground = Y;
            for (var tap = 1; tap <= 2; tap++)               // the hold time restarts with each press
            {
                Do("press Space");
                // Eleven frames must stay under the hold limit, so the release counts as a tap and
                // fires.
                Frames(11);
                Do("release Space");
                Frames(1);
                Assert.Equal(tap, Shots);
            }
            Assert.Equal(ground, Y, 3);

            Do("press Space");
            Frames(11);
            // After eleven frames held the player is still grounded; five more cross the limit and
            // thrust begins.
            Assert.Equal(ground, Y, 3);
            Frames(5);
            Assert.True(Y > ground);
            Do("release Space");
            Frames(1);
            // Releasing after a thrust hold fires nothing, so the count stays at two.
            Assert.Equal(2, Shots);
        }

        [Fact]
        public void ThrustStopsWhenTheThrustFingerLiftsThoughALeftOneStays()
        {
            StartGame();
            var ground = Y;
            Do("touch 300 360", "touch 1000 360", "wait 0.2");
            Assert.True(Y > ground + 1);
            Input.SetTouches(new Vector2(300, 360));         // the right-half finger lifts, the left one stays
            Do("wait 0.1");
            var y = Y;
            Do("wait 0.1");
            Assert.True(Y < y);
            // The left finger is still down, so no shot has fired yet; the shot comes only when it
            // lifts below.
            Assert.Equal(0, Shots);

            Do("lift", "wait 0.1");
            Assert.Equal(1, Shots);
        }
    }
}
