using RocketMan.Common;
using UnityEngine;
using Xunit;

namespace RocketMan.Tests
{
    public class MainMenuTests : Harness
    {
        [Fact]
        public void ScoresShowNotAvailableUntilStoredThenInSeconds()
        {
            Load(RocketMan.Common.Scenes.MAIN_MENU);
            Assert.Equal("High Score: n/a", TextOf("highScoreText"));
            Assert.Equal("Last Score: n/a", TextOf("lastScoreText"));

            PlayerPrefs.SetFloat(PlayerPrefKeys.HIGH_SCORE, 12.345f);
            PlayerPrefs.SetFloat(PlayerPrefKeys.LAST_SCORE, 3.2f);
            Load(RocketMan.Common.Scenes.MAIN_MENU);
            Assert.Equal("High Score: 12.35s", TextOf("highScoreText"));
            Assert.Equal("Last Score: 3.20s", TextOf("lastScoreText"));
        }
    }
}
