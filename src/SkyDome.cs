/*
 * Keeps the object's world rotation at identity every frame.
 */
using UnityEngine;

public class SkyDome : MonoBehaviour
{
	private void Update ()
	{
		transform.rotation = Quaternion.identity;
	}
}
