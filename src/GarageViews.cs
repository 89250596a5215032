/// <summary>
/// The Garage scene's screens and the list item prefabs, in place of the engine's scene and prefab files.
/// </summary>
public static class GarageViews
{
	public static void FillPrefabs(XGamePrefabs prefabs)
	{
	}

	public static void Build()
	{
	}
}
