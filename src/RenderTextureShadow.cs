/*
 * Each frame puts a RenderTexture on this object's material and draws it as a 100×100 GUI preview.
 */
using UnityEngine;

public class RenderTextureShadow : MonoBehaviour
{
	public RenderTexture t;

	private Renderer r;

	private void Start ()
	{	
		r = GetComponent<Renderer>();
	}
	
	private void Update ()
	{
		r.material.mainTexture = t;
	}

	private void OnGUI ()
	{
		GUI.DrawTexture(new Rect(0f, 0f, 100f, 100f), t);
	}
}
