/*
 * Sends score requests to a web service and reports each result through callbacks. The three
 * public calls differ only in path and model types, and all hand off to Post. Post builds the URL
 * from BaseUrl, posts the model as JSON, waits for the reply and then calls exactly one of the two
 * callbacks. Nothing is sent until the returned enumerator is driven, for example by
 * StartCoroutine.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace RocketMan.Common
{
    /// <summary>
    /// Client for the score web service. Each call is a coroutine that posts its request as JSON
    /// and then calls onSuccess with the parsed response, or onError with the response code and
    /// error on a network or HTTP error.
    /// </summary>
    public static class RocketManWebService
    {
        /// <summary>
        /// The service's base address: SCORE_SERVICE_URL if set, else the local stand-in.
        /// </summary>
        public static string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("SCORE_SERVICE_URL") ?? "http://localhost:5080/";

        public static IEnumerator SaveScore(SaveScoreRequestModel model, Action<SaveScoreResponseModel> onSuccess, Action<long, string> onError)
        {
            return Post("scores/save", model, onSuccess, onError);
        }

        public static IEnumerator GetScore(GetScoreRequestModel model, Action<GetScoreResponseModel> onSuccess, Action<long, string> onError)
        {
            return Post("scores/get", model, onSuccess, onError);
        }

        public static IEnumerator GetLeaderboard(GetLeaderboardRequestModel model, Action<GetLeaderboardResponseModel> onSuccess, Action<long, string> onError)
        {
            return Post("leaderboard/get", model, onSuccess, onError);
        }

        private static IEnumerator Post<TRequest, TResponse>(string path, TRequest model, Action<TResponse> onSuccess, Action<long, string> onError)
        {
            var url = BaseUrl.TrimEnd('/') + "/" + path;
            // The using declaration disposes the request when the enumerator finishes or is
            // disposed, after the callback has run.
            using var request = new UnityWebRequest(url, "POST")
            {
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonUtility.ToJson(model))),
                downloadHandler = new DownloadHandlerBuffer()
            };
            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                // Neither callback is checked for null before it is called.
                onError(request.responseCode, request.error);
            }
            else
            {
                // JsonUtility matches JSON keys to public field names, so the model classes below
                // must keep the service's key names and letter case.
                onSuccess(JsonUtility.FromJson<TResponse>(request.downloadHandler.text));
            }
        }

        /// <summary>
        /// JsonUtility serializes public fields, and [Serializable] also lets LeaderboardEntryModel
        /// be read inside the Leaderboard array.
        /// </summary>
        [Serializable]
        public class SaveScoreRequestModel
        {
            public string DeviceId;
            public string Country;
            public string PlayerInitials;
            public float Score;
        }

        [Serializable]
        public class SaveScoreResponseModel
        {
        }

        [Serializable]
        public class GetScoreRequestModel
        {
            public string DeviceId;
        }

        [Serializable]
        public class GetScoreResponseModel
        {
            public string Country;
            public string PlayerInitials;
            public int Rank;
            public int TotalEntries;
        }

        [Serializable]
        public class GetLeaderboardRequestModel
        {
            public string DeviceId;
        }

        [Serializable]
        public class GetLeaderboardResponseModel
        {
            public LeaderboardEntryModel[] Leaderboard;
        }

        [Serializable]
        public class LeaderboardEntryModel
        {
            public int Rank;
            public string DeviceId;
            public string PlayerInitials;
            public string Country;
            public float Score;
        }
    }
}
