using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Garage scene's controller, the start of the game: the main menu, the garage with the current
/// car and the currency, and the screens reached from there.
/// </summary>
public class GarageScene : MonoBehaviour
{
	public enum PopupState { None, Garage, Shop, ModShop }

	public int curCarIdx;
	public int curColorIdx;
	public int curWheelsIdx;
	public int curTailsIdx;
	public XCarController currentCar;
	public Transform carRoot;
	public GameObject uiOperateModShop;
	public PopupState curPopupState = PopupState.None;

	public void setPopupState(PopupState state, Action done = null)
	{
		curPopupState = state;
		if (done != null) done();
	}

	public void updateNums()
	{
	}

	/// <summary>The colour's slot in XGlobal.carColors; -1 when it is none of them.</summary>
	public static int getColorIdx(Color color)
	{
		return Array.IndexOf(XGlobal.instance.carColors, color);
	}
}
