/*
 * Draws debug buttons that play a BaseUI dialog's show animation or hide it, and does nothing
 * until a dialog is assigned.
 */
using UnityEngine;

public class TestDlgAnim : MonoBehaviour
{
	public BaseUI testDlg;
	private void OnGUI ()
	{
		if (testDlg == null)
		{
			return;
		}
		
		if (GUI.Button(new Rect(100f, 100f, 150f, 30f), new GUIContent("Show " + testDlg.name)))
		{
			testDlg.testShowAnim();
		}
		else if (GUI.Button(new Rect(100f, 140f, 150f, 30f), new GUIContent("Hide " + testDlg.name)))
		{
			testDlg.hide(null);
		}
	}
}
