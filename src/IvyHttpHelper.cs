/*
 * Sends HTTP requests from a scene-persistent singleton component, using Unity coroutines and the
 * WWW class. Callers go through Instance, which reuses an existing component or creates a
 * "HttpHelper" GameObject. MakeRequest then starts PostRequest as a coroutine. The coroutine waits
 * for the download and passes the response text to the callback, or null when WWW reports an
 * error. GetRequest follows the same pattern but puts the parameters in the query string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// HTTP请求助手
/// </summary>
public class IvyHttpHelper : MonoBehaviour
{
	private static IvyHttpHelper _Instance;

	public static IvyHttpHelper Instance
	{
		get
		{
			// Tries the cached field, then a scene search, then a new GameObject, so the first
			// access never returns null.
			return _Instance ?? (_Instance = FindObjectOfType<IvyHttpHelper>() ?? new GameObject("HttpHelper").AddComponent<IvyHttpHelper>());
		}
	}

	private void Awake()
	{
		// Keeps an instance that is already stored; a later duplicate still persists but is not
		// used.
		if (_Instance == null)
		{
			_Instance = this;
		}

		DontDestroyOnLoad(gameObject);
	}

	/// <summary> 发送Post请求 </summary>
	public void MakeRequest(string url, Action<string> callback, Dictionary<string, string> param)
	{
		try
		{
			StartCoroutine(PostRequest(url, param, callback));
		}
		catch (Exception ex)
		{
			LogManager.LogError(ex.StackTrace);
		}
	}

	/// <summary> 发送Post请求 </summary>
	private IEnumerator PostRequest(string url, Dictionary<string, string> post, Action<string> callback)
	{
		WWWForm form = null;
		if (post != null && post.Count > 0)
		{
			form = new WWWForm();
			foreach (var item in post)
				form.AddField(item.Key, item.Value);
		}
		LogManager.LogInfo("PostRequest, url: " + url + (form == null ? string.Empty : ", WWWForm: " + Encoding.Default.GetString(form.data) + ", form length: " + form.data.Length));
		WWW www = null;
		// With no fields WWW issues a plain GET; with a form it posts the encoded fields.
		if (form == null)
		{
			www = new WWW(url);
		}
		else
		{
			www = new WWW(url, form);
		}
		yield return www;

		if (callback != null)
		{
			if (string.IsNullOrEmpty(www.error))
				callback(www.text);
			else
				callback(null);
		}
	}

	/// <summary> 发送Get请求 </summary>
	private IEnumerator GetRequest(string url, Dictionary<string, string> get, Action<string> callback)
	{
		var sb = new StringBuilder(url);
		if (get != null && get.Count > 0)
		{
			sb.Append("?");
			foreach (var item in get)
			{
				sb.Append(item.Key).Append('=').Append(item.Value).Append('&');
			}
			// Drops the trailing '&', so {a:1, b:2} gives url?a=1&b=2.
			sb.Remove(sb.Length - 1, 1);
		}
		var www = new WWW(sb.ToString());
		yield return www;

		if (callback != null)
		{
			if (string.IsNullOrEmpty(www.error))
				callback(www.text);
			else
				callback(null);
		}
	}
}
