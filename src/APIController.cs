/*
 * Sends HTTP requests to the game's backend with BestHTTP and turns JSON replies into IOResponse
 * objects. A single instance survives scene loads and pings the server every 4 seconds after a
 * 5-second delay. Request timeouts set connectionLost, any finished request clears it, and Update
 * mirrors the flag onto the UI's connection-lost indicator. Texture replies are cached by full URL
 * for TryGetTexture.
 */
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using System;
using static Data;
using UnityEngine.UI;

public class APIController : MonoBehaviour {

    public static APIController instance;

    const float connectionTimeoutTime = 60;
    const float serverPingRepeatRate = 4;

    Dictionary<string, Texture2D> cachedTextures;

    void Awake () 
    {
        // A second copy, for example from reloading the scene that holds it, destroys itself so
        // the first keeps its cache and ping timer.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        cachedTextures = new Dictionary<string, Texture2D>();

        InvokeRepeating("PingServer", 5, serverPingRepeatRate);

        DontDestroyOnLoad(gameObject);
    }

    bool connectionLost;

    // Update is called once per frame
    void Update () {
        if (UIController.instance != null) {
            UIController.instance.ConnectionLostComponent.SetActive(connectionLost);
        }
    }

    public void Post (string url, JSONObject postData, Action<IOResponse> callback) 
    {
        API(url, postData, callback, true);
    }

    public void Get (string url, JSONObject postData, Action<IOResponse> callback) 
    {
        API(url, postData, callback, false);
    }

    /// <summary>
    /// Does nothing at all, callback included, when the in-house server is off. Callers pass a
    /// path, which is prefixed with apiPath.
    /// </summary>
    public void API (string url, JSONObject postData, Action<IOResponse> callback, bool isPost) 
    {
        if (!__Config.inHouseServerEnabled) return;

        bool isPing = url == "/ping";

        url = __Config.apiPath + url;

        HTTPMethods method = isPost ? HTTPMethods.Post : HTTPMethods.Get;

        HTTPRequest request = new HTTPRequest(new Uri(url), method, (req, res) => {

            // The callback runs only for finished requests. Timeouts only raise connectionLost,
            // and other failure states do neither.
            if (req.State == HTTPRequestStates.Finished) {

                IOResponse responseObj = new IOResponse();

                if (__Config.env == ENVIRONMENT.DEVELOPMENT) {
                    Debug.Log(url + ":  " + res.DataAsText);
                }

                if (!string.IsNullOrEmpty(res.DataAsText)) 
                {
                    JSONObject response = new JSONObject(res.DataAsText);

                    // Each field is copied only if the reply has it, so missing keys leave
                    // IOResponse defaults; success is true only for status "success".
                    if (response.keys != null && response.keys.Contains("status")) {
                        responseObj.success = response["status"].str == "success";
                    }
                    if (response.keys != null && response.keys.Contains("code")) {
                        responseObj.errorCode = (int)response["code"].n;
                    }
                    if (response.keys != null && response.keys.Contains("message")) {
                        responseObj.message = response["message"].str;
                    }
                    if (response.keys != null && response.keys.Contains("data")) {
                        responseObj.data = response["data"];
                    }
                }

                responseObj.texture = res.DataAsTexture2D;
                responseObj.str = res.DataAsText;
                responseObj.headers = res.Headers;

                if (responseObj.texture != null) {
                    // Keyed by the full URL including apiPath, so TryGetTexture needs that same
                    // full string.
                    cachedTextures[url] = responseObj.texture;
                }

                if (callback != null) {
                    callback(responseObj);
                }

                connectionLost = false;
            }
            else if (req.State == HTTPRequestStates.ConnectionTimedOut || req.State == HTTPRequestStates.TimedOut) {
                connectionLost = true;
            }
        });

        // Headers and body are added only when postData is given, so a null postData, as the ping
        // uses, also sends no auth header.
        if (postData != null) {
            request.SetHeader("Content-Type", "application/json; charset=UTF-8");
            var user = LocalStore.instance.user;
            if (user != null) {
                request.SetHeader("x-auth", user.xAuth);
            }

            if (isPost) {
                var rawData = System.Text.Encoding.UTF8.GetBytes(postData.ToString());
                request.RawData = rawData;
            } else {
                // GET requests carry the fields as headers, each value read as a string.
                foreach (var key in postData.keys) {
                    request.SetHeader(key, postData[key].str);
                }
            }
        }

        
        // Pings use short timeouts of 10 s to connect and 12 s overall so a lost connection shows
        // quickly; other requests only get the 60 s connect timeout.
        if (isPing) {
            request.ConnectTimeout = TimeSpan.FromSeconds(10);
            request.Timeout = TimeSpan.FromSeconds(12);
        }
        else {
            request.ConnectTimeout = TimeSpan.FromSeconds(connectionTimeoutTime);
        }
        

        request.Send();
    }

    public bool TryGetTexture(string path, out Texture2D texture) 
    {
        texture = null;
        if (cachedTextures.ContainsKey(path)) 
        {
            texture = cachedTextures[path];
            return true;
        }

        return false;
    }

    void PingServer () {
        Get("/ping", null, (response) => {});
    }

    /// <summary>
    /// Does nothing without a logged-in user; otherwise posts the user id and current xp and
    /// ignores the reply.
    /// </summary>
    public void PostLeaderboard() {
        if (LocalStore.instance.user == null)
        {
            return;
        }
        var postData = new JSONObject();
        postData.AddField("uid", LocalStore.instance.user.id);
        postData.AddField("score", LocalStore.instance.xp);

        Post("/leaderboard/post_score", postData, (response) =>
        {

        });
    }
}
