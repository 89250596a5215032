/*
 * Draws an editor gizmo at the object's position: a red unit cube in cube mode, or the named icon
 * in icon mode when a name is set, otherwise nothing.
 */
using UnityEngine;

public class XNodeHandle : MonoBehaviour 
{	

	public	enum Display
	{
		Cube,
		Icon 
	};
	
	public	Display	displayMode = Display.Cube;
	public	string   iconName;
	

	void OnDrawGizmos()
	{
		if ( displayMode == Display.Cube )
		{
			Gizmos.color = Color.red;
			Gizmos.DrawCube(transform.position,Vector3.one);

		}else
		if (( displayMode == Display.Icon ) && (string.IsNullOrEmpty(iconName)==false ))
		{
			Gizmos.DrawIcon(transform.position,iconName,false);	
		}


	}
	
	
}
