/*
 * Marks road path node objects and switches itself off as soon as it wakes.
 */
using UnityEngine;

public class XRoadPathNode : MonoBehaviour 
{


	private	void	Awake () {
		this.enabled = false;
	}
	
}
