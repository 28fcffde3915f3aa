// Builds the Level scene's real enemies and traps: the prefabs EnemyInstancer spawns from the chunks'
// ennemy0 cells and the trap tiles the chunks place, each with the components, children, colliders,
// bodies, layers and tags their scripts look up.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tile maps put an enemy's pivot on the top left corner of its cell. Walkers have it at the
/// feet, in the middle (EnemyWalking casts its rays from there), the others in the middle of the
/// body (the wooly trunk's player cast goes out at its height), fruit mimics and AB bots at the
/// corner of their path's cells, eels and candle soldiers at their cell's corner (no body carries
/// them), pots and cannons where their classes move them from it; turning mirrors localScale.x
/// about it, and a walker's body falls to the floor. Bodies are solid boxes on the "enemy" layer,
/// so the player's body meets them (EnemyBase and the newer enemies decide stomp or death from the
/// contact); ghosts, tongue plants, pots, cannons, eels, shots and traps that kill are "Spike"
/// triggers. Trap tiles keep the tiles' pivot, the top left corner of the cell. Sprites are blank
/// frames.
/// </summary>
public static partial class LevelScene
{
	static partial void EnemyPrefabsReal()
	{
		EnemyKit.Build();
	}

	/// <summary>The fire skull is no theme's own enemy: chunks name it beside a ghost
	/// ("ghostL#fireskull"), and EnemyInstancer finds it in its full list.</summary>
	static partial void EnemyObjects(Level level)
	{
		Instancer.enemyFullList.Add(EnemyPrefabs["fireskull"]);
		new GameObject("EnemyLog").AddComponent<EnemyLog>();
	}
}

/// <summary>
/// The host's trace of the level's enemies and traps (the game logs none of this itself): the day's
/// picks, then for each kind the first time one moves, turns or bounces, every enemy's death, and
/// what the player died on.
/// </summary>
public class EnemyLog : MonoBehaviour
{
	readonly HashSet<string> told = new HashSet<string>();
	readonly Dictionary<Component, Vector3> last = new Dictionary<Component, Vector3>();
	readonly Dictionary<Component, bool> facing = new Dictionary<Component, bool>();
	readonly Dictionary<Component, float> runFrom = new Dictionary<Component, float>();
	readonly HashSet<Component> dead = new HashSet<Component>();
	readonly Dictionary<EnemyFlying, Vector2> flight = new Dictionary<EnemyFlying, Vector2>();
	readonly HashSet<Component> sent = new HashSet<Component>();
	readonly Dictionary<Component, Sprite> frame = new Dictionary<Component, Sprite>();
	readonly Dictionary<Component, bool> lit = new Dictionary<Component, bool>();
	readonly Dictionary<Component, bool> power = new Dictionary<Component, bool>();
	bool picked;
	int step;

	void OnEnable() { Player.onDeathEvent += Died; }
	void OnDisable() { Player.onDeathEvent -= Died; }

	void FixedUpdate()
	{
		// a look every fifth step (a tenth of a second) is enough for a trace
		if (EnemyInstancer.instance == null || Level.instance == null || step++ % 5 != 0) return;
		if (!picked && Time.timeSinceLevelLoad > 0.5f)
		{
			picked = true;
			List<string> names = new List<string>();
			foreach (GameObject e in EnemyInstancer.instance.preselectedEnemies) names.Add(e.name);
			Print("the day's enemies: " + string.Join(", ", names.ToArray()) + "; traps: " + string.Join(", ", EnemyInstancer.instance.preselectedTrapGroups.ToArray()));
		}
		foreach (EnemyBase e in FindObjectsOfType<EnemyBase>())
		{
			OnPath path = e.GetComponent<OnPath>();
			Watch(e, e.dead, e.goingRight, e is EnemyFlying ? "flies" : e.GetComponent<StickToWall>() != null ? "clings to the wall"
				: path != null && path.path != null ? "follows its path" : "walks");
			EnemyFlying f = e as EnemyFlying;
			Vector2 was;
			if (f != null && flight.TryGetValue(f, out was)) Once(e, "bounce", was != f.CurrentDirection && !f.dead, "bounces off the scenery, now flying " + f.CurrentDirection);
			if (f != null) flight[f] = f.CurrentDirection;
		}
		foreach (NewEnemyBase e in FindObjectsOfType<NewEnemyBase>())
		{
			// the pots, cannons and eels stay in their cells; the balloon is told of below
			CandleSoldier rider = e.GetComponent<CandleSoldier>();
			if (e.GetComponent<HomingGhostCauldron>() != null || e.GetComponent<HomingMissileCannon>() != null || e.GetComponent<EelBodyPart>() != null
				|| e.GetComponent<HotAirBalloon>() != null || (rider != null && rider.inBalloon)) continue;
			OnPath op = e.GetComponent<OnPath>();
			string how = op != null && op.path != null ? "follows its path" : e.GetComponent<Ghost>() != null ? "drifts"
				: e.GetComponent<HomingGhost>() != null || e.GetComponent<HomingMissile>() != null ? "homes in on the player" : "walks";
			Watch(e, e.dead, e.transform.localScale.x > 0f, how);
		}
		Newer();
		foreach (SawBlade saw in FindObjectsOfType<SawBlade>())
		{
			OnPath op = saw.GetComponent<OnPath>();
			if (op != null && op.path != null) Watch(saw, false, true, "runs along its path");
		}
	}

	/// <summary>What the newer enemies do, the first time each kind does it: a pot sends its
	/// ghost, a cannon fires its skull, an eel's pulse runs along its body, a candle soldier's
	/// candle goes out and flares again, the balloon climbs and sinks, an AB bot switches off and
	/// on.</summary>
	void Newer()
	{
		foreach (HomingGhost g in FindObjectsOfType<HomingGhost>())
		{
			if (!sent.Add(g)) continue;
			HomingGhostCauldron pot = Nearest<HomingGhostCauldron>(g.transform.position);
			if (pot != null) Once(pot, "sends", true, "sends a homing ghost after the player");
		}
		foreach (HomingMissile m in FindObjectsOfType<HomingMissile>())
		{
			if (!sent.Add(m)) continue;
			HomingMissileCannon cannon = Nearest<HomingMissileCannon>(m.transform.position);
			if (cannon != null) Once(cannon, "fires", true, "fires a homing skull at the player");
		}
		foreach (EelBodyPart part in FindObjectsOfType<EelBodyPart>())
		{
			if (part.GetComponent<NewEnemyBase>() == null) continue;
			SpriteRenderer sr = part.GetComponent<SpriteRenderer>();
			Sprite was;
			if (frame.TryGetValue(part, out was) && was != null && sr.sprite != null && was != sr.sprite)
				Once(part, "pulses", true, "pulses along its body (" + part.GetComponentsInChildren<EelBodyPart>().Length + " parts, each a step behind the one before)");
			frame[part] = sr.sprite;
		}
		foreach (CandleSoldier c in FindObjectsOfType<CandleSoldier>())
		{
			bool burning;
			if (lit.TryGetValue(c, out burning) && burning != c.candleBurning)
				Once(c, burning ? "out" : "lit", true, burning ? "sees its candle go out: it can be stomped now" : "sees its candle flare up again: a touch of the flame kills");
			lit[c] = c.candleBurning;
		}
		foreach (HotAirBalloon b in FindObjectsOfType<HotAirBalloon>())
		{
			float vy = b.GetComponent<Rigidbody2D>().velocity.y;
			Once(b, "climbs", vy > 1f, "climbs" + (b.soldier != null && b.soldier.candleBurning ? ", its soldier's candle lit" : ""));
			Once(b, "sinks", vy < -1f, "sinks" + (b.soldier != null && !b.soldier.candleBurning ? ", its soldier's candle out" : ""));
		}
		foreach (BotWalkerOnPath bot in FindObjectsOfType<BotWalkerOnPath>())
		{
			bool on = bot.GetComponent<Collider2D>().enabled, was;
			if (power.TryGetValue(bot, out was) && was != on)
				Once(bot, on ? "on" : "off", true, on ? "switches on at the player's jump: a touch of it kills" : "switches off at the player's jump: it lets the player through");
			power[bot] = on;
		}
	}

	static T Nearest<T>(Vector3 p) where T : Component
	{
		T best = null;
		foreach (T t in FindObjectsOfType<T>())
			if (best == null || (t.transform.position - p).sqrMagnitude < (best.transform.position - p).sqrMagnitude) best = t;
		return best;
	}

	/// <summary>First move of each kind, first turn of each kind (after a run of half a tile
	/// or more), every death.</summary>
	void Watch(Component c, bool isDead, bool right, string how)
	{
		Vector3 p = c.transform.position, before;
		bool was;
		if (last.TryGetValue(c, out before) && !isDead && (p - before).sqrMagnitude > 0.01f)
		{
			Once(c, "moves", true, how + " from (" + before.x.ToString("0") + "," + before.y.ToString("0") + ")");
		}
		if (!facing.TryGetValue(c, out was) || was != right)
		{
			float from;
			if (runFrom.TryGetValue(c, out from) && !isDead && Mathf.Abs(p.x - from) >= 8f) Once(c, "turns", true, "turns " + (right ? "right" : "left") + " after walking from x " + from.ToString("0"));
			runFrom[c] = p.x;
		}
		if (isDead && dead.Add(c)) Print(Name(c) + " is killed at " + At(p));
		last[c] = p;
		facing[c] = right;
	}

	void Once(Component c, string what, bool now, string text)
	{
		if (now && told.Add(Name(c) + " " + what)) Print(Name(c) + " " + text + " at " + At(c.transform.position));
	}

	void Died()
	{
		Player p = Player.instance;
		if (p == null) return;
		Bounds b = p.GetComponent<Collider2D>().bounds;
		string by = "nothing of the enemies' or traps'";
		foreach (Collider2D c in Physics2D.OverlapAreaAll(b.min - Vector3.one * 2f, b.max + Vector3.one * 2f, LayerMask.GetMask("enemy", "deadly")))
		{
			by = Name(c.attachedRigidbody != null ? (Component)c.attachedRigidbody : c);
			break;
		}
		Print("the player dies on " + by + " at " + At(p.transform.position));
	}

	static string Name(Component c)
	{
		Transform t = c.transform;
		while (t.parent != null && t.parent.GetComponent<TileMap>() == null && t.parent.name != "SpawnedEnemies") t = t.parent;
		return t.name.Replace("(Clone)", "");
	}

	static string At(Vector3 p)
	{
		int chunk = Level.instance.ChunkIndexAtY(p.y);
		return "(" + p.x.ToString("0") + "," + p.y.ToString("0") + ") chunk " + chunk + " " + (chunk >= 0 ? Level.instance.chunks[chunk].name : "-");
	}

	static void Print(string what)
	{
		System.Console.WriteLine(string.Format("[enemies] {0:0.00}s {1}", Time.timeSinceLevelLoad, what));
	}
}

/// <summary>The builders of the enemy and trap prefabs (a class of their own, so their helpers
/// don't meet the other scene parts' ones).</summary>
static class EnemyKit
{
	const float EnemyGravity = 100f;

	internal static void Build()
	{
		GameObject stomp = StompEffectPrefab();

		Walker("cactusmed", stomp, 12f, 14f, 20f);
		Walker("cactussmall", stomp, 10f, 10f, 25f);
		Walker("cactusbig", stomp, 14f, 20f, 15f);
		Ghost("ghostL", false);
		Ghost("ghostR", true);
		FireSkull("fireskull", stomp);
		WallPlant("wallplantL", stomp, false);
		WallPlant("wallplantR", stomp, true);
		Wooly("woolyTrunky", stomp, 20f);
		Wooly("woolyTrunkySr", stomp, 30f);
		TonguePlant("tonguePlantL", true);
		TonguePlant("tonguePlantR", false);
		Mimic("fruitMimic", stomp, true);
		Mimic("fruitMimicNoStop", stomp, false);

		GameObject ghost = HomingGhostPrefab();
		foreach (string n in new[] { "GhostPotLeft", "GhostPotRight", "GhostPotUp", "GhostPotLeftBig", "GhostPotRightBig", "GhostPotUpBig" }) GhostPot(n, ghost);
		Eel("eelHoriFirst", new Vector2(1f, 0f), new Vector2(2f, 0f));
		Eel("eelVertFirst", new Vector2(0f, 1f), new Vector2(0f, 2f));
		Eel("eelTopLeftFirst", new Vector2(0f, 1f), new Vector2(-1f, 0f));
		Eel("eelTopRightFirst", new Vector2(0f, 1f), new Vector2(1f, 0f));
		Eel("eelBtmLeftFirst", new Vector2(0f, -1f), new Vector2(-1f, 0f));
		Eel("eelBtmRightFirst", new Vector2(0f, -1f), new Vector2(1f, 0f));
		GameObject missile = HomingMissilePrefab();
		foreach (string n in new[] { "homingcannonDown", "homingcannonLeft", "homingcannonRight", "homingcannonUp" }) HomingCannon(n, missile);
		LevelScene.SetEnemyPrefab(CandleSoldier(NewPrefab("candleSoldier", "enemy"), stomp, true));
		LevelScene.SetEnemyPrefab(CandleSoldier(NewPrefab("candleSoldierOff", "enemy"), stomp, false));
		Balloon("balloonWithSoldier", stomp);
		Bot<BotWalkerOnPathBlue>("ABBlueBot", true);
		Bot<BotWalkerOnPathRed>("ABRedBot", false);

		Saw();
		Spring();
		BreakBlock();

		// A fruit mimic takes the look of the chunk's fruit: its kind from the digit after "fruit"
		// in the fruit's name, its frame from the fruit's AnimatedElement.
		foreach (string n in LevelScene.FruitNames)
		{
			GameObject fruit;
			if (!LevelScene.TilePrefabs.TryGetValue(n, out fruit) || fruit.GetComponent<AnimatedElement>() != null) continue;
			AnimatedElement spin = fruit.AddComponent<AnimatedElement>();
			spin.animationSprites = new List<Sprite>(Frames(n + "_spin", 4));
			spin.animationFPS = 8;
		}
	}

	// ------------------------------------------------------------------ pieces
	/// <summary>A new prefab under the holder, replacing the placeholder of that name.</summary>
	static GameObject NewPrefab(string name, string layer, string tag = null)
	{
		GameObject old;
		if (LevelScene.EnemyPrefabs.TryGetValue(name, out old) && old != null) Object.Destroy(old);
		else if (LevelScene.TilePrefabs.TryGetValue(name, out old) && old != null) Object.Destroy(old);
		GameObject go = new GameObject(name);
		go.transform.SetParent(LevelScene.Prefabs.transform, false);
		if (layer != null) go.layer = LayerMask.NameToLayer(layer);
		if (tag != null) go.tag = tag;
		go.AddComponent<SpriteRenderer>().sprite = Frame(name, new Vector2(0.5f, 0f));
		return go;
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition, string layer = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = localPosition;
		go.layer = layer != null ? LayerMask.NameToLayer(layer) : parent.layer;
		if (tag != null) go.tag = tag;
		go.AddComponent<SpriteRenderer>().sprite = Frame(name, new Vector2(0.5f, 0.5f));
		return go;
	}

	/// <summary>A blank 16 pixel frame (one pixel a unit, as the tiles have).</summary>
	static Sprite Frame(string name, Vector2 pivot)
	{
		Texture2D tex = new Texture2D(16, 16);
		tex.name = name;
		return Sprite.Create(tex, new Rect(0f, 0f, 16f, 16f), pivot, 1f);
	}

	static Sprite[] Frames(string name, int count)
	{
		Sprite[] frames = new Sprite[count];
		for (int i = 0; i < count; i++) frames[i] = Frame(name + "_" + i, new Vector2(0.5f, 0f));
		return frames;
	}

	/// <summary>A box standing on the pivot (w wide, h high).</summary>
	static BoxCollider2D Box(GameObject go, float w, float h, bool trigger, float y = 0f)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		box.offset = new Vector2(0f, y + h * 0.5f);
		box.isTrigger = trigger;
		return box;
	}

	static Rigidbody2D Body(GameObject go, float gravity, RigidbodyType2D type = RigidbodyType2D.Dynamic)
	{
		Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
		rb.bodyType = type;
		rb.gravityScale = gravity;
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		return rb;
	}

	/// <summary>The puff left where an enemy was stomped: plays once and goes.</summary>
	static GameObject StompEffectPrefab()
	{
		GameObject go = NewPrefab("stompEffect", null);
		StompEffect fx = go.AddComponent<StompEffect>();
		fx.effectSprites = Frames("stompEffect", 4);
		fx.effectFPS = 20;
		return go;
	}

	/// <summary>The appear and disappear puffs every EnemyBase enemy plays (EnemyAnimBase).</summary>
	static void AppearEffect(EnemyAnimBase anim, string name)
	{
		anim.appearingSprites = Frames(name + "_appear", 6);
		anim.appearingFPS = 12;
		anim.disappearingSprites = Frames(name + "_disappear", 8);
		anim.disappearingFPS = 12;
		anim.appearTime = 0.5f;
		anim.appearEffectSpriteRenderer = Child(anim.gameObject, "appearEffect", new Vector3(0f, 8f, 0f)).GetComponent<SpriteRenderer>();
	}

	// ------------------------------------------------------------------ enemies
	/// <summary>
	/// The cactus family: walks its floor, turns at walls and ledges (through the turning frames of
	/// EnemyAnimWalking), is stomped flat and dies; a touch from the side kills the player.
	/// </summary>
	static void Walker(string name, GameObject stomp, float w, float h, float speed)
	{
		GameObject go = NewPrefab(name, "enemy");
		Box(go, w, h, false);
		Body(go, EnemyGravity);

		EnemyWalking walker = go.AddComponent<EnemyWalking>();
		walker.velocity = speed;
		walker.stompable = true;
		walker.killOnTouch = true;
		walker.goingRight = true;
		walker.wallCheckDistance = w * 0.5f + 3f;
		walker.cliffCheckAhead = w * 0.5f + 2f;

		EnemyAnimWalking anim = go.AddComponent<EnemyAnimWalking>();
		AppearEffect(anim, name);
		anim.walkingSprites = Frames(name + "_walk", 4);
		anim.walkingFPS = 8;
		anim.turningSprites = Frames(name + "_turn", 3);
		anim.turningFPS = 15;
		anim.stompedSprites = Frames(name + "_stomped", 3);
		anim.stompedFPS = 10;
		anim.dyingSprites = Frames(name + "_dying", 2);
		anim.dyingFPS = 8;
		anim.idleSprites = Frames(name + "_idle", 2);
		anim.idleFPS = 4;
		anim.dizzySprites = Frames(name + "_dizzy", 2);
		anim.dizzyFPS = 8;
		anim.dizzyWakeSprites = Frames(name + "_wake", 2);
		anim.dizzyWakeFPS = 8;
		anim.nextState = EnemyBase.STATE.WALKING;
		anim.stompEffectPrefab = stomp;
		anim.stompEffectOffset = new Vector3(0f, h * 0.5f, 0f);
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>A kinematic enemy that kills on touch and fades in as it appears (the ghosts, the tongue plants).</summary>
	static GameObject DeadlyFloater(string name)
	{
		GameObject go = NewPrefab(name, "enemy", "Spike");
		go.GetComponent<SpriteRenderer>().sprite = Frame(name, new Vector2(0.5f, 0.5f));
		Box(go, 12f, 12f, true, -6f);
		Body(go, 0f, RigidbodyType2D.Kinematic);
		go.AddComponent<SpikeIsEnemy>();
		NewEnemyBase neb = go.AddComponent<NewEnemyBase>();
		neb.passableEnemyTargets = new GameObject[] { go };
		Appear(go, name, true);
		return go;
	}

	/// <summary>
	/// The ghosts drift across the tower through everything (ghostL right to left, ghostR left to
	/// right), fade out past the edge and come back from the other side; touching one kills.
	/// </summary>
	static void Ghost(string name, bool leftToRight)
	{
		GameObject go = DeadlyFloater(name);

		Ghost ghost = go.AddComponent<Ghost>();
		ghost.leftToRight = leftToRight;
		ghost.ghostSprites = Frames(name + "_float", 4);
		ghost.overlaySprites = Frames(name + "_overlay", 4);
		ghost.ghostFPS = 8;
		ghost.enemyFrame = ghost.ghostSprites[0];
		ghost.deadSprite = Frame(name + "_dead", new Vector2(0.5f, 0.5f));
		ghost.overlay = Child(go, "overlay", Vector3.zero).GetComponent<SpriteRenderer>();
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>
	/// The fire skull flies on a slant and bounces off floors, ceilings and walls (EnemyFlying);
	/// it cannot be stomped: touching it kills.
	/// </summary>
	static void FireSkull(string name, GameObject stomp)
	{
		GameObject go = NewPrefab(name, "enemy");
		go.GetComponent<SpriteRenderer>().sprite = Frame(name, new Vector2(0.5f, 0.5f));
		Box(go, 12f, 12f, false, -6f);
		Body(go, 0f);

		EnemyFlying skull = go.AddComponent<EnemyFlying>();
		skull.shouldBounce = true;
		skull.startingDir = new Vector2(1f, 1f).normalized;
		skull.velocity = 40f;
		skull.stompable = false;
		skull.killOnTouch = true;
		skull.goingRight = true;

		EnemyAnimWalking anim = go.AddComponent<EnemyAnimWalking>();
		AppearEffect(anim, name);
		anim.walkingSprites = Frames(name + "_fly", 4);
		anim.walkingFPS = 10;
		anim.turningSprites = Frames(name + "_bounce", 2);
		anim.turningFPS = 20;
		anim.stompedSprites = Frames(name + "_hit", 2);
		anim.stompedFPS = 10;
		anim.dyingSprites = Frames(name + "_dying", 2);
		anim.dyingFPS = 8;
		anim.idleSprites = anim.walkingSprites;
		anim.dizzySprites = anim.walkingSprites;
		anim.dizzyWakeSprites = anim.walkingSprites;
		anim.nextState = EnemyBase.STATE.WALKING;
		anim.stompEffectPrefab = stomp;
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>AppearDisappear with its puff frames (played on a child), for the newer enemies.</summary>
	static AppearDisappear Appear(GameObject go, string name, bool play)
	{
		AppearDisappear ad = go.AddComponent<AppearDisappear>();
		ad.shouldPlayAppear = play;
		ad.appearingSprites = Frames(name + "_appear", 6);
		ad.appearingFPS = 12;
		ad.disappearingSprites = Frames(name + "_disappear", 8);
		ad.disappearingFPS = 12;
		ad.appearTime = 0.5f;
		ad.targetSpriteRenderer = Child(go, "appearEffect", Vector3.zero).GetComponent<SpriteRenderer>();
		return ad;
	}

	/// <summary>
	/// A shot: a "Spike" trigger on the deadly layer that flies as it was thrown and goes after a
	/// while.
	/// </summary>
	static GameObject Shot(string name, float size, float life)
	{
		GameObject go = NewPrefab(name, "deadly", "Spike");
		go.GetComponent<SpriteRenderer>().sprite = Frame(name, new Vector2(0.5f, 0.5f));
		Box(go, size, size, true, -size * 0.5f);
		Body(go, 0f);
		go.AddComponent<DestroyAfterTime>().time = life;
		return go;
	}

	/// <summary>
	/// The wall plants hang on a side wall (StickToWall keeps them there: wallplantL on the left
	/// one, looking right) and spit a seed along the row when the player is in front of them.
	/// </summary>
	static void WallPlant(string name, GameObject stomp, bool onRightWall)
	{
		GameObject go = NewPrefab(name, "enemy");
		Box(go, 12f, 14f, false);
		Body(go, 0f, RigidbodyType2D.Kinematic);

		EnemyWalking plant = go.AddComponent<EnemyWalking>();
		plant.velocity = 0f;
		plant.autoRotate = false;
		plant.shouldJumpOffCliffs = true;
		plant.goingRight = !onRightWall;
		plant.stompable = true;
		plant.shooting = true;
		plant.inFrontOnly = true;
		plant.objectToShoot = Shot(name + "_seed", 6f, 2f);

		StickToWall stick = go.AddComponent<StickToWall>();
		stick.nearestRight = onRightWall;
		stick.nearestLeft = !onRightWall;

		EnemyAnimShooting anim = go.AddComponent<EnemyAnimShooting>();
		AppearEffect(anim, name);
		anim.walkingSprites = Frames(name + "_idle", 4);
		anim.walkingFPS = 6;
		anim.shootingSprites = Frames(name + "_shoot", 6);
		anim.shootingFPS = 10;
		anim.SHOOT_FRAME = 3;
		anim.stompedSprites = Frames(name + "_stomped", 3);
		anim.stompedFPS = 10;
		anim.dyingSprites = Frames(name + "_dying", 2);
		anim.dyingFPS = 8;
		anim.stompEffectPrefab = stomp;
		anim.stompEffectOffset = new Vector3(0f, 7f, 0f);
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>
	/// The wooly trunks walk their ledge and turn at its ends; when the player is ahead on their row
	/// (PlayerTrigger's cast) they stop and blow a snowball that way. A stomp kills them.
	/// </summary>
	static void Wooly(string name, GameObject stomp, float speed)
	{
		// the pivot is the middle of the body: PlayerTrigger's cast goes out at its height
		GameObject go = NewPrefab(name, "enemy");
		go.GetComponent<SpriteRenderer>().sprite = Frame(name, new Vector2(0.5f, 0.5f));
		Box(go, 12f, 14f, false, -7f);
		Body(go, EnemyGravity);
		NewEnemyBase neb = go.AddComponent<NewEnemyBase>();
		neb.passableEnemyTargets = new GameObject[] { go };
		Appear(go, name, true);

		WoolyTrunky wooly = go.AddComponent<WoolyTrunky>();
		wooly.Speed = speed;
		wooly.SnowballSpeed = 150f;
		wooly.halfWidth = 6f;
		wooly.groundDistance = 10f;
		wooly.SnowballSpawn = new Vector2(10f, 2f);
		wooly.Snowball = Shot(name + "_snowball", 8f, 2f);
		wooly.stompEffectPrefab = stomp;
		wooly.walkingSprites = Frames(name + "_walk", 4);
		wooly.walkingFPS = 8;
		wooly.shootingSprites = Frames(name + "_shoot", 6);
		wooly.shootingFPS = 8;
		wooly.deadSprite = Frame(name + "_dead", new Vector2(0.5f, 0f));

		PlayerTrigger trigger = go.AddComponent<PlayerTrigger>();
		trigger.m_CastMask = LayerMask.GetMask("player", "scenery");
		trigger.m_TargetLayer = "player";
		trigger.m_CastDirection = new Vector2(1f, 0f);
		trigger.m_CastDistance = 120f;
		trigger.m_CastWidth = 8f;
		trigger.m_CastOffset = new Vector2(10f, 0f);
		trigger.m_Event = new UnityEngine.Events.UnityEvent();
		trigger.m_Event.AddListener(wooly.ShootWait);

		// a second cast, over the body and just clear of the floor, turns it at walls (after it
		// turns it walks out of reach before ChangeDirection's pause is over)
		PlayerTrigger wall = go.AddComponent<PlayerTrigger>();
		wall.m_CastMask = LayerMask.GetMask("scenery");
		wall.m_TargetLayer = "scenery";
		wall.m_CastDirection = new Vector2(1f, 0f);
		wall.m_CastDistance = 1f;
		wall.m_CastWidth = 13f;
		wall.m_CastOffset = new Vector2(-0.5f, 0f);
		wall.m_Event = new UnityEngine.Events.UnityEvent();
		wall.m_Event.AddListener(wooly.ChangeDirection);
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>
	/// The tongue plants creep up and down a shaft; with the player in front they shoot their
	/// tongue to the wall across (a bridge, with a spike at its tip) and pull it back once the
	/// player has left. Touching the plant kills.
	/// </summary>
	static void TonguePlant(string name, bool facingRight)
	{
		GameObject go = DeadlyFloater(name);
		AnimatedElement ae = go.AddComponent<AnimatedElement>();
		ae.animationSprites = new List<Sprite>(Frames(name + "_idle", 4));
		ae.animationFPS = 15;
		EnemyPlayerHelper eph = go.AddComponent<EnemyPlayerHelper>();
		eph.maxVerticalDiff = 12f;
		eph.maxHorizontalDiff = 160f;

		TonguePlant plant = go.AddComponent<TonguePlant>();
		plant.facingRight = facingRight;
		plant.movementSpeed = 0.3f;
		plant.idleSprites = Frames(name + "_idle", 4);
		plant.shootingSprites = Frames(name + "_open", 4);
		plant.closingSprites = Frames(name + "_close", 4);
		plant.struggleSprites = Frames(name + "_struggle", 4);

		// the tongue grows from the mouth by its x scale (8 units a step); solid, so the player can
		// stand on it
		GameObject tongue = Child(go, "tongue", new Vector3(facingRight ? 6f : -6f, 0f, 0f), "scenery", "Default");
		tongue.GetComponent<SpriteRenderer>().enabled = false;
		BoxCollider2D tongueBox = tongue.AddComponent<BoxCollider2D>();
		tongueBox.size = new Vector2(8f, 4f);
		tongueBox.offset = new Vector2(facingRight ? -4f : 4f, 0f);
		tongueBox.enabled = false;
		tongue.AddComponent<Tongue>();
		plant.tongueObject = tongue;

		GameObject spike = Child(go, "tongueSpike", new Vector3(facingRight ? 6f : -6f, 0f, 0f), "deadly", "Spike");
		spike.GetComponent<SpriteRenderer>().enabled = false;
		BoxCollider2D spikeBox = spike.AddComponent<BoxCollider2D>();
		spikeBox.size = new Vector2(8f, 8f);
		spikeBox.isTrigger = true;
		spikeBox.enabled = false;
		plant.spikeObject = spike;
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>
	/// The fruit mimics pass for the chunk's fruit and glide along their path (the chunk's path
	/// node on their cell), fruitMimic pausing at each end of a segment, fruitMimicNoStop not. A
	/// stomp kills one; any other touch kills the player. The pivot is the top left corner of the
	/// cell, as the path's points are.
	/// </summary>
	static void Mimic(string name, GameObject stomp, bool stops)
	{
		GameObject go = NewPrefab(name, "enemy");
		Body(go, 0f, RigidbodyType2D.Kinematic);
		NewEnemyBase neb = go.AddComponent<NewEnemyBase>();
		go.AddComponent<OnPath>().speed = 30;

		GameObject sprite = Child(go, "sprite", new Vector3(2f, 2f, 1f));
		sprite.GetComponent<SpriteRenderer>().sprite = Frame(name + "_sprite", new Vector2(0f, 1f));
		BoxCollider2D box = sprite.AddComponent<BoxCollider2D>();
		box.size = new Vector2(12f, 12f);
		box.offset = new Vector2(6f, -6f);
		AnimatedElement bob = sprite.AddComponent<AnimatedElement>();
		bob.animationSprites = new List<Sprite>(Frames(name + "_fruit", 4));
		bob.animationFPS = 8;
		bob.ignoreInitStart = true;   // FruitMimic gives it its frames
		neb.passableEnemyTargets = new GameObject[] { go, sprite };

		GameObject effect = Child(go, "effect", new Vector3(8f, -8f, 0f));
		AnimatedElement fx = effect.AddComponent<AnimatedElement>();
		fx.animationSprites = new List<Sprite>(Frames(name + "_effect", 4));
		fx.animationFPS = 12;
		fx.looping = false;
		fx.started = false;

		FruitMimic mimic = go.AddComponent<FruitMimic>();
		mimic.DoesStopOnPathPoints = stops;
		mimic.sprite = sprite.transform;
		mimic.effect = fx;
		mimic.stompEffectPrefab = stomp;
		mimic.apple = Frames(name + "_apple", 4);
		mimic.banana = Frames(name + "_banana", 4);
		mimic.cherry = Frames(name + "_cherry", 4);
		mimic.kiwi = Frames(name + "_kiwi", 4);
		mimic.orange = Frames(name + "_orange", 4);
		mimic.strawberry = Frames(name + "_strawberry", 4);
		mimic.evilapple = Frames(name + "_evilapple", 4);
		mimic.evilbanana = Frames(name + "_evilbanana", 4);
		mimic.evilcherry = Frames(name + "_evilcherry", 4);
		mimic.evilkiwi = Frames(name + "_evilkiwi", 4);
		mimic.evilorange = Frames(name + "_evilorange", 4);
		mimic.evilstrawberry = Frames(name + "_evilstrawberry", 4);
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>Which way a pot or a cannon faces, from its name.</summary>
	static Vector2 FacingOf(string name)
	{
		if (name.Contains("Left")) return new Vector2(-1f, 0f);
		if (name.Contains("Right")) return new Vector2(1f, 0f);
		if (name.Contains("Up")) return new Vector2(0f, 1f);
		return new Vector2(0f, -1f);
	}

	/// <summary>A sprite effect that plays once and goes.</summary>
	static GameObject OneShot(string name, int frames)
	{
		GameObject go = NewPrefab(name, null);
		go.GetComponent<SpriteRenderer>().sprite = Frame(name, new Vector2(0.5f, 0.5f));
		AnimatedElement ae = go.AddComponent<AnimatedElement>();
		ae.animationSprites = new List<Sprite>(Frames(name, frames));
		ae.animationFPS = 15;
		ae.looping = false;
		ae.destroyAtEnd = true;
		return go;
	}

	/// <summary>A piece of the homing ghost: its spine and tail kill at a touch (they trail the
	/// head), its bones only show where it fell apart.</summary>
	static GameObject GhostPiece(string name, bool deadly)
	{
		GameObject go = NewPrefab(name, deadly ? "enemy" : null, deadly ? "Spike" : null);
		go.GetComponent<SpriteRenderer>().sprite = Frame(name, new Vector2(0.5f, 0.5f));
		if (deadly)
		{
			Box(go, 8f, 8f, true, -4f);
			go.AddComponent<SpikeIsEnemy>();
		}
		return go;
	}

	/// <summary>
	/// The ghost a pot sends (HomingGhost): it leaves the mouth straight, then homes in on the
	/// player through everything, its spine and tail trailing along its path; a touch kills. When
	/// the player dies it falls apart into bones that pop one by one, and its pot may send another.
	/// </summary>
	static GameObject HomingGhostPrefab()
	{
		GameObject go = NewPrefab("HomingGhost", "enemy", "Spike");
		go.GetComponent<SpriteRenderer>().sprite = Frame("HomingGhost", new Vector2(0.5f, 0.5f));
		Box(go, 12f, 12f, true, -6f);
		Body(go, 0f, RigidbodyType2D.Kinematic);
		go.AddComponent<SpikeIsEnemy>();
		go.AddComponent<NewEnemyBase>().passableEnemyTargets = new GameObject[] { go };

		HomingGhost ghost = go.AddComponent<HomingGhost>();
		ghost.normSprites = Frames("HomingGhost_float", 4);
		ghost.hitSprites = Frames("HomingGhost_hit", 4);
		ghost.deadSprite = Frame("HomingGhost_dead", new Vector2(0.5f, 0.5f));
		ghost.PopAnimPF = OneShot("HomingGhost_pop", 6);
		ghost.SpineTopPF = GhostPiece("HomingGhost_spineTop", true);
		ghost.SpinePF = GhostPiece("HomingGhost_spine", true);
		ghost.SpineBtmPF = GhostPiece("HomingGhost_spineBtm", true);
		ghost.TailPF = GhostPiece("HomingGhost_tail", true);
		ghost.SkeletonHeadPF = GhostPiece("HomingGhost_skull", false);
		ghost.SkeletonBodyPF = GhostPiece("HomingGhost_bone", false);
		ghost.SkeletonTailPF = GhostPiece("HomingGhost_tailBone", false);
		return go;
	}

	/// <summary>
	/// The ghost pots (HomingGhostCauldron) stand on their cell's floor (GhostPotUp) or lie on a
	/// side wall, mouth the way of their name; when the player comes near the mouth they boil over
	/// and send a homing ghost (a long one from the big pots), one at a time. Touching the pot or
	/// its ghost kills.
	/// </summary>
	static void GhostPot(string name, GameObject ghost)
	{
		GameObject go = DeadlyFloater(name);
		// the pot stands on its pivot; HomingGhostCauldron turns it to face fireDir
		BoxCollider2D box = go.GetComponent<BoxCollider2D>();
		box.size = new Vector2(20f, 20f);
		box.offset = new Vector2(0f, 10f);

		HomingGhostCauldron pot = go.AddComponent<HomingGhostCauldron>();
		pot.fireDir = FacingOf(name);
		pot.HomingGhostPF = ghost;
		pot.cauldronSprites = Frames(name + "_boil", 8);
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>One part of an eel's body over the cell (dx, dy) from the first one; its frames
	/// are those of the first, 'behind' frames later.</summary>
	static void EelPart(GameObject go, Sprite[] frames, int behind)
	{
		go.GetComponent<SpriteRenderer>().sprite = Frame(go.name, new Vector2(0f, 1f));
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(14f, 14f);
		box.offset = new Vector2(8f, -8f);
		box.isTrigger = true;
		go.AddComponent<SpikeIsEnemy>();
		Sprite[] mine = new Sprite[frames.Length];
		for (int i = 0; i < frames.Length; i++) mine[i] = frames[(i - behind + frames.Length) % frames.Length];
		go.AddComponent<EelBodyPart>().sprites = mine;
	}

	/// <summary>
	/// The eels lie along their cell's row (eelHoriFirst: to the right), column (eelVertFirst:
	/// upwards) or round a corner (eelTopLeftFirst: up and to the left, ...): three body parts
	/// (EelBodyPart), each showing the frames of the one before two frames later, so the pulse runs
	/// along the body. Touching any part kills. The pivot is the top left corner of the cell, as
	/// the tiles have it.
	/// </summary>
	static void Eel(string name, Vector2 second, Vector2 third)
	{
		GameObject go = NewPrefab(name, "enemy", "Spike");
		Sprite[] frames = Frames(name + "_pulse", 8);
		EelPart(go, frames, 0);
		go.AddComponent<NewEnemyBase>().passableEnemyTargets = new GameObject[] { go };
		Appear(go, name, true);
		Vector2[] cells = { second, third };
		for (int i = 0; i < cells.Length; i++)
		{
			GameObject part = Child(go, "body" + (i + 1), new Vector3(cells[i].x * LevelScene.TILE, cells[i].y * LevelScene.TILE, 0f), "enemy", "Spike");
			EelPart(part, frames, 2 * (i + 1));
		}
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>
	/// The skull a homing cannon fires (HomingMissile): it steers at the player, leaving a trail,
	/// and bursts when it gets there; touching it kills.
	/// </summary>
	static GameObject HomingMissilePrefab()
	{
		GameObject go = NewPrefab("homingSkull", "deadly", "Spike");
		go.GetComponent<SpriteRenderer>().sprite = Frame("homingSkull", new Vector2(0.5f, 0.5f));
		Box(go, 16f, 16f, true, -8f);
		Body(go, 0f, RigidbodyType2D.Kinematic);
		go.AddComponent<SpikeIsEnemy>();
		go.AddComponent<NewEnemyBase>().passableEnemyTargets = new GameObject[] { go };

		HomingMissile skull = go.AddComponent<HomingMissile>();
		skull.normSprites = Frames("homingSkull_fly", 4);
		skull.hitSprites = Frames("homingSkull_burst", 6);
		skull.detectionMask = LayerMask.GetMask("player");

		GameObject trail = NewPrefab("homingSkull_trail", null);
		trail.AddComponent<HomingMissileTrail>().sprites = Frames("homingSkull_trail", 4);
		skull.homingSkullTrailPF = trail;
		GameObject bits = NewPrefab("homingSkull_bits", null);
		bits.AddComponent<HomingSkullParticle>();
		skull.homingSkullParticlePF = bits;
		return go;
	}

	/// <summary>
	/// The homing cannons (HomingMissileCannon) sit in their cell, muzzle the way of their name;
	/// at most every three seconds, with the player near the muzzle, they fire a homing skull, one
	/// at a time. Touching the cannon or its skull kills.
	/// </summary>
	static void HomingCannon(string name, GameObject missile)
	{
		// Start moves the cannon from the cell's corner to its middle
		GameObject go = DeadlyFloater(name);
		HomingMissileCannon cannon = go.AddComponent<HomingMissileCannon>();
		cannon.fireDir = FacingOf(name);
		cannon.HomingMissilePF = missile;
		cannon.cannonSprites = Frames(name + "_fire", 6);
		cannon.fireAnimPF = OneShot(name + "_flash", 4);
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>
	/// The candle soldiers (CandleSoldier) march along their floor a tile a step (the steps follow
	/// their walk's frames) and turn at walls and ledges; the candle on the head burns three
	/// seconds, then is out three seconds (candleSoldierOff starts out): lit, it kills at a touch;
	/// out, the soldier can be stomped. A touch from the side kills. Nothing carries the soldier
	/// down from the top left corner of its cell, where the tile maps put it, so the body hangs to
	/// the cell's floor and the feet's ray reaches below it.
	/// </summary>
	static GameObject CandleSoldier(GameObject go, GameObject stomp, bool candleOn)
	{
		string name = go.name;
		Box(go, 12f, 24f, false, -16f);
		NewEnemyBase neb = go.AddComponent<NewEnemyBase>();
		neb.passableEnemyTargets = new GameObject[] { go };
		Appear(go, name, true);
		AnimatedElement walk = go.AddComponent<AnimatedElement>();
		walk.animationSprites = new List<Sprite>(Frames(name + "_walk", 18));
		walk.animationFPS = 15;

		CandleSoldier soldier = go.AddComponent<CandleSoldier>();
		soldier.frontDistance = 10f;
		soldier.rayLength = 24f;
		soldier.goingRight = true;
		soldier.candleOn = candleOn;
		soldier.deadSprite = Frame(name + "_dead", new Vector2(0.5f, 0f));
		soldier.stompEffectPrefab = stomp;
		soldier.candleFlamesSprites = Frames(name + "_flame", 8);
		soldier.candleBurstSprites = Frames(name + "_burst", 6);
		soldier.candleOutSprites = Frames(name + "_out", 6);

		GameObject candle = Child(go, "candle", new Vector3(0f, 12f, 0f), "deadly", "Spike");
		BoxCollider2D flame = candle.AddComponent<BoxCollider2D>();
		flame.size = new Vector2(6f, 8f);
		flame.isTrigger = true;
		AnimatedElement ae = candle.AddComponent<AnimatedElement>();
		ae.animationSprites = new List<Sprite>(soldier.candleFlamesSprites);
		ae.animationFPS = 15;
		ae.ignoreInitStart = true;   // CandleSoldier gives it its frames
		soldier.candle = ae;
		return go;
	}

	static AnimatedElement Anim(GameObject go, string name, int frames, bool looping)
	{
		AnimatedElement ae = go.AddComponent<AnimatedElement>();
		ae.animationSprites = new List<Sprite>(Frames(name, frames));
		ae.animationFPS = 15;
		ae.looping = looping;
		return ae;
	}

	/// <summary>
	/// The balloon with soldier (HotAirBalloon): a basket under a balloon, a candle soldier aboard
	/// (CandleSoldier, inBalloon). While the soldier's candle burns the balloon is lit and climbs;
	/// when it is out the balloon sinks. The player who lands in the basket lights its candle and
	/// rides it up until jumping off. The pivot is the middle of the basket's rim.
	/// </summary>
	static void Balloon(string name, GameObject stomp)
	{
		GameObject go = NewPrefab(name, "walkableEnemy");
		Box(go, 28f, 16f, false, -16f);
		Box(go, 24f, 8f, true, -24f);   // under the basket: the hop off the floor
		BoxCollider2D envelope = Box(go, 40f, 56f, false, 44f);
		envelope.enabled = false;
		Body(go, 5f).mass = 20f;
		NewEnemyBase neb = go.AddComponent<NewEnemyBase>();
		neb.passableEnemyTargets = new GameObject[] { go };
		Appear(go, name, true);
		Anim(go, name + "_basket", 4, true);

		HotAirBalloon balloon = go.AddComponent<HotAirBalloon>();
		balloon.box = envelope;
		GameObject seat = Child(go, "playerPos", new Vector3(6f, 8f, 0f));
		seat.GetComponent<SpriteRenderer>().enabled = false;
		balloon.playerPos = seat.transform;
		balloon.candleFlamesSprites = Frames(name + "_flame", 8);
		balloon.candleBurstSprites = Frames(name + "_burst", 6);
		balloon.candleOutSprites = Frames(name + "_out", 6);
		balloon.candle = Anim(Child(go, "candle", new Vector3(0f, 20f, 0f)), name + "_light", 6, false);
		balloon.candle.started = false;
		balloon.flame = Anim(Child(go, "flame", new Vector3(0f, 28f, 0f)), name + "_out", 6, false);
		balloon.balloon = Child(go, "balloon", new Vector3(0f, 72f, 0f)).GetComponent<SpriteRenderer>();
		balloon.balloon.enabled = false;

		// the soldier stands on the basket's left half
		GameObject soldier = CandleSoldier(Child(go, "soldier", new Vector3(-7f, 16f, 0f), "enemy"), stomp, true);
		balloon.soldier = soldier.GetComponent<CandleSoldier>();
		balloon.soldier.inBalloon = true;
		balloon.soldierad = soldier.GetComponent<AppearDisappear>();
		LevelScene.SetEnemyPrefab(go);
	}

	/// <summary>
	/// The AB bots (BotWalkerOnPath) walk the path of their cell (the chunk's path node), feet on
	/// its floor, and switch off and on at every jump of the player, as the A/B blocks do: the
	/// blue one starts on, the red one off (its collider off). On, a touch kills (they cannot be
	/// stomped); off, the player passes.
	/// </summary>
	static void Bot<T>(string name, bool on) where T : BotWalkerOnPath
	{
		GameObject go = NewPrefab(name, "enemy");
		Box(go, 14f, 14f, false).enabled = on;
		Body(go, 0f, RigidbodyType2D.Kinematic);
		go.AddComponent<OnPath>().speed = 30;
		go.AddComponent<Animator>();
		EnemyAnimBase anim = go.AddComponent<EnemyAnimBase>();
		AppearEffect(anim, name);

		T bot = go.AddComponent<T>();
		bot.offset = new Vector2(8f, -LevelScene.TILE);   // the path's points are cells' top left corners
		bot.stompable = false;
		bot.killOnTouch = true;
		bot.goingRight = true;
		EnemyBot.Animation turn = new EnemyBot.Animation();
		turn.totalTime = 0.5f;
		turn.toggleCollidersTime = 0.25f;
		bot.turnOffAnimation = turn;
		bot.turnOnAnimation = turn;
		bot.botSprite = Child(go, "bot", new Vector3(0f, 7f, 0f)).GetComponent<SpriteRenderer>();
		LevelScene.SetEnemyPrefab(go);
	}

	// ------------------------------------------------------------------ traps (tiles: pivot at the
	// top left corner of the cell, as the tile maps place them)
	static GameObject TilePrefab(string name, string layer, string tag = null)
	{
		GameObject go = NewPrefab(name, layer, tag);
		go.GetComponent<SpriteRenderer>().sprite = Frame(name, new Vector2(0f, 1f));
		return go;
	}

	/// <summary>saw01 (the saws group): a blade that kills on touch; with a path node on its cell
	/// (OnPath) it runs along that path.</summary>
	static void Saw()
	{
		GameObject go = TilePrefab("saw01", "deadly", "Spike");
		CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
		circle.radius = 7f;
		circle.offset = new Vector2(8f, -8f);
		circle.isTrigger = true;
		go.AddComponent<OnPath>().speed = 40;
		go.AddComponent<SawBlade>();
		AnimatedElement spin = go.AddComponent<AnimatedElement>();
		spin.animationSprites = new List<Sprite>(Frames("saw01_spin", 4));
		spin.animationFPS = 20;
		LevelScene.SetTilePrefab(go);
	}

	/// <summary>spring01 (the springs group): a pad in the lower half of its cell that throws the
	/// player up.</summary>
	static void Spring()
	{
		GameObject go = TilePrefab("spring01", "Ignore Raycast");   // off the fruit mask's "Default"
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(14f, 8f);
		box.offset = new Vector2(8f, -12f);
		box.isTrigger = true;
		AnimatedElement ae = go.AddComponent<AnimatedElement>();
		ae.animationSprites = new List<Sprite>(Frames("spring01_bounce", 4));
		ae.animationFPS = 20;
		ae.looping = false;
		ae.started = false;
		Spring spring = go.AddComponent<Spring>();
		spring.direction = Vector2.up;
		spring.animator = ae;
		LevelScene.SetTilePrefab(go);
	}

	/// <summary>block01 (the blocks group): a solid block that breaks in two when the player's head
	/// hits it from below.</summary>
	static void BreakBlock()
	{
		GameObject go = TilePrefab("block01", "scenery", "Default");
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(16f, 16f);
		box.offset = new Vector2(8f, -8f);
		BreakBlock block = go.AddComponent<BreakBlock>();
		block.sRenderer = go.GetComponent<SpriteRenderer>();
		block.col = box;
		block.leftPart = BlockPart(go, "leftPart");
		block.rightPart = BlockPart(go, "rightPart");
		GameObject puff = Child(go, "puff", new Vector3(8f, -8f, 0f));
		block.puff = puff.AddComponent<AnimatedElement>();
		block.puff.animationSprites = new List<Sprite>(Frames("block01_puff", 4));
		block.puff.animationFPS = 20;
		block.puff.looping = false;
		block.puff.started = false;
		LevelScene.SetTilePrefab(go);
	}

	static GameObject BlockPart(GameObject block, string name)
	{
		GameObject part = Child(block, name, new Vector3(8f, -8f, 0f));
		part.GetComponent<SpriteRenderer>().enabled = false;
		Body(part, EnemyGravity, RigidbodyType2D.Kinematic);
		AnimatedElement ae = part.AddComponent<AnimatedElement>();
		ae.animationSprites = new List<Sprite>(Frames("block01_" + name, 4));
		ae.animationFPS = 12;
		ae.started = false;
		return part;
	}
}
