// Stand-in for the Google Play Games plug-in (sign-in service, plain): Activate makes the local leaderboards the active social platform.
using UnityEngine;

namespace GooglePlayGames
{
    public static class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static ISocialPlatformHolder Activate() { if (!(Social.Active is LocalLeaderboards)) Social.Active = new LocalLeaderboards(); return null; }
    }
    public interface ISocialPlatformHolder { }
}
