using Xunit;

public class StartTests
{
	[Fact]
	public void TheGameStartsAtTheIntro()
	{
		GameRun.Start();
		GameRun.Run(0.5f);
		Assert.Equal("Intro", GameRun.Scene);
	}
}
