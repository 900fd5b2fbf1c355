/*
 * Wraps Google Play Games sign-in. Init configures the platform with saved games enabled and
 * activates it once, and Authenticate calls Init on demand before signing in.
 */
using UnityEngine;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace LantaRa
{
    public class GooglePlayGame
    {
        static PlayGamesClientConfiguration ClientConfiguration;

        public static void Init()
        {
            if (!PlayGamesPlatform.IsInit())
            {
                ClientConfiguration = new PlayGamesClientConfiguration.Builder()
                   .EnableSavedGames()
                   .Build();
                PlayGamesPlatform.InitializeInstance(ClientConfiguration);
                PlayGamesPlatform.Activate();
            }
        }

        public static void Authenticate(Action<bool> oAuthenticateCallback, bool bSilent)
        {
            Init();
            // The cast in the next step relies on Init having made PlayGamesPlatform the active
            // social platform. If the user is already signed in, a non-null callback gets true at
            // once.
            if (!IsAuthenticated())
            {
                ((PlayGamesPlatform)Social.Active).Authenticate(oAuthenticateCallback, bSilent);
            }
            else if (oAuthenticateCallback != null)
            {
                oAuthenticateCallback(true);
            }
        }

        public static bool IsAuthenticated()
        {
            return Social.localUser.authenticated;
        }

        public static void Abort()
        {
        }
    }
}
