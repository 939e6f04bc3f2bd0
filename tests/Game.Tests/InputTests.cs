/*
 * Drives the game through scripted input and checks how keyboard and touch map to firing and
 * thrust. X fires on release. A short Space tap fires, while a held Space lifts the player. On
 * touch, the left half fires when lifted and the right half thrusts. Each test starts a game,
 * issues timed commands through Do, then reads the player's position and the count of weapon-fired
 * log entries. The touch test also steps the four tilt tuning values up and back down through
 * their buttons before tilting.
 */
using System.Linq;
using Xunit;

namespace RocketMan.Tests
{
    public class InputTests : Harness
    {
        /// <summary>
        /// Read live on each access, so a value taken before a wait can be compared with one taken
        /// after it.
        /// </summary>
        private static float X => Player.transform.position.x;

        private static float Y => Player.transform.position.y;

        /// <summary>
        /// Counts every weapon-fired entry in the whole log, so it gives the total shots since the
        /// game started, not since the last check.
        /// </summary>
        private int Shots => Log.Count(l => l == "♪ weaponFired");

        [Fact]
        public void KeyboardXFiresOnRelease()
        {
            StartGame();
            // Holding X for 0.3 s must produce neither a bullet nor a shot, so firing waits for
            // the release below.
            Do("press X", "wait 0.3");
            Assert.Empty(Named("bullet"));
            Assert.Equal(0, Shots);
            Do("release X", "wait 0.05");
            Assert.Single(Named("bullet"));
            Assert.Equal(1, Shots);
        }

        [Fact]
        public void SpaceBarTapFiresAndHoldThrusts()
        {
            StartGame();
            var ground = Y;
            Do("press Space", "wait 0.05", "release Space", "wait 0.05");
            Assert.Single(Named("bullet"));
            // Precision 3 means the tap must leave the height unchanged to three decimal places,
            // so a tap gives no thrust.
            Assert.Equal(ground, Y, 3);

            Do("press Space", "wait 0.6");
            Assert.True(Y > ground + 2);
            Do("release Space", "wait 0.1");
            // Height is sampled 0.1 s after release and again 0.1 s later; a drop between the two
            // shows thrust has ended rather than still lifting.
            var y = Y;
            Do("wait 0.1");
            Assert.True(Y < y);                              // thrust stopped
            Assert.Equal(1, Shots);                          // and the hold did not fire
        }

        [Fact]
        public void TouchFiresOnTheLeftThrustsOnTheRightAndTiltMoves()
        {
            StartGame();
            Assert.Equal(("0.10", "5.50", "2.00", "0.30"), Tuning());
            // Each button moves its value one step: smoothing 0.10 to 0.20, sensitivity 5.50 to
            // 5.40, tilt range 2.00 to 2.10, threshold 0.30 to 0.20. The opposite buttons must
            // then restore the starting values exactly.
            Do("click IncreaseSmoothing", "click DecreaseSensitivity", "click IncreaseTiltRange", "click DecreaseActiveThreshold", "wait 0.02");
            Assert.Equal(("0.20", "5.40", "2.10", "0.20"), Tuning());
            Do("click DecreaseSmoothing", "click IncreaseSensitivity", "click DecreaseTiltRange", "click IncreaseActiveThreshold", "wait 0.02");
            Assert.Equal(("0.10", "5.50", "2.00", "0.30"), Tuning());

            var x = X;
            Do("tilt -0.5", "wait 0.3");
            Assert.True(X < x - 1);
            // A negative x scale shows the player turned to face left after tilting left.
            Assert.True(Player.transform.localScale.x < 0);
            x = X;
            Do("tilt 0.5", "wait 0.3");
            Assert.True(X > x + 1);
            Assert.True(Player.transform.localScale.x > 0);  // facing right, so the shot below stays on screen
            Do("tilt 0", "wait 0.3");

            var ground = Y;
            // The test treats x 300 as the left half of the screen and x 1000 as the right half.
            Do("touch 300 360", "wait 0.3");
            Assert.Equal(ground, Y, 3);                      // the left half does not thrust...
            Assert.Equal(0, Shots);
            Do("lift", "wait 0.05");
            Assert.Single(Named("bullet"));                  // ...it fires when lifted
            Assert.Equal(1, Shots);

            Do("touch 1000 360", "wait 0.3");
            Assert.True(Y > ground + 2);
            Do("lift", "wait 0.1");
            var y = Y;
            Do("wait 0.1");
            Assert.True(Y < y);
            Assert.Equal(1, Shots);
        }

        /// <summary>
        /// Returns the four tuning labels in the order smoothing, sensitivity, tilt range, active
        /// threshold, matching the tuples asserted above.
        /// </summary>
        private static (string, string, string, string) Tuning() =>
            (TextOf("smoothingText"), TextOf("sensitivityText"), TextOf("tiltRangeText"), TextOf("activeThresholdText"));
    }
}
