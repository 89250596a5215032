/*
 * Empty MonoBehaviour; Start has no body, so attaching it does nothing.
 */
using UnityEngine;

public class IvyTest : MonoBehaviour {
	void Start () {
		 
    }
	
}
