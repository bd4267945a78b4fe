/*
 * Exercises the game's Google Play Games layer with no real service behind it. One test follows a
 * sign-in that fails, then a sync. The other puts a saved-game client into a PlayGamesPlatform
 * that answers only when the test takes its answers from a queue, and checks that a load started
 * during a save reads the saved data. For that test the platform is put in Social.Active, and the
 * previous value is restored in finally.
 */
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Xunit;

public class PlayServicesTests
{
    // The sign-in stand-in always refuses: the game says so, stays signed out and goes on, and a
    // cloud sync without sign-in leaves the save as it is.
    [Fact]
    public void ARefusedSignInIsReportedAndTheGameGoesOnWithItsSave()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"coin_count\":640}"));
        UIController.instance.ShowSettingsWindow();
        Object.FindObjectOfType<SettingsWindowCtrl>().OnClickGPGSignInButton();
        Game.Until(() => PlayServicesController.instance.connectionStatus == PlayServicesController.ConnectionStatus.NOT_CONNECTED, 100);
        Assert.Equal("Could not connect to Google Play !", MessageWindowCtrl.instance.MessageText.text);

        bool synchronized = false;
        // The callback must still be called while signed out, and the coin count must stay as it
        // was.
        PlayServicesController.instance.Synchronize(() => synchronized = true, false);
        Game.Frames(50);
        Assert.True(synchronized);
        Assert.Equal(640, LocalStore.instance.coinCount);
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // Saved games that answer one request at a time, when the test says so.
    class SlowCloud : ISavedGameClient
    {
        /// <summary>
        /// Each request adds its answer here instead of calling back at once. The test then runs
        /// the answers one at a time, in the order the requests were made.
        /// </summary>
        public readonly Queue<System.Action> answers = new Queue<System.Action>();
        /// <summary>
        /// Holds the last committed bytes. A read answered after a commit returns them, and one
        /// answered before any commit returns null.
        /// </summary>
        byte[] file;

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy strategy, System.Action<SavedGameRequestStatus, ISavedGameMetadata> done)
        {
            answers.Enqueue(() => done(SavedGameRequestStatus.Success, null));
        }
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, System.Action<SavedGameRequestStatus, ISavedGameMetadata> done)
        {
            answers.Enqueue(() => { file = data; done(SavedGameRequestStatus.Success, null); });
        }
        public void ReadBinaryData(ISavedGameMetadata metadata, System.Action<SavedGameRequestStatus, byte[]> done)
        {
            answers.Enqueue(() => done(SavedGameRequestStatus.Success, file));
        }
    }

    [Fact]
    public void ACloudLoadDuringASaveWaitsAndReadsWhatWasSaved()
    {
        Game.Start(Game.NewSave("{\"campaign_wins\":1,\"coin_count\":640}"));
        SlowCloud cloud = new SlowCloud();
        PlayGamesPlatform platform = new PlayGamesPlatform();
        // The saved-game client is set through the property's backing field by reflection, since
        // the platform exposes no setter for it here.
        Game.Field(platform, "<SavedGame>k__BackingField").SetValue(platform, cloud);
        var own = Social.Active;
        Social.Active = platform;
        try
        {
            string loaded = null;
            // Marking the status as connected lets the save and the load go to the cloud, although
            // no sign-in took place.
            PlayServicesController.instance.connectionStatus = PlayServicesController.ConnectionStatus.CONNECTED;
            PlayServicesController.instance.SaveDataToCloud(null);
            PlayServicesController.instance.LoadDataFromCloud(data => loaded = data);
            // Each pass answers at most one queued request, so the save's open and commit run
            // before the load's requests. loaded stays null until the read has answered.
            Game.Until(() => { if (cloud.answers.Count > 0) cloud.answers.Dequeue()(); return loaded != null; }, 20);
            Assert.Contains("\"coin_count\":640", loaded);
        }
        finally { Social.Active = own; }
    }
}
