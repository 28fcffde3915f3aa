using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level: the player runs, jumps and lands, dies on spikes and comes back at the last
/// checkpoint; checkpoints, their prizes and the trophy save the day's result. Level tests start at
/// the Level scene; the game's own fast travel (Player.FastTravelTo...) takes the player to the
/// bronze, silver and final trophy chunks, whose layouts are the same every day.
/// </summary>
public class PlayTests
{
	static Player P { get { return Player.instance; } }

	static string Day { get { return Globals.lastPlayedDay.ToString("yyMMdd"); } }

	static int ChunkAt(Vector3 p) { return Level.instance.ChunkIndexAtY(p.y); }

	static void StartLevel(string save = null)
	{
		GameRun.Start("Level", null, save);
		Assert.True(GameRun.RunUntil(() => P != null && P.bottomColliding, 2f), "the player never stands" + GameRun.Log);
	}

	/// <summary>One of the level's tiles (by the chunks' name) put with its cell's centre at (x, y).</summary>
	static GameObject Tile(string name, float x, float y)
	{
		GameObject tile = UnityEngine.Object.Instantiate(LevelScene.TilePrefabs[name]);
		tile.transform.position = new Vector3(x - 8f, y + 8f, 0f);
		return tile;
	}

	/// <summary>A spike (the chunks' trap04) meets the player; waits for the respawn and returns where the player came back.</summary>
	static Vector3 DieOnASpikeAndRespawn()
	{
		GameObject spike = Tile("trap04", P.transform.position.x, P.transform.position.y);
		Assert.True(GameRun.RunUntil(() => P.dying, 1f), "the spike does not kill");
		UnityEngine.Object.Destroy(spike);
		Assert.True(GameRun.RunUntil(() => P.respawning, 2f));
		Vector3 back = P.transform.position;
		Assert.True(GameRun.RunUntil(() => !P.respawning && !P.dying, 4f), "the respawn never ends");
		return back;
	}

	static string PlayLines()
	{
		string all = "";
		foreach (string line in GameRun.Log.ToString().Split('\n')) if (line.StartsWith("[play]")) all += "\n" + line;
		return all;
	}

	static void FastTravelToNextTrophy(int chunk)
	{
		P.FastTravelToNextTrophyChunk();
		Assert.True(GameRun.RunUntil(() => P.GetCurrentChunkIndex() == chunk && P.bottomColliding, 15f), "fast travel does not reach chunk " + chunk);
	}

	/// <summary>Waits until the condition holds in the final chunk (its floor at y 0 in the chunk), then taps; a second tap after 'then' seconds if given.</summary>
	static void TapWhen(Func<float, float, float, bool> xyVx, float then = -1f)
	{
		float b = Level.instance.chunks[Level.LAST_CHUNK_INDEX].transform.position.y;
		Assert.True(GameRun.RunUntil(() => xyVx(P.transform.position.x, P.transform.position.y - b, P.GetComponent<Rigidbody2D>().velocity.x), 6f),
			"the player never gets there: " + P.transform.position + PlayLines());
		GameRun.Tap();
		if (then >= 0f)
		{
			GameRun.Run(then - 0.1f);
			GameRun.Tap();
		}
	}

	[Fact]
	public void ThePlayerRunsJumpsLandsAndAfterASpikeComesBackAtTheStart()
	{
		StartLevel();
		Vector3 start = P.transform.position;
		GameRun.Run(0.3f);
		Assert.NotEqual(start.x, P.transform.position.x);

		GameRun.Tap();
		Assert.True(P.transform.position.y > start.y + 10f);
		Assert.Equal(1, P.JumpAllowance);
		StandIn.Engine.QueueTap(Time.unscaledTime);
		Assert.True(GameRun.RunUntil(() => P.JumpAllowance == 0, 0.2f));
		Assert.Equal(P.jumpVelocity, P.DeltaVelocity.y);  // the double jump's new push (what the step set, before a ceiling stops it)
		Assert.True(GameRun.RunUntil(() => P.bottomColliding && P.JumpAllowance == 2, 3f), "the player never lands and gets its jumps back");

		Vector3 back = DieOnASpikeAndRespawn();
		Assert.Equal(1, Level.instance.deathsPerDay);
		Assert.Equal(Level.instance.GetRespawnPosition().x, back.x, 1);
		Assert.Equal(0, ChunkAt(back));
		string log = GameRun.Log.ToString();
		foreach (string line in new[] { "[play]", "jump (1 left)", "jump (0 left)", "landed", "death", "respawn" }) Assert.Contains(line, log);
	}

	[Fact]
	public void AJumpAgainstAWallInTheAirLeavesAwayFromIt()
	{
		StartLevel();
		GameRun.Run(0.2f);
		float dir = Mathf.Sign(P.GetComponent<Rigidbody2D>().velocity.x);
		GameRun.Tap();
		// a column of wall tiles just ahead of the rising player
		Vector3 p = P.transform.position;
		for (int i = -1; i < 4; i++) Tile("tile11", p.x + dir * 19f, p.y + i * 16f);
		Assert.True(GameRun.RunUntil(() => (dir > 0f ? P.rightColliding : P.leftColliding) && !P.bottomColliding, 1f), "the player does not meet the wall in the air");
		int allowance = P.JumpAllowance;
		StandIn.Engine.QueueTap(Time.unscaledTime);
		Assert.True(GameRun.RunUntil(() => P.JumpAllowance < allowance, 0.2f), "no jump off the wall");
		Assert.Equal(-dir * P.HorizontalVelocity, P.DeltaVelocity.x);
		Assert.Equal(P.jumpVelocity, P.DeltaVelocity.y);
	}

	[Fact]
	public void TheFruitChestUnlocksTheCheckpointWhereTheNextLifeAndTheNextStartBegin()
	{
		StartLevel();
		string save = StandIn.Engine.SavePath;
		P.FruitCount = 20;                       // what the fruit chest asks
		FastTravelToNextTrophy(19);              // the bronze checkpoint (rosette 10)
		Assert.True(GameRun.RunUntil(() => PlayerPrefs.GetInt(Day + "c", -1) == 10, 6f), "the fruit chest does not unlock the checkpoint");
		Assert.Equal(0, P.FruitCount);
		Assert.Equal(1, PlayerPrefs.GetInt(Day, -1));      // bronze, stored under the day's key
		Assert.Equal(1, PlayerPrefs.GetInt("bb", 0));

		// a lower checkpoint unlocked later does not move the respawn point down
		Level.instance.unlockCheckpoint(Level.instance.chunks[3].transform.position.y + 16f);
		Assert.Equal(10, PlayerPrefs.GetInt(Day + "c", -1));

		Vector3 back = DieOnASpikeAndRespawn();
		Assert.Equal(19, ChunkAt(back));
		Assert.Contains("checkpoint 6 unlocked", GameRun.Log.ToString());

		FastTravelToNextTrophy(34);              // the silver checkpoint (rosette 5) raises the prize
		Assert.True(GameRun.RunUntil(() => PlayerPrefs.GetInt(Day, -1) == 2, 2f));
		Assert.Equal(1, PlayerPrefs.GetInt("sb", 0));

		StartLevel(save);                        // the day played again starts at its checkpoint
		Assert.Equal(19, ChunkAt(P.transform.position));
		Assert.Equal(2, PlayerPrefs.GetInt(Day, -1));
	}

	[Fact]
	public void ClimbingTheFinalChunkToTheTrophySavesGoldWhileFruitIsLeft()
	{
		// a day whose end chunk, under the final one, has an eel: the ghost pot of other days sends
		// its ghost after the player passing by, up into the final chunk
		StartLevel();
		Globals.lastPlayedDay = new DateTime(2026, 12, 13);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level");
		GameRun.Run(0.1f);
		Assert.True(GameRun.RunUntil(() => P != null && P.bottomColliding, 2f));
		Assert.True(GameRun.RunUntil(() => P.transform.position.x < 60f && P.GetComponent<Rigidbody2D>().velocity.x < 0f, 4f));
		P.FastTravelToFinalTrophyChunk();
		Assert.True(GameRun.RunUntil(() => P.GetCurrentChunkIndex() == Level.LAST_CHUNK_INDEX && P.bottomColliding, 30f));

		// the ledges of the final chunk: a double jump to the right ledge, a jump back to the left
		// one, a double jump from its wall up onto the trophy's platform (when it lands past the
		// trophy and runs off onto the ledge right of it, a jump back onto the platform)
		TapWhen((x, y, vx) => vx > 0f && x >= 77f && y < 30f, 0.28f);
		TapWhen((x, y, vx) => vx < 0f && x <= 129f && y > 60f && y < 80f);
		TapWhen((x, y, vx) => vx > 0f && x < 28f && y > 110f && y < 130f && P.bottomColliding, 0.15f);
		if (!GameRun.RunUntil(() => P.beaming, 1.5f))
			TapWhen((x, y, vx) => vx < 0f && x <= 180f && y > 160f && y < 175f && P.bottomColliding);
		Assert.True(GameRun.RunUntil(() => P.beaming, 3f), "the trophy is not reached: " + P.transform.position);

		Assert.Equal(3, PlayerPrefs.GetInt(Day, -1));      // gold: fruit is left in the level
		Assert.Equal(1, PlayerPrefs.GetInt("gb", 0));
		Assert.Contains("trophy reached: Gold", GameRun.Log.ToString());
	}

	[Fact]
	public void TheTutorialHintSlidesInOnTheFirstPlayOnly()
	{
		StartLevel();
		Tutorial hint = UnityEngine.Object.FindObjectOfType<Tutorial>();
		GameRun.Run(1.2f);
		Assert.Equal(50f, hint.transform.position.x, 1);
		Assert.Equal(1, PlayerPrefs.GetInt("first_play", 0));

		StandIn.Engine.Shutdown();               // the run ends (the prefs are saved), and the next one
		StartLevel(StandIn.Engine.SavePath);
		Assert.Null(UnityEngine.Object.FindObjectOfType<Tutorial>());
	}

	static Trophy LevelTrophy()
	{
		Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<Trophy>() != null, 5f));
		GameRun.Run(0.1f);
		return UnityEngine.Object.FindObjectOfType<Trophy>();
	}

	[Fact]
	public void TheTrophyGivesFruitForAllTheFruitAndNeverLowersTheDay()
	{
		StartLevel();
		Trophy trophy = LevelTrophy();
		P.fruitsPickedUp = P.fruitsTotalCount;
		trophy.startPressedAnimation();
		Assert.Equal(4, PlayerPrefs.GetInt(Day, -1));
		Assert.Equal(1, PlayerPrefs.GetInt("fb", 0));

		StartLevel();
		PlayerPrefs.SetInt(Day, 4);
		Assert.True(P.fruitsPickedUp < P.fruitsTotalCount);
		LevelTrophy().startPressedAnimation();
		Assert.Equal(4, PlayerPrefs.GetInt(Day, -1));
	}
}
