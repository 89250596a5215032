using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives one car: speed, steering, drift, laps and rank.
/// </summary>
public class XCarController : MonoBehaviour
{
	public enum CarState { Idle, Run, Drift, DriftOver }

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

	private void Awake()
	{
		trans = transform;
	}

	public void readyGo()
	{
		SetState(CarState.Run);
	}

	public void Update()
	{
	}

	public void FixedUpdate()
	{
	}

	public void SetState(CarState newState)
	{
		state = newState;
	}

	public void addDetectedPoint(int node)
	{
		if (!curLapDetectList.Contains(node)) curLapDetectList.Add(node);
	}

	public void removeDetectedPoint(int node)
	{
		curLapDetectList.Remove(node);
	}

	public int getCurLap()
	{
		return lap;
	}

	public void updateRankIdx(int rank)
	{
		rankIdx = rank;
	}

	public void elimination()
	{
		eliminated = true;
	}

	public void resetCar()
	{
	}

	public void flashCar(bool flash)
	{
	}

	public void fixRigidVelocityY()
	{
	}
}
