using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race HUD: inputs, count-down, race clock, rank and lap, the counters the result reads, and
/// the end of the race.
/// </summary>
public class GameUI : MonoBehaviour
{
	// Seconds of each start camera path (RaceScene.showStartCam's tween).
	private const float START_CAM_TIME = 2f;
	// An Elimination match knocks out the last car every so many seconds.
	private const int ELIMINATE_TIME = 15;
	// A drift this long that no hit broke off is perfect.
	private const float PERFECT_DRIFT_TIME = 1f;
	// Each so many seconds without a hit is a safe drive.
	private const float SAFE_DRIVE_TIME = 10f;
	private const float NITRO_TIME = 3f;
	// Metres of drift that fill the nitro.
	private const float NITRO_DRIFT_DIS = 100f;

	public static GameUI instance;
	public static bool gamePause;
	public static bool isReady;
	public static bool levelComplete;

	public Text totalTime;
	public Text rankTxt;
	public Text lapTxt;
	public Text countDownTxt;
	public Text eliminateTxt;
	public GameObject reverseTip;
	public GameObject frontCarTip;
	public Text frontCarName;
	public Text frontCarDis;
	public GameObject guide;
	public Text guideTxt;
	public XCarTiltInput tiltInput;
	public GameObject buttons;
	public XCarButtonInput btnLeft;
	public XCarButtonInput btnRight;
	public XCarButtonInput btnBrake;
	public Button btnNitro;
	public GameObject btnPause;
	public RatingDlg ratingDlg;
	/// <summary>The result of an event race, in place of ratingDlg.</summary>
	public EventRatingDlg eventRatingDlg;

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

	private XCarController player;
	private XGameConfigs.Match match;
	private float driftTime;
	private int safeDrives;
	private float nitro = 1;

	private void Awake()
	{
		instance = this;
		// A new race starts unpaused, not ready and not over, and the guide from its start.
		gamePause = false;
		isReady = false;
		levelComplete = false;
		GuideItem.curGuideType = GuideItem.GuideType.Start;
		// The result's buttons call its onClick with themselves, as the prefab's button events do.
		foreach (Button button in ratingDlg.GetComponentsInChildren<Button>(true))
		{
			GameObject go = button.gameObject;
			button.onClick.AddListener(() => ratingDlg.onClick(go));
		}
	}

	/// <summary>Wires the player's car (made after this HUD) to the tilt or the steer buttons, and the brake.</summary>
	private void Start()
	{
		player = RaceScene.instance.playerCarEngine;
		match = XGlobal.instance.curCfgMatch;
		bool tilt = LocalDB.controlMode == LocalDB.ControlMode.Tilt;
		tiltInput.gameObject.SetActive(tilt);
		buttons.SetActive(!tilt);
		player.inputSteerL = tilt ? tiltInput.leftInput : btnLeft;
		player.inputSteerR = tilt ? tiltInput.rightInput : btnRight;
		player.inputBrake = btnBrake;
		eliminateTxt.gameObject.SetActive(match.type == XGameConfigs.MatchType.Elimination);
		totalTime.text = XUtils.Tools.convertToMinuteTime(0);
	}

	private void Update()
	{
		if (gamePause || !isReady || levelComplete)
		{
			return;
		}
		float dt = Time.deltaTime;
		totalTime.text = XUtils.Tools.convertToMinuteTime((int)(player.totalRunTime * 100));
		rankTxt.text = player.rankIdx + "/" + RaceScene.instance.getRacerCount();
		lapTxt.text = Mathf.Min(player.getCurLap() + 1, match.lap) + "/" + match.lap;
		if (player.floating)
		{
			totalFlyTime += dt;
		}
		if (player.state == XCarController.CarState.Drift)
		{
			driftTime += dt;
			totalDriftDis += player.currentSpeed * dt;
			nitro += player.currentSpeed * dt / NITRO_DRIFT_DIS;
		}
		else
		{
			// A hit during the drift has set the safe drive time back below the drift's.
			if (driftTime >= PERFECT_DRIFT_TIME && player.safeDriveTime >= driftTime)
			{
				perfectDrift++;
			}
			driftTime = 0;
		}
		int drives = (int)(player.safeDriveTime / SAFE_DRIVE_TIME);
		if (drives > safeDrives)
		{
			safeDriveCount++;
		}
		safeDrives = drives;
		btnNitro.interactable = nitro >= 1;
	}

	/// <summary>The start camera paths one after another, then 3-2-1: the race is ready and done is called.</summary>
	public void startCountDown(Action done)
	{
		StartCoroutine(countDown(done));
	}

	private IEnumerator countDown(Action done)
	{
		for (int i = 0; i < RaceScene.instance.startCamPath.pathSet.Length; i++)
		{
			RaceScene.instance.showStartCam(i);
			yield return new WaitForSeconds(START_CAM_TIME);
		}
		for (int n = 3; n > 0; n--)
		{
			countDownTxt.text = n.ToString();
			yield return new WaitForSeconds(1);
		}
		countDownTxt.text = "GO!";
		isReady = true;
		done();
		if (GuideItem.forceGuiding)
		{
			showGuide(GuideItem.GuideType.Direction, "TILT TO STEER");
		}
		if (match.type == XGameConfigs.MatchType.Elimination)
		{
			StartCoroutine(eliminate());
		}
		yield return new WaitForSeconds(1);
		countDownTxt.gameObject.SetActive(false);
	}

	private IEnumerator eliminate()
	{
		for (int s = ELIMINATE_TIME; !levelComplete; s--)
		{
			if (s == 0)
			{
				RaceScene.instance.eliminateCar();
				s = ELIMINATE_TIME;
			}
			eliminateTxt.text = s.ToString();
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>The race is over: the cars stop, and after the flag the result shows.</summary>
	public void gameOver()
	{
		if (levelComplete)
		{
			return;
		}
		levelComplete = true;
		totalTime.text = XUtils.Tools.convertToMinuteTime((int)(player.totalRunTime * 100));
		foreach (XCarController car in RaceScene.instance.getAllRankedRacers())
		{
			car.SetState(XCarController.CarState.Idle);
		}
		FlagMask.instance.show(1f, showResult);
	}

	private void showResult()
	{
		if (XGlobal.eventRacing)
		{
			eventRatingDlg.show();
		}
		else
		{
			ratingDlg.show();
		}
		// The result has been counted as the guide's; the guide is done.
		if (GuideItem.forceGuiding)
		{
			LocalDB.hasForceGuide = false;
			LocalDB.save();
		}
	}

	public void onPause()
	{
		gamePause = !gamePause;
		Time.timeScale = gamePause ? 0 : 1;
	}

	/// <summary>A full nitro raises the top speed for a while; drifting fills it again.</summary>
	public void onNitro()
	{
		if (nitro >= 1 && isReady)
		{
			nitro = 0;
			player.nitroTime = NITRO_TIME;
		}
	}

	private void showGuide(GuideItem.GuideType type, string hint)
	{
		GuideItem.curGuideType = type;
		guideTxt.text = hint;
		guide.SetActive(true);
	}

	/// <summary>Closes the hint the player has followed: after the steering hint comes the drift hint.</summary>
	public void hideGuide()
	{
		if (GuideItem.curGuideType == GuideItem.GuideType.Direction)
		{
			showGuide(GuideItem.GuideType.Drift, "HOLD BRAKE AND TILT TO DRIFT");
		}
		else
		{
			GuideItem.curGuideType = GuideItem.GuideType.Normal;
			guide.SetActive(false);
		}
	}

	/// <summary>Shows or hides the button that the forced guide keeps from the player (pause).</summary>
	public void resetGuideBtn(bool show)
	{
		btnPause.SetActive(show);
	}

	public void resetFrontCar(bool show, string name, Vector3 position, int distance)
	{
		frontCarTip.SetActive(show);
		if (show)
		{
			frontCarName.text = name;
			updateFrontCarTip(position, distance);
		}
	}

	public void updateFrontCarTip(Vector3 position, int distance)
	{
		frontCarDis.text = distance + "m";
	}

	public void updateReverseState(bool reverse)
	{
		reverseTip.SetActive(reverse);
		if (reverse)
		{
			AudioPlayer.Instance.playSound(XGlobal.GameSound.sfx_countdown_warning_loop.ToString());
		}
	}
}
