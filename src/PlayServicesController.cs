/*
 * Signs the player into Google Play Games, reports XP to a leaderboard, and moves the player's
 * user data between LocalStore and one Play Games saved-game file as UTF-8 JSON text. Init
 * activates the platform and, if the last session signed in, calls Login. A successful Login
 * compares the account id with the stored previous id, then runs Synchronize, which loads the
 * cloud copy and either adopts it (SyncLoad) or uploads the local copy (SyncUpload), depending on
 * which has more XP. Cloud saves and loads share the isProcessing flag and the loadedData field,
 * and a save is refused while isProcessing is set.
 */
using UnityEngine;
using static Data;
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms.GameCenter;

public class PlayServicesController : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, set by the first Awake.
    /// </summary>
    public static PlayServicesController instance;

    public enum ConnectionStatus
    {
        CONNECTING,
        NOT_CONNECTED,
        CONNECTED
    }
    
    /// <summary>
    /// Save, sync, leaderboard and logout paths act only when this is CONNECTED.
    /// </summary>
    public ConnectionStatus connectionStatus;
    /// <summary>
    /// Cleared at the start of every Synchronize and set once SyncLoad or SyncUpload has chosen a
    /// copy; the delayed automatic save runs only while this is true.
    /// </summary>
    public bool synced;
    /// <summary>
    /// Handle of the pending delayed save, kept so that a newer request can cancel it.
    /// </summary>
    private IEnumerator saveGameProgressCoroutine;
    private const string m_saveFileName = "game_save_data";
    private const string leaderboardLevelId = "YOUR_LEADERBOARD_ID";
    /// <summary>
    /// Result callback of the current cloud save, called from OnFileOpenToSave on open failure or
    /// from OnGameSave with the commit result.
    /// </summary>
    public Action<bool> saveDataToCloudCallback;
    /// <summary>
    /// Shared buffer: holds the JSON text to write during a save, and after a load holds null when
    /// there is no cloud data, "FAILED" on error, or the loaded text.
    /// </summary>
    public string loadedData;
    /// <summary>
    /// Set while a save or load request is outstanding and cleared by the plugin callbacks;
    /// LoadDataFromCloudRoutine polls it.
    /// </summary>
    public bool isProcessing;
    /// <summary>
    /// Whether Synchronize shows the "Synchronizing.." overlay; every Login overwrites it.
    /// </summary>
    private bool synchronizeWindowNeeded;

    void Awake()
    {
        // Later copies leave the existing instance in place.
        if (instance != null) return;
        instance = this;
        DontDestroyOnLoad(gameObject);
        connectionStatus = ConnectionStatus.NOT_CONNECTED;
    }

    public void Init(Action<bool> callback)
    {
        Debug.Log("PlayServicesController_Init");
        // On any other platform, report failure without touching the plugin.
        if (Application.platform != RuntimePlatform.Android)
        {
            callback(false);
            return;
        }

        // Saved games must be enabled here for the SavedGame calls further down to work.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = __Config.env == ENVIRONMENT.DEVELOPMENT;
        PlayGamesPlatform.Activate();
        // Automatic sign-in happens only if the last authentication succeeded (Login writes this
        // flag, Logout clears it), and it shows no sync window.
        if (LocalStore.instance.GetDataBool("login_via_gpg", false))
        {
            Login(callback, false);
        }
        else
        {
            callback(false);
        }
    }

    public void Login(Action<bool> callback, bool synchronizeWindowNeeded)
    {
        this.synchronizeWindowNeeded = synchronizeWindowNeeded;
        connectionStatus = ConnectionStatus.CONNECTING;
        PlayGamesPlatform.Instance.Authenticate((bool success) => {
            // Storing the result means a failed sign-in also turns off automatic sign-in at the
            // next Init.
            LocalStore.instance.SetData("login_via_gpg", success);
            if (!success)
            {
                connectionStatus = ConnectionStatus.NOT_CONNECTED;
                if (UIController.instance != null) UIController.instance.ShowMessageWindow("Could not connect to Google Play !",3);                
                AnalyticsController.instance.Track("gpg_login_failed");
                if (callback != null) callback(success);
            }
            else
            {
                string gpgId = PlayGamesPlatform.Instance.GetUserId();
                string previousGPGId = LocalStore.instance.GetPreviousGPGId();
                connectionStatus = ConnectionStatus.CONNECTED;
                // The new id is stored before the comparison below, which uses the old value read
                // into previousGPGId.
                LocalStore.instance.SetPreviousGPGId(gpgId);

                // Same account as last time: synchronize without restarting.
                if (gpgId == previousGPGId)
                {
                    Synchronize(() => {
                        if (callback != null) callback(success);
                    },false);
                }
                else if (string.IsNullOrEmpty(previousGPGId))
                {
                    // No earlier account recorded on this device: the local progress takes part in
                    // the comparison, no restart.
                    Debug.Log("test_1");
                    Synchronize(() => {
                        if (callback != null) callback(success);
                    },false);
                }
                else
                {
                    // Different account from the last one: the local store is reset first, and
                    // Synchronize is told to restart the game if it adopts the cloud copy.
                    Debug.Log("test_2");
                    LocalStore.instance.ResetLocalStore();
                    Synchronize(() => {
                        if (callback != null) callback(success);
                    }, true);            
                }            
            }
        });
    }

    /// <summary>
    /// Unless CONNECTED, nothing happens and the callback is not called.
    /// </summary>
    public void Logout(Action callback)
    {
        if (connectionStatus == ConnectionStatus.CONNECTED)
        {            
            LocalStore.instance.SetData("login_via_gpg", false);            
            PlayGamesPlatform.Instance.SignOut();
            connectionStatus = ConnectionStatus.NOT_CONNECTED;
            if (callback != null) callback();
        }        
    }

    public void PostToLeaderboard(long newScore)
    {
        // Social.ReportScore goes through the active social platform, which Init set to Play Games
        // through Activate.
        Social.ReportScore(newScore, leaderboardLevelId, (bool success) => {
            // handle success or failure
            if (success) {
                Debug.Log("Posted new score to leaderboard!");
            }
            else {
                Debug.Log("Unable to post new score to leaderboard!");
            }
        });       
    }

    public void ShowLeaderboardUI()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }
    public void SyncAllLeaderBoards()
    {
        if (connectionStatus != ConnectionStatus.CONNECTED) return;
        PostToLeaderboard(LocalStore.instance.xp);
    }

    /// <summary>
    /// Debounce: each call cancels the pending coroutine and restarts the 0.1 s wait, so three
    /// calls 0.05 s apart produce a single save.
    /// </summary>
    public void SaveGameProgress()
    {
        if (saveGameProgressCoroutine != null) StopCoroutine(saveGameProgressCoroutine);
        saveGameProgressCoroutine = _SaveGameProgress();
        StartCoroutine(saveGameProgressCoroutine);
    }
    
    IEnumerator _SaveGameProgress()
    {
        yield return new WaitForSeconds(0.1f);        
        // Skipped while offline or before Synchronize has picked a copy, so an automatic save
        // cannot overwrite the cloud copy before it has been compared.
        if (Utils.IsNetworkConnected() && synced){            
            SaveDataToCloud(null);            
            SyncAllLeaderBoards();            
        }        
    }

    public void SaveDataToCloud(Action<bool> callback)
    {
        // While busy or disconnected, the callback gets false at once and saveDataToCloudCallback
        // is left as it was.
        if (isProcessing)
        {
            if (callback != null) callback(false);
            return;
        }
        if (connectionStatus != ConnectionStatus.CONNECTED)
        {
            if (callback != null) callback (false);
            return;
        }
        saveDataToCloudCallback = callback;
        JSONObject userData = LocalStore.instance.GetUserData();
        Debug.Log("saving data to cloud");
        // The data is captured now; OnFileOpenToSave writes this text, and the plugin resolves
        // file conflicts by keeping the copy with the longest playtime.
        loadedData = userData.ToString();        
        isProcessing = true;
        (Social.Active as PlayGamesPlatform).SavedGame.OpenWithAutomaticConflictResolution(m_saveFileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnFileOpenToSave);
    }

    void OnFileOpenToSave(SavedGameRequestStatus status, ISavedGameMetadata metaData)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            byte[] bytes = StringToBytes(loadedData);
            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
            // An empty metadata update, so only the file contents change.
            SavedGameMetadataUpdate updateMetaData = builder.Build();
            (Social.Active as PlayGamesPlatform).SavedGame.CommitUpdate(metaData, updateMetaData, bytes, OnGameSave);
        }
        else
        {
            Debug.LogWarning("Error opening Saved Game " + status);
            isProcessing = false;
            if (saveDataToCloudCallback != null) saveDataToCloudCallback(false);
        }
    }

    /// <summary>
    /// The callback runs before isProcessing is cleared, so a SaveDataToCloud made from inside it
    /// returns false.
    /// </summary>
    private void OnGameSave(SavedGameRequestStatus status, ISavedGameMetadata metaData)
    {
        if (saveDataToCloudCallback != null)
        {
            saveDataToCloudCallback(status == SavedGameRequestStatus.Success);
        }
        if (status != SavedGameRequestStatus.Success)
        {
            Debug.LogWarning("Error Saving" + status);
        }
        else
        {
            Debug.Log("data saved!");
        }
        isProcessing = false;
    }

    public void LoadDataFromCloud(Action<string> callback)
    {
        StartCoroutine(LoadDataFromCloudRoutine(callback));
    }

    /// <summary>
    /// Waits frame by frame until OnFileOpenToLoad or OnGameLoad clears isProcessing, then passes
    /// loadedData to the callback.
    /// </summary>
    private IEnumerator LoadDataFromCloudRoutine(Action<string> callback)
    {
        // A pending save still uses isProcessing and loadedData, so it finishes first.
        while (isProcessing) yield return null;
        isProcessing = true;
        // Reset so that a successful read with no bytes leaves null, which Synchronize treats as
        // "no cloud save yet".
        loadedData = null;
        (Social.Active as PlayGamesPlatform).SavedGame.OpenWithAutomaticConflictResolution(m_saveFileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnFileOpenToLoad);
        while (isProcessing) yield return null;
        if (callback != null) callback(loadedData);
    }

    void OnFileOpenToLoad(SavedGameRequestStatus status, ISavedGameMetadata metaData)
    {
        if (status == SavedGameRequestStatus.Success)
        {           
            (Social.Active as PlayGamesPlatform).SavedGame.ReadBinaryData(metaData, OnGameLoad);
        }
        else
        {
            Debug.LogWarning("Error opening Saved Game " + status);
            // The "FAILED" marker lets Synchronize tell an error apart from an empty save.
            loadedData = "FAILED";
            isProcessing = false;
        }
    }

    private void OnGameLoad(SavedGameRequestStatus status, byte[] bytes)
    {
        if (status != SavedGameRequestStatus.Success)
        {
            loadedData = "FAILED";
            Debug.LogWarning("Error Saving" + status);
        }
        else
        {
            ProcessCloudData(bytes);
        }
        isProcessing = false;
    }

    private void ProcessCloudData(byte[] cloudData)
    {
        // Null bytes leave loadedData null, which is treated as no cloud data.
        if (cloudData == null)
        {
            Debug.Log("No Data saved to the cloud");
            return;
        }
        loadedData = BytesToString(cloudData);
    }

    /// <summary>
    /// UTF-8 on both sides keeps the round trip with BytesToString lossless for the JSON text.
    /// </summary>
    private byte[] StringToBytes(string stringToConvert)
    {
        return System.Text.Encoding.UTF8.GetBytes(stringToConvert);
    }
    private string BytesToString(byte[] bytes)
    {
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// When offline or not connected, the callback runs at once and synced stays false; a failed
    /// load closes the overlay and calls back, also leaving synced false; an empty cloud save
    /// uploads the local data; otherwise the copy with more XP wins.
    /// </summary>
    public void Synchronize(Action callback,bool restartAppNeeded)
    {        
        synced = false;
        if (Utils.IsNetworkConnected())
        {
            if (connectionStatus == ConnectionStatus.CONNECTED)
            {
                if (synchronizeWindowNeeded) UIController.instance.ShowOverlayMessageWindow("Synchronizing..");
                LoadDataFromCloud((data) => {
                    if (data == "FAILED")
                    {
                        if (OverlayMessageWindowCtrl.instance != null) OverlayMessageWindowCtrl.instance.Close();
                        if (callback != null) callback();                        
                    }   
                    else if (string.IsNullOrEmpty(data))
                    {
                        Debug.Log("test_3");
                        SyncUpload(callback);                        
                    }
                    else
                    {
                        Debug.Log("test_4");
                        int cloudXP = GetXPFromData(data);
                        // Ties go to the cloud: local 120 against cloud 120 loads the cloud copy,
                        // while local 150 against cloud 120 uploads the local one.
                        if(LocalStore.instance.xp <= cloudXP)
                        {
                            SyncLoad(data, callback, restartAppNeeded);
                        }
                        else
                        {
                            SyncUpload(callback);
                        }                        
                    }                         
                });
            }
            else
            {
                if (callback != null) callback();
            }
        }
        else
        {
            if (callback != null) callback();
        }
    }

    private int GetXPFromData(string data)
    {        
        return Utils.GetInt(new JSONObject(data), new List<string>() { "xp" },-1);
    }

    public void SyncLoad(string data, Action callback, bool restartNeeded)
    {
        Debug.Log("SyncLoad");
        if (OverlayMessageWindowCtrl.instance != null) OverlayMessageWindowCtrl.instance.Close();
        // The cloud JSON replaces the local user data before the state is marked as synced.
        LocalStore.instance.SetUserData(new JSONObject(data));
        synced = true;
        // A restart happens only after an account switch; the callback still runs afterwards.
        if (restartNeeded) Main.instance.Restart(false);
        if (callback != null) callback();
    }

    public void SyncUpload(Action callback)
    {
        Debug.Log("SyncUpload");
        // The callback waits for the save result, whether it succeeded or not, but the overlay is
        // closed as soon as the save is started.
        synced = true;
        SaveDataToCloud((bool success) => {
            Debug.Log("SyncUpload success: " + success);
            if (callback != null) callback();
        });        
        if (OverlayMessageWindowCtrl.instance != null) OverlayMessageWindowCtrl.instance.Close();
    }
}
