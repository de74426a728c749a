// Stand-in for the Prime31 Twitter plug-in (sign-in and sharing service, plain): one local account whose login
// always succeeds, and a tweet composer that prints the tweet and closes as sent. Both answer at once.
using System;
using UnityEngine;

namespace Prime31
{
    public static class Twitter
    {
        public static event Action<string> loginSucceededEvent;
        public static event Action<bool> tweetSheetCompletedEvent;

        const string AccountName = "LocalPlayer";
        static bool loggedIn;

        /// <summary>A new process's plug-in: nobody logged in, nobody listening.</summary>
        public static void Reset()
        {
            loggedIn = false; loginSucceededEvent = null; tweetSheetCompletedEvent = null;
        }

        public static bool isLoggedIn() => loggedIn;

        public static void showLoginDialog()
        {
            loggedIn = true;
            Debug.Log("[Twitter] logged in: " + AccountName);
            loginSucceededEvent?.Invoke(AccountName);
        }

        public static void showTweetComposer(string status)
        {
            Debug.Log("[Twitter] tweeted: " + status);
            tweetSheetCompletedEvent?.Invoke(true);
        }
    }
}
