/*
 * Checks the game's request helpers against this machine. A texture request to a port with nothing
 * listening must answer null, and a POST must reach an HttpListener with its JSON as the body.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class RequestTests
{
    [Fact]
    public async Task APostCarriesItsDataAndATextureRequestThatFailsAnswersNull()
    {
        string url = "http://localhost:" + Game.FreePort() + "/";
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
        Texture2D texture = new Texture2D(1, 1);
        IO.RequestGetTexture(url, answer => texture = answer);
        // texture starts as a real object, so it becoming null shows that the failure callback
        // ran.
        Game.Until(() => texture == null);

        using HttpListener server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        IO.API(url, BestHTTP.HTTPMethods.Post, new JSONObject("{\"xp\":5}"), null, null);
        HttpListenerContext post = await server.GetContextAsync().WaitAsync(System.TimeSpan.FromSeconds(10));
        Assert.Equal("{\"xp\":5}", new StreamReader(post.Request.InputStream).ReadToEnd());
        post.Response.Close();
    }
}
