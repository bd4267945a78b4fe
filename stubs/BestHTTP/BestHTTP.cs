// Stand-in for the BestHTTP library: the request and response members the game calls, sent with
// System.Net.Http.HttpClient. The callback runs on the main thread through the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public class HTTPResponse
    {
        public byte[] Data { get; internal set; }
        public string DataAsText => Data == null ? null : System.Text.Encoding.UTF8.GetString(Data);
        public Dictionary<string, List<string>> Headers { get; } = new Dictionary<string, List<string>>();

        // Only image replies become textures.
        public Texture2D DataAsTexture2D
        {
            // BestHTTP decodes any reply into a texture and keeps it for later reads. This stub
            // returns null unless a content-type header starts with image/, and it builds a new
            // texture on each read.
            get
            {
                if (!Headers.TryGetValue("content-type", out var type) || !type.Any(t => t.StartsWith("image/"))) return null;
                var texture = new Texture2D(0, 0);
                return texture.LoadImage(Data) ? texture : null;
            }
        }
    }

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(60) }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        static readonly ConcurrentQueue<Action> done = new ConcurrentQueue<Action>();
        static HTTPRequest() { Runtime.Pump += () => { while (done.TryDequeue(out var a)) a(); }; }

        readonly Uri uri;
        readonly HTTPMethods method;
        readonly Action<HTTPRequest, HTTPResponse> callback;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public byte[] RawData;
        public TimeSpan Timeout = TimeSpan.FromSeconds(60);
        /// <summary>
        /// This stub never reads ConnectTimeout: every request connects within the shared client's
        /// fixed 60-second limit, where BestHTTP uses each request's own value.
        /// </summary>
        public TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);

        public HTTPRequest(Uri uri, Action<HTTPRequest, HTTPResponse> callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods method, Action<HTTPRequest, HTTPResponse> callback)
        {
            this.uri = uri; this.method = method; this.callback = callback;
        }

        public void SetHeader(string name, string value) { headers[name] = value; }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            _ = Run();
            return this;
        }

        async System.Threading.Tasks.Task Run()
        {
            var message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), uri);
            if (RawData != null) message.Content = new ByteArrayContent(RawData);
            foreach (var h in headers)
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            HTTPResponse response = null;
            using (var cts = new CancellationTokenSource(Timeout))
            {
                try
                {
                    var reply = await client.SendAsync(message, cts.Token);
                    response = new HTTPResponse { Data = await reply.Content.ReadAsByteArrayAsync() };
                    foreach (var h in reply.Headers.Concat(reply.Content.Headers))
                        response.Headers[h.Key.ToLowerInvariant()] = h.Value.ToList();
                    State = HTTPRequestStates.Finished;
                }
                catch (OperationCanceledException) { State = HTTPRequestStates.TimedOut; }
                catch (HttpRequestException e) when (e.InnerException is TimeoutException) { State = HTTPRequestStates.ConnectionTimedOut; }
                catch (Exception) { State = HTTPRequestStates.Error; }
            }
            done.Enqueue(() => callback?.Invoke(this, response));
        }
    }
}
