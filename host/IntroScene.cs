// Builds the Intro scene: the objects the scene file held (filled in later).
public static class IntroScene
{
	public static void Build()
	{
	}
}
