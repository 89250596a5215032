using System;
using UnityEngine;

/// <summary>
/// The computer's driver: a racer steers toward its target path node; a traffic car drives the
/// track the way clockwise says.
/// </summary>
public class XAICar : XCar
{
	// Steer for the sideways share of the way to the target.
	private const float STEER_GAIN = 2f;

	public bool clockwise = true;

	private bool racer;
	private Vector3 startPos;
	private float sqrDetectDis;

	private void Start()
	{
		trans = transform;
		rigid = GetComponent<Rigidbody>();
		carEngine = GetComponent<XCarController>();
		carEngine.car = this;
		roadSystem = XRoadSystem.instance;
		racer = Array.IndexOf(RaceScene.instance.getAllRankedRacers(), carEngine) >= 0;
		sqrDetectDis = RaceScene.instance.pathNodeDetectDistance * RaceScene.instance.pathNodeDetectDistance;
		startPos = trans.position;
		if (racer)
		{
			int n = roadSystem.GetNearestPathNode(trans.position);
			carEngine.curTargetIdx = trans.InverseTransformPoint(roadSystem.pathNodes[n].position).z < 0 ? nextNode(n) : n;
		}
		else
		{
			resetObstacleCar(true);
			carEngine.readyGo();
		}
	}

	private void Update()
	{
		if (GameUI.gamePause || GameUI.isReady == false)
		{
			return;
		}
		int target = carEngine.curTargetIdx;
		if ((roadSystem.pathNodes[target].position - trans.position).sqrMagnitude < sqrDetectDis)
		{
			if (racer)
			{
				carEngine.addDetectedPoint(target);
			}
			carEngine.curTargetIdx = nextNode(target);
		}
		Vector3 local = trans.InverseTransformPoint(roadSystem.pathNodes[carEngine.curTargetIdx].position);
		carEngine.steer = Mathf.Clamp(local.x / local.magnitude * STEER_GAIN, -1, 1);
		carEngine.Update();
	}

	private void FixedUpdate()
	{
		if (GameUI.gamePause || GameUI.isReady == false)
		{
			return;
		}
		carEngine.FixedUpdate();
	}

	/// <summary>Racers run the way of the race; traffic runs clockwise or against it.</summary>
	private int nextNode(int node)
	{
		return racer || clockwise != roadSystem.antiClockwise ? roadSystem.GetNextIndex(node) : roadSystem.GetPrevIndex(node);
	}

	/// <summary>A traffic car stops on the road, at its start point or where it is, facing its next node.</summary>
	public void resetObstacleCar(bool toStart)
	{
		if (toStart)
		{
			trans.position = startPos;
		}
		carEngine.curTargetIdx = nextNode(roadSystem.GetNearestPathNode(trans.position));
		trans.LookAt(roadSystem.pathNodes[carEngine.curTargetIdx]);
		carEngine.runningForward = trans.forward;
		carEngine.currentSpeed = 0;
		rigid.velocity = Vector3.zero;
	}
}
