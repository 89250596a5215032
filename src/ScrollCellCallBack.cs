using UnityEngine;

/// <summary>
/// The base of a list cell that LoopVerticalScrollRect fills by index.
/// </summary>
public class ScrollCellCallBack : MonoBehaviour
{
	public virtual void ScrollCellIndex(int idx)
	{
		name = "Cell " + idx;
	}
}
