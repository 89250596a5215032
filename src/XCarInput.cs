/*
 * Holds an input value with its cap and a runtime pressed flag, and raises press-down and press-up
 * events that pass this component as sender.
 */
using UnityEngine;

public class XCarInput : MonoBehaviour
{
	public delegate void PressDelegate(XCarInput sender);
	
	public float inputValue = 0;
	public float maxValue = 1.0f;
	[System.NonSerialized]
	public bool pressed = false;
	public event PressDelegate OnPressDown;
	public event PressDelegate OnPressUp;

	public void FirePressDown()
	{
		// Raising is skipped when nobody has subscribed.
		if(OnPressDown != null)
			OnPressDown(this);
	}

	public void FirePressUp()
	{
		if(OnPressUp != null)
			OnPressUp(this);
	}
}
