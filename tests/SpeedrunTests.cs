using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpeedrunTests
{
	[Fact]
	public void Explore()
	{
		GameRun.Start("Level");
		Console.Error.WriteLine("RNG " + (Globals.enemyRNG == null) + " " + typeof(Globals).TypeInitializer);
		Speedrun.Enable();
		SpeedrunLeaderboard.SetLeaderboardPrefs(true);
		GameRun.Run(2f);
		Console.Error.WriteLine(GameRun.Log.ToString().Substring(0, Math.Min(6000, GameRun.Log.ToString().Length)));
		SpeedrunMode mode = UnityEngine.Object.FindObjectOfType<SpeedrunMode>();
		mode.Play();
		GameRun.Run(3f);
		mode.Stop();
		GameRun.Run(1f);
		GameRun.Log.Flush();
		Console.Error.WriteLine(GameRun.Log.ToString().Substring(0, Math.Min(6000, GameRun.Log.ToString().Length)));
		Console.Error.WriteLine("TIMER " + GameObject.Find("TimerText").GetComponent<Text>().text + " rec " + Speedrun.GetRecord(Globals.lastPlayedDay));
	}
}
