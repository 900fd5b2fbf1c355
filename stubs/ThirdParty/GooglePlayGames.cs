// Stand-in of the Google Play Games plugin for Unity (0.9.x-era API) for the game's scripts: a sign-in service
// where nobody is ever signed in. Activate puts the platform in Social.Active; sign-in answers false and every
// saved-game request answers an authentication error at once.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The Google Play Games social platform.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        #region Attributes, properties
        private static PlayGamesPlatform s_oInstance;

        private readonly PlayGamesClientConfiguration m_oConfiguration;
        private readonly PlayGamesLocalUser m_oLocalUser = new PlayGamesLocalUser();
        private readonly SignedOutSavedGameClient m_oSavedGame = new SignedOutSavedGameClient();

        /// <summary>
        /// The platform (made with the default configuration if InitializeInstance was not called).
        /// </summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_oInstance == null)
                {
                    s_oInstance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
                }
                return s_oInstance;
            }
        }

        /// <summary>
        /// The user of this device: never signed in.
        /// </summary>
        public ILocalUser localUser
        {
            get { return m_oLocalUser; }
        }

        /// <summary>
        /// The saved-game service: every request fails, as nobody is signed in.
        /// </summary>
        public ISavedGameClient SavedGame
        {
            get { return m_oSavedGame; }
        }
        #endregion

        #region Constructors
        static PlayGamesPlatform()
        {
            Engine.Resetting += () => s_oInstance = null;
        }

        private PlayGamesPlatform(PlayGamesClientConfiguration oConfiguration)
        {
            m_oConfiguration = oConfiguration;
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Makes the platform with a configuration (ignored once the platform exists).
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (s_oInstance == null)
            {
                s_oInstance = new PlayGamesPlatform(configuration);
            }
        }

        /// <summary>
        /// Whether the platform was made.
        /// </summary>
        public static bool IsInit()
        {
            return s_oInstance != null;
        }

        /// <summary>
        /// Makes this platform the active one (Social.Active).
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// Signs in: the callback gets false at once (nobody is ever signed in).
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        /// <summary>
        /// Reports an achievement's progress: nobody is signed in, so the callback gets false.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        /// <summary>
        /// Shows the achievements: there is nobody signed in, so nothing shows.
        /// </summary>
        public void ShowAchievementsUI()
        {
        }
        #endregion
    }

    /// <summary>
    /// The Google Play Games user of this device: never signed in.
    /// </summary>
    internal sealed class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated
        {
            get { return false; }
        }

        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    /// <summary>
    /// The saved-game service of a user who is not signed in: every request answers an authentication error.
    /// </summary>
    internal sealed class SignedOutSavedGameClient : ISavedGameClient
    {
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            callback?.Invoke(SavedGameRequestStatus.AuthenticationError, null);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            completedCallback?.Invoke(SavedGameRequestStatus.AuthenticationError, null);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            callback?.Invoke(SavedGameRequestStatus.AuthenticationError, null);
        }

        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            callback?.Invoke(SelectUIStatus.AuthenticationError, null);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Where saved data is read from.
    /// </summary>
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    /// <summary>
    /// Settings of the Play Games client.
    /// </summary>
    public struct PlayGamesClientConfiguration
    {
        #region Attributes
        private readonly bool m_bSavedGames;
        #endregion

        #region Methods
        private PlayGamesClientConfiguration(bool bSavedGames)
        {
            m_bSavedGames = bSavedGames;
        }
        #endregion

        /// <summary>
        /// Builds a configuration.
        /// </summary>
        public class Builder
        {
            private bool m_bSavedGames;

            /// <summary>
            /// Asks for the saved-game service.
            /// </summary>
            public Builder EnableSavedGames()
            {
                m_bSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(m_bSavedGames);
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Outcome of a saved-game request.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    /// <summary>
    /// Outcome of the saved-game selection screen.
    /// </summary>
    public enum SelectUIStatus
    {
        SavedGameSelected = 1,
        UserClosedUI = 2,
        InternalError = -1,
        TimeoutError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    /// <summary>
    /// How a conflict between two versions of a save is settled.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
        UseOriginal,
        UseUnmerged
    }

    /// <summary>
    /// What is known of a saved game.
    /// </summary>
    public interface ISavedGameMetadata
    {
        /// <summary>
        /// Name of the save.
        /// </summary>
        string Filename { get; }
    }

    /// <summary>
    /// Changes to a saved game's metadata.
    /// </summary>
    public struct SavedGameMetadataUpdate
    {
        #region Attributes
        private readonly TimeSpan? m_oPlayedTime;
        #endregion

        #region Methods
        private SavedGameMetadataUpdate(TimeSpan? oPlayedTime)
        {
            m_oPlayedTime = oPlayedTime;
        }
        #endregion

        /// <summary>
        /// Builds a metadata update.
        /// </summary>
        public class Builder
        {
            private TimeSpan? m_oPlayedTime;

            /// <summary>
            /// Sets the total time played.
            /// </summary>
            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                m_oPlayedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate(m_oPlayedTime);
            }
        }
    }

    /// <summary>
    /// The saved-game service.
    /// </summary>
    public interface ISavedGameClient
    {
        /// <summary>
        /// Opens (or makes) a save by name; the callback gets the status and the save's metadata.
        /// </summary>
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        /// <summary>
        /// Reads an opened save's data.
        /// </summary>
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        /// <summary>
        /// Writes an opened save's data and metadata.
        /// </summary>
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        /// <summary>
        /// Shows the screen to pick a save; the callback gets the status and the picked save.
        /// </summary>
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback);
    }
}
