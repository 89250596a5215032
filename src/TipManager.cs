using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short message to the player for two seconds, then calls back.
/// </summary>
public static class TipManager
{
	public enum TipMode { Normal }

	private static Text tipText;

	public static void showTip(TipMode mode, string text, Action callback = null)
	{
		if (tipText == null)
		{
			GameObject go = new GameObject("Tip", typeof(RectTransform));
			tipText = go.AddComponent<Text>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
		tipText.text = text;
		tipText.gameObject.SetActive(true);
		DelayInvoke.delayDo(() =>
		{
			if (tipText != null && tipText.text == text) tipText.gameObject.SetActive(false);
			if (callback != null) callback();
		}, 2f);
	}
}
