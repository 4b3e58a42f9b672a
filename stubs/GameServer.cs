// Stand-in for the game's server: the web config (data/config.json) and the weekly event's
// leaderboard (other players from data/weekly_event_top.json, this player's posted scores).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// Stands in for the game's server: it sends the web config (data/config.json) and keeps the weekly
/// event's leaderboards, whose other players come from data/weekly_event_top.json and whose own
/// scores are the ones posted. Answers are JSON, as the server's are.
/// </summary>
public static class GameServer
{
    public const int TopSize = 200;

    private static readonly Dictionary<int, List<JObject>> leaderboards = new Dictionary<int, List<JObject>>();

    public static void RequestConfig(Action<string> callback)
    {
        callback(File.ReadAllText(DataPath("config.json")));
    }

    /// <summary>
    /// {"Top": [{Nick, Deck, Best, Score}], "Me": {Attempt, Best, Total} or null, "Position": place in
    /// the top or 0, "Kills": every player's kills}
    /// </summary>
    public static void RequestEventTop(int eventId, string playerId, Action<string> callback)
    {
        callback(Answer(GetLeaderboard(eventId), playerId));
    }

    public static void PostEventScore(int eventId, string playerId, string nick, string[] deck, int kills, Action<string> callback)
    {
        List<JObject> players = GetLeaderboard(eventId);
        JObject me = players.FirstOrDefault(p => (string)p["Id"] == playerId);
        if (me == null)
        {
            me = new JObject { { "Id", playerId }, { "Attempt", 0 }, { "Best", 0 }, { "Score", 0 } };
            players.Add(me);
        }

        me["Nick"] = nick;
        me["Deck"] = new JArray(deck);
        me["Attempt"] = (int)me["Attempt"] + 1;
        me["Best"] = Math.Max((int)me["Best"], kills);
        me["Score"] = (int)me["Score"] + kills;
        callback(Answer(players, playerId));
    }

    private static List<JObject> GetLeaderboard(int eventId)
    {
        List<JObject> players;
        if (!leaderboards.TryGetValue(eventId, out players))
        {
            players = JArray.Parse(File.ReadAllText(DataPath("weekly_event_top.json"))).Cast<JObject>().ToList();
            for (int i = 0; i < players.Count; i++)
                players[i]["Id"] = "player" + i;
            leaderboards.Add(eventId, players);
        }
        return players;
    }

    private static string Answer(List<JObject> players, string playerId)
    {
        List<JObject> top = players.OrderByDescending(p => (int)p["Score"]).Take(TopSize).ToList();
        JObject me = players.FirstOrDefault(p => (string)p["Id"] == playerId);
        var answer = new JObject
        {
            { "Top", new JArray(top.Select(p => new JObject { { "Nick", p["Nick"] }, { "Deck", p["Deck"] }, { "Best", p["Best"] }, { "Score", p["Score"] } })) },
            { "Me", me == null ? null : new JObject { { "Attempt", me["Attempt"] }, { "Best", me["Best"] }, { "Total", me["Score"] } } },
            { "Position", top.IndexOf(me) + 1 },
            { "Kills", players.Sum(p => (int)p["Score"]) },
        };
        return answer.ToString();
    }

    private static string DataPath(string file)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", file);
    }
}
