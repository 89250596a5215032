/// <summary>
/// The race track scene, in place of the engine's scene file, and the race's prefabs.
/// </summary>
public static class RaceTrack
{
	public static void FillPrefabs(XGamePrefabs prefabs, XGlobal global)
	{
	}

	public static void Build()
	{
	}
}
