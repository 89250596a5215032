using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Reads the settings data file (Data/GameData.json) into the config components before their Awake,
/// as Unity's scene loading would, and makes the prefabs and placeholder art they point at: the art
/// is blank, each sprite or texture named for what it stands in for.
/// </summary>
public static class GameData
{
	private static Transform prefabRoot;

	/// <summary>The inactive holder of the prefabs, kept across scenes: nothing in it wakes.</summary>
	public static Transform Prefabs
	{
		get
		{
			if (prefabRoot == null)
			{
				GameObject go = new GameObject("Prefabs");
				go.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(go);
				prefabRoot = go.transform;
			}
			return prefabRoot;
		}
	}

	public static void Fill(XGameConfigs configs, XGlobal global)
	{
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "GameData.json"))))
		{
			JsonElement cfg = doc.RootElement.GetProperty("configs");
			JsonElement glb = doc.RootElement.GetProperty("global");
			JsonUtility.FromJsonOverwrite(cfg.GetRawText(), configs);
			JsonUtility.FromJsonOverwrite(glb.GetRawText(), global);

			JsonElement[] cars = new JsonElement[configs.cars.Count];
			int n = 0;
			foreach (JsonElement c in cfg.GetProperty("cars").EnumerateArray()) cars[n++] = c;
			for (int i = 0; i < configs.cars.Count; i++)
			{
				XGameConfigs.Car car = configs.cars[i];
				car.title = Blank(car.name + " title");
				car.carRange = Blank("Range " + car.carRangeId);
				car.decalSprite = Blank(car.name + " decal 1");
				car.decalSprite2 = Blank(car.name + " decal 2");
				car.bodyNormalTex = new Texture2D(1, 1) { name = car.name + " body" };
				car.bodyDecalTex = new Texture2D(1, 1) { name = car.name + " body decal 1" };
				car.bodyDecalTex2 = new Texture2D(1, 1) { name = car.name + " body decal 2" };
				car.standard = car.lowpoly = CarPrefab(car.name, Numbers(cars[i], "wheels"), Numbers(cars[i], "tails"));
			}

			global.carWheelImgs = new Sprite[11];
			global.carSpoilerImgs = new Sprite[11];
			for (int i = 0; i < 11; i++)
			{
				global.carWheelImgs[i] = Blank("Wheel" + i);
				global.carSpoilerImgs[i] = Blank("Tail" + i);
			}
			string[] countries = glb.GetProperty("countries").Deserialize<string[]>();
			global.globalCountry = Blank(countries[0]);
			global.majorCountryImgs = Array.ConvertAll(countries, Blank);
		}
	}

	private static int[] Numbers(JsonElement e, string name)
	{
		return e.GetProperty(name).Deserialize<int[]>();
	}

	public static Sprite Blank(string name)
	{
		return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
	}

	/// <summary>
	/// A car (also a race's traffic car): body renderer, impact sound, the wheel sets "Wheels/Wheel"
	/// and "Wheels/WheelN" (each with its four wheels), the spoilers "Tails/Tail" and "Tails/TailN";
	/// only set 0 of each is shown.
	/// </summary>
	public static GameObject CarPrefab(string name, int[] wheels, int[] tails)
	{
		GameObject car = new GameObject(name);
		car.transform.parent = Prefabs;
		car.layer = LayerMask.NameToLayer("Car");

		GameObject body = Child(car.transform, "Body");
		body.AddComponent<MeshFilter>();
		MeshRenderer bodyRenderer = body.AddComponent<MeshRenderer>();
		bodyRenderer.sharedMaterial = new Material(Shader.Find("Standard")) { name = name + " body" };

		Transform wheelRoot = Child(car.transform, "Wheels").transform;
		foreach (int w in wheels)
		{
			GameObject set = Child(wheelRoot, w == 0 ? "Wheel" : "Wheel" + w);
			set.SetActive(w == 0);
			foreach (string wheel in new[] { "Wheel_L", "Wheel_R", "Wheel_Back_L", "Wheel_Back_R" }) Child(set.transform, wheel);
		}
		Transform tailRoot = Child(car.transform, "Tails").transform;
		foreach (int t in tails)
		{
			Child(tailRoot, t == 0 ? "Tail" : "Tail" + t).SetActive(t == 0);
		}

		car.AddComponent<Rigidbody>();
		car.AddComponent<BoxCollider>().size = new Vector3(2, 1.4f, 4.4f);
		XCarController controller = car.AddComponent<XCarController>();
		controller.bodyRenderer = bodyRenderer;
		controller.impactSound = car.AddComponent<AudioSource>();
		controller.impactSound.clip = SceneSetup.Clip(name + " impact", 1);
		Transform set0 = wheelRoot.Find("Wheel");
		controller.wheelFL = set0.Find("Wheel_L");
		controller.wheelFR = set0.Find("Wheel_R");
		controller.wheelRL = set0.Find("Wheel_Back_L");
		controller.wheelRR = set0.Find("Wheel_Back_R");
		car.AddComponent<XAICar>().enabled = false;
		return car;
	}

	public static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}
}
