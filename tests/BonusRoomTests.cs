using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BonusRoomTests
{
	readonly ITestOutputHelper output;
	public BonusRoomTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void Explore()
	{
		StandIn.Engine.SavePath = System.IO.Directory.CreateTempSubdirectory("game-save-").FullName;
		StandIn.Engine.ServerFolder = System.IO.Path.Combine(GameRun.RepoRoot, "stubs", "server");
		StandIn.Engine.Reset();
		GameRun.Log = new System.IO.StringWriter();
		Console.SetOut(GameRun.Log);
		Program.RegisterScenes();
		StandIn.Engine.Start("Level");
		string day = Globals.lastPlayedDay.ToString("yyMMdd");
		PlayerPrefs.SetInt("DBRO", 1);
		PlayerPrefs.SetInt(day + "c", 14);
		PlayerPrefs.SetInt(day + "g", 5);
		GameRun.Run(3f);
		output.WriteLine(GameRun.Log.ToString().Substring(0, Math.Min(8000, GameRun.Log.ToString().Length)));
		FruitMachineBonusRoom room = UnityEngine.Object.FindObjectOfType<FruitMachineBonusRoom>();
		output.WriteLine("room " + (room != null ? room.transform.position.ToString() : "none"));
		Player p = Player.instance;
		output.WriteLine("player " + p.transform.position + " fruit " + p.FruitCount);
		FruitMachine fm = UnityEngine.Object.FindObjectOfType<FruitMachine>();
		bool ok = GameRun.RunUntil(() => p.CurrentHorizontalVel > 0 && p.transform.position.x > -150 && p.transform.position.x < -125, 20f);
		output.WriteLine("under button " + ok + " " + p.transform.position);
		fm.setForceWin(FruitMachineWheelItem.SelectionType.magnet);
		UnityEngine.Random.InitState(2);
		GameRun.Tap();
		for (int i = 0; i < 60; i++)
		{
			GameRun.Run(0.25f);
			output.WriteLine(i + " player " + p.transform.position + " vel " + p.CurrentHorizontalVel + " fruit " + p.FruitCount + " tread " + room.treadmillActive);
		}
		EmptySlot slot = LevelScene.BonusRooms.Slot;
		output.WriteLine("slot " + slot.transform.position + " sr " + slot.GetComponent<SpriteRenderer>().enabled + " " + slot.GetComponent<SpriteRenderer>().sprite.name + " cam " + Camera.main.transform.position);
		GameRun.Tap(LevelScene.BonusRooms.SlotScreenPoint.x, LevelScene.BonusRooms.SlotScreenPoint.y);
		GameRun.Run(1f);
		output.WriteLine("power " + p.getCurPower());
		output.WriteLine(GameRun.Log.ToString().Substring(Math.Max(0, GameRun.Log.ToString().Length - 6000)));
	}
}
