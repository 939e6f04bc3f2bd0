/*
 * Shows the local device's world ranking in a text label, fetched once from the web service when
 * the object wakes.
 */
using UnityEngine;
using UnityEngine.UI;
using RocketMan.Common;

namespace RocketMan.MainMenuScene
{
    public class RankingTextController : MonoBehaviour
    {
        Coroutine _flashCoroutine;

        public Image _flagImage;

        /// <summary>
        /// The flag stays hidden and a placeholder text is shown until the request returns.
        /// </summary>
        private void Awake() 
        {
            _flagImage.enabled = false;
            GetComponent<Text>().text = "Fetching ranking...";
            FetchLeaderboardPosition();
        }

        private void FetchLeaderboardPosition()
        {
            var requestData = new RocketManWebService.GetScoreRequestModel
            {
                DeviceId = SystemInfo.deviceUniqueIdentifier
            };

            System.Action<RocketManWebService.GetScoreResponseModel> handleSuccess = response => 
            {
                SetLeaderboardPositionText(response);
            };

            System.Action<long, string> handleError = (responseCode, message) =>
            {
                // A 400 response code is shown as "No ranking"; any other error code shows "Failed
                // :(".
                GetComponent<Text>().text = responseCode == 400 ? "No ranking" : "Failed :(";
            };

            StartCoroutine(RocketManWebService.GetScore(requestData, handleSuccess, handleError));
        }

        private void SetLeaderboardPositionText(RocketManWebService.GetScoreResponseModel response)
        {
            // Flag sprites are looked up under Resources/Flags by the lower-cased country value; a
            // missing sprite leaves the flag hidden and the text unmoved.
            var flag = Resources.Load<Sprite>($"Flags/{response.Country.ToLower()}");
            if (flag != null) // shift to right to make room for flag
            {
                _flagImage.enabled = true;
                _flagImage.sprite = flag;
                // Moves the label 33 units right so the flag image fits before the text.
                GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x + 33f, GetComponent<RectTransform>().anchoredPosition.y);
            }

            // For example, initials "ABC", rank 5 and 120 entries give "ABC - " plus the ToOrdinal
            // form of 5, then "in the world (out of 120)" in a smaller font.
            GetComponent<Text>().text = $"{response.PlayerInitials} - {response.Rank.ToOrdinal()} in the world <size=14>(out of {response.TotalEntries})</size>";
        }
    }
}
