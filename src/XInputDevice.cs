/*
 * Fills in a missing input reference from its own object on start, then turns itself off after one
 * update.
 */
using UnityEngine;

public class XInputDevice : MonoBehaviour {
	public	XCarButtonInput	input;
	public	KeyCode	keycode;


	void	Start () {
		if ( input == null ) {
			input = GetComponent<XCarButtonInput>();

		}
	}

	void	Update () {
		
		this.enabled = false;
	}
}
