using UnityEngine;

/// <summary>
/// The forced guide of a new player's first race, and the hint it shows.
/// </summary>
public class GuideItem : MonoBehaviour
{
	public enum GuideType { Start, Normal, Direction, Drift }

	public static bool forceGuiding = false;
	public static GuideType curGuideType = GuideType.Start;
}
