using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainLoadsConfigsAndEmptySaveThenReachesSceneControllerInit()
    {
        string save = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(save);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", save);
        Scenes.Register();
        SceneManager.LoadScene(Scenes.First);

        for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end && (SceneController.instance == null || SceneController.instance.timeJobs == null);)
        {
            Runtime.Frame();
            System.Threading.Thread.Sleep(1);
        }

        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.NotNull(SceneController.instance.timeJobs);
        Assert.Equal(LocalStore.instance.GetDeck(), Items.instance.GetUnlockedUnits().FindAll(id => id != 68));
        Assert.Equal(500, LocalStore.instance.coinCount);
    }
}
