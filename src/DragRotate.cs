using UnityEngine;

/// <summary>
/// Turns the garage's car root: to a given yaw, or freely by drag while manualRot is on.
/// </summary>
public class DragRotate : MonoBehaviour
{
	public bool manualRot = false;

	public void RotateToEulerAngle(float y)
	{
		transform.localEulerAngles = new Vector3(0, y, 0);
	}

	public void Drag(float degrees)
	{
		if (manualRot) transform.Rotate(0, degrees, 0, Space.Self);
	}
}
