// Builds the playing part of the Level scene: the prefabs the chunks place for fruit, checkpoints
// (CheckpointCounter, the chest room with its door and flags) and the trophy, and the player with
// what it looks up (colliders, heels, particles, the FruitCount object), IngameUI, GameCamera,
// Tutorial and the effects the trophy calls.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;

public static partial class LevelScene
{
	/// <summary>The player of the scene (set by PlayObjects).</summary>
	public static Player PlayerObject;

	/// <summary>The player's colliders around its centre, for Player's rays (cast from x ± halfWidth (8) at its feet,
	/// y - halfHeight, and at its sides): the body reaches a hair past x ± 8, as far as an engine's contact offset keeps
	/// a body off a wall, so a ray going down from x ± 8 misses the wall the player leans on, and stops one unit above
	/// the feet, so those rays miss the body itself; the heels, narrower, carry the player the last unit.</summary>
	const float BODY_W = 16.1f, BODY_BOTTOM = -7f, BODY_TOP = 8f, HEEL_W = 6f, HEEL_H = 2f;

	// ------------------------------------------------------------------ prefabs
	static partial void PlayPrefabs()
	{
		// Player.IsLeft/RightSideColliding count a wall only when its tag is part of "Default".
		foreach (string n in new[] { "tile01", "tile11", "tile12", "tile13", "tile14", "block01" })
		{
			GameObject tile;
			if (TilePrefabs.TryGetValue(n, out tile)) tile.tag = "Default";
		}
		GameObject cloud;
		if (TilePrefabs.TryGetValue("cloud01", out cloud)) cloud.tag = "Cloud";

		// Fruit: the pick-up the player counts (fruitID indexes IngameUI.fruitUpdateAnims).
		for (int i = 0; i < FruitNames.Length; i++)
		{
			GameObject fruit;
			if (!TilePrefabs.TryGetValue(FruitNames[i], out fruit)) continue;
			Fruit f = fruit.GetComponent<Fruit>();
			if (f == null) f = fruit.AddComponent<Fruit>();
			f.fruitID = i;
		}

		SetTilePrefab(CheckpointPrefab());
		SetTilePrefab(ChestRoomPrefab());
		SetTilePrefab(TrophyPrefab());
		GameObject final = MakePrefab("finalchunk01");
		final.AddComponent<FinalChunk>();
		SetTilePrefab(final);
	}

	static Sprite[] Frames(string name, int count, float w = 16f, float h = 16f)
	{
		Sprite[] s = new Sprite[count];
		for (int i = 0; i < count; i++) s[i] = Engine.BlankSprite(name + "_" + i, w, h);
		return s;
	}

	static GameObject Child(GameObject parent, string name, float x, float y)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	static SpriteRenderer SpriteChild(GameObject parent, string name, float x, float y, bool enabled = true)
	{
		SpriteRenderer sr = Child(parent, name, x, y).AddComponent<SpriteRenderer>();
		sr.sprite = Engine.BlankSprite(name, 16f, 16f);
		sr.enabled = enabled;
		return sr;
	}

	static AnimatedElement Animated(GameObject go, string name, int frames, bool looping, bool started = true)
	{
		if (go.GetComponent<SpriteRenderer>() == null) go.AddComponent<SpriteRenderer>();
		AnimatedElement ae = go.AddComponent<AnimatedElement>();
		ae.animationSprites = new List<Sprite>(Frames(name, frames));
		ae.animationFPS = 20;
		ae.looping = looping;
		ae.started = started;
		return ae;
	}

	/// <summary>A plain prefab under the holder (no sprite of a cell, no collider).</summary>
	static GameObject Piece(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(Prefabs.transform, false);
		go.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite(name, 8f, 8f);
		return go;
	}

	/// <summary>Digits 0-9 drawn by a NumberComponent, 8 units wide.</summary>
	static NumberComponent Number(GameObject go)
	{
		NumberComponent nc = go.AddComponent<NumberComponent>();
		nc.digitPrefab = Piece("digit");
		nc.digits = Frames("digit", 10, 8f, 12f);
		return nc;
	}

	/// <summary>A trophy that pops up over a bronze or silver checkpoint (TrophyAppear; its BasicAnim waits for play).</summary>
	static GameObject TrophyAppearPrefab(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(Prefabs.transform, false);
		TrophyAppear ta = go.AddComponent<TrophyAppear>();
		ta.a = SpriteChild(go, "a", 0f, 0f).gameObject;
		ta.b = SpriteChild(go, "b", 0f, 0f).gameObject;
		ta.overlay = SpriteChild(go, "overlay", 0f, 0f).gameObject;
		ta.rotate = Child(go, "rotate", 0f, 0f);
		ta.anim = Child(go, "anim", 0f, 0f);
		ta.anim.AddComponent<SpriteRenderer>();
		BasicAnim ba = ta.anim.AddComponent<BasicAnim>();
		ba.sprites = Frames(name + "_anim", 8);
		ba.manualStart = true;
		ba.ignoreDeath = true;
		ba.destroyAtEnd = false;
		ba.oneShot = true;
		ta.animStatic = SpriteChild(go, "animStatic", 0f, 0f).gameObject;
		ta.animStatic.SetActive(false);
		return go;
	}

	/// <summary>checkpoint_01: the rosette and bunting (CheckpointCounter, a child, so its parent's parent is the chunk) and the arrow to the chests.</summary>
	static GameObject CheckpointPrefab()
	{
		GameObject go = MakePrefab("checkpoint_01");
		SpriteChild(go, "chck_arr", 8f, 8f);

		GameObject counterGo = Child(go, "CheckpointCounter", 8f, 0f);
		Number(counterGo);
		CheckpointCounter counter = counterGo.AddComponent<CheckpointCounter>();
		counter.bunting = SpriteChild(counterGo, "bunting", 0f, 24f);
		counter.rosette = SpriteChild(counterGo, "rosette", 0f, 16f);
		counter.trophy = SpriteChild(counterGo, "trophy", 0f, 32f);
		counter.defaultBunting = Engine.BlankSprite("bunting", 32f, 8f);
		counter.bronzeBunting = Engine.BlankSprite("bunting_bronze", 32f, 8f);
		counter.silverBunting = Engine.BlankSprite("bunting_silver", 32f, 8f);
		counter.defaultRosette = Engine.BlankSprite("rosette", 16f, 16f);
		counter.bronzeRosette = Engine.BlankSprite("rosette_bronze", 16f, 16f);
		counter.silverRosette = Engine.BlankSprite("rosette_silver", 16f, 16f);
		counter.bronzeTrophy = Engine.BlankSprite("trophy_bronze", 16f, 16f);
		counter.silverTrophy = Engine.BlankSprite("trophy_silver", 16f, 16f);
		counter.bronzeTrophyPrefab = TrophyAppearPrefab("BronzeTrophyAppear");
		counter.silverTrophyPrefab = TrophyAppearPrefab("SilverTrophyAppear");
		return go;
	}

	static Chest MakeChest(GameObject room, string name, float x, bool advert)
	{
		GameObject go = Child(room, name, x, 0f);
		go.layer = LayerMask.NameToLayer("Ignore Raycast");   // off the fruit mask's "Default": only fruit there
		go.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite(name, 16f, 16f);
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(TILE, TILE);
		box.offset = new Vector2(TILE * 0.5f, -TILE * 0.5f);
		box.isTrigger = true;
		Chest chest = go.AddComponent<Chest>();
		chest.advertChest = advert;
		chest.twoChestRef = room.GetComponent<TwoChests>();
		chest.bc = box;
		chest.newSize = new Vector2(TILE, TILE * 0.5f);
		chest.newOffset = new Vector2(TILE * 0.5f, -TILE * 0.75f);
		chest.animationSprites = Frames(name + "_open", 6);
		chest.animationFPS = 20;
		chest.deniedSprites = Frames(name + "_denied", 4);
		chest.deniedFPS = 20;
		chest.confettiTarget = Animated(Child(go, "confetti", 8f, 8f), "chest_confetti", 6, false, false);
		chest.denyCrossObject = Animated(Child(go, "denyCross", 8f, -8f), "deny_cross", 4, false, false);
		chest.checkpointUnlockedText = Animated(Child(go, "unlockedText", 0f, -300f), "checkpoint_unlocked", 4, false, false);
		GameObject cost = Piece("FruitCostAnim");
		cost.AddComponent<CheckpointFruitCostAnim>().sprites = Frames("fruit_cost", 6, 8f, 8f);
		chest.FruitCostAnimPF = cost;
		return chest;
	}

	/// <summary>chests01: the checkpoint room of the chunk: the fruit chest (20 fruit) and, right of it, the ad chest,
	/// either of which unlocks the checkpoint, with their lights, signs and price; the flags; and the door at its left
	/// that opens as the player comes near and closes once the player has left the room after the unlock.</summary>
	static GameObject ChestRoomPrefab()
	{
		GameObject go = new GameObject("chests01");
		go.transform.SetParent(Prefabs.transform, false);
		TwoChests room = go.AddComponent<TwoChests>();
		room.fruitChest = MakeChest(go, "FruitChest", 0f, false);
		room.adChest = MakeChest(go, "AdChest", TILE, true);
		room.fruitLight = SpriteChild(go, "fruitLight", 8f, 24f);
		Animated(room.fruitLight.gameObject, "fruit_light", 2, true);
		room.adLight = SpriteChild(go, "adLight", 24f, 24f);
		Animated(room.adLight.gameObject, "ad_light", 2, true);
		room.fruitRoofTiles = new SpriteRenderer[] { SpriteChild(go, "fruitRoof", 8f, 40f) };
		room.adRoofTiles = new SpriteRenderer[] { SpriteChild(go, "adRoof", 24f, 40f) };
		room.fruitChestSign = SpriteChild(go, "fruitSign", 8f, 32f);
		room.fruitChestFruit = SpriteChild(go, "fruitSignFruit", 4f, 32f);
		room.adChestSign = SpriteChild(go, "adSign", 24f, 32f);
		room.adChestNoAdsSign = SpriteChild(go, "noAdsSign", 24f, 32f, false);
		room.unlitRoofTile = Engine.BlankSprite("roof_unlit", 16f, 16f);
		room.litRoofTile = Engine.BlankSprite("roof_lit", 16f, 16f);
		room.unlitNeon = Engine.BlankSprite("neon_unlit", 16f, 16f);
		room.litNeon = Engine.BlankSprite("neon_lit", 16f, 16f);
		room.unlitChest = Engine.BlankSprite("chest_unlit", 16f, 16f);
		room.litChest = Engine.BlankSprite("chest_lit", 16f, 16f);
		room.textDisabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

		GameObject price = Child(go, "fruitPrice", 12f, 32f);
		Number(price);
		price.AddComponent<FruitPrice>();
		room.fruitPriceSign = price;

		GameObject flags = Child(go, "Flags", 16f, 56f);
		FlagController fc = flags.AddComponent<FlagController>();
		fc.flags = new Flag[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject f = Child(flags, "Flag" + i, i * 16f - 8f, 0f);
			f.AddComponent<SpriteRenderer>();
			Flag flag = f.AddComponent<Flag>();
			flag.flagOpenSprites = Frames("flag_open", 4);
			flag.flagOpenFPS = 20;
			flag.flagWaveSprites = Frames("flag_wave", 4);
			flag.flagWaveFPS = 10;
			fc.flags[i] = flag;
		}
		fc.numberAnim = Animated(Child(flags, "numberAnim", 0f, 16f), "checkpoint_number", 4, false, false);
		room.flagController = fc;

		// The door column stands one cell left of the room, from three rows up down to the floor: its tiles
		// (solid scenery) keep the player out until it opens.
		GameObject doorGo = Child(go, "Door", -TILE, TILE * 3f);
		Door door = doorGo.AddComponent<Door>();
		GameObject doorTile = MakePrefab("door_tile", "scenery", "Default");
		AddCellBox(doorTile, false);
		door.doorTile = doorTile;
		door.doorHeight = 4;
		door.chestControllerObject = go;
		door.fruitSign = room.fruitChestSign.gameObject;
		door.adSign = room.adChestSign.gameObject;
		door.fruitCounter = price;
		door.fruitCounterDisabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		room.door = door;
		return go;
	}

	/// <summary>trophy01: the trophy at the top (trigger cell) with the percentage display and its share options.</summary>
	static GameObject TrophyPrefab()
	{
		GameObject go = MakePrefab("trophy01", "Ignore Raycast");   // off the fruit mask's "Default"
		AddCellBox(go, true);
		Trophy trophy = go.AddComponent<Trophy>();
		trophy.animationSprites = Frames("trophy_press", 8);
		trophy.appleCrown = Frames("trophy_crown", 8);
		trophy.animationFPS = 30;
		trophy.appleShare = Engine.BlankSprite("share_apple", 16f, 16f);
		trophy.googleShare = Engine.BlankSprite("share_google", 16f, 16f);
		trophy.fruitBeam = Engine.BlankSprite("fruit_beam", 16f, 64f);
		trophy.beamingRenderer = SpriteChild(go, "beam", 8f, 32f, false);
		trophy.characterRenderer = SpriteChild(go, "character", 8f, 16f, false);
		trophy.shineFace = Child(go, "shineFace", 8f, 8f);
		Animated(trophy.shineFace, "shine_face", 6, false, false);

		GameObject percent = new GameObject("FruitPercent");
		percent.transform.SetParent(Prefabs.transform, false);
		Number(Child(percent, "Numbers", 0f, 0f));
		GameObject share = Child(percent, "ShareOptions", 0f, -24f);
		share.AddComponent<ShareTag>();
		SpriteChild(share, "ShareButton", 0f, 0f, false);
		trophy.fruitPercent = percent;
		return go;
	}

	// ------------------------------------------------------------------ scene objects
	static partial void PlayObjects(Level level)
	{
		new GameObject("ParticlesContainer");
		GameObject effects = new GameObject("Effects");
		effects.AddComponent<Shake>();
		GameObject flash = Child(effects, "ScreenFlash", 0f, 0f);
		flash.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("screen_flash", 240f, 400f);
		flash.AddComponent<ScreenFlash>();
		GameObject confetti = Child(effects, "Confetti", 0f, 0f);
		ConfettiManager cm = confetti.AddComponent<ConfettiManager>();
		cm.container = Child(confetti, "Container", 0f, 0f);
		GameObject piece = Piece("confetti");
		Animated(piece, "confetti", 4, true);
		cm.confettiPrefabs = new GameObject[] { piece };
		GameObject fireworks = Child(effects, "Fireworks", 0f, 0f);
		NewyearFireworks nf = fireworks.AddComponent<NewyearFireworks>();
		GameObject firework = Piece("firework");
		Animated(firework, "firework", 6, false).destroyAtEnd = true;
		nf.fireworkPrefabs = new GameObject[] { firework };
		Child(effects, "ReviewRequest", 0f, 0f).AddComponent<ReviewRequestManager>();

		Player player = BuildPlayer(level);
		PlayerObject = player;
		level.player = player;

		GameCamera gameCamera = LevelCamera.gameObject.AddComponent<GameCamera>();
		gameCamera.player = player;
		GameObject shareCam = Child(LevelCamera.gameObject, "ShareCamera", 0f, 0f);
		shareCam.AddComponent<Camera>().orthographic = true;
		ShareScreen shareScreen = shareCam.AddComponent<ShareScreen>();
		shareScreen.compositionOverlay = Child(shareCam, "Overlay", 0f, 0f);
		shareScreen.compositionOverlay.SetActive(false);
		shareScreen.preview = new RenderTexture(270, 480, 0);
		shareScreen.final = new RenderTexture(1080, 1920, 0);
		shareScreen.targetRatio = new Vector2(9f, 16f);

		BuildIngameUI(level, player);
		new GameObject("PlayLog").AddComponent<PlayLog>().player = player;

		// The first-play hint, off screen at the left until Tutorial slides it in, above the start.
		GameObject hint = new GameObject("Tutorial");
		hint.transform.position = new Vector3(-280f, level.playerStartOffset.y + 120f, 0f);
		hint.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("tutorial_tap_to_jump", 128f, 48f);
		hint.AddComponent<Tutorial>();
	}

	static Particles MakeParticles(GameObject parent, string name, int capacity = 12)
	{
		GameObject go = Child(parent, name, 0f, 0f);
		Particles p = go.AddComponent<Particles>();
		p.particleList = new GameObject[] { Piece(name + "_particle") };
		p.capacity = capacity;
		return p;
	}

	static BoxCollider2D Box(GameObject go, float w, float h, bool trigger)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>The player as the scene holds it, built inactive and woken once every field is set.</summary>
	static Player BuildPlayer(Level level)
	{
		GameObject go = new GameObject("Player");
		go.SetActive(false);
		go.tag = "Player";
		go.layer = LayerMask.NameToLayer("player");
		go.transform.position = level.playerStartOffset;
		Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
		rb.gravityScale = 100f;
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		BoxCollider2D body = Box(go, BODY_W, BODY_TOP - BODY_BOTTOM, false);
		body.offset = new Vector2(0f, (BODY_TOP + BODY_BOTTOM) * 0.5f);
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		sr.sprite = Engine.BlankSprite("player", 16f, 16f);
		PlayerEffects playerEffects = go.AddComponent<PlayerEffects>();

		// feet (Heels: clouds, flippers, conveyors), the deadly-contact box and the squash test at the centre
		List<Collider2D> colliders = new List<Collider2D> { body };
		foreach (Side side in new[] { Side.LEFT, Side.RIGHT })
		{
			GameObject heel = Child(go, side == Side.LEFT ? "HeelLeft" : "HeelRight", (side == Side.LEFT ? -0.5f : 0.5f) * HEEL_W, -8f + HEEL_H * 0.5f);
			heel.tag = "Player";
			heel.layer = LayerMask.NameToLayer("heels");
			colliders.Add(Box(heel, HEEL_W, HEEL_H, false));
			heel.AddComponent<Heels>().side = side;
		}
		GameObject deathGo = Child(go, "DeathCollider", 0f, 0f);
		deathGo.tag = "Player";
		deathGo.layer = LayerMask.NameToLayer("death");
		BoxCollider2D death = Box(deathGo, 12f, 14f, true);
		colliders.Add(death);
		GameObject squasher = Child(go, "Squasher", 0f, 0f);
		squasher.tag = "Player";
		squasher.layer = LayerMask.NameToLayer("player");
		colliders.Add(Box(squasher, 6f, 6f, false));
		squasher.AddComponent<SquasherTest>();

		GameObject fx = Child(go, "Effects", 0f, 0f);
		Player p = go.AddComponent<Player>();
		p.level = level;
		p.deathCollider = death;
		p.collidersToDisable = colliders.ToArray();
		p.collidingLeftRightMask = LayerMask.GetMask("scenery");
		p.fruitMask = LayerMask.GetMask("Default");   // only fruit lies there: the magnets take every hit for a Fruit or FruitOnPath
		p.invincibleCheckRadius = 24f;
		p.invincibleCheckLayer = LayerMask.GetMask("enemy", "deadly");
		p.playerRenderer = sr;
		p.playerEffects = playerEffects;
		p.selfieRenderer = SpriteChild(go, "Selfie", 0f, 16f, false);
		p.jumpSprites = new Sprite[1];
		p.fallSprites = new Sprite[1];
		p.smallYolkJumpSprites = new Sprite[1];
		p.smallYolkFallSprites = new Sprite[1];

		p.dust = MakeParticles(fx, "dust", 24);
		p.jumpEffect = MakeParticles(fx, "jumpEffect");
		p.doubleJumpEffect = MakeParticles(fx, "doubleJumpEffect");
		p.deathEffect = MakeParticles(fx, "deathEffect");
		p.mudSplashEffect = MakeParticles(fx, "mudSplash");
		p.toxicCloudEffect = MakeParticles(fx, "toxicCloud");
		p.ironSkid = MakeParticles(fx, "ironSkid");
		ConstantParticles footDust = Child(go, "FootDust", 0f, -8f).AddComponent<ConstantParticles>();
		footDust.particles = p.dust;
		footDust.xRange = new Vector2(-2f, 2f);
		footDust.yRange = new Vector2(-1f, 1f);
		footDust.xVelRange = new Vector2(-10f, 10f);
		footDust.yVelRange = new Vector2(0f, 10f);
		footDust.delay = 8;
		footDust.delayMin = 4;
		p.periodicFootDust = footDust;

		p.sparkleContainer = Child(fx, "Sparkles", 0f, 0f);
		p.fruitEffect = Piece("fruit_effect");
		GameObject pop = Piece("BubblePop");
		Animated(pop, "bubble_pop", 3, false).destroyAtEnd = true;
		p.BubblePopEffectPrefab = pop;
		p.BubblePopEffectOffset = new Vector3(8f, -8f, 0f);
		GameObject skid = Piece("IceSkid");
		skid.AddComponent<BasicAnim>().sprites = Frames("ice_skid", 4);
		p.skidAnimPF = skid;
		GameObject melt = Piece("SnowMeltAnim");
		melt.AddComponent<BasicAnim>().sprites = Frames("snow_melt", 4);
		p.SnowMeltAnimPF = melt;

		// the special characters' parts, shown only for those characters
		p.superYolkGO = Child(go, "SuperYolk", 0f, 0f);
		p.robotYolkGO = Child(go, "RobotYolk", 0f, 0f);
		p.muscleYolkGO = Child(go, "MuscleYolk", 0f, 0f);
		p.muscleYolkCanvas = Child(go, "MuscleYolkCanvas", 0f, 16f);
		p.fruitCountdownParent = Child(p.muscleYolkCanvas, "FruitCountdown", 0f, 0f);
		foreach (GameObject part in new[] { p.superYolkGO, p.robotYolkGO, p.muscleYolkGO, p.muscleYolkCanvas }) part.SetActive(false);

		go.SetActive(true);
		return p;
	}

	/// <summary>The in-game counters, children of the camera: fruit (its icon is the FruitCount target), height and the best line.</summary>
	static void BuildIngameUI(Level level, Player player)
	{
		GameObject go = Child(LevelCamera.gameObject, "IngameUI", 0f, 0f);
		go.SetActive(false);
		go.transform.localPosition = new Vector3(0f, 0f, 10f);
		IngameUI ui = go.AddComponent<IngameUI>();
		ui.level = level;
		ui.score = Number(Child(go, "Score", 0f, 0f));
		ui.score.centered = true;
		ui.fruit_count = Number(Child(go, "FruitNumber", 96f, 0f));
		GameObject icon = Child(go, "FruitIcon", 72f, 180f);
		icon.tag = "FruitCount";
		ui.fruitIcon = Animated(icon, "fruit_icon", 2, false);
		ui.fruitUpdateAnims = new IngameUI.FruitUpdateAnims[FruitNames.Length];
		for (int i = 0; i < FruitNames.Length; i++)
		{
			IngameUI.FruitUpdateAnims a = new IngameUI.FruitUpdateAnims();
			a.name = FruitNames[i];
			a.fruitAnim = Frames(FruitNames[i] + "_update", 4);
			ui.fruitUpdateAnims[i] = a;
		}
		ui.bestLine = new GameObject("BestLine");
		ui.bestLine.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("best_line", 224f, 2f);
		GameObject selfie = Child(go, "SelfieButton", -80f, 180f);
		selfie.tag = "SelfieButton";
		selfie.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("selfie_button", 24f, 24f);
		go.SetActive(true);
	}
}

/// <summary>
/// The host's trace of a run in the level (the game logs none of this itself): a line for each jump,
/// landing, change of the fruit count, death, respawn, unlocked checkpoint, change of the day's saved
/// result and the trophy, with the player's position and chunk.
/// </summary>
public class PlayLog : MonoBehaviour
{
	public Player player;
	bool grounded = true;
	int fruit;
	int dayValue = int.MinValue;

	void OnEnable()
	{
		Player.onJumpEvent += Jumped;
		Player.onDeathEvent += Died;
		Player.onRespawnEvent += Respawned;
		Level.onSaveCheckpointIndexEvent += CheckpointSaved;
		Trophy.onReachTopTrophyEvent += ReachedTop;
	}

	void OnDisable()
	{
		Player.onJumpEvent -= Jumped;
		Player.onDeathEvent -= Died;
		Player.onRespawnEvent -= Respawned;
		Level.onSaveCheckpointIndexEvent -= CheckpointSaved;
		Trophy.onReachTopTrophyEvent -= ReachedTop;
	}

	void Update()
	{
		if (player == null) return;
		if (player.FruitCount != fruit)
		{
			fruit = player.FruitCount;
			Print("fruit " + fruit + " (picked up " + player.fruitsPickedUp + " of " + player.fruitsTotalCount + ")");
		}
		bool now = player.bottomColliding;
		if (now && !grounded && !player.dying && !player.respawning) Print("landed");
		grounded = now;
		string day = Globals.lastPlayedDay.ToString("yyMMdd");
		int value = PlayerPrefs.GetInt(day, -1);
		if (value != dayValue)
		{
			if (dayValue != int.MinValue) Print("day " + day + " saved as " + value + " (1 bronze, 2 silver, 3 gold, 4 fruit)");
			dayValue = value;
		}
	}

	void Jumped() { Print("jump (" + player.JumpAllowance + " left)"); }
	void Died() { Print("death"); }
	void Respawned() { Print("respawn"); }
	void CheckpointSaved(int index) { Print("checkpoint " + index + " unlocked (saved as " + Globals.lastPlayedDay.ToString("yyMMdd") + "c)"); }
	void ReachedTop(Trophy.Final final) { Print("trophy reached: " + Trophy.GetFinalStr(final)); }

	void Print(string what)
	{
		Vector3 p = player.transform.position;
		int chunk = Level.instance != null ? Level.instance.ChunkIndexAtY(p.y) : -1;
		string name = chunk >= 0 ? Level.instance.chunks[chunk].name : "-";
		Console.WriteLine(string.Format("[play] {0:0.00}s {1} at ({2:0},{3:0}) chunk {4} {5}", Time.timeSinceLevelLoad, what, p.x, p.y, chunk, name));
	}
}
