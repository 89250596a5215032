// The host's part only, as the engine's player does it: registers the game's scenes (the build
// settings), loads Garage, runs the player loop at 30 frames a second and forwards typed input.
// Each command is followed by half a second of play; "wait" plays longer.
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	static void Main()
	{
		SceneSetup.RegisterAll();
		Host.LoadScene("Garage");
		Play(0.5f);
		Console.WriteLine("commands: tap <path> | press <path> | release <path> | type <path> <text> | tilt <x> | drag <degrees> | wait <seconds> | screen | quit");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			string arg = words.Length > 1 ? words[1] : "";
			try
			{
				switch (words[0])
				{
					case "tap": Tap(arg); break;
					case "press": Find(arg).SendMessage("OnPress", true); break;
					case "release": Find(arg).SendMessage("OnPress", false); break;
					case "type":
						int space = arg.IndexOf(' ');
						Find(space < 0 ? arg : arg.Substring(0, space)).GetComponent<InputField>().text = space < 0 ? "" : arg.Substring(space + 1);
						break;
					case "tilt": Input.acceleration = new Vector3(float.Parse(arg), 0, 0); break;
					case "drag": UnityEngine.Object.FindObjectOfType<DragRotate>().Drag(float.Parse(arg)); break;
					case "wait": Play(float.Parse(arg)); break;
					case "screen": PrintScreen(); break;
					case "quit": Host.Quit(); return;
					default: Console.WriteLine("unknown command: " + words[0]); break;
				}
				Play(0.5f);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		Host.Quit();
	}

	/// <summary>Steps frames in real time, so that server replies can arrive meanwhile.</summary>
	static void Play(float seconds)
	{
		for (int i = (int)Math.Round(seconds / Host.FrameTime); i > 0; i--)
		{
			Host.Step(1);
			Thread.Sleep((int)(Host.FrameTime * 1000));
		}
	}

	/// <summary>The active object at a path from a root, e.g. "GarageScene/UI/Garage/Btn-Race"; "#n" is the n-th child.</summary>
	static GameObject Find(string path)
	{
		string[] parts = path.Split('/');
		GameObject go = GameObject.Find(parts[0]);
		Transform t = go == null || go.transform.parent != null ? null : go.transform;
		for (int i = 1; i < parts.Length && t != null; i++)
		{
			t = parts[i].StartsWith("#") ? t.GetChild(int.Parse(parts[i].Substring(1))) : t.Find(parts[i]);
		}
		if (t == null || !t.gameObject.activeInHierarchy) throw new ArgumentException("no active object at " + path);
		return t.gameObject;
	}

	/// <summary>A tap on a button, a toggle or a list item; with no object at the path, a click on the OnGUI button of that label.</summary>
	static void Tap(string path)
	{
		GameObject go;
		try { go = Find(path); }
		catch (ArgumentException) { Console.WriteLine("no object there: a click on the GUI button \"" + path + "\""); Host.ClickGUI(path); return; }
		if (go.GetComponent<Button>() != null) go.GetComponent<Button>().onClick.Invoke();
		else if (go.GetComponent<Toggle>() != null) go.GetComponent<Toggle>().isOn = true;
		else if (go.GetComponent<UIButton>() != null) go.GetComponent<UIButton>().Click();
		else Console.WriteLine("nothing to tap at " + path);
	}

	/// <summary>Every active text as "path = text".</summary>
	static void PrintScreen()
	{
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			string path = text.name;
			for (Transform t = text.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			Console.WriteLine(path + " = " + text.text);
		}
	}
}
