using System;
using UnityEngine;

/// <summary>
/// The flag shown over the screen at the start of a race.
/// </summary>
public class FlagMask : MonoBehaviour
{
	public static FlagMask instance;

	private void Awake()
	{
		instance = this;
	}

	public void show(float time, Action done)
	{
	}
}
