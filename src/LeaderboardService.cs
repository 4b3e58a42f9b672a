/*
 * A singleton around sign-in to the platform game service. Authenticate starts sign-in, and its
 * callback stores the result and raises AuthenticationChanged only when the signed-in state flips.
 * Until sign-in succeeds, PlayerId is empty and PlayerAlias is "Player".
 */
using System;
using UnityEngine;
using Utils;

namespace Leaderboards
{
    /// <summary>
    /// The player's account on the platform's game service (Google Play Games on Android, Game
    /// Center on iOS).
    /// </summary>
    public class LeaderboardService
    {
        private static LeaderboardService instance = new LeaderboardService();
        public static LeaderboardService Instance { get { return instance; } }

        public event Action AuthenticationChanged = () => { };

        public bool IsGooglePlayGames
        {
            get { return Platform.IsAndroid; }
        }

        public bool IsAuthenticated { get; private set; }

        private readonly GooglePlayGames googlePlayGames = new GooglePlayGames();

        public GooglePlayGames Leaderboard
        {
            // Null off Android, so callers need a null check.
            get { return IsGooglePlayGames ? googlePlayGames : null; }
        }

        public string PlayerId
        {
            get { return IsAuthenticated ? PlayGamesPlatform.UserId : string.Empty; }
        }

        public string PlayerAlias
        {
            get { return IsAuthenticated ? PlayGamesPlatform.UserName : "Player"; }
        }

        public void Authenticate()
        {
            PlayGamesPlatform.Authenticate(success =>
            {
                Debug.Log("LeaderboardService: " + (success ? "signed in as " + PlayGamesPlatform.UserName : "not signed in"));
                // A repeated result, such as a failed retry while signed out, raises no event.
                if (success == IsAuthenticated)
                    return;

                IsAuthenticated = success;
                AuthenticationChanged();
            });
        }
    }
}
