/*
 * Checks that the feedback window posts its text as a POST to a local HttpListener, which the
 * UNITY_WWW_BASE setting points the game's web requests at, and that an empty text sends nothing
 * within the wait.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;
using Xunit;

public class FeedbackTests
{
    // The web requests go to a server on this machine (UNITY_WWW_BASE), which takes the post.
    [Theory]
    [InlineData("Great game", true)]
    [InlineData("", false)]
    public void FeedbackIsPostedWithTheAppInfoAndAnEmptyTextIsNot(string text, bool posted)
    {
        int port = Game.FreePort();
        using HttpListener server = new HttpListener();
        server.Prefixes.Add("http://localhost:" + port + "/");
        server.Start();
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", "http://localhost:" + port);
        try
        {
            Game.Start(Game.NewSave("{\"campaign_wins\":1,\"nickname\":\"Anna\"}"));
            UIController.instance.ShowFeedbackWindow();
            FeedbackWindowCtrl.instance.InputField.text = text;
            // The listener's wait begins before the click, so the post the game sends off on its
            // own task is caught.
            var request = server.GetContextAsync();
            FeedbackWindowCtrl.instance.OnClickPostButton();

            Assert.Equal(posted, request.Wait(3000));
            if (!posted) return;
            string body = new StreamReader(request.Result.Request.InputStream).ReadToEnd();
            // Closing the response ends the game's pending request.
            request.Result.Response.Close();
            Assert.Equal("POST", request.Result.Request.HttpMethod);
            Assert.Contains("\"text\":\"Great game\"", body);
            Assert.Contains("user_name : Anna", body);
            Assert.Equal("", FeedbackWindowCtrl.instance.InputField.text);
        }
        finally
        {
            // Cleared so later tests send web requests to their own hosts again.
            Environment.SetEnvironmentVariable("UNITY_WWW_BASE", null);
        }
    }
}
