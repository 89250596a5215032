using UnityEngine;

/// <summary>
/// The chase camera: follows the player's car after the start, and shakes on a hit.
/// </summary>
public class XCarCamera : MonoBehaviour
{
	public static XCarCamera instance;

	public float distance = 7f;
	public float height = 3f;

	private Vector3 shakeAmount;
	private float shakeTime;

	private void Awake()
	{
		instance = this;
	}

	private void LateUpdate()
	{
		// Before the start the start camera paths move it.
		if (!GameUI.isReady)
		{
			return;
		}
		Transform car = RaceScene.instance.playerCarEngine.trans;
		transform.position = Vector3.Lerp(transform.position, car.position - car.forward * distance + Vector3.up * height, 0.3f);
		transform.LookAt(car.position + Vector3.up);
		if (shakeTime > 0)
		{
			shakeTime -= Time.deltaTime;
			transform.position += transform.rotation * new Vector3(Random.Range(-shakeAmount.x, shakeAmount.x), Random.Range(-shakeAmount.y, shakeAmount.y), Random.Range(-shakeAmount.z, shakeAmount.z));
		}
	}

	/// <summary>Shakes the camera up to amount (in its own axes) for time seconds.</summary>
	public void shakeCam(Vector3 amount, float time)
	{
		shakeAmount = amount;
		shakeTime = time;
	}
}
