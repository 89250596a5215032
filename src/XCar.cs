using UnityEngine;

/// <summary>
/// The base of a car's driver: the player's (XPlayerCar) or the computer's (XAICar).
/// </summary>
public class XCar : MonoBehaviour
{
	protected const float HIT_ROAD_SIDE_REDUCE = 0.8f;
	protected const float HIT_CAR_FIX_FORCE = 1.0f;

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

	protected void fixLocalEulerAngle()
	{
	}

	protected void checkStayHitRoadSide(float sqrRelativeSpeed)
	{
	}
}
