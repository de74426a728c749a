// Stand-in for the Unity engine's scene manager, events, social platform (leaderboards and achievements kept
// in memory for the local user; sign-in service, plain), analytics (events printed and kept) and ads (ready; Show answers Finished).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        public Scene(string name, int index) { this.name = name; buildIndex = index; }
    }
    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene s)
        {
            foreach (var d in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                // Every subscriber is passed LoadSceneMode.Single here, whereas Unity passes the
                // mode the scene was actually loaded with, so Additive never arrives through this
                // stub.
                try { ((Events.UnityAction<Scene, LoadSceneMode>)d)(s, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
        internal static void ClearEvents() => sceneLoaded = null;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope { Global, FriendsOnly }
    public enum TimeScope { Today, Week, AllTime }
    public interface IUserProfile { string userName { get; } string id { get; } }
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        bool underage { get; }
    }
    public interface IScore { string leaderboardID { get; set; } long value { get; set; } int rank { get; } string userID { get; } }
    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        TimeScope timeScope { get; set; }
        void LoadScores(Action<bool> callback);
        IScore localUserScore { get; }
    }
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        void ReportProgress(Action<bool> callback);
    }
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        ILeaderboard CreateLeaderboard();
        IAchievement CreateAchievement();
        void LoadAchievements(Action<IAchievement[]> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    /// <summary>The engine's social API, answered by whichever platform is active (the local leaderboard stand-in by default).</summary>
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new LocalLeaderboards();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static ILeaderboard CreateLeaderboard() => Active.CreateLeaderboard();
        public static IAchievement CreateAchievement() => Active.CreateAchievement();
        public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }

    /// <summary>Leaderboards kept in memory: scores per board (other players' scores registered by the host or a test), achievements kept.</summary>
    public class LocalLeaderboards : ISocialPlatform
    {
        public readonly Dictionary<string, Dictionary<string, long>> Boards = new Dictionary<string, Dictionary<string, long>>();
        readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
        readonly User user = new User();
        public ILocalUser localUser => user;

        class User : ILocalUser
        {
            public string userName => "LocalPlayer";
            public string id => "local-player";
            public bool authenticated { get; private set; }
            public bool underage => false;
            public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
        }
        class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
            public int rank { get; set; }
            public string userID { get; set; }
        }
        class Board : ILeaderboard
        {
            internal LocalLeaderboards owner;
            public string id { get; set; }
            public UserScope userScope { get; set; }
            public TimeScope timeScope { get; set; }
            public IScore localUserScore { get; private set; }
            public void LoadScores(Action<bool> callback)
            {
                owner.Boards.TryGetValue(id ?? "", out var b);
                var ranked = (b ?? new Dictionary<string, long>()).OrderByDescending(kv => kv.Value).Select((kv, i) => new Score { leaderboardID = id, userID = kv.Key, value = kv.Value, rank = i + 1 }).ToArray();
                localUserScore = ranked.FirstOrDefault(s => s.userID == owner.user.id) ?? new Score { leaderboardID = id, userID = owner.user.id, rank = 0 };
                callback?.Invoke(owner.user.authenticated);
            }
        }
        class Achievement : IAchievement
        {
            internal LocalLeaderboards owner;
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public void ReportProgress(Action<bool> callback) => owner.ReportProgress(id, percentCompleted, callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated) { callback?.Invoke(false); return; }
            if (!Boards.TryGetValue(board, out var b)) Boards[board] = b = new Dictionary<string, long>();
            b[user.id] = score;
            callback?.Invoke(true);
        }
        public void ReportProgress(string id, double percent, Action<bool> callback)
        {
            if (!user.authenticated) { callback?.Invoke(false); return; }
            Engine.Log("[Achievement] " + id + " " + percent + "%");
            Achievements[id] = Math.Max(percent, Achievements.TryGetValue(id, out var p) ? p : 0);
            callback?.Invoke(true);
        }
        public ILeaderboard CreateLeaderboard() => new Board { owner = this };
        public IAchievement CreateAchievement() => new Achievement { owner = this };
        public void LoadAchievements(Action<IAchievement[]> callback) =>
            callback?.Invoke(Achievements.Select(a => (IAchievement)new Achievement { owner = this, id = a.Key, percentCompleted = a.Value }).ToArray());
        public void ShowLeaderboardUI() => ShowBoard(null);
        public void ShowBoard(string board)
        {
            if (board != null && !Boards.ContainsKey(board)) Engine.Log("[Leaderboard] " + board + ": no scores yet");
            foreach (var b in Boards.Where(b => board == null || b.Key == board))
            {
                Engine.Log("[Leaderboard] " + b.Key);
                int rank = 1;
                foreach (var kv in b.Value.OrderByDescending(x => x.Value)) Engine.Log($"  {rank++}. {kv.Key} {kv.Value}");
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
        /// <summary>
        /// The time scope is ignored, and the board is only logged, and only when the active
        /// platform is LocalLeaderboards; Unity opens the Game Center leaderboard view for the
        /// given board and time scope.
        /// </summary>
        public static void ShowLeaderboardUI(string board, TimeScope scope) => (Social.Active as LocalLeaderboards)?.ShowBoard(board);
    }
}

namespace UnityEngine.Analytics
{
    public enum Gender { Male, Female, Unknown }
    public enum AnalyticsResult { Ok }
    public static class Analytics
    {
        public static Gender? UserGender { get; private set; }
        /// <summary>
        /// Always logs and answers Ok; Unity's analytics can return other results, for example when
        /// the service is not initialized.
        /// </summary>
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
        {
            Engine.Log("[Analytics] " + name + (data == null ? "" : " " + string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value))));
            return AnalyticsResult.Ok;
        }
        public static AnalyticsResult SetUserGender(Gender g) { UserGender = g; return AnalyticsResult.Ok; }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback; }
    public static class Advertisement
    {
        /// <summary>
        /// Unity Ads reports false until an ad has loaded for the placement; here both overloads
        /// answer true at once.
        /// </summary>
        public static bool IsReady() => true;
        public static bool IsReady(string placement) => true;
        /// <summary>
        /// The placement is ignored and Finished comes back at once; in Unity the result depends on
        /// the viewer and may be Skipped or Failed.
        /// </summary>
        public static void Show(string placement, ShowOptions options)
        {
            Engine.Log("[Ads] video shown");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
