// Stand-in for the Unity engine's WWW request: a plain path or file:// URL is read from disk,
// any other URL goes through System.Net.Http (a POST when a body is given). It is a yield
// instruction that keeps the coroutine waiting until the request is done. The setting
// UNITY_WWW_BASE (for example http://localhost:8080) sends every web request to that server
// instead, keeping the path, as runs and tests on this machine need.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            task = Run(url, postData, headers);
        }

        public void Dispose() { bytes = null; }

        async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://")) url = new Uri(url).LocalPath;
                if (!url.Contains("://"))
                {
                    bytes = await File.ReadAllBytesAsync(url);
                    return;
                }
                string server = Environment.GetEnvironmentVariable("UNITY_WWW_BASE");
                if (!string.IsNullOrEmpty(server)) url = server.TrimEnd('/') + new Uri(url).PathAndQuery;
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                HttpResponseMessage response = await client.SendAsync(request);
                bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
