/*
 * Turns the device accelerometer's sideways tilt into values on two separate inputs, left and
 * right, once per frame. Only one side is ever non-zero. While a forced guide is running, tilting
 * also decides when the guide is hidden. That check reads the player car's brake, so the race
 * scene and the game UI must already exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class XCarTiltInput : XCarInput
{
	public XCarInput leftInput;
	public XCarInput rightInput;
	public float deltaPerSecond = 2.0f;
	public bool simulate = true;
	
	private bool leftDown = false;
	private bool rightDown = false;
	
	private void Update()
	{
		// During a forced guide, tilt steers only when the guide type is Normal or later in the
		// enum. Earlier types hold both sides at zero.
		if(GuideItem.forceGuiding)
		{
			if(GuideItem.curGuideType >= GuideItem.GuideType.Normal)
			{
				// Tilt within ±0.05 counts as none. Past that it is scaled by deltaPerSecond and
				// capped at the target's maxValue. With x = 0.3 and the default 2, right gets 0.6.
				// With x = 0.7, the value 1.4 is capped to 1.0.
				if(Input.acceleration.x > 0.05f)
				{
					rightInput.inputValue = Input.acceleration.x * deltaPerSecond;
					if(rightInput.inputValue > rightInput.maxValue)
						rightInput.inputValue = rightInput.maxValue;
					leftInput.inputValue = 0;
					
					// A Direction guide closes on any tilt past the dead zone. A Drift guide also
					// needs the brake to be pressed in the same frame.
					if(GuideItem.curGuideType == GuideItem.GuideType.Direction)
					{
						GameUI.instance.hideGuide();
					}
					else if(GuideItem.curGuideType == GuideItem.GuideType.Drift)
					{
						if(RaceScene.instance.playerCarEngine.inputBrake.pressed)
							GameUI.instance.hideGuide();
					}
				}
				else if(Input.acceleration.x < -0.05f)
				{
					leftInput.inputValue = -Input.acceleration.x * deltaPerSecond;
					if(leftInput.inputValue > leftInput.maxValue)
						leftInput.inputValue = leftInput.maxValue;
					rightInput.inputValue = 0;
					
					if(GuideItem.curGuideType == GuideItem.GuideType.Direction)
					{
						GameUI.instance.hideGuide();
					}
					else if(GuideItem.curGuideType == GuideItem.GuideType.Drift)
					{
						if(RaceScene.instance.playerCarEngine.inputBrake.pressed)
							GameUI.instance.hideGuide();
					}
				}
				else
				{
					leftInput.inputValue = 0;
					rightInput.inputValue = 0;
				}
			}
			else
			{
				leftInput.inputValue = 0;
				rightInput.inputValue = 0;
			}
		}
		else
		{
			if(Input.acceleration.x > 0.05f)
			{
				rightInput.inputValue = Input.acceleration.x * deltaPerSecond;
				if(rightInput.inputValue > rightInput.maxValue)
					rightInput.inputValue = rightInput.maxValue;
				leftInput.inputValue = 0;
			}
			else if(Input.acceleration.x < -0.05f)
			{
				leftInput.inputValue = -Input.acceleration.x * deltaPerSecond;
				if(leftInput.inputValue > leftInput.maxValue)
					leftInput.inputValue = leftInput.maxValue;
				rightInput.inputValue = 0;
			}
			else
			{
				leftInput.inputValue = 0;
				rightInput.inputValue = 0;
			}
		}
	}
}
