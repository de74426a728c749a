// Stand-in for the GameSparks game-server SDK (a game's server, plain): a list of players registered by the host
// or a test; the "GetPlayers" event answers those within the asked level window, up to the limit. Also the
// opponents web server (the fallback) answers the asked count of them as JSON through WWW.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GameSparks.Core;

namespace GameSparks.Core
{
    public class GSData
    {
        readonly Dictionary<string, object> values;
        public GSData(Dictionary<string, object> values) { this.values = values; }
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v?.ToString() : null;
        public int? GetInt(string key) => values.TryGetValue(key, out var v) && v != null ? Convert.ToInt32(v) : (int?)null;
        public List<GSData> GetGSDataList(string key) => values.TryGetValue(key, out var v) && v is List<GSData> l ? l : null;
    }

    /// <summary>One player the server knows.</summary>
    public class ServerPlayer
    {
        public string name, userId;
        public int level, RaceIndex, EggIndex;
    }

    public static class GameServer
    {
        public static readonly List<ServerPlayer> Players = new List<ServerPlayer>();
        public static int Requests { get; internal set; }
        public static void Reset() { Players.Clear(); Requests = 0; }

        /// <summary>Serves the opponents list at the given web host: ?count=N answers N players as [{userId, userName}].</summary>
        public static void ServeOpponents(string host)
        {
            UnityEngine.WWW.Handlers[host] = url =>
            {
                var q = url.Query.TrimStart('?').Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
                int count = q.TryGetValue("count", out var c) && int.TryParse(c, out int n) ? n : 10;
                var list = Players.Take(count).Select(p => new Dictionary<string, string> { ["userId"] = p.userId, ["userName"] = p.name }).ToList();
                return (System.Text.Encoding.UTF8.GetBytes(JsonSerializer.Serialize(list)), null);
            };
        }
    }
}

namespace GameSparks.Api.Messages
{
    /// <summary>A message the server pushes (none are pushed here).</summary>
    public class ScriptMessage { }
}

namespace GameSparks.Api.Responses
{
    public class LogEventResponse
    {
        public bool HasErrors => Errors != null;
        public GSData Errors { get; internal set; }
        public GSData ScriptData { get; internal set; }
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Api.Responses;

    public class LogEventRequest
    {
        string key;
        readonly Dictionary<string, int> attributes = new Dictionary<string, int>();
        public LogEventRequest SetEventKey(string key) { this.key = key; return this; }
        public LogEventRequest SetEventAttribute(string name, int value) { attributes[name] = value; return this; }

        public void Send(Action<LogEventResponse> callback)
        {
            GameServer.Requests++;
            var r = new LogEventResponse();
            if (key != "GetPlayers") r.Errors = new GSData(new Dictionary<string, object> { ["error"] = "unknown event " + key });
            else
            {
                int min = attributes.TryGetValue("minLevel", out var a) ? a : int.MinValue;
                int max = attributes.TryGetValue("maxLevel", out var b) ? b : int.MaxValue;
                int limit = attributes.TryGetValue("limit", out var l) ? l : int.MaxValue;
                var list = GameServer.Players.Where(p => p.level >= min && p.level <= max).Take(limit)
                    .Select(p => new GSData(new Dictionary<string, object> { ["name"] = p.name, ["userId"] = p.userId, ["level"] = p.level, ["EggIndex"] = p.EggIndex, ["RaceIndex"] = p.RaceIndex }))
                    .ToList();
                r.ScriptData = new GSData(new Dictionary<string, object> { ["Players"] = list });
            }
            callback?.Invoke(r);
        }
    }
}
