using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives one car: speed, steering, drift, laps and rank.
/// </summary>
public class XCarController : MonoBehaviour
{
	public enum CarState { Idle, Run, Drift, DriftOver }

	// Below this speed (m/s) the car neither drifts nor turns at its full rate.
	private const float DRIFT_MIN_SPEED = 10f;
	// Degrees a second of turn for each degree of steer angle at full steer; more while drifting.
	private const float TURN_RATE = 3f;
	private const float DRIFT_TURN_RATE = 4.5f;

	[HideInInspector]
	public Transform trans;
	[HideInInspector]
	public XCar car;
	public Renderer bodyRenderer;
	public Transform wheelFL;
	public Transform wheelFR;
	public Transform wheelRL;
	public Transform wheelRR;
	public AudioSource impactSound;
	public int carNormalLayer = 8;

	[HideInInspector]
	public bool autoGas;
	[HideInInspector]
	public bool nightLightOn;
	[HideInInspector]
	public bool isAI;
	[HideInInspector]
	public string carName;
	[HideInInspector]
	public string playerName;
	[HideInInspector]
	public XGameConfigs.CarRange carRange;
	[HideInInspector]
	public float topSpeedKPH;
	[HideInInspector]
	public float maxAcceleration;
	[HideInInspector]
	public float maxSteerAngle;
	[HideInInspector]
	public float nitroAddMaxSpeed;

	[HideInInspector]
	public XCarInput inputBrake;
	[HideInInspector]
	public XCarInput inputSteerL;
	[HideInInspector]
	public XCarInput inputSteerR;
	/// <summary>-1 (full left) to 1 (full right): read from the steer inputs, or set by the computer's driver.</summary>
	[HideInInspector]
	public float steer;
	/// <summary>Seconds of nitro left: the top speed is raised by nitroAddMaxSpeed meanwhile.</summary>
	[HideInInspector]
	public float nitroTime;

	[HideInInspector]
	public int curTargetIdx;
	[HideInInspector]
	public int rankIdx = 1;
	[HideInInspector]
	public bool floating;
	[HideInInspector]
	public bool eliminated;
	[HideInInspector]
	public List<int> curLapDetectList = new List<int>();
	[HideInInspector]
	public List<int> totalLapDetectList = new List<int>();
	[HideInInspector]
	public float totalRunTime;
	[HideInInspector]
	public float safeDriveTime;
	[HideInInspector]
	public float currentSpeed;
	[HideInInspector]
	public Vector3 runningForward;
	[HideInInspector]
	public float carAngle;
	[HideInInspector]
	public float driftOverAngle;
	[HideInInspector]
	public bool collisionSoundPlaying;
	[HideInInspector]
	public int stayHitRoadSideCount;
	[HideInInspector]
	public CarState state = CarState.Idle;

	private int lap;
	private bool braking;
	private bool flashing;
	private Rigidbody rigid;
	private XSkidmarks skidmarks;
	private int lastSkidL = -1;
	private int lastSkidR = -1;
	private GameObject driftSmoke;
	// The brake region the car is in, if any: it caps the top speed.
	private XRoadBrakeRegion brakeRegion;

	private void Awake()
	{
		trans = transform;
		rigid = GetComponent<Rigidbody>();
		skidmarks = FindObjectOfType<XSkidmarks>();
	}

	public void readyGo()
	{
		runningForward = trans.forward;
		SetState(CarState.Run);
	}

	/// <summary>Reads the inputs and counts the times; its driver holds it while paused or before the start.</summary>
	public void Update()
	{
		if (inputSteerL != null)
		{
			steer = inputSteerR.inputValue - inputSteerL.inputValue;
		}
		braking = inputBrake != null && inputBrake.pressed;
		if (flashing)
		{
			bodyRenderer.enabled = (int)(Time.time * 10) % 2 == 0;
		}
		// The clock stops with the race, whatever state a contact leaves the car in afterwards.
		if (state != CarState.Idle && !GameUI.levelComplete)
		{
			totalRunTime += Time.deltaTime;
			safeDriveTime += Time.deltaTime;
			nitroTime -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Speeds up toward the top speed (braking slows down; stopped cars stay), turns by the steer,
	/// drifts while braking and steering, and sets the rigidbody's velocity along runningForward.
	/// The speed is the controller's own: a hit that is to slow the car sets currentSpeed.
	/// </summary>
	public void FixedUpdate()
	{
		float dt = Time.deltaTime;
		bool driftInput = braking && Mathf.Abs(steer) > 0.1f;
		if (state == CarState.Run && driftInput && currentSpeed > DRIFT_MIN_SPEED)
		{
			SetState(CarState.Drift);
		}
		else if (state == CarState.Drift && !driftInput)
		{
			SetState(CarState.DriftOver);
			driftOverAngle = carAngle;
		}
		else if (state == CarState.DriftOver && carAngle < 2)
		{
			SetState(CarState.Run);
		}
		bool drifting = state == CarState.Drift;

		if (state != CarState.Idle)
		{
			trans.Rotate(0, steer * maxSteerAngle * (drifting ? DRIFT_TURN_RATE : TURN_RATE) * Mathf.Clamp01(currentSpeed / DRIFT_MIN_SPEED) * dt, 0);
		}
		// The car runs the way it heads, except that a drift lets the heading swing out ahead of
		// it, and the way catches up again when the drift is over.
		if (state == CarState.Drift || state == CarState.DriftOver)
		{
			runningForward = Vector3.Lerp(runningForward, trans.forward, (drifting ? 3 : 10) * dt).normalized;
		}
		else
		{
			runningForward = trans.forward;
		}
		carAngle = Vector3.Angle(runningForward, trans.forward);

		if (state == CarState.Idle || GameUI.levelComplete || braking && !drifting)
		{
			currentSpeed = Mathf.MoveTowards(currentSpeed, 0, maxAcceleration * 2 * dt);
		}
		else
		{
			float top = (topSpeedKPH + (nitroTime > 0 ? nitroAddMaxSpeed : 0)) / 3.6f;
			if (brakeRegion != null)
			{
				top = Mathf.Min(top, brakeRegion.maxSpeedKPH / 3.6f);
			}
			// Above its top speed the car slows as braking does.
			currentSpeed = Mathf.MoveTowards(currentSpeed, drifting ? top * 0.9f : top, maxAcceleration * (currentSpeed > top ? 2 : 1) * dt);
		}

		// Off the road surface the car falls; on it, it is held to the road's height.
		float ground = XRoadSystem.instance.GetNearestPointOnPath(curTargetIdx, trans.position).y;
		floating = trans.position.y > ground + 0.3f;
		Vector3 v = runningForward * currentSpeed;
		v.y = floating ? rigid.velocity.y - 9.81f * dt : (ground - trans.position.y) / dt;
		rigid.velocity = v;

		if (drifting && skidmarks != null)
		{
			lastSkidL = skidmarks.AddSkidMark(wheelRL.position, Vector3.up, 1, lastSkidL);
			lastSkidR = skidmarks.AddSkidMark(wheelRR.position, Vector3.up, 1, lastSkidR);
		}
		else
		{
			lastSkidL = lastSkidR = -1;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Brake"))
		{
			brakeRegion = other.GetComponent<XRoadBrakeRegion>();
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Brake"))
		{
			brakeRegion = null;
		}
	}

	/// <summary>The drift smoke shows while the car drifts.</summary>
	public void SetState(CarState newState)
	{
		state = newState;
		if (driftSmoke == null && newState == CarState.Drift)
		{
			driftSmoke = (GameObject)Instantiate(XGamePrefabs.instance.fxDriftSmoke, trans);
		}
		if (driftSmoke != null)
		{
			driftSmoke.SetActive(newState == CarState.Drift);
		}
	}

	/// <summary>
	/// Marks a path node passed this lap. Once every node is passed the lap is complete: its nodes
	/// move on to totalLapDetectList, and the player's last lap ends the race.
	/// </summary>
	public void addDetectedPoint(int node)
	{
		if (curLapDetectList.Contains(node))
		{
			return;
		}
		curLapDetectList.Add(node);
		if (curLapDetectList.Count < XRoadSystem.instance.pathNodes.Length)
		{
			return;
		}
		lap++;
		totalLapDetectList.AddRange(curLapDetectList);
		curLapDetectList.Clear();
		if (!isAI && lap == XGlobal.instance.curCfgMatch.lap)
		{
			GameUI.instance.gameOver();
		}
	}

	public void removeDetectedPoint(int node)
	{
		curLapDetectList.Remove(node);
	}

	/// <summary>The laps completed.</summary>
	public int getCurLap()
	{
		return lap;
	}

	public void updateRankIdx(int rank)
	{
		rankIdx = rank;
	}

	/// <summary>Out of the race: the car stops; the player's elimination ends the race.</summary>
	public void elimination()
	{
		eliminated = true;
		SetState(CarState.Idle);
		if (!isAI)
		{
			GameUI.instance.gameOver();
		}
	}

	/// <summary>Puts the car back on the road at the last node it passed, standing, facing the way of the race.</summary>
	public void resetCar()
	{
		XRoadSystem road = XRoadSystem.instance;
		int last = road.GetPrevIndex(curTargetIdx);
		if (curLapDetectList.Count > 0)
		{
			last = curLapDetectList[curLapDetectList.Count - 1];
		}
		else if (totalLapDetectList.Count > 0)
		{
			last = totalLapDetectList[totalLapDetectList.Count - 1];
		}
		float t = road.getPassedTimeOnSpline(road.pathNodes[last].position);
		trans.position = road.getPositionOnSpline(t);
		trans.rotation = road.getRotationOnSpline(t);
		if (road.antiClockwise)
		{
			trans.Rotate(0, 180, 0);
		}
		curTargetIdx = road.GetNextIndex(last);
		runningForward = trans.forward;
		rigid.velocity = Vector3.zero;
		currentSpeed = 0;
		if (state != CarState.Idle)
		{
			SetState(CarState.Run);
		}
		flashCar(false);
	}

	/// <summary>Blinks the body while on.</summary>
	public void flashCar(bool flash)
	{
		flashing = flash;
		bodyRenderer.enabled = true;
	}

	/// <summary>A hit never throws the car up.</summary>
	public void fixRigidVelocityY()
	{
		Vector3 v = rigid.velocity;
		if (v.y > 0)
		{
			v.y = 0;
			rigid.velocity = v;
		}
	}
}
