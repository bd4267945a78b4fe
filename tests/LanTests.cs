using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

public class LanTests
{
    // Two host programs on this machine, as the README starts them: one hosts, one joins.
    static Process Player(string role, string name)
    {
        string save = Game.NewSave("{\"campaign_wins\":1,\"nickname\":\"" + name + "\"}");
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " --frames 15000 --lan " + role)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = save;
        return Process.Start(start);
    }

    [Fact]
    public void AJoinerFindsTheHostDropsCrossBothWaysAndTheMatchEndsWithItsResultOnBothSides()
    {
        Process host = Player("host", "Anna");
        System.Threading.Thread.Sleep(1500);
        Process joiner = Player("join", "Ben");
        string joinerLog = joiner.StandardOutput.ReadToEnd();
        string hostLog = host.StandardOutput.ReadToEnd();
        joiner.WaitForExit();
        host.WaitForExit();

        Assert.Contains("LAN: joined Anna", joinerLog);
        foreach (string log in new[] { hostLog, joinerLog })
        {
            Assert.Contains("LAN: match started", log);
            Assert.Contains("LAN: dropped a soldier", log);
            Assert.Contains(log.Split('\n'), line => line.StartsWith("LAN: enemy units ") && line.Trim() != "LAN: enemy units 0");
            Assert.DoesNotContain("Exception", log);
        }
        Assert.Contains("; the result window shows Ben against Anna", joinerLog);
        Assert.Contains("; the result window shows Anna against Ben", hostLog);

        // Each side's moves are applied on the other: a unit killed there is lost here and counted
        // in the deaths, a unit lost here was killed there, and a unit that passes a trench here
        // passes one, mirrored, there.
        foreach ((string own, string other) in new[] { (hostLog, joinerLog), (joinerLog, hostLog) })
        {
            string[] lost = Seen(own, "lost unit").Select(g => g.Key).ToArray();
            string[] kills = Seen(other, "killed enemy").Select(g => g.Key).ToArray();
            Assert.Subset(kills.ToHashSet(), lost.ToHashSet());
            // Each unit killed there is lost here, but for those killed after this side's match ended.
            Assert.Equal(kills.TakeWhile(lost.Contains), kills.Where(lost.Contains));
            // A unit killed there in the frame that ends the match here is lost after its deaths are shown.
            int deaths = int.Parse(own.Split('\n').Single(line => line.StartsWith("LAN: match ended")).Trim().Split(' ').Last());
            Assert.InRange(deaths, lost.Length - 1, lost.Length);
            ILookup<string, string> enemies = Seen(other, "enemy");
            Assert.Contains(Seen(own, "unit"), unit => unit.Count() > 1 && enemies[unit.Key].Count() > 1);
        }
        Assert.NotEmpty(Seen(hostLog + joinerLog, "lost unit"));
    }

    // The other side's moves as they arrive here, each on the copy of the unit it names: a
    // snapshot puts the copy at the mirrored spot, a trench passed there takes the copy out of its
    // trench here, the other side's masks come on and go off, and its artillery shot shows here.
    [Fact]
    public void TheOtherSidesSnapshotTrenchPassAndMasksApplyToItsUnitsCopies()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
        MultiplayerController.instance.player = new Data.UserData("1", "Anna");
        MultiplayerController.instance.opponent = new Data.UserData("2", "Ben");
        MultiplayerController.instance.StartGame();
        SceneController scene = SceneController.instance;
        Game.Until(() => scene.warStarted);
        scene.DropUnitMultiplayer(new JSONObject("{\"itemId\":56,\"instanceId\":\"7\"}"));
        SceneItemBaseCtrl copy = scene.GetSceneItemEnemyByInstanceId("7");
        void Receive(string evt) => MultiplayerController.instance.OnEventReceived(new JSONObject(evt));

        Receive("{\"actionName\":\"syncData\",\"data\":{\"units\":[{\"instanceId\":\"7\",\"posX\":-20,\"posY\":0,\"isInTrench\":true,\"isWalking\":false}]}}");
        Assert.Equal(20, copy.GetPosition().x, 3);
        Assert.True(copy.isInTrench);

        copy.WalkHelper.StopWalk();
        Receive("{\"actionName\":\"roomAction\",\"data\":{\"actionName\":\"openTrenchUnit\",\"data\":{\"userId\":\"2\",\"instanceId\":\"7\",\"data\":{\"trenchIndex\":1}}}}");
        Assert.False(copy.isInTrench);
        Assert.True(copy.WalkHelper.walkStarted);

        Receive("{\"actionName\":\"roomAction\",\"data\":{\"actionName\":\"activateMask\",\"data\":{\"userId\":\"2\"}}}");
        Assert.True(copy.isMaskActivated);
        Receive("{\"actionName\":\"roomAction\",\"data\":{\"actionName\":\"deactivateMask\",\"data\":{\"userId\":\"2\"}}}");
        Game.Frames(2);
        Assert.False(copy.isMaskActivated);

        Receive("{\"actionName\":\"roomAction\",\"data\":{\"actionName\":\"dropArtillery\",\"data\":{\"userId\":\"2\",\"posX\":-3,\"posY\":0}}}");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ParticleItemCtrl>(), shot => shot.transform.position == new UnityEngine.Vector3(3, 0, 0));
    }

    [Fact]
    public void TheChosenHostStaysChosenAsOthersLeaveAndADiscoveryTurnsFromListeningToHosting()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
        UIController.instance.ShowLocalGameWindow();
        LocalGameWindowCtrl window = LocalGameWindowCtrl.instance;
        ServerDiscovery discovery = window.ServerDiscovery;
        discovery.OnReceivedBroadcast("127.0.0.2", "Anna");
        discovery.OnReceivedBroadcast("127.0.0.3", "Ben");
        discovery.OnReceivedBroadcast("127.0.0.4", "Cleo");
        window.OnClickRightButton();
        Game.Until(() =>
        {
            discovery.OnReceivedBroadcast("127.0.0.3", "Ben");
            discovery.OnReceivedBroadcast("127.0.0.4", "Cleo");
            return discovery.connectionList.Length == 2;
        }, 200);
        Assert.Equal("Ben", window.PlayerNameText.text);
        window.OnClickRightButton();
        Game.Until(() => { discovery.OnReceivedBroadcast("127.0.0.4", "Cleo"); return discovery.connectionList.Length == 1; }, 200);
        Assert.Equal(("FOUND 1 PLAYERS", "Cleo"), (window.FoundedPlayersCountText.text, window.PlayerNameText.text));

        discovery.SetAsServer();
        Assert.Equal((true, false), (discovery.isServer, discovery.isClient));
        window.Close();
    }

    // The other side is a bare listener on this machine.
    [Fact]
    public void APlayerWhoGoesBackFromALobbyIsDisconnectedAndCanTakeTheOtherRole()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1}"));
        UIController.instance.ShowLocalGameWindow();
        LocalGameWindowCtrl window = LocalGameWindowCtrl.instance;
        MultiplayerController multiplayer = MultiplayerController.instance;
        void Back() { window.OnClickBackButton(); Game.Frames(20); }
        int port = __Config.localMultiplayerPort;
        try
        {
            __Config.localMultiplayerPort = Game.FreePort();
            window.OnClickHostButton();
            Back();

            using TcpListener other = new TcpListener(IPAddress.Loopback, __Config.localMultiplayerPort = Game.FreePort());
            other.Start();
            window.ServerDiscovery.OnReceivedBroadcast("127.0.0.1", "Anna");
            window.OnClickJoinButton();
            Assert.Equal(("2", "1"), (multiplayer.player.id, multiplayer.opponent.id));
            using Socket connection = other.AcceptSocket();
            Game.Until(() => connection.Available > 0);
            Back();
            connection.ReceiveTimeout = 3000;
            while (connection.Receive(new byte[1024]) > 0) { }

            __Config.localMultiplayerPort = Game.FreePort();
            window.OnClickHostButton();
            Assert.True(window.JoinLobbyActionButton.activeSelf);
            window.OnClickJoinLobbyActionButton();
            Assert.False(SceneController.instance.warStarted);
            Back();
        }
        finally
        {
            __Config.localMultiplayerPort = port;
            UnityEngine.Networking.NetworkServer.Shutdown();
        }
    }

    // The units of the lines "LAN: <news> <id> ...", each with the last words of its lines.
    static ILookup<string, string> Seen(string log, string news)
    {
        return log.Split('\n').Where(line => line.StartsWith("LAN: " + news + " ")).Select(line => line.Trim().Substring(news.Length + 6).Split(' '))
            .ToLookup(words => words[0], words => words[words.Length - 1]);
    }
}
