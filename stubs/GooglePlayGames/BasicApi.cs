// Stand-in for Google Play Games' GooglePlayGames.BasicApi and .SavedGame (saved games are files in the data folder).
using System;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public enum LeaderboardStart
    {
        PlayerCentered
    }

    public enum LeaderboardCollection
    {
        Public
    }

    public enum LeaderboardTimeSpan
    {
        Weekly
    }

    public enum UIStatus
    {
        Valid
    }

    public class LeaderboardScoreData
    {
        internal LeaderboardScoreData(IScore playerScore)
        {
            PlayerScore = playerScore;
        }

        public IScore PlayerScore { get; private set; }
    }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>
            /// Changes nothing in this stub, unlike the plugin, which enables saved-games access in
            /// the configuration it builds.
            /// </summary>
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public enum SavedGameRequestStatus
    {
        Success = 1,
        AuthenticationError = -3
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            /// <summary>
            /// Description, played time and cover image are dropped here; the real builder keeps
            /// them in the update that CommitUpdate applies to the saved game's metadata.
            /// </summary>
            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    internal class SavedGameMetadata : ISavedGameMetadata
    {
        public string Filename { get; set; }
    }

    // A saved game is the file <data folder>/savedgames/<filename>; a new one reads as empty, as on Play Games.
    internal class SavedGameClient : ISavedGameClient
    {
        static bool SignedIn
        {
            get { return PlayGamesPlatform.Instance.localUser.authenticated; }
        }

        static string PathOf(ISavedGameMetadata metadata)
        {
            string dir = Path.Combine(UnityEngine.Application.persistentDataPath, "savedgames");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, metadata.Filename);
        }

        /// <summary>
        /// Ignores the data source and conflict strategy, opens no file and calls back before
        /// returning; the real client opens the snapshot, possibly over the network, and reports
        /// later.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!SignedIn)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            callback(SavedGameRequestStatus.Success, new SavedGameMetadata { Filename = filename });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!SignedIn)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            string path = PathOf(metadata);
            completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!SignedIn)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            File.WriteAllBytes(PathOf(metadata), updatedBinaryData);
            callback(SavedGameRequestStatus.Success, metadata);
        }
    }
}
