using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scenes, built by code in place of the engine's scene files. The host registers them
/// by name, as the build settings list them; "Garage" is the start.
/// </summary>
public static class SceneSetup
{
	public static void RegisterAll()
	{
		Host.RegisterScene("Garage", Garage);
		Host.RegisterScene("Race01", RaceTrack.Build);
	}

	private static void Garage()
	{
		if (XGlobal.instance == null) Persistent();
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Garage_ModShop.ResetCamPos();
		GarageViews.Build();
	}

	/// <summary>The objects made once, at the first start of the Garage, and kept across scenes.</summary>
	private static void Persistent()
	{
		GameObject go = new GameObject("XGameConfigs");
		go.SetActive(false);
		XGameConfigs configs = go.AddComponent<XGameConfigs>();
		GameObject globalGo = new GameObject("XGlobal");
		globalGo.SetActive(false);
		XGlobal global = globalGo.AddComponent<XGlobal>();
		GameData.Fill(configs, global);
		go.SetActive(true);

		XGamePrefabs prefabs = globalGo.AddComponent<XGamePrefabs>();
		GarageViews.FillPrefabs(prefabs);
		RaceTrack.FillPrefabs(prefabs, global);
		globalGo.SetActive(true);

		GameObject audio = new GameObject("AudioPlayer");
		audio.SetActive(false);
		AudioPlayer player = audio.AddComponent<AudioPlayer>();
		player.sounds = new System.Collections.Generic.List<AudioPlayer.AudioSet>();
		foreach (string sound in Enum.GetNames(typeof(XGlobal.GameSound)))
		{
			player.sounds.Add(new AudioPlayer.AudioSet { clip = Clip(sound, 2), loop = sound.EndsWith("_loop") });
		}
		player.musics = new System.Collections.Generic.List<AudioPlayer.AudioSet> { new AudioPlayer.AudioSet { clip = Clip("BGM_Racing", 120), loop = true } };
		audio.SetActive(true);
		UnityEngine.Object.DontDestroyOnLoad(audio);

		LoadingView();
	}

	/// <summary>A blank clip of that length.</summary>
	public static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	/// <summary>The loading overlay: the level, the scene and the racers of a race, or the event matching, and tips.</summary>
	private static void LoadingView()
	{
		GameObject root = Views.Node(null, "UILoading", false);
		Transform t = root.transform;
		UILoading loading = root.AddComponent<UILoading>();
		loading.normalPanel = Views.Node(t, "Loading").transform;
		Transform title = Views.Node(loading.normalPanel, "Title").transform;
		loading.levelTxt = Views.Label(title, "Level");
		loading.sceneTxt = Views.Label(title, "Scene");
		Transform players = Views.Node(loading.normalPanel, "Player").transform;
		loading.eventPanel = Views.Node(t, "EventPanel").transform;
		Views.Label(loading.eventPanel, "Text");
		loading.playerList = new Transform[6];
		loading.eventPlayerList = new Transform[6];
		for (int i = 0; i < 6; i++)
		{
			loading.playerList[i] = Views.Node(players, "Player" + i).transform;
			Views.Label(loading.playerList[i], "Car");
			Views.Label(loading.playerList[i], "Name");
			Transform row = loading.eventPlayerList[i] = Views.Node(loading.eventPanel, "Player" + i).transform;
			Views.Label(row, "Car");
			Views.Label(row, "Name");
			Views.Label(row, "TextWaiting", "WAITING");
			Views.Icon(row, "IconWaiting");
			Views.Label(row, "TextReady", "READY");
			Views.Icon(row, "IconReady");
			Views.Icon(row, "IconCountry");
		}
		loading.tipsTxt = Views.Label(t, "Tips");
		loading.loadOkTip = Views.Label(t, "LoadOk", "TAP TO START").gameObject;
		loading.loadCircleTip = Views.Icon(t, "LoadCircle").gameObject;
		loading.loadCompleteClip = Clip("load_complete", 1);
		Views.Button(t, "Tap", () => loading.OnTap(true));
		root.SetActive(true);
		root.SetActive(false);
	}
}
