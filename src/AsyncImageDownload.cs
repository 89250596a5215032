using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AsyncImageDownload : MonoBehaviour
{
	private const string IMG_SD_PATH = "/storage/emulated/0/.android/.imgcache/.img/";

	private Image myImage;

    private static AsyncImageDownload _instance;

    /// <summary>
    /// Stays "/" until the Instance getter first runs, so cache lookups on a component not created
    /// through Instance resolve against the root.
    /// </summary>
    private static string defImgPath = "/";

	/// <summary>
	/// Disabling stops only per-frame callbacks; coroutines started on this component still run
	/// while its object is active.
	/// </summary>
	private void Awake ()
	{
		this.enabled = false;
	}

	/// <summary>
	/// Lazily builds one host object and keeps it across scene loads, so running downloads are not
	/// cut off by a scene change.
	/// </summary>
	public static AsyncImageDownload Instance {
		get {
			if (_instance == null) {
				_instance = new GameObject ("AsyncImageDownload").AddComponent<AsyncImageDownload> ();
				GameObject.DontDestroyOnLoad (_instance);
                defImgPath = IMG_SD_PATH;


                if (!Directory.Exists(defImgPath))
                {
                    Directory.CreateDirectory(defImgPath);
                }
            }
			return _instance;
		}
	}

	/// <summary>
	/// 下载图片
	/// </summary>
	/// <param name="url">url</param>
	/// <param name="completeEvent">completeEvent(string url , Texture2D മ)</param>
	/// <param name="width">具体显示宽度</param>
	/// <param name="height">具体显示高度</param>
	public void downloadImage (string url, Action<string, Texture> completeEvent, int width = 128, int height = 128)
	{
		// An empty url is answered at once, synchronously, with an empty path and a null texture.
		if (string.IsNullOrEmpty (url)) {
			if (completeEvent != null) {
				completeEvent (string.Empty, null);
			}
			return;
		}
		// The file name is the 32-character uppercase hex MD5 of the url, so the same url always
		// maps to the same cache file.
		string saveName = calculateMD5Hash (url);
		if (!File.Exists (defImgPath + saveName)) {
			LogManager.LogInfo ("DownloadImage");
			StartCoroutine (DownloadImage (url, saveName, completeEvent, width, height));
		} else {
			LogManager.LogInfo ("LoadLocalImage");
			StartCoroutine (LoadLocalImage (null, saveName, completeEvent, width, height));
		}
	}

	/// <summary>
	/// 加载本地图片
	/// </summary>
	/// <param name="filePath">文件地址</param>
	/// <param name="completeEvent">completeEvent(string url , Texture2D മ)</param>
	/// <param name="width">具体显示宽度</param>
	/// <param name="height">具体显示高度</param>
	public void loadLocalImage (string filePath, Action<string, Texture> completeEvent, int width = 128, int height = 128)
	{
		// Empty or missing paths are answered synchronously with a null texture; only an existing
		// file starts a coroutine.
		if (string.IsNullOrEmpty (filePath)) {
			if (completeEvent != null) {
				completeEvent (filePath, null);
			}
		} else if (File.Exists (filePath)) {
			LogManager.LogInfo ("loadLocalImage");
			StartCoroutine (LoadLocalImage (filePath, null, completeEvent, width, height));
		} else {
			if (completeEvent != null) {
				completeEvent (filePath, null);
			}
		}
	}

	public bool imageDownloaded (string url)
	{
		string saveName = calculateMD5Hash (url);
		return File.Exists (defImgPath + saveName);
	}

	private IEnumerator DownloadImage (string url, string saveName, Action<string, Texture> completeEvent, int width = 128, int height = 128)
	{
		LogManager.LogInfo ("downloading new image, SaveName: " + saveName + ", SavePath: " + defImgPath + ", url: " + url);
		WWW www = new WWW (url);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			// Payloads of 100 bytes or fewer count as failure and are not written, so the next
			// downloadImage for this url goes to the network again.
			if (www.bytes != null && www.bytes.Length > 100) {
				// LoadImage resizes the texture to the decoded image, so width and height only set
				// its initial size.
				Texture2D martialArtsIcon = new Texture2D (width, height, TextureFormat.RGBA32, false);
				byte[] tempData = www.bytes;
				// The raw bytes are cached before decoding, so later calls for this url take the
				// local path.
				File.WriteAllBytes (defImgPath + saveName, tempData);
				martialArtsIcon.LoadImage (tempData);
				if (completeEvent != null) {
					completeEvent (defImgPath + saveName, martialArtsIcon);
				}
			} else {
				if (completeEvent != null) {
					completeEvent (defImgPath + saveName, null);
				}
			}
		} else {
			if (completeEvent != null) {
				completeEvent (defImgPath + saveName, null);
				LogManager.LogError ("DownloadImage error, url: " + url + ", saveName: " + saveName + ", www.error: " + www.error);
			}
		}
	}

	private IEnumerator LoadLocalImage (string filePath, string saveName, Action<string, Texture> completeEvent, int width = 128, int height = 128)
	{
		// A null filePath selects the cache directory and a null saveName adds nothing, so each
		// caller supplies exactly one half of the path.
		if (string.IsNullOrEmpty (filePath)) {
			filePath = defImgPath;
		}
		if (saveName == null) {
			saveName = string.Empty;
		}
		/*
		 *  WWW中的file:///开头表示在本地文件系统中的资源路径
		 */
		filePath = "file:///" + filePath + saveName;
		WWW www = new WWW (filePath);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			
			if (www.bytes != null && www.bytes.Length > 100) {
				
				Texture2D martialArtsIcon = new Texture2D (width, height, TextureFormat.RGBA32, false);
				martialArtsIcon.LoadImage (www.bytes);
                if (completeEvent != null) {
					completeEvent (filePath, martialArtsIcon);
				}
			} else {
				if (completeEvent != null) {
					completeEvent (filePath, null);
				}
			}
		} else {
			if (completeEvent != null) {
				completeEvent (filePath, null);
				LogManager.LogInfo ("LoadLocalImage error, filePath: " + filePath + ", saveName: " + saveName + ", www.error: " + www.error);
			}
		}
	}

	private IEnumerator GetImage ()
	{
		string url = "http://images.example/images/logo.gif";
		WWW www = new WWW (url);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			Texture2D t = www.texture;
			Sprite s = Sprite.Create (t, new Rect (0, 0, t.width, t.height), new Vector2 (0, 0));
			myImage.sprite = s;
		}
	}

	/// <summary>
	/// 计算字符串的MD5值
	/// </summary>
	public static string calculateMD5Hash (string input)
	{
		StringBuilder sb = new StringBuilder ();
		try {

			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
			byte[] bytes = Encoding.Default.GetBytes (input);
			bytes = md5.ComputeHash (bytes);
			for (int i = 0; i < bytes.Length; i++) {
				// X2 writes each of the 16 hash bytes as two uppercase hex digits.
				sb.Append (bytes [i].ToString ("X2"));
			}
			
		} catch (Exception e) {
			// On an exception, the partial string built so far is returned.
			LogManager.LogInfo ("calculateMD5Hash error: " + e.StackTrace);
		}
		return sb.ToString ();
	}
}
