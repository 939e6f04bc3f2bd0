/*
 * Builds the leaderboard list each time the rankings dialog is shown. OnEnable clears rows left
 * from the last opening, shows a placeholder and starts a web request; on success DrawLeaderboard
 * adds one row per entry, then hides the placeholder and shows the list. On error the placeholder
 * reads "Failed :(" and the list stays hidden. Closing deactivates the dialog and raises
 * RankingsDialogClosed for UIManager.
 */
using RocketMan.Common;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.MainMenuScene
{
    public class RankingsDialogController : MonoBehaviour
    {
        public Button closeButton;
        public Text fetchingResultsPlaceholderText;
        public GameObject leaderboard;
        public GameObject leaderboardRowPrefab;

        private void Start()
        {
            closeButton.onClick.AddListener(() =>
            {
                CloseDialog();
            });
        }

        /// <summary>
        /// Runs on every SetActive(true) from UIManager, so the list is rebuilt from fresh data on
        /// each opening.
        /// </summary>
        private void OnEnable()
        {
            // remove child objects first
            foreach (Transform child in leaderboard.transform)
                Destroy(child.gameObject);

            leaderboard.SetActive(false);
            fetchingResultsPlaceholderText.text = "Fetching results...";
            fetchingResultsPlaceholderText.enabled = true;
            FetchResults();
        }

        private void FetchResults()
        {
            var requestData = new RocketManWebService.GetLeaderboardRequestModel
            {
                DeviceId = SystemInfo.deviceUniqueIdentifier
            };

            System.Action<RocketManWebService.GetLeaderboardResponseModel> handleSuccess = response => 
            {
                DrawLeaderboard(response);
            };

            System.Action<long, string> handleError = (responseCode, message) => {
                fetchingResultsPlaceholderText.text = "Failed :(";
            };

            StartCoroutine(RocketManWebService.GetLeaderboard(requestData, handleSuccess, handleError));
        }

        private void DrawLeaderboard(RocketManWebService.GetLeaderboardResponseModel response)
        {
            for (var i = 0; i < response.Leaderboard.Length; i++)
            {
                var rowGameObject = Instantiate(leaderboardRowPrefab, leaderboard.transform);
                var rectTransform = rowGameObject.GetComponent<RectTransform>();
                // Row i sits 24 units below the prefab's own position: row 0 at y, row 2 at y -
                // 48.
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y - 24 * i); // offset each subsequent row
                var row = rowGameObject.GetComponent<RankingsRowController>();
                row.rankingText.text = $"{response.Leaderboard[i].Rank.ToString()}.";
                // Expects at least three characters in the initials and shows only the first
                // three, so "ABC" becomes "A.B.C".
                row.playerInitialsText.text = $"{response.Leaderboard[i].PlayerInitials[0].ToString()}.{response.Leaderboard[i].PlayerInitials[1].ToString()}.{response.Leaderboard[i].PlayerInitials[2].ToString()}";
                // Scores are shown to two decimals with a seconds suffix, so 12.3 becomes
                // "12.30s".
                row.scoreText.text = $"{response.Leaderboard[i].Score.ToString("0.00")}s";
                var flag = Resources.Load<Sprite>($"Flags/{response.Leaderboard[i].Country.ToLower()}");
                if (flag != null)
                {
                    row.flagImage.sprite = flag;
                }
                else
                {
                    // With no matching sprite the flag image is hidden rather than showing the
                    // prefab's default.
                    row.flagImage.enabled = false;
                }
                // Rows whose DeviceId equals this device's identifier are drawn in red.
                if (response.Leaderboard[i].DeviceId == SystemInfo.deviceUniqueIdentifier) // highlight local player's rank
                {
                    row.rankingText.color = Color.red;
                    row.playerInitialsText.color = Color.red;
                    row.scoreText.color = Color.red;
                }
            }

            // The placeholder is swapped for the list only after every row has been built.
            fetchingResultsPlaceholderText.enabled = false;
            leaderboard.SetActive(true);
        }

        private void CloseDialog()
        {
            this.gameObject.SetActive(false);
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.RankingsDialogClosed));
        }
    }
}
