using UnityEngine;

/// <summary>
/// A list item button carrying a value; a tap calls the onClick listeners with the button.
/// </summary>
public class UIButton : MonoBehaviour
{
	[System.Serializable]
	public class BindData
	{
		public int intValue;
	}

	public delegate void ClickDelegate(UIButton button);

	public BindData bindData = new BindData();

	public event ClickDelegate onClick;

	public void Click()
	{
		if (onClick != null) onClick(this);
	}
}
