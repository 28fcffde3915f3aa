using System;
using Xunit;
using Xunit.Abstractions;

public class SettingsTests
{
	readonly ITestOutputHelper output;
	public SettingsTests(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void Scratch()
	{
		GameRun.Start("Level");
		GameRun.Run(2f);
		string log = GameRun.Log.ToString();
		output.WriteLine(log.Length > 20000 ? log.Substring(0, 20000) : log);
	}
}
