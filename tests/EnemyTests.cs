using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Enemies and traps of the level: EnemyInstancer picks the day's enemies, the tile maps spawn them
/// from the chunks' enemy cells and trap tiles, and each moves and kills by its own code. The tests
/// play a fixed day from the calendar (Globals.lastPlayedDay, then the Level scene, as the calendar
/// does), one whose level holds cactus walkers, ghosts, a fire skull, fruit mimics and the saws.
/// </summary>
public class EnemyTests
{
	static readonly DateTime Day = new DateTime(2026, 2, 13);

	static Player P { get { return Player.instance; } }

	static void PlayDay(DateTime day)
	{
		GameRun.Start("Level");
		Globals.lastPlayedDay = day;
		SceneManager.LoadScene("Level");
		Assert.True(GameRun.RunUntil(() => Level.instance != null && P != null && P.bottomColliding, 3f), "the level does not start" + GameRun.Log);
	}

	static T[] All<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>(); }

	/// <summary>A cactus standing on its floor, clear of the side walls.</summary>
	static EnemyWalking Walker()
	{
		EnemyWalking w = null;
		Assert.True(GameRun.RunUntil(() => (w = All<EnemyWalking>().FirstOrDefault(e => e.name.StartsWith("cactus") && e.grounded && !e.dead
			&& e.transform.position.x > 48f && e.transform.position.x < 176f)) != null, 10f), "no cactus walks in the level");
		return w;
	}

	static float Vx { get { return P.GetComponent<Rigidbody2D>().velocity.x; } }

	[Fact]
	public void TheDaysEnemiesWalkAndTurnFlyAndFollowTheirPaths()
	{
		PlayDay(Day);
		Assert.Contains("cactusmed", EnemyInstancer.instance.preselectedEnemies.Select(e => e.name));

		EnemyWalking walker = null;
		EnemyFlying skull = null;
		FruitMimic mimic = null;
		SawBlade saw = null;
		Assert.True(GameRun.RunUntil(() => (walker = All<EnemyWalking>().FirstOrDefault(e => e.name.StartsWith("cactus"))) != null
			&& (skull = All<EnemyFlying>().FirstOrDefault()) != null
			&& (mimic = All<FruitMimic>().FirstOrDefault(m => m.GetComponent<OnPath>().path != null)) != null
			&& (saw = All<SawBlade>().FirstOrDefault(b => b.GetComponent<OnPath>().path != null)) != null, 3f), "the day's enemies are not all there");
		Vector3 skullAt = skull.transform.position, sawAt = saw.transform.position;

		// the walker walks one way, turns at a wall or a ledge, and walks back
		Assert.True(GameRun.RunUntil(() => walker.grounded && walker.state == EnemyBase.STATE.WALKING, 3f), "the walker does not land");
		bool wasRight = walker.goingRight;
		float x0 = walker.transform.position.x;
		Assert.True(GameRun.RunUntil(() => walker.goingRight != wasRight, 8f), "the walker never turns");
		float x1 = walker.transform.position.x;
		Assert.True(Mathf.Abs(x1 - x0) < 1f || (x1 > x0) == wasRight, "the walker walked the way it faced");
		Assert.True(GameRun.RunUntil(() => walker.state == EnemyBase.STATE.WALKING, 1f));
		x1 = walker.transform.position.x;
		GameRun.Run(0.3f);
		Assert.True((walker.transform.position.x > x1) == !wasRight && Mathf.Abs(walker.transform.position.x - x1) > 3f, "the walker walks back");
		Assert.True(walker.transform.localScale.x > 0 == walker.goingRight, "the walker faces its way");

		// the skull has flown on a slant (and bounced: it stays about its chunk), the mimic and the
		// saw are on their paths
		Vector3 flown = skull.transform.position - skullAt;
		Assert.True(Mathf.Abs(flown.x) > 10f && Mathf.Abs(flown.y) > 10f, "the skull flies: " + flown);
		Assert.True(Mathf.Abs(skull.CurrentDirection.x) > 0.5f && Mathf.Abs(skull.CurrentDirection.y) > 0.5f);
		Assert.NotEqual(sawAt, saw.transform.position);
		Vector2 local = mimic.transform.position - mimic.GetComponent<NewEnemyBase>().originalPosition;
		RalnozoPath path = mimic.GetComponent<OnPath>().path;
		Assert.Contains(path.segments, s => OnSegment(local, s.a, s.b));
		Assert.NotEqual(path.getPointList()[0], local);
	}

	static bool OnSegment(Vector2 p, Vector2 a, Vector2 b)
	{
		float t = Vector2.Dot(p - a, b - a) / (b - a).sqrMagnitude;
		return t >= -0.01f && t <= 1.01f && (a + (b - a) * t - p).magnitude < 0.5f;
	}

	[Fact]
	public void AStompFromAboveKillsAWalkerAndBouncesThePlayer()
	{
		PlayDay(Day);
		EnemyWalking walker = Walker();
		Rigidbody2D rb = P.GetComponent<Rigidbody2D>();
		// falling on it from just above its head (its box is 14 high, the player's 16)
		P.transform.position = walker.transform.position + new Vector3(0f, 14f + 8f + 3f, 0f);
		rb.velocity = new Vector2(rb.velocity.x, -150f);
		Assert.True(GameRun.RunUntil(() => walker.dead, 0.2f), "the stomp does not kill");
		Assert.Equal("passableEnemy", LayerMask.LayerToName(walker.gameObject.layer));
		Assert.True(rb.velocity.y > 100f, "the player bounces off");
		Assert.False(P.dying);
		Assert.True(GameRun.RunUntil(() => walker.state == EnemyBase.STATE.DYING && walker.transform.position.y < P.transform.position.y - 40f, 1f), "the body falls away");
	}

	[Fact]
	public void RunningIntoAWalkerKillsThePlayer()
	{
		PlayDay(Day);
		EnemyWalking walker = Walker();
		// on its floor, a step before it, running at it
		P.transform.position = walker.transform.position + new Vector3(-Mathf.Sign(Vx) * 15f, 8.5f, 0f);
		Assert.True(GameRun.RunUntil(() => P.dying, 0.3f), "the walker does not kill");
		Assert.False(walker.dead);
	}

	[Fact]
	public void TouchingASawOrAGhostKillsThePlayer()
	{
		PlayDay(Day);
		SawBlade saw = null;
		Assert.True(GameRun.RunUntil(() => (saw = All<SawBlade>().FirstOrDefault(b => b.GetComponent<OnPath>().path != null)) != null, 3f));
		P.transform.position = saw.transform.position + new Vector3(8f, -8f, 0f);
		Assert.True(GameRun.RunUntil(() => P.dying, 0.2f), "the saw does not kill");

		PlayDay(Day);
		Ghost ghost = null;
		Assert.True(GameRun.RunUntil(() => (ghost = All<Ghost>().FirstOrDefault()) != null && ghost.GetComponent<AppearDisappear>().isVisible(), 3f));
		P.transform.position = ghost.transform.position;
		Assert.True(GameRun.RunUntil(() => P.dying, 0.2f), "the ghost does not kill");
	}

	[Fact]
	public void ASpringThrowsThePlayerUpAndABlockBreaksWhenHitFromBelow()
	{
		PlayDay(Day);
		Assert.Contains("blocks", EnemyInstancer.instance.preselectedTrapGroups);
		Rigidbody2D rb = P.GetComponent<Rigidbody2D>();

		// a spring01 tile under the player's feet (the chunks put them on floors)
		Vector3 p = P.transform.position;
		GameObject spring = UnityEngine.Object.Instantiate(LevelScene.TilePrefabs["spring01"]);
		spring.transform.position = new Vector3(p.x - 8f, p.y + 8f, 0f);
		Assert.True(GameRun.RunUntil(() => rb.velocity.y > 400f, 0.1f), "the spring does not throw");
		Assert.True(GameRun.RunUntil(() => P.transform.position.y > p.y + 60f, 1f));

		// a block01 of the day's level, hit by the player's head while it jumps
		BreakBlock block = null;
		Assert.True(GameRun.RunUntil(() => (block = All<BreakBlock>().FirstOrDefault()) != null, 2f));
		Vector3 b = block.transform.position;
		P.transform.position = new Vector3(b.x + 8f, b.y - 16f - 8f - 2f, 0f);
		rb.velocity = new Vector2(rb.velocity.x, 250f);
		Assert.True(GameRun.RunUntil(() => !block.col.enabled, 0.2f), "the block does not break");
		Assert.True(block.leftPart.GetComponent<SpriteRenderer>().enabled && !block.leftPart.GetComponent<Rigidbody2D>().isKinematic);
		Assert.True(block.leftPart.GetComponent<Rigidbody2D>().velocity.x < 0f && block.rightPart.GetComponent<Rigidbody2D>().velocity.x > 0f);
	}

	/// <summary>
	/// The newer enemies, each taken from EnemyInstancer by its name (as an end chunk's enemy cell
	/// takes it) and set down in the day's first chunks (the player runs along the floor of the
	/// first): a pot sends a ghost (a long one from a big pot) and a cannon a skull that homes in
	/// on the player, an eel's pulse runs along its body, and a touch of each kills; a candle
	/// soldier marches and its candle goes out or flares up, and a touch kills; the balloon climbs
	/// while its soldier's candle burns; an AB bot switches at the player's jump and kills when on.
	/// </summary>
	[Theory]
	[InlineData("GhostPotLeft")] [InlineData("GhostPotRight")] [InlineData("GhostPotUp")]
	[InlineData("GhostPotLeftBig")] [InlineData("GhostPotRightBig")] [InlineData("GhostPotUpBig")]
	[InlineData("eelHoriFirst")] [InlineData("eelVertFirst")] [InlineData("eelTopLeftFirst")]
	[InlineData("eelTopRightFirst")] [InlineData("eelBtmLeftFirst")] [InlineData("eelBtmRightFirst")]
	[InlineData("homingcannonDown")] [InlineData("homingcannonLeft")] [InlineData("homingcannonRight")] [InlineData("homingcannonUp")]
	[InlineData("candleSoldier")] [InlineData("candleSoldierOff")] [InlineData("balloonWithSoldier")]
	[InlineData("ABBlueBot")] [InlineData("ABRedBot")]
	public void TheNewerEnemiesActAsTheirClassesSay(string name)
	{
		PlayDay(Day);
		GameObject prefab = EnemyInstancer.instance.getEnemyToSpawnFromRange(name, name, true);
		Assert.Equal(name, prefab.name);
		// the pots and cannons face the player's run along the first chunk's floor (y 16) from
		// above it or from under the floor, the rest stand on the floors of chunks 1 and 2
		Vector2 dir = name.Contains("Left") ? Vector2.left : name.Contains("Right") ? Vector2.right : name.Contains("Up") ? Vector2.up : Vector2.down;
		Vector2 at = name.StartsWith("GhostPot") ? (dir.y > 0f ? new Vector2(104f, 0f) : new Vector2(104f - 72f * dir.x, 56f))
			: name.StartsWith("homingcannon") ? new Vector2(104f - 40f * dir.x, dir.y > 0f ? -8f : 72f - 40f * dir.y) : name.StartsWith("eel") ? new Vector2(96f, 176f)
			: name.StartsWith("AB") ? new Vector2(112f, 208f) : name.StartsWith("candle") ? new Vector2(112f, 224f) : new Vector2(112f, 416f);
		GameObject go = UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity);
		go.transform.SetParent(GameObject.Find("SpawnedEnemies").transform);
		Vector3 from = go.transform.position;
		Transform deadly = null;
		if (name.StartsWith("GhostPot") || name.StartsWith("homingcannon"))
		{
			Component shot = null;
			Assert.True(GameRun.RunUntil(() => (shot = name.StartsWith("GhostPot") ? (Component)All<HomingGhost>().FirstOrDefault() : All<HomingMissile>().FirstOrDefault()) != null, 8f), name + " sends nothing");
			Vector3 start = shot.transform.position;
			GameRun.Run(0.3f);
			Assert.True((shot.transform.position - start).magnitude > 10f, name + "'s shot does not fly");
			if (name.StartsWith("GhostPot")) Assert.Equal(name.EndsWith("Big") ? 7 : 1, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name == "HomingGhost_spine(Clone)"));
			else Assert.NotEmpty(All<HomingMissileTrail>());
			deadly = shot.transform;
		}
		else if (name.StartsWith("eel"))
		{
			SpriteRenderer[] parts = go.GetComponentsInChildren<EelBodyPart>().Select(e => e.GetComponent<SpriteRenderer>()).ToArray();
			Assert.Equal(3, parts.Length);
			GameRun.Run(0.1f);
			Sprite first = parts[0].sprite;
			Assert.True(GameRun.RunUntil(() => parts[0].sprite != first, 0.2f), "the eel's body does not change");
			first = parts[0].sprite;
			Assert.True(GameRun.RunUntil(() => parts[1].sprite == first, 0.2f) && parts[0].sprite != first, "the pulse does not run along the body");
			Assert.True(GameRun.RunUntil(() => parts[2].sprite == first, 0.2f));
			deadly = parts[2].transform;
		}
		else if (name.StartsWith("candle"))
		{
			CandleSoldier soldier = go.GetComponent<CandleSoldier>();
			Assert.True(GameRun.RunUntil(() => Mathf.Abs(go.transform.position.x - from.x) >= 16f, 2f), "the soldier does not march");
			bool burning = soldier.candleBurning;
			Assert.Equal(name == "candleSoldier", burning);
			Assert.True(GameRun.RunUntil(() => soldier.candleBurning != burning, 4.5f), "the candle does not change");
			P.transform.position = go.transform.position + new Vector3(-12f, -8f, 0f);
		}
		else if (name.StartsWith("balloon"))
		{
			Assert.True(GameRun.RunUntil(() => go.transform.position.y > from.y + 40f, 3f), "the balloon does not climb");
			Assert.True(go.GetComponentInChildren<CandleSoldier>(true).candleBurning);
			return;
		}
		else
		{
			Collider2D body = go.GetComponent<Collider2D>();
			bool on = name == "ABBlueBot";
			GameRun.Run(0.3f);
			Assert.Equal(on, body.enabled);
			GameRun.Tap();
			Assert.True(GameRun.RunUntil(() => body.enabled != on, 1f), "the bot does not switch at the jump");
			if (on)
			{
				GameRun.Run(0.5f);
				GameRun.Tap();
				Assert.True(GameRun.RunUntil(() => body.enabled, 1f), "the bot does not switch back on");
			}
			P.transform.position = go.transform.position + new Vector3(0f, 7f, 0f);
		}
		if (deadly != null) P.transform.position = deadly.position + (deadly.GetComponent<EelBodyPart>() != null ? new Vector3(8f, -8f, 0f) : Vector3.zero);
		Assert.True(GameRun.RunUntil(() => P.dying, 0.2f), name + " does not kill");
	}

	/// <summary>A candle soldier marching on its floor turns before the side wall it walks to, left and right alike.</summary>
	[Fact]
	public void ACandleSoldierTurnsBeforeTheWallsOnBothSides()
	{
		PlayDay(Day);
		GameObject go = UnityEngine.Object.Instantiate(EnemyInstancer.instance.getEnemyToSpawnFromRange("candleSoldier", "candleSoldier", true), new Vector2(112f, 224f), Quaternion.identity);
		go.transform.SetParent(GameObject.Find("SpawnedEnemies").transform);
		CandleSoldier soldier = go.GetComponent<CandleSoldier>();
		float left = 112f, right = 112f;
		int turns = 0;
		bool goingRight = soldier.goingRight;
		GameRun.RunUntil(() =>
		{
			left = Mathf.Min(left, go.transform.position.x);
			right = Mathf.Max(right, go.transform.position.x);
			if (soldier.goingRight != goingRight) { turns++; goingRight = soldier.goingRight; }
			return turns >= 3;
		}, 20f);
		// the level's side walls are the tiles from x 0 to 16 and from 208 to 224
		Assert.True(turns >= 3 && left > 16f && right < 208f, "the soldier does not turn before the walls: " + turns + " turns, " + left + ".." + right);
	}
}
