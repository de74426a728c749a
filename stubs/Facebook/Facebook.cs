// Stand-in for the Facebook SDK (sign-in service, plain): one local account held here; Init, login, the graph
// "me" query answered from the account's fields, score posts kept, FeedShare and AppRequest answered (not
// cancelled; the request goes to the account's friends), and the profile picture served as a blank PNG through WWW.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult { string Error { get; } string RawResult { get; } bool Cancelled { get; } }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IAppRequestResult : IResult { }

    class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public class AccessToken
    {
        public string UserId { get; internal set; }
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    /// <summary>The local account the stand-in signs in with.</summary>
    public class FacebookAccount
    {
        public string Id = "200000042";
        public string FirstName = "Alex";
        public string LastName = "Yumurta";
        public string Locale = "en_US";
        public string Gender = "male";
        public List<string> Friends = new List<string> { "200000100", "200000101", "200000102" };
        public string Name => FirstName + " " + LastName;
    }

    public static class FB
    {
        public static FacebookAccount Account = new FacebookAccount();
        /// <summary>Every score posted to /me/scores, in order.</summary>
        public static readonly List<string> PostedScores = new List<string>();
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>A new process's SDK: not initialised, nobody logged in; the graph serves profile pictures.</summary>
        public static void Reset()
        {
            Account = new FacebookAccount(); PostedScores.Clear(); IsInitialized = false; AccessToken.CurrentAccessToken = null;
            WWW.Handlers["graph.facebook.com"] = url => url.AbsolutePath.EndsWith("/picture") ? (Png.Blank(120, 120), null) : (null, "404 Not Found");
        }

        /// <summary>
        /// onHide and authResponse are ignored here; the Facebook SDK calls the hide delegate when
        /// its own screens cover the game.
        /// </summary>
        public static void Init(InitDelegate onInit, HideUnityDelegate onHide = null, string authResponse = null)
        {
            IsInitialized = true;
            onInit?.Invoke();
        }

        /// <summary>
        /// Always succeeds with no dialog and ignores the permissions; the Facebook SDK shows a
        /// login dialog that the player may cancel.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (!IsInitialized) throw new InvalidOperationException("login asked for before the SDK was set up");
            AccessToken.CurrentAccessToken = new AccessToken { UserId = Account.Id };
            Debug.Log("[Facebook] logged in as " + Account.Name);
            callback?.Invoke(new Result { AccessToken = AccessToken.CurrentAccessToken, RawResult = JsonSerializer.Serialize(new { user_id = Account.Id }) });
        }
        /// <summary>
        /// Empty here, so no app events are sent; the Facebook SDK reports them to its analytics.
        /// </summary>
        public static void ActivateApp() { }
        public static void LogAppEvent(string name, float? value = null, Dictionary<string, object> parameters = null) { }

        /// <summary>
        /// Answered from the local account, not the Graph API: only POST me/scores and GET queries
        /// beginning with me succeed here.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var r = new Result();
            if (!IsLoggedIn) r.Error = "not logged in";
            else if (method == HttpMethod.POST && query.TrimStart('/') == "me/scores" && formData != null && formData.TryGetValue("score", out var score))
            {
                PostedScores.Add(score);
                Debug.Log("[Facebook] score posted: " + score);
                r.RawResult = "{\"success\":true}";
            }
            else if (method == HttpMethod.GET && query.TrimStart('/').StartsWith("me"))
            {
                var all = new Dictionary<string, string> { ["id"] = Account.Id, ["first_name"] = Account.FirstName, ["last_name"] = Account.LastName, ["name"] = Account.Name, ["locale"] = Account.Locale, ["gender"] = Account.Gender };
                int q = query.IndexOf("fields=", StringComparison.Ordinal);
                var fields = q < 0 ? new[] { "id", "name" } : query.Substring(q + 7).Split('&')[0].Split(',');
                var reply = fields.Where(all.ContainsKey).ToDictionary(f => f, f => all[f]);
                reply["id"] = Account.Id;
                r.RawResult = JsonSerializer.Serialize(reply);
            }
            else r.Error = "unsupported graph call " + query;
            callback?.Invoke(r);
        }

        /// <summary>
        /// No dialog is shown, the share is never cancelled, and every argument but linkName is
        /// ignored; the Facebook SDK opens a share dialog that the player can cancel.
        /// </summary>
        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("[Facebook] shared: " + linkName);
            callback?.Invoke(new Result { RawResult = "{\"id\":\"" + Account.Id + "_1\"}" });
        }

        /// <summary>
        /// No recipient picker is shown: filters, excludeIds and maxRecipients are ignored, and
        /// without a to list every account friend is addressed.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var friends = (to ?? Account.Friends).ToList();
            Debug.Log("[Facebook] request '" + title + "' sent to " + friends.Count + " friends");
            callback?.Invoke(new Result { RawResult = JsonSerializer.Serialize(new { request = "1", to = friends }) });
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, strings string, numbers long or double.</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            try { using (var d = JsonDocument.Parse(json)) return Convert(d.RootElement); }
            catch (JsonException) { return null; }
        }
        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
