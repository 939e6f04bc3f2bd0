/*
 * Tests the main menu's online ranking against a local score server. It covers the one-line
 * ranking with ordinal, total and flag, and the rows of the rankings dialog. It also covers the
 * text shown when the service is unreachable, has no entry, or is asked for an unknown path. Each
 * test points RocketManWebService.BaseUrl at a fresh server, stores scores through Save, then
 * loads the menu so its requests go there. The device's own entry is saved under
 * SystemInfo.deviceUniqueIdentifier, and the menu reports that entry as the player's.
 */
using System.Linq;
using System.Text.RegularExpressions;
using RocketMan.Common;
using RocketMan.MainMenuScene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RocketMan.Tests
{
    public class WebTests : Harness
    {
        [Fact]
        public void RankingLineShowsRankAndFlagOrFailure()
        {
            // The using declaration disposes the server when the test ends.
            using var server = new FreshScoreServer();
            RocketManWebService.BaseUrl = server.Url;
            Save(server, "other-1", "XYZ", 50f);
            Save(server, "other-2", "QRS", 5f);
            Save(server, SystemInfo.deviceUniqueIdentifier, "ABC", 20f);

            Load(RocketMan.Common.Scenes.MAIN_MENU);
            // Read right after loading, before any wait, so the placeholder is still showing.
            Assert.Equal("Fetching ranking...", TextOf("rankingText"));
            Do("wait 0.1");
            // Scores of 50, 20 and 5 rank the device's 20 second of three, so a higher score ranks
            // better.
            Assert.Equal("ABC - 2nd in the world <size=14>(out of 3)</size>", TextOf("rankingText"));
            Assert.True(Find("_flagImage").GetComponent<Image>().enabled);
            Assert.Equal(640f + 33f, ((RectTransform)Find("rankingText").transform).anchoredPosition.x);

            // Pointing at an unreachable address makes the fetch fail, and the flag is then
            // hidden.
            RocketManWebService.BaseUrl = ScoreServer.Unreachable;
            Load(RocketMan.Common.Scenes.MAIN_MENU);
            Do("wait 0.1");
            Assert.Equal("Failed :(", TextOf("rankingText"));
            Assert.False(Find("_flagImage").GetComponent<Image>().enabled);
        }

        [Fact]
        public void RankingsDialogDrawsRowsAndFetchesAnewOnEachOpening()
        {
            using var server = new FreshScoreServer();
            RocketManWebService.BaseUrl = server.Url;
            Save(server, "other-1", "XYZ", 50f, "DE");
            Save(server, SystemInfo.deviceUniqueIdentifier, "ABC", 12.34f);
            // The row saved with country ZZ is expected to have no flag shown, unlike DE and GB.
            Save(server, "other-2", "QRS", 5f, "ZZ");
            Load(RocketMan.Common.Scenes.MAIN_MENU);

            Do("click rankingsButton", "wait 0.1");
            var rows = Named("leaderboardRow").Select(r => r.GetComponent<RankingsRowController>()).ToList();
            // Rows come back in score order 50, 12.34, 5, whatever the order they were saved in.
            Assert.Equal(new[] { "1.", "2.", "3." }, rows.Select(r => r.rankingText.text));
            // Initials are drawn with a dot between the letters.
            Assert.Equal(new[] { "X.Y.Z", "A.B.C", "Q.R.S" }, rows.Select(r => r.playerInitialsText.text));
            Assert.Equal(new[] { "50.00s", "12.34s", "5.00s" }, rows.Select(r => r.scoreText.text));
            Assert.Equal(new[] { true, true, false }, rows.Select(r => r.flagImage.enabled));
            // Only the device's own row is coloured red.
            Assert.Equal(new[] { Color.white, Color.red, Color.white }, rows.Select(r => r.playerInitialsText.color));
            Assert.False(Find("fetchingResultsPlaceholderText").GetComponent<Text>().enabled);

            Do("click closeButton", "wait 0.1");
            Assert.False(IsShown("rankingsDialog"));
            Assert.True(Find("rankingsButton").GetComponent<Button>().interactable);

            // Reopening after switching to an unreachable address yields no rows, so the dialog
            // fetches anew on each opening rather than reusing the earlier rows.
            RocketManWebService.BaseUrl = ScoreServer.Unreachable;
            Do("click rankingsButton", "wait 0.1");
            Assert.Empty(Named("leaderboardRow"));
            Assert.Equal("Failed :(", TextOf("fetchingResultsPlaceholderText"));
        }

        [Fact]
        public void RankingLineSaysNoRankingOnlyWhenTheServiceHasNoEntry()
        {
            using var server = new FreshScoreServer();
            RocketManWebService.BaseUrl = server.Url;
            Load(RocketMan.Common.Scenes.MAIN_MENU);
            Do("wait 0.1");
            Assert.Equal("No ranking", TextOf("rankingText"));

            // A path the server does not serve gives Failed, which is distinct from the No ranking
            // shown for an empty result.
            RocketManWebService.BaseUrl = server.Url + "missing/";
            Load(RocketMan.Common.Scenes.MAIN_MENU);
            Do("wait 0.1");
            Assert.Equal("Failed :(", TextOf("rankingText"));
        }

        /// <summary>
        /// Stores an entry directly through the server's save endpoint, with country GB unless
        /// another is given.
        /// </summary>
        private static void Save(FreshScoreServer server, string deviceId, string initials, float score, string country = "GB") =>
            ScoreServer.Post(server.Url, "scores/save", new { DeviceId = deviceId, Country = country, PlayerInitials = initials, Score = score });
    }
}
