using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race track scene, in place of the engine's scene file, and the race's prefabs.
/// </summary>
public static class RaceTrack
{
	private const int PATH_NODES = 24;
	// The most cars a race holds: the loading screen lists six.
	private const int STARTING_POINTS = 6;
	// The road's sides stand this far right and left of the way, each side in WALLS straight pieces.
	private const float ROAD_HALF_WIDTH = 8;
	private const int WALLS = 72;

	/// <summary>
	/// A point of the track: an ellipse 240 by 180 wide, driven clockwise from its top (t in
	/// radians), side metres to the right of the way.
	/// </summary>
	private static Vector3 Track(float t, float side = 0)
	{
		return new Vector3(120 * Mathf.Sin(t), 0, 90 * Mathf.Cos(t)) + Vector3.Cross(Vector3.up, Way(t)) * side;
	}

	private static Vector3 Way(float t)
	{
		return new Vector3(120 * Mathf.Cos(t), 0, -90 * Mathf.Sin(t)).normalized;
	}

	public static void FillPrefabs(XGamePrefabs prefabs, XGlobal global)
	{
		prefabs.fxImpact = GameData.Child(GameData.Prefabs, "FxImpact");
		prefabs.fxDriftSmoke = GameData.Child(GameData.Prefabs, "FxDriftSmoke");
		prefabs.obstacleAiCar = new GameObject[2];
		for (int i = 0; i < prefabs.obstacleAiCar.Length; i++)
		{
			GameObject car = prefabs.obstacleAiCar[i] = GameData.CarPrefab("Traffic" + i, new[] { 0 }, new[] { 0 });
			XCarController engine = car.GetComponent<XCarController>();
			engine.topSpeedKPH = 60;
			engine.maxAcceleration = 3;
			engine.maxSteerAngle = 25;
		}
		global.gameUIPrefab = GameUIView();
	}

	/// <summary>The race HUD with the result dialog in it.</summary>
	private static GameObject GameUIView()
	{
		GameObject root = Views.Node(GameData.Prefabs, "GameUI");
		Transform t = root.transform;
		GameUI ui = root.AddComponent<GameUI>();
		ui.tiltInput = Views.Node(t, "Tilt").AddComponent<XCarTiltInput>();
		ui.tiltInput.leftInput = Views.Node(ui.tiltInput.transform, "Left").AddComponent<XCarInput>();
		ui.tiltInput.rightInput = Views.Node(ui.tiltInput.transform, "Right").AddComponent<XCarInput>();
		ui.buttons = Views.Node(t, "Buttons");
		ui.btnLeft = Views.Icon(ui.buttons.transform, "BtnLeft").gameObject.AddComponent<XCarButtonInput>();
		ui.btnRight = Views.Icon(ui.buttons.transform, "BtnRight").gameObject.AddComponent<XCarButtonInput>();
		ui.btnBrake = Views.Icon(t, "BtnBrake").gameObject.AddComponent<XCarButtonInput>();
		ui.btnNitro = Views.Button(t, "BtnNitro", ui.onNitro, "NITRO");
		ui.btnPause = Views.Button(t, "BtnPause", ui.onPause, "II").gameObject;
		ui.totalTime = Views.Label(t, "TotalTime");
		ui.rankTxt = Views.Label(t, "Rank");
		ui.lapTxt = Views.Label(t, "Lap");
		ui.countDownTxt = Views.Label(t, "CountDown");
		ui.eliminateTxt = Views.Label(t, "EliminateTime");
		ui.reverseTip = Views.Label(t, "Reverse", "WRONG WAY").gameObject;
		ui.reverseTip.SetActive(false);
		ui.frontCarTip = Views.Node(t, "FrontCar", false);
		ui.frontCarName = Views.Label(ui.frontCarTip.transform, "Name");
		ui.frontCarDis = Views.Label(ui.frontCarTip.transform, "Distance");
		ui.guide = Views.Node(t, "Guide", false);
		ui.guideTxt = Views.Label(ui.guide.transform, "Text");

		GameObject dlgGo = Views.Node(t, "RatingDlg", false);
		Transform d = dlgGo.transform;
		RatingDlg dlg = ui.ratingDlg = dlgGo.AddComponent<RatingDlg>();
		dlg.rankIdx = Views.Label(d, "RankIdx");
		dlg.totalTime = Views.Label(d, "TotalTime");
		dlg.totalScore = Views.Label(d, "TotalScore");
		dlg.totalCoin = Views.Label(d, "TotalCoin");
		dlg.stars = new Transform[3];
		for (int i = 0; i < dlg.stars.Length; i++)
		{
			dlg.stars[i] = Views.Icon(d, "Star" + i).transform;
		}
		dlg.itemPanel = Views.Node(d, "ItemPanel").transform;
		Transform item = Views.Node(dlg.itemPanel, "Item").transform;
		foreach (string label in new[] { "Lab-ShowItems", "Lab-ShowItemsValue", "Lab-ShowAddScore" })
		{
			Views.Label(item, label);
		}
		foreach (string button in new[] { "BtnRestart", "BtnNext", "BtnRank", "BtnUpload" })
		{
			Views.Button(d, button, null);
		}

		// The event result: the leaderboard list, filled from an inactive cell template beside it.
		GameObject evGo = Views.Node(t, "EventRatingDlg", false);
		EventRatingDlg ev = ui.eventRatingDlg = evGo.AddComponent<EventRatingDlg>();
		ev.rankReader = evGo.AddComponent<RankDlg>();
		ev.verticalScrollRect = Views.Node(evGo.transform, "List").AddComponent<LoopVerticalScrollRect>();
		ev.verticalScrollRect.totalCount = 5;
		RatePosItem cell = Views.Node(evGo.transform, "Cell", false).AddComponent<RatePosItem>();
		ev.verticalScrollRect.prefabSource = cell.gameObject;
		cell.eventRatingDlg = ev;
		cell.rankNumTxt = Views.Label(cell.transform, "RankNum");
		cell.rankNumObj = cell.rankNumTxt.gameObject;
		cell.playerNameTxt = Views.Label(cell.transform, "Name");
		cell.playerTimeTxt = Views.Label(cell.transform, "Time");
		cell.carNameTxt = Views.Label(cell.transform, "Car");
		cell.countryImg = Views.Icon(cell.transform, "Country");
		cell.upwardObj = Views.Icon(cell.transform, "Upward").gameObject;
		cell.upwardNum = Views.Label(cell.upwardObj.transform, "Num");
		Views.Button(evGo.transform, "BtnContinue", ev.onContinue, "CONTINUE");
		return root;
	}

	public static void Build()
	{
		GameObject roadGo = new GameObject("RoadSystem");
		Spline spline = roadGo.AddComponent<Spline>();
		XRoadSystem road = roadGo.AddComponent<XRoadSystem>();
		for (int i = 0; i < PATH_NODES; i++)
		{
			road.AddPathNode(Track(i * 2 * Mathf.PI / PATH_NODES));
		}
		spline.splineNodes = road.pathNodes;
		// The grid, in pairs between the last node and node 0: each car's nearest node is node 0,
		// ahead of it. The player's usual slot 0 is at the front.
		for (int i = 0; i < STARTING_POINTS; i++)
		{
			float t = -0.02f - 0.04f * (i / 2);
			road.AddStartingPoint(Track(t, i % 2 == 0 ? 3 : -3)).transform.rotation = Quaternion.LookRotation(Way(t));
		}

		// The road sides: walls a metre thick, each piece a little longer than its chord so the
		// pieces close the corners between them.
		Transform sides = new GameObject("RoadSides").transform;
		for (int i = 0; i < WALLS; i++)
		{
			foreach (float side in new[] { ROAD_HALF_WIDTH + 0.5f, -ROAD_HALF_WIDTH - 0.5f })
			{
				Vector3 a = Track(i * 2 * Mathf.PI / WALLS, side), b = Track((i + 1) * 2 * Mathf.PI / WALLS, side);
				GameObject wall = GameData.Child(sides, "Wall");
				wall.tag = "RoadSide";
				wall.transform.position = (a + b) / 2;
				wall.transform.rotation = Quaternion.LookRotation(b - a);
				wall.AddComponent<BoxCollider>().size = new Vector3(1, 2, (b - a).magnitude + 1);
			}
		}
		// One brake region across the road at the bottom of the track, where the turn is widest.
		GameObject region = new GameObject("BrakeRegion");
		region.transform.position = Track(Mathf.PI);
		region.transform.rotation = Quaternion.LookRotation(Way(Mathf.PI));
		region.AddComponent<BoxCollider>().size = new Vector3(70, 2, 160);
		region.AddComponent<XRoadBrakeRegion>();

		new GameObject("Skidmarks", typeof(MeshFilter), typeof(MeshRenderer), typeof(XSkidmarks));
		new GameObject("Main Camera", typeof(Camera), typeof(XCarCamera)).tag = "MainCamera";
		GameObject mapCamera = new GameObject("MapCamera", typeof(Camera));
		mapCamera.SetActive(false);

		FlagMask flagMask = Views.Node(null, "FlagMask").AddComponent<FlagMask>();
		flagMask.flag = Views.Icon(flagMask.transform, "Flag").gameObject;
		flagMask.flag.SetActive(false);

		Transform obstaclePoints = new GameObject("ObstacleAiCarPoints").transform;
		for (int i = 1; i <= 4; i++)
		{
			GameData.Child(obstaclePoints, "Point" + i).transform.position = Track(i * 1.2f);
		}

		// The start camera sweeps down to the grid, then runs in behind the player's car.
		Transform grid = road.startingPoints[0];
		Transform camRoot = new GameObject("StartCamPath").transform;
		RaceScene.CameraPathSet[] sets = new RaceScene.CameraPathSet[2];
		Vector3[][] paths = {
			new[] { Track(0.8f) + Vector3.up * 40, Track(0.4f, -20) + Vector3.up * 20, Track(0.15f, -10) + Vector3.up * 6 },
			new[] { Track(0.1f, 8) + Vector3.up * 3, Track(-0.02f, 8) + Vector3.up * 3, Track(-0.08f, 3) + Vector3.up * 3 }
		};
		for (int s = 0; s < sets.Length; s++)
		{
			sets[s] = new RaceScene.CameraPathSet { pathNode = new Transform[paths[s].Length] };
			for (int n = 0; n < paths[s].Length; n++)
			{
				sets[s].pathNode[n] = GameData.Child(camRoot, "Cam" + s + "_" + n).transform;
				sets[s].pathNode[n].position = paths[s][n];
			}
		}

		// Filled before its Awake, which makes the HUD and the cars on the road system.
		GameObject sceneGo = new GameObject("RaceScene");
		sceneGo.SetActive(false);
		RaceScene race = sceneGo.AddComponent<RaceScene>();
		race.startCamPath = new RaceScene.CameraPath
		{
			pathSet = sets,
			lookAtType = new[] { GoLookAtType.TargetTransform, GoLookAtType.TargetTransform },
			lookAtTarget = new[] { grid, grid }
		};
		race.mapCamera = mapCamera.transform;
		race.obstacleAiCarPoints = obstaclePoints;
		sceneGo.SetActive(true);
	}
}
