using UnityEngine;

/// <summary>
/// The computer's driver: a racer steers toward its target path node; a traffic car drives the
/// track the way clockwise says.
/// </summary>
public class XAICar : XCar
{
	public bool clockwise = true;

	public void resetObstacleCar(bool toStart)
	{
	}
}
