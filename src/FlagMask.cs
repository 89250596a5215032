using System;
using UnityEngine;

/// <summary>
/// The flag shown over the screen at the start of a race.
/// </summary>
public class FlagMask : MonoBehaviour
{
	public static FlagMask instance;

	public GameObject flag;

	private void Awake()
	{
		instance = this;
	}

	public void show(float time, Action done)
	{
		flag.SetActive(true);
		StartCoroutine(DelayInvoke.start(() =>
		{
			flag.SetActive(false);
			done();
		}, time));
	}
}
