// Stand-in for the Google Play Games plugin (sign-in, leaderboards and saved games). No Play
// Games service is reachable here: sign-in fails, scores are not posted and every saved-game
// request answers that it could not authenticate.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

    public class PlayGamesClientConfiguration
    {
        public bool savedGames { get; private set; }

        public class Builder
        {
            bool savedGames;
            public Builder EnableSavedGames() { savedGames = true; return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { savedGames = savedGames }; }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }
    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        class Unreachable : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
            }
            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                callback(SavedGameRequestStatus.AuthenticationError, metadata);
            }
            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
            }
        }

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static bool DebugLogEnabled { get; set; }
        static PlayGamesClientConfiguration configuration;

        public ISavedGameClient SavedGame { get; } = new Unreachable();

        /// <summary>
        /// The plugin sets up its client from this configuration; this stub only stores it, and
        /// nothing here reads it back.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration config) { configuration = config; }
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        public void Authenticate(Action<bool> callback) { callback(false); }
        public string GetUserId() { return "0"; }
        public void SignOut() { }
        public void ShowLeaderboardUI() { }
        public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
    }
}
