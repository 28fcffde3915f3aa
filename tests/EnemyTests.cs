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
}
