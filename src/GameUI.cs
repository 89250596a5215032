using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race HUD: inputs, count-down, race clock, rank and lap, the counters the result reads, and
/// the end of the race.
/// </summary>
public class GameUI : MonoBehaviour
{
	public static GameUI instance;
	public static bool gamePause;
	public static bool isReady;
	public static bool levelComplete;

	public Text totalTime;

	[HideInInspector]
	public float totalFlyTime;
	[HideInInspector]
	public float totalDriftDis;
	[HideInInspector]
	public float reduceMaintainNum;
	[HideInInspector]
	public int perfectDrift;
	[HideInInspector]
	public int perfectNitroCount;
	[HideInInspector]
	public int cityBreakCount;
	[HideInInspector]
	public int safeDriveCount;
	[HideInInspector]
	public int brushPastCount;

	private void Awake()
	{
		instance = this;
	}

	public void startCountDown(Action done)
	{
	}

	public void gameOver()
	{
	}

	public void hideGuide()
	{
	}

	public void resetGuideBtn(bool show)
	{
	}

	public void resetFrontCar(bool show, string name, Vector3 position, int distance)
	{
	}

	public void updateFrontCarTip(Vector3 position, int distance)
	{
	}

	public void updateReverseState(bool reverse)
	{
	}
}
