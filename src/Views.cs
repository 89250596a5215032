using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the UI trees of the game's screens and prefabs, in place of the engine's scene and prefab
/// files: each node named as the scripts find it, with blank art.
/// </summary>
public static class Views
{
	public static GameObject Node(Transform parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static Text Label(Transform parent, string name, string text = "")
	{
		Text t = Node(parent, name).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Image Icon(Transform parent, string name)
	{
		Image image = Node(parent, name).AddComponent<Image>();
		image.sprite = GameData.Blank(name);
		return image;
	}

	public static Button Button(Transform parent, string name, UnityAction onClick, string text = null)
	{
		Button button = Node(parent, name).AddComponent<Button>();
		if (onClick != null) button.onClick.AddListener(onClick);
		if (text != null) Label(button.transform, "Text", text);
		return button;
	}
}
