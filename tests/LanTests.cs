using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
    }
}
