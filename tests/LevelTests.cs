using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The day's tower: 49 chunks built from the date's seed, checkpoints where the level puts them, the finish on top; a player climbs it from the start.</summary>
public class LevelTests
{
	static List<Level.CHUNK_DEF> Tower(DateTime day)
	{
		GameRun.Start("Level");
		// as the calendar plays a day: the day, then the Level scene
		Globals.lastPlayedDay = day;
		SceneManager.LoadScene("Level");
		GameRun.Run(0.05f);
		Assert.True(GameRun.RunUntil(() => Level.instance != null && Level.instance.chunks.Count == 49, 5f), "no tower of 49 chunks" + GameRun.Log);
		return new List<Level.CHUNK_DEF>(Level.instance.levelChunks);
	}

	[Fact]
	public void TheSameDayBuildsTheSameTowerAndAnotherDayAnother()
	{
		DateTime day = new DateTime(2026, 12, 13);
		List<Level.CHUNK_DEF> tower = Tower(day);

		Assert.Equal(49, tower.Count);
		Assert.Equal("Levels/finish2", tower[48].name);
		Assert.True(tower[47].isEndchunk);
		int[] checkpoints = Enumerable.Range(0, 49).Where(i => tower[i].isCheckpoint).ToArray();
		Assert.Equal(new[] { 3 }.Concat(Enumerable.Range(0, 14).Select(i => 7 + 3 * i)), checkpoints);
		Assert.All(tower.Where(c => c.isCheckpoint), c => Assert.StartsWith("Levels/checkpoint", c.name));
		// stacked from the bottom, one tile map a chunk
		Assert.True(Enumerable.Range(1, 48).All(i => Level.instance.chunks[i].transform.position.y > Level.instance.chunks[i - 1].transform.position.y));

		Assert.Equal(tower.Select(c => c.name), Tower(day).Select(c => c.name));
		Assert.NotEqual(tower.Select(c => c.name), Tower(day.AddDays(-40)).Select(c => c.name));
	}

	[Fact]
	public void TapsInARhythmClimbFromTheStartIntoTheFirstCheckpointRoom()
	{
		Tower(new DateTime(2026, 12, 13));
		Player p = Player.instance;
		Assert.True(GameRun.RunUntil(() => p.bottomColliding, 2f), "the player never stands");
		Assert.Equal(0, Level.instance.ChunkIndexAtY(p.transform.position.y));

		// a tap every 0.45 s through the game's input: jumps and double jumps from ledge to ledge,
		// up through each chunk's floor into the one above, to the checkpoint room (chunk 3)
		float start = Time.unscaledTime + 1f;
		for (int i = 0; i < 70; i++) StandIn.Engine.QueueTap(start + i * 0.45f);
		Assert.True(GameRun.RunUntil(() => p.bottomColliding && Level.instance.ChunkIndexAtY(p.transform.position.y) == 3, 30f),
			"the player never stands in the checkpoint room: " + p.transform.position + string.Concat(GameRun.Log.ToString().Split('\n').Where(l => l.StartsWith("[play]")).Select(l => "\n" + l)));
		Assert.StartsWith("Levels/checkpoint", Level.instance.chunks[3].name);
	}
}
