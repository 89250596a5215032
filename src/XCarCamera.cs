using UnityEngine;

/// <summary>
/// The chase camera: follows the player's car after the start, and shakes on a hit.
/// </summary>
public class XCarCamera : MonoBehaviour
{
	public static XCarCamera instance;

	private void Awake()
	{
		instance = this;
	}

	public void shakeCam(Vector3 amount, float time)
	{
	}
}
