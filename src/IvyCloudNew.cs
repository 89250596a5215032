using System;
using System.Collections.Generic;

/// <summary>
/// The game's client of its server. Each request is a form post through IvyHttpHelper to the
/// server address from the setting GAME_SERVER_URL; a failed request answers null.
/// </summary>
public class IvyCloudNew
{
	private static IvyCloudNew instance;

	public static IvyCloudNew Instance
	{
		get { return instance ?? (instance = new IvyCloudNew()); }
	}

	private string serverUrl
	{
		get
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			return string.IsNullOrEmpty(url) ? "http://127.0.0.1:8642" : url.TrimEnd('/');
		}
	}

	private void post(string path, Dictionary<string, string> fields, Action<string> callback)
	{
		IvyHttpHelper.Instance.MakeRequest(serverUrl + path, callback, fields);
	}

	/// <summary>The server time in seconds, as text.</summary>
	public void RequestServerSecTime(Action<string> callback)
	{
		post("/time", null, callback);
	}

	/// <summary>The current events: a JSON list of matches.</summary>
	public void RequestEventList(Action<string> callback)
	{
		post("/events", null, callback);
	}

	public void SubmitDriverName(string name, Action<string> callback)
	{
		post("/name", new Dictionary<string, string> { { "nick", name } }, callback);
	}

	/// <summary>An event result: the time in hundredths of a second.</summary>
	public void SubmitEventScore(string rankTag, int time, string car, string country, string name, Action<string> callback)
	{
		post("/score", new Dictionary<string, string> { { "tag", rankTag }, { "s", time.ToString() }, { "car", car }, { "cid", country }, { "nick", name } }, callback);
	}

	/// <summary>The leaderboard of a rank tag for the player: the player's own row first, then the rows in rank order.</summary>
	public void RequestRank(string rankTag, string name, Action<string> callback)
	{
		post("/rank", new Dictionary<string, string> { { "tag", rankTag }, { "nick", name } }, callback);
	}
}
