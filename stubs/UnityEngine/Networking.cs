// Part of the engine stand-in: the web client (sent synchronously) and JSON of [Serializable] fields.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json here writes public properties too, ignores [Serializable] and skips
        /// private [SerializeField] fields, unlike Unity's JsonUtility, which handles serializable
        /// fields only.
        /// </summary>
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), _options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, _options);
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        internal readonly byte[] data;

        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    public class DownloadHandlerBuffer
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here gives up after 10 seconds and then counts as a network error, while
        /// Unity's default timeout of 0 means no limit.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly HttpRequestMessage _message;
        private readonly List<(string name, string value)> _headers = new List<(string, string)>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            _message = new HttpRequestMessage(new HttpMethod(method), url);
        }

        public string url { get; }
        public string method { get; }
        public UploadHandlerRaw uploadHandler { get; set; }
        public DownloadHandlerBuffer downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        public void SetRequestHeader(string name, string value) => _headers.Add((name, value));

        /// <summary>Sends at once; the operation is done when returned. A refused connection is a network error, code 0.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _message.Content = new ByteArrayContent(uploadHandler?.data ?? new byte[0]);
            foreach (var (name, value) in _headers)
            {
                if (!_message.Headers.TryAddWithoutValidation(name, value))
                {
                    _message.Content.Headers.Remove(name);
                    _message.Content.Headers.TryAddWithoutValidation(name, value);
                }
            }
            try
            {
                using var response = _client.Send(_message);
                responseCode = (long)response.StatusCode;
                var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (downloadHandler != null)
                {
                    downloadHandler.text = body;
                }
                isHttpError = responseCode >= 400;
                error = isHttpError ? $"HTTP/1.1 {responseCode} {response.ReasonPhrase}" : null;
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException)
            {
                isNetworkError = true;
                responseCode = 0;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose() => _message.Dispose();
    }
}
