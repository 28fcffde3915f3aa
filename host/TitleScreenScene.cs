// Builds the TitleScreen scene: the objects the scene file held (filled in later).
public static class TitleScreenScene
{
	public static void Build()
	{
	}
}
