// Stand-in of the Unity engine for the game's scripts: Social and UnityEngine.SocialPlatforms (ISocialPlatform,
// ILocalUser). Plain: the default platform is a local one where nobody is ever signed in; a sign-in service
// (the Google Play Games stand-in) puts its own platform in Social.Active.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// The active social platform and its local user.
    /// </summary>
    public static class Social
    {
        #region Attributes, properties
        private static ISocialPlatform s_oActive = new Local();

        /// <summary>
        /// The social platform in use (a local one, with nobody signed in, until another is set).
        /// </summary>
        public static ISocialPlatform Active
        {
            // Nothing else ever sets this in Unity, but here any service may swap in its own
            // platform, and an engine reset puts back a fresh local one.
            get { return s_oActive; }
            set { s_oActive = value; }
        }

        /// <summary>
        /// The user of this device on the active platform.
        /// </summary>
        public static ILocalUser localUser
        {
            get { return s_oActive.localUser; }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Reports an achievement's progress (0 to 100) to the active platform.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            s_oActive.ReportProgress(achievementID, progress, callback);
        }

        /// <summary>
        /// Asks the active platform to show its achievements.
        /// </summary>
        public static void ShowAchievementsUI()
        {
            s_oActive.ShowAchievementsUI();
        }
        #endregion

        #region Constructors
        static Social()
        {
            Engine.Resetting += () => s_oActive = new Local();
        }
        #endregion
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// A social platform (a game service).
    /// </summary>
    public interface ISocialPlatform
    {
        /// <summary>
        /// The user of this device.
        /// </summary>
        ILocalUser localUser { get; }

        /// <summary>
        /// Reports an achievement's progress (0 to 100); the callback gets whether it was stored.
        /// </summary>
        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        /// <summary>
        /// Shows the platform's achievements.
        /// </summary>
        void ShowAchievementsUI();
    }

    /// <summary>
    /// The user of this device on a social platform.
    /// </summary>
    public interface ILocalUser
    {
        /// <summary>
        /// Whether the user is signed in.
        /// </summary>
        bool authenticated { get; }

        /// <summary>
        /// Signs the user in; the callback gets whether it worked.
        /// </summary>
        void Authenticate(Action<bool> callback);
    }

    /// <summary>
    /// The default platform: local, with no service behind it.
    /// </summary>
    internal sealed class Local : ISocialPlatform
    {
        private readonly LocalUser m_oLocalUser = new LocalUser();

        public ILocalUser localUser
        {
            get { return m_oLocalUser; }
        }

        /// <summary>
        /// Nobody is signed in, so nothing is stored: the callback gets false.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        /// <summary>
        /// There is no service to show: nothing happens.
        /// </summary>
        public void ShowAchievementsUI()
        {
        }
    }

    /// <summary>
    /// The local platform's user: nobody is ever signed in.
    /// </summary>
    internal sealed class LocalUser : ILocalUser
    {
        public bool authenticated
        {
            get { return false; }
        }

        /// <summary>
        /// Answers false at once: there is no service to sign in to.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            // Always false in this stub, unlike Unity's local platform, which signs the local user
            // in and answers true.
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
