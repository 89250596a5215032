using UnityEngine;

/// <summary>
/// The base of a car's driver: the player's (XPlayerCar) or the computer's (XAICar).
/// </summary>
public class XCar : MonoBehaviour
{
	protected const float HIT_ROAD_SIDE_REDUCE = 0.8f;
	protected const float HIT_CAR_FIX_FORCE = 1.0f;
	// Physics steps pressed against a wall slower than STUCK_SPEED (m/s) before the car is put back.
	private const int STUCK_STEPS = 50;
	private const float STUCK_SPEED = 1f;

	[HideInInspector]
	public Transform trans;
	[HideInInspector]
	public Rigidbody rigid;
	[HideInInspector]
	public XCarController carEngine;
	[HideInInspector]
	public XRoadSystem roadSystem;
	[HideInInspector]
	public bool hittedRoadSide;
	[HideInInspector]
	public bool hittedCar;
	[HideInInspector]
	public int stayHitCount;

	/// <summary>Keeps the car upright: only its heading stays.</summary>
	protected void fixLocalEulerAngle()
	{
		trans.localEulerAngles = new Vector3(0, trans.localEulerAngles.y, 0);
	}

	/// <summary>Stuck at a wall: the car flashes, and a second later it is back on the road.</summary>
	protected void checkStayHitRoadSide(float sqrRelativeSpeed)
	{
		if (sqrRelativeSpeed > STUCK_SPEED * STUCK_SPEED)
		{
			carEngine.stayHitRoadSideCount = 0;
		}
		else if (++carEngine.stayHitRoadSideCount == STUCK_STEPS)
		{
			carEngine.flashCar(true);
			StartCoroutine(DelayInvoke.start(carEngine.resetCar, 1));
		}
	}
}
