// Plain stand-in for the game's server (server time, event list, player names, event scores and
// leaderboards), HTTP on 127.0.0.1. Started with a port and a data file: {"events": [matches in the
// form of XGameConfigs.Match], "ranks": {"<rank tag>": [{"s": time in hundredths, "i": {"cid",
// "nick", "car", maybe "<rank tag>_car"}}]}}. Every event's newRankTag is a known tag. Scores are
// kept in memory only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class GameServer
{
    class Row
    {
        public int s { get; set; }
        public Dictionary<string, string> i { get; set; }
    }

    class Data
    {
        public JsonElement events { get; set; }
        public Dictionary<string, List<Row>> ranks { get; set; }
    }

    const string UNKNOWN_TAG = "{\"status\":\"unknown tag\"}";
    HttpListener listener;
    Data data;
    readonly HashSet<string> players = new HashSet<string>();

    public void Start(int port, string dataFile)
    {
        data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile));
        foreach (JsonElement e in data.events.EnumerateArray())
        {
            string tag = e.GetProperty("newRankTag").GetString();
            if (!data.ranks.ContainsKey(tag)) data.ranks[tag] = new List<Row>();
        }
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(serve) { IsBackground = true }.Start(listener);
    }

    public void Stop()
    {
        listener.Close();
    }

    void serve(object l)
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = ((HttpListener)l).GetContext(); }
            catch (Exception) { return; }
            // A bad request (the listener may already have answered it) costs only its own reply.
            try
            {
                string form;
                using (StreamReader r = new StreamReader(c.Request.InputStream)) form = r.ReadToEnd();
                string reply = answer(c.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(form));
                if (reply == null) c.Response.StatusCode = 404;
                byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "");
                c.Response.ContentType = "text/plain; charset=utf-8";
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(c.Request.Url.AbsolutePath + ": " + e.Message);
            }
        }
    }

    string answer(string path, NameValueCollection f)
    {
        switch (path)
        {
            case "/time": return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            case "/events": return data.events.GetRawText();
            case "/name": players.Add(f["nick"]); return "{\"ok\":1}";
            case "/score": return score(f["tag"], int.Parse(f["s"]), f["car"], f["cid"], f["nick"]);
            case "/rank": return rank(f["tag"], f["nick"]);
        }
        return null;
    }

    /// <summary>Keeps the player's best (lowest) time of the tag, with the car and country it was set with; answers the player's rank and best time.</summary>
    string score(string tag, int s, string car, string cid, string nick)
    {
        List<Row> rows;
        if (!data.ranks.TryGetValue(tag, out rows)) return UNKNOWN_TAG;
        Row row = rows.Find(r => r.i["nick"] == nick);
        if (row == null) rows.Add(row = new Row { s = int.MaxValue, i = new Dictionary<string, string>() });
        if (s < row.s)
        {
            row.s = s;
            row.i["cid"] = cid;
            row.i["nick"] = nick;
            row.i["car"] = car;
            row.i[tag + "_car"] = car;
        }
        return "{\"r\":" + (rows.OrderBy(r => r.s).ToList().IndexOf(row) + 1) + ",\"s\":" + row.s + "}";
    }

    /// <summary>The tag's leaderboard for the player: the player's own row first (rank 0 while the player has no time), then every row by time.</summary>
    string rank(string tag, string nick)
    {
        List<Row> rows;
        if (!data.ranks.TryGetValue(tag, out rows)) return UNKNOWN_TAG;
        List<Row> order = rows.OrderBy(r => r.s).ToList();
        List<string> items = new List<string>();
        int own = order.FindIndex(r => r.i["nick"] == nick);
        items.Add(own >= 0 ? item(order[own], own + 1) : item(new Row { s = 0, i = new Dictionary<string, string> { { "nick", nick } } }, 0));
        for (int k = 0; k < order.Count; k++) items.Add(item(order[k], k + 1));
        return "[" + string.Join(",", items) + "]";
    }

    /// <summary>A row as the game reads it: place, rank, time, and the player's info as a JSON string.</summary>
    static string item(Row row, int rank)
    {
        string info = "{" + string.Join(",", row.i.Select(kv => quote(kv.Key) + ":" + quote(kv.Value))) + "}";
        return "{\"p\":" + rank + ",\"r\":" + rank + ",\"s\":" + row.s + ",\"i\":\"" + info.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
    }

    /// <summary>A JSON string with every character outside printable ASCII, the quote and the backslash written as a \u escape.</summary>
    static string quote(string s)
    {
        StringBuilder sb = new StringBuilder("\"");
        foreach (char ch in s) sb.Append(ch < ' ' || ch > '~' || ch == '"' || ch == '\\' ? "\\u" + ((int)ch).ToString("x4") : ch.ToString());
        return sb.Append('"').ToString();
    }
}

public static class Program
{
    /// <summary>Arguments: the port and the data file.</summary>
    static void Main(string[] args)
    {
        new GameServer().Start(int.Parse(args[0]), args[1]);
        Console.WriteLine("Game server stand-in on http://127.0.0.1:" + args[0] + "/ (Ctrl+C stops it)");
        Thread.Sleep(Timeout.Infinite);
    }
}
