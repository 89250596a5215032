/*
 * Gives scene code one shared place to get UI list items, effects, a projector and obstacle car
 * prefabs through a static instance.
 */
using UnityEngine;
using System;

public class XGamePrefabs : MonoBehaviour 
{
	public static XGamePrefabs instance = null;
	
	public UnityEngine.Object uiPaintListItem;
	public UnityEngine.Object uiMatchListItem;
	public UnityEngine.Object projector;
	public UnityEngine.Object fxImpact;
	public UnityEngine.Object fxDriftSmoke;
	public GameObject[] obstacleAiCar;
	public UnityEngine.Object uiWheelListItem;
	public UnityEngine.Object uiTailListItem;
	
	private void Awake()
	{	
		// There is no duplicate check, so whichever copy wakes last becomes the instance.
		instance = this;
	}
}
