/// <summary>
/// An on-screen button input: pressed while held.
/// </summary>
public class XCarButtonInput : XCarInput
{
	/// <summary>The touch goes down on the button or comes up.</summary>
	private void OnPress(bool isDown)
	{
		pressed = isDown;
		inputValue = isDown ? maxValue : 0;
		if (isDown)
		{
			FirePressDown();
		}
		else
		{
			FirePressUp();
		}
	}
}
