/*
 * Drives the game through scripted waits and clicks on objects by name, and checks each dialog by
 * which dialogs are shown, the texts they set and the last "scene:" line in the log. The pause
 * test walks through pause, continue, end game, cancel and confirm in one run. Game over and the
 * initials dialog are reached by waiting, up to the limit given to WaitFor, until the dialog
 * opens. Where a score server is started, its address goes into RocketManWebService.BaseUrl before
 * the save, and the saved entry is read back from it by device id.
 */
using System.Linq;
using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RocketMan.Tests
{
    public class DialogTests : Harness
    {
        [Fact]
        public void PauseFreezesTheGameAndEndGameAsksFirst()
        {
            StartGame();
            Do("wait 1", "click pauseButton", "wait 0.1");
            Assert.True(IsShown("pauseDialog"));
            // The score text and the platform position are taken while paused and must not change
            // over a further second, so both scoring and scrolling stop.
            var paused = TextOf("scoreText");
            var platform = Find("startingPlatform").transform.position;
            Do("wait 1");
            Assert.Equal(paused, TextOf("scoreText"));
            Assert.Equal(platform, Find("startingPlatform").transform.position);

            Do("click continueButton", "wait 0.5");
            Assert.False(IsShown("pauseDialog"));
            // Half a second after continuing, the score must have moved on from the paused value.
            Assert.NotEqual(paused, TextOf("scoreText"));

            // End game asks first: the confirmation replaces the pause dialog, and cancel brings
            // the pause dialog back rather than returning to play.
            Do("click pauseButton", "click endGameButton", "wait 0.1");
            Assert.False(IsShown("pauseDialog"));
            Assert.True(IsShown("endGameConfirmationDialog"));
            Do("click cancelButton", "wait 0.1");
            Assert.True(IsShown("pauseDialog"));
            Assert.False(IsShown("endGameConfirmationDialog"));

            // The menu repeats the game's score under a new label, e.g. "Score: 12.34s" is
            // expected as "Last Score: 12.34s".
            var score = TextOf("scoreText").Replace("Score:", "Last Score:");
            Do("click endGameButton", "click confirmButton", "wait 0.1");
            Assert.Equal("scene: MainMenuScene", Log.Last(l => l.StartsWith("scene:")));
            Assert.Equal(score, TextOf("lastScoreText"));
        }

        [Fact]
        public void GameOverShowsACaptionThenTheMenuAfterThreeSeconds()
        {
            // With 1000 stored and the run ending below it, the run ends through the game-over
            // dialog rather than the initials dialog, and the menu still shows the stored value as
            // "High Score: 1000.00s".
            PlayerPrefs.SetFloat(PlayerPrefKeys.HIGH_SCORE, 1000f);
            StartGame();
            WaitFor(() => IsShown("gameOverDialog"), 30);
            var title = TextOf("titleText");
            Assert.StartsWith("Game Over", title);
            // The title is "Game Over" followed by one of the captions in Captions.GAME_OVER.
            Assert.Contains(Captions.GAME_OVER, caption => title.EndsWith(caption));
            var score = TextOf("scoreText").Replace("Score:", "Last Score:");

            // Waiting 2.8 s and then 0.3 s more brackets the three-second delay: the dialog is
            // still up just before it, and the menu scene has loaded just after it.
            Do("wait 2.8");
            Assert.True(IsShown("gameOverDialog"));
            Do("wait 0.3");
            Assert.Equal("scene: MainMenuScene", Log.Last(l => l.StartsWith("scene:")));
            Assert.Equal(score, TextOf("lastScoreText"));
            Assert.Equal("High Score: 1000.00s", TextOf("highScoreText"));
        }

        [Fact]
        public void HighScoreInitialsCycleAndSubmitSavesToTheService()
        {
            // The server is started and BaseUrl is set before play, so the submit below reaches
            // it; the using declaration disposes the server when the test ends.
            using var server = new FreshScoreServer();
            RocketManWebService.BaseUrl = server.Url;
            var score = PlayUntilHighScoreDialog();
            // With no initials stored, the three letters start as A, B and C.
            Assert.Equal(new[] { "A", "B", "C" }, Letters());

            // Letter one goes forward from A to B, letter two goes back from B to A, and letter
            // three goes forward from C to D, giving BAD.
            Do("click letterOneForwardButton", "click letterTwoBackwardButton", "click letterThreeForwardButton");
            Assert.Equal(new[] { "B", "A", "D" }, Letters());
            Do("click submitButton", "wait 0.1");
            AssertBackInMenuWithHighScore(score);
            // The entry is read back by this device's id, which shows that the initials and the
            // country from PreciseLocale.GetRegion() were both sent.
            var entry = ScoreServer.Post(server.Url, "scores/get", new { DeviceId = SystemInfo.deviceUniqueIdentifier });
            Assert.Equal("BAD", entry.GetProperty("PlayerInitials").GetString());
            Assert.Equal(PreciseLocale.GetRegion(), entry.GetProperty("Country").GetString());
        }

        [Fact]
        public void DontBotherReturnsToTheMenuAtOnce()
        {
            var score = PlayUntilHighScoreDialog();
            Do("click dontBotherButton", "wait 0.1");
            AssertBackInMenuWithHighScore(score);
        }

        [Fact]
        public void FailedSaveOffersTryAgainAndGiveUp()
        {
            var score = PlayUntilHighScoreDialog();
            // No score server is started in this test, and submitting leads to the save-failed
            // dialog instead of the menu.
            Do("click submitButton", "wait 0.1");
            Assert.False(IsShown("highScoreDialog"));
            Assert.True(IsShown("saveHighScoreFailedDialog"));

            // A retry that fails again keeps the same dialog, and its button still reads Try
            // Again.
            Do("click tryAgainButton", "wait 0.1");
            Assert.True(IsShown("saveHighScoreFailedDialog"));
            Assert.Equal("Try Again", Find("tryAgainButton").GetComponentInChildren<Text>().text);

            // Giving up still sends the player to the menu, with the new score kept as the local
            // high score.
            Do("click giveUpButton", "wait 0.1");
            AssertBackInMenuWithHighScore(score);
        }

        [Fact]
        public void TryAgainSavesOnceTheServiceAnswers()
        {
            // The first submit fails, and the server is only started afterwards, so it is the
            // retry that saves the default initials ABC.
            PlayUntilHighScoreDialog();
            Do("click submitButton", "wait 0.1");
            using var server = new FreshScoreServer();
            RocketManWebService.BaseUrl = server.Url;
            Do("click tryAgainButton", "wait 0.1");
            Assert.Equal("scene: MainMenuScene", Log.Last(l => l.StartsWith("scene:")));
            var entry = ScoreServer.Post(server.Url, "scores/get", new { DeviceId = SystemInfo.deviceUniqueIdentifier });
            Assert.Equal("ABC", entry.GetProperty("PlayerInitials").GetString());
        }

        [Fact]
        public void SavedInitialsShowAndLettersWrapBothWays()
        {
            // Stored initials replace the default letters when the dialog opens.
            PlayerPrefs.SetString(PlayerPrefKeys.PLAYER_INITIALS, "9AZ");
            PlayUntilHighScoreDialog();
            Assert.Equal(new[] { "9", "A", "Z" }, Letters());

            // Forward from 9 gives A, back from A gives 9, and forward from Z wraps to 0, so the
            // letters run from 0 to 9 and then A to Z in a loop; the second row of clicks undoes
            // each step, including going back from 0 to Z.
            Do("click letterOneForwardButton", "click letterTwoBackwardButton", "click letterThreeForwardButton");
            Assert.Equal(new[] { "A", "9", "0" }, Letters());
            Do("click letterOneBackwardButton", "click letterTwoForwardButton", "click letterThreeBackwardButton");
            Assert.Equal(new[] { "9", "A", "Z" }, Letters());
        }

        /// <summary>Plays with nothing stored until the initials dialog opens; returns the score shown.</summary>
        private string PlayUntilHighScoreDialog()
        {
            StartGame();
            WaitFor(() => IsShown("highScoreDialog"), 30);
            // Cutting off the seven-character label leaves just the value, e.g. "Score: 12.34s"
            // gives "12.34s", which AssertBackInMenuWithHighScore expects after "High Score: ".
            return TextOf("scoreText").Substring("Score: ".Length);
        }

        /// <summary>
        /// Nothing was stored before the run, so the run's score must become the high score
        /// whichever way the dialog is left.
        /// </summary>
        private void AssertBackInMenuWithHighScore(string score)
        {
            Assert.Equal("scene: MainMenuScene", Log.Last(l => l.StartsWith("scene:")));
            Assert.Equal("High Score: " + score, TextOf("highScoreText"));
        }

        private static string[] Letters() =>
            new[] { "letterOneText", "letterTwoText", "letterThreeText" }.Select(TextOf).ToArray();
    }
}
