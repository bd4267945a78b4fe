/*
 * Wraps BestHTTP requests. API sends a request with a ten-second timeout. When it finishes, API
 * fills an IOResponse from the JSON fields status, code, message and data, and adds the raw body,
 * headers and texture. Any texture is cached by URL for TryGetTexture. Other end states call the
 * error callback and then the shared OnConnectionFailed hook. RequestGetTexture builds a texture
 * from the response bytes without caching it, and gives null when no image arrived.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

public class IO {

    /// <summary>
    /// Raised for every API request that ends in a state other than Finished, after that call's own
    /// error callback.
    /// </summary>
    public static Action<HTTPRequest> OnConnectionFailed;

    public struct IOResponse {
        public bool success;
        public string message;
        public int errorCode;
        public Texture2D texture;
        public AudioClip audio;
        public string str;
        public JSONObject data;
        public byte[] bytes;
        public Dictionary<string, List<string>> headers;
    }

    public static void API(
        string url,
        HTTPMethods methodType,
        JSONObject postData,
        Action<IOResponse> callback,
        Action errorCallback
    ) {
        var request = new HTTPRequest(new Uri(url), methodType, (req, resp) => {
            // Finished means a response arrived, whatever its HTTP status, so error bodies still
            // reach the callback. Errors, aborts and timeouts go to the else branch.
            if (req.State == HTTPRequestStates.Finished) {
                
                // parse response data
                
                IOResponse response = new IOResponse();
                
                if ( !string.IsNullOrEmpty(resp.DataAsText) ) {
                    
                    JSONObject responseJson = new JSONObject(resp.DataAsText);

                    if ( responseJson.keys != null && responseJson.keys.Contains("status") ) {
                        // success stays false unless status equals success exactly. Missing keys
                        // leave the struct defaults.
                        response.success = (responseJson["status"].str == "success");
                    }
                    if ( responseJson.keys != null && responseJson.keys.Contains("code") ) {
                        response.errorCode = (int) responseJson["code"].n;
                    }
                    if ( responseJson.keys != null && responseJson.keys.Contains("message") ) {
                        response.message = responseJson["message"].str;
                    }
                    if ( responseJson.keys != null && responseJson.keys.Contains("data") ) {
                        response.data = responseJson["data"];
                    }
                }

                response.texture = resp.DataAsTexture2D;
                response.str = resp.DataAsText;
                response.headers = resp.Headers;
                response.bytes = resp.Data;

                if (response.texture != null) {
                    // The key is the full request URL, so TryGetTexture needs the same string.
                    _cachedTextures[url] = response.texture;
                }

                if (callback != null) {
                    callback(response);
                }
                
            } else {
                if (errorCallback != null) {
                    errorCallback();
                }

                
                if ( OnConnectionFailed != null ) {
                    OnConnectionFailed(req);
                }
            }
        }) {Timeout = TimeSpan.FromSeconds(10) };

        if (postData != null && methodType != HTTPMethods.Get) {
            request.SetHeader("Content-Type", "application/json");
            request.RawData = System.Text.Encoding.UTF8.GetBytes(postData.ToString());
        }

        request.Send();
    }

    public static void RequestGetTexture(string url, Action<Texture2D> callback) {
        
        new HTTPRequest(new Uri(url), (req, resp) => {
            
            // LoadImage replaces this size and format with those of the decoded image.
            Texture2D texture = new Texture2D(0, 0, TextureFormat.ETC2_RGBA8, false);

            if (req.State == HTTPRequestStates.Finished && texture.LoadImage(resp.Data)) {
                texture.Apply();
            } else {
                texture = null;
            }
            
            if ( callback != null ) {
                callback(texture);
            }
        }).Send();
    }

    static Dictionary<string, Texture2D> _cachedTextures = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Only textures stored by API can be found here. RequestGetTexture results are never added.
    /// </summary>
    public static bool TryGetTexture(string path, out Texture2D texture) {
        texture = null;
        if (_cachedTextures.ContainsKey(path)) {
            texture = _cachedTextures[path];
            return true;
        }
        return false;
    }
    
}
