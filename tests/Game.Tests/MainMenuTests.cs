/*
 * Checks the main menu scene. Stored high and last scores appear with two decimals and an s
 * suffix, or n/a when nothing is stored. The how-to-play dialog disables the menu buttons while it
 * is open. Starting a new game loads the game scene with its countdown. Every button press logs
 * one click sound, and the locale label echoes what PreciseLocale reports. Scores are written to
 * PlayerPrefs and the scene is loaded again so the labels read them.
 */
using System.Linq;
using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;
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
            // 12.345 rounds to 12.35 and 3.2 pads to 3.20, which shows the two-decimal formatting.
            Assert.Equal("High Score: 12.35s", TextOf("highScoreText"));
            Assert.Equal("Last Score: 3.20s", TextOf("lastScoreText"));
        }

        [Fact]
        public void HowToPlayDisablesTheMenuUntilClosed()
        {
            Load(RocketMan.Common.Scenes.MAIN_MENU);
            Do("click howToPlayButton");
            Assert.True(IsShown("howToPlayDialog"));
            Assert.All(MenuButtonsClickable(), Assert.False);

            Do("click closeButton");                         // no wait: the click's frame starts the dialog
            Assert.False(IsShown("howToPlayDialog"));
            Assert.All(MenuButtonsClickable(), Assert.True);
        }

        [Fact]
        public void StartNewGameLoadsTheGameScene()
        {
            Load(RocketMan.Common.Scenes.MAIN_MENU);
            Do("click startNewGameButton", "wait 0.1");
            // Log.Last throws if no entry starts with "scene:", so this also checks that a scene
            // load was logged at all.
            Assert.Equal("scene: GameScene", Log.Last(l => l.StartsWith("scene:")));
            Assert.True(IsShown("startGameCountdownDialog"));
        }

        [Fact]
        public void EveryMenuButtonAndDialogClosePlaysTheClick()
        {
            Load(RocketMan.Common.Scenes.MAIN_MENU);
            var clicks = 0;
            // closeButton follows each dialog-opening button so that the next menu button can be
            // reached again.
            foreach (var button in new[] { "howToPlayButton", "closeButton", "rankingsButton", "closeButton", "startNewGameButton" })
            {
                Do($"click {button}", "wait 0.1");
                // Pre-increment makes the expected count 1 after the first click, 2 after the
                // second, and so on, so each press must add exactly one click entry.
                Assert.Equal(++clicks, Log.Count(l => l == "♪ buttonClicked"));
            }
        }

        [Fact]
        public void LocaleLabelShowsTheDeviceLocale()
        {
            Load(RocketMan.Common.Scenes.MAIN_MENU);
            Do("wait 0.1");
            var text = TextOf("localeText");
            Assert.Contains($"LANGUAGE ID: {PreciseLocale.GetLanguageID()}", text);
            Assert.Contains($"LANGUAGE: {PreciseLocale.GetLanguage()}", text);
            Assert.Contains($"REGION: {PreciseLocale.GetRegion()}", text);
            Assert.Contains($"CURRENCY CODE: {PreciseLocale.GetCurrencyCode()}", text);
            Assert.Contains($"CURRENCY SYMBOL: {PreciseLocale.GetCurrencySymbol()}", text);
        }

        /// <summary>
        /// Reads the interactable flag of the three menu buttons in a fixed order; the dialog test
        /// expects all false while it is open and all true after closing.
        /// </summary>
        private static bool[] MenuButtonsClickable() =>
            new[] { "startNewGameButton", "howToPlayButton", "rankingsButton" }
                .Select(name => Find(name).GetComponent<Button>().interactable).ToArray();
    }
}
