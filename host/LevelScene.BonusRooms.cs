// The Level scene's bonus rooms: BonusRoomAssets with the fruit-machine room and the VIP room (prefabs
// built in code with blank sprites), the entrance that closes the tower wall where a room's door opens,
// the power-up slot on the camera, and the power-up prefabs the player hands out.
using System.Collections.Generic;
using StandIn;
using UnityEngine;

/// <summary>
/// Layout, in a checkpoint chunk's own units (its origin is the bottom left of its floor row): a room is
/// the screen left of the tower (x -224 to 0; GameCamera moves there when the player's x is below 0),
/// floor at y 0..16, door in the tower's left wall at rows 7..10 (x -16..16, y 16..80; the chunk data
/// leaves that gap, and the chunk prefab's BonusEntranceHide tiles fill it where no room opens). The
/// fruit machine is centred at x -112: treadmill on the floor, button 60 above it (a jump reaches it),
/// reels above. The VIP present hangs at the same place.
/// </summary>
public static partial class LevelScene
{
    /// <summary>
    /// Hands the whole bonus-room setup to BonusRooms.Build, so every helper it uses stays inside
    /// the nested class.
    /// </summary>
    static partial void BonusRoomObjects(Level level)
    {
        BonusRooms.Build(level);
    }

    /// <summary>
    /// Its public prefab fields hold whatever the latest Build made, so they are only meaningful
    /// after Build has run, and each later Build replaces them.
    /// </summary>
    public static class BonusRooms
    {
        /// <summary>
        /// The room's width: every shell block starts at x = -ROOM_W, so the room runs from -224 to
        /// the tower face at 0.
        /// </summary>
        const float ROOM_W = 224f;
        const float BUTTON_Y = 76f;   // bottom of the machine's button, room units (floor top is 16)
        public static GameObject FruitMachineRoomPrefab, VIPRoomPrefab, FruitMachinePrefab;
        /// <summary>The rooms' triggers: off the layers the player's queries look at (the fruit magnet's "Default").</summary>
        static readonly int TRIGGERS = LayerMask.NameToLayer("Ignore Raycast");

        /// <summary>
        /// Order matters here. Machine must run before FruitMachineRoom, because the room copies
        /// FruitMachinePrefab into its FruitMachinePF. Run the other way, the room would get null
        /// or the previous build's machine.
        /// </summary>
        internal static void Build(Level level)
        {
            // One door-tile prefab, shared by both rooms' doors through RoomShell.
            GameObject doorTile = MakePrefab("bonusdoor01", "scenery", "Default");
            AddCellBox(doorTile, false);
            // One power-up prize prefab serves twice: as the fruit machine's PowerUpPrizeAnimPF
            // and as the VIP present's powerUpPrefab.
            GameObject powerUpPrize = PowerUpPrizePrefab();

            FruitMachinePrefab = Machine(powerUpPrize);
            FruitMachineRoomPrefab = FruitMachineRoom(doorTile);
            VIPRoomPrefab = VIPRoom(doorTile, powerUpPrize);
            // The fruit-machine room lifts itself 16 at Start; both rooms then stand on the chunk's floor row.
            level.bonusRoomAssets.bonusRooms.Add(RoomData(Level.BONUS_ROOM.FRUIT_MACHINE_ROOM, FruitMachineRoomPrefab, new Vector3(0f, -16f, 0f)));
            // The VIP room keeps its prefab position as built, with no lift of its own.
            level.bonusRoomAssets.bonusRooms.Add(RoomData(Level.BONUS_ROOM.VIP_ROOM, VIPRoomPrefab, Vector3.zero));

            // The wall where a door opens, in every chunk made from the prefab (TileMap looks for them when it starts)
            for (int i = 0; i < 4; i++)
            {
                // The top-left pivot makes each tile hang below its position. Starting at y 80 and
                // stepping down by TILE, the four tiles stack down the door's height.
                GameObject entrance = Piece("bonusEntrance", level.chunkPrefab.transform, 0f, 80f - i * TILE, true);
                // Uses the same layer and tag as Block's scenery, so a closed entrance stops the
                // player like the tower wall.
                entrance.layer = LayerMask.NameToLayer("scenery");
                entrance.tag = "Default";
                AddCellBox(entrance, false);
                entrance.AddComponent<BonusEntranceHide>();
            }

            // The slot hangs from LevelCamera, or from Camera.main when there is none, so a camera
            // must exist by now.
            BuildEmptySlot();
            // This does nothing unless a Player is already in the scene (see the early return
            // inside).
            BuildPowerUpPrefabs();
            // Guards against a second ConfettiManager when the level already holds one.
            if (Object.FindObjectOfType<ConfettiManager>() == null) BuildConfetti();
        }

        /// <summary>
        /// A plain record holding the room kind, its prefab and its spawn offset, ready for
        /// BonusRoomAssets.
        /// </summary>
        static BonusRoomData RoomData(Level.BONUS_ROOM type, GameObject prefab, Vector3 pos)
        {
            BonusRoomData data = new BonusRoomData();
            data.type = type;
            data.prefab = prefab;
            data.initialPos = pos;
            return data;
        }

        // ------------------------------------------------------------------ parts
        /// <summary>A child object with a blank sprite at a local position (pivot centred, or top left as tiles have it).</summary>
        static GameObject Piece(string name, Transform parent, float x, float y, bool tilePivot = false)
        {
            // Every piece gets its own fresh 16x16 texture named after it. At one pixel per unit,
            // the sprite is 16 by 16 world units.
            GameObject go = new GameObject(name);
            // Passing false keeps the coordinates local, so the next line places the piece
            // relative to its parent.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            Texture2D tex = new Texture2D(16, 16);
            tex.name = name;
            go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0f, 0f, 16f, 16f), tilePivot ? new Vector2(0f, 1f) : new Vector2(0.5f, 0.5f), 1f);
            return go;
        }

        /// <summary>
        /// Turns corner coordinates into Unity's size-and-centre form. For example, (-16, 0, 16, 6)
        /// gives a size of (32, 6) and an offset of (0, 3).
        /// </summary>
        static BoxCollider2D Box(GameObject go, float x0, float y0, float x1, float y1, bool trigger)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(x1 - x0, y1 - y0);
            box.offset = new Vector2((x0 + x1) * 0.5f, (y0 + y1) * 0.5f);
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>A solid block of scenery over the given area (room units).</summary>
        static void Block(Transform room, string name, float x0, float y0, float x1, float y1)
        {
            // The piece sits at the room's origin, so the box corners passed to Box are already in
            // room units.
            GameObject go = Piece(name, room, 0f, 0f);
            go.layer = LayerMask.NameToLayer("scenery");
            go.tag = "Default";   // what the player counts as a wall
            Box(go, x0, y0, x1, y1, false);
        }

        /// <summary>
        /// Names the frames name_0 up to name_(count-1). A count of 0 gives an empty array.
        /// </summary>
        static Sprite[] Frames(string name, int count)
        {
            Sprite[] frames = new Sprite[count];
            for (int i = 0; i < count; i++) frames[i] = Engine.BlankSprite(name + "_" + i, 16f, 16f);
            return frames;
        }

        /// <summary>Floor, outer wall, ceiling and the wall over the door; the door (with its tiles) in a holder.</summary>
        static T RoomShell<T>(GameObject room, GameObject doorTile) where T : BonusRoomDoor
        {
            Transform t = room.transform;
            // Floor: x -224..0, y 0..16. The outer wall then fills x -224..-208 from the floor top
            // up to 176, and the ceiling spans y 160..176.
            Block(t, "floor", -ROOM_W, 0f, 0f, 16f);
            Block(t, "wall", -ROOM_W, 16f, -ROOM_W + 16f, 176f);
            Block(t, "ceiling", -ROOM_W, 160f, 0f, 176f);
            // This block covers x -16..0 from y 80 to the ceiling, which leaves the gap y 16..80
            // open at the tower side. That gap is the doorway.
            Block(t, "overDoor", -16f, 80f, 0f, 160f);
            GameObject holder = new GameObject("Doors");
            holder.transform.SetParent(t, false);
            GameObject door = new GameObject("door");
            door.transform.SetParent(holder.transform, false);
            // The door sits at y 80, the top edge of the doorway gap.
            door.transform.localPosition = new Vector3(0f, 80f, 0f);
            // Returning the typed component lets the caller fill fields that only one door type
            // has, as VIPRoom does with VIPPresent.
            T d = door.AddComponent<T>();
            d.doorTile = doorTile;
            return d;
        }

        // ------------------------------------------------------------------ fruit machine
        static GameObject FruitMachineRoom(GameObject doorTile)
        {
            GameObject room = MakePrefab("FruitMachineBonusRoom");
            FruitMachineBonusRoom br = room.AddComponent<FruitMachineBonusRoom>();
            br.FruitMachinePF = FruitMachinePrefab;
            // entering it (moving left) is walking into the room
            Box(room, -ROOM_W + 16f, 16f, -20f, 80f, true);
            // The layer goes on the room root because the trigger box sits on the root itself.
            room.layer = TRIGGERS;
            RoomShell<FruitMachineDoor>(room, doorTile);
            return room;
        }

        /// <summary>The machine, placed by its room at (-112, -24): its floor line is at local y 40.</summary>
        static GameObject Machine(GameObject powerUpPrize)
        {
            GameObject go = MakePrefab("FruitMachine");
            FruitMachine fm = go.AddComponent<FruitMachine>();
            Transform t = go.transform;

            // A single wheel-item prefab; all three wheels get it as WheelItemPF.
            GameObject wheelItem = MakePrefab("FruitMachineWheelItem");
            FruitMachineWheelItem item = wheelItem.AddComponent<FruitMachineWheelItem>();
            item.duplicate = Piece("duplicate", wheelItem.transform, 0f, 0f);
            item.appleSprites = Frames("reel_apple", 2);
            item.orangeSprites = Frames("reel_orange", 2);
            item.cherrySprites = Frames("reel_cherry", 2);
            item.bananaSprites = Frames("reel_banana", 2);
            item.kiwiSprites = Frames("reel_kiwi", 2);
            item.strawberrySprites = Frames("reel_strawberry", 2);
            item.invincibleSprites = Frames("reel_invincible", 2);
            item.magnetSprites = Frames("reel_magnet", 2);
            item.helperEnemySprites = Frames("reel_helper_enemies", 2);
            item.helperSpikesSprites = Frames("reel_helper_spikes", 2);
            item.shieldSprites = Frames("reel_shield", 2);
            item.superShieldSprites = Frames("reel_supershield", 2);
            item.ironSuitSprites = Frames("reel_ironsuit", 2);

            fm.wheels = new GameObject[3];
            // Three reels spaced 30 apart, at x -30, 0 and 30, all at local y 120.
            for (int i = 0; i < 3; i++)
            {
                GameObject wheel = Piece("wheel_" + i, t, -30f + 30f * i, 120f);
                FruitMachineWheel w = wheel.AddComponent<FruitMachineWheel>();
                w.WheelItemPF = wheelItem;
                w.overlayShaderSprites = Frames("reel_overlay", 2);
                w.shadedOverlay = Piece("overlay", wheel.transform, 0f, 0f);
                fm.wheels[i] = wheel;
            }

            fm.arm = Piece("arm", t, 50f, 110f);
            // The lever's animation waits for its owner to start it (see Anim).
            Anim(fm.arm, "arm", 4);
            fm.costSign = Piece("costSign", t, 0f, 160f);
            // The shine is a child of the cost sign, so it moves with the sign.
            Anim(Piece("shine", fm.costSign.transform, 0f, 0f), "cost_shine", 4);
            fm.fruitCostIcon = Piece("fruitCostIcon", t, 12f, 160f);
            fm.fruitTweenAnim = Piece("fruitTweenAnim", t, 0f, 160f);

            // The treadmill sits on the machine's floor line (local y 40).
            GameObject treadmill = Piece("treadmill", t, 0f, 40f);
            FruitMachineTreadmill tm = treadmill.AddComponent<FruitMachineTreadmill>();
            // thin, on the floor: a jump leaves it, the landing enters it again
            Box(treadmill, -16f, 0f, 16f, 6f, true);
            treadmill.layer = TRIGGERS;
            tm.leftSprites = Frames("treadmill_left", 4);
            tm.midSprites = Frames("treadmill_mid", 4);
            tm.rightSprites = Frames("treadmill_right", 4);
            // Four centred 16-wide tiles at x -24, -8, 8 and 24 cover x -32..32. They sit 8 lower,
            // so each spans y -16..0 under the treadmill's origin. The trigger box (-16..16) is
            // narrower than these tiles.
            tm.leftTileRenderer = Piece("left", treadmill.transform, -24f, -8f).GetComponent<SpriteRenderer>();
            tm.midLeftTileRenderer = Piece("midLeft", treadmill.transform, -8f, -8f).GetComponent<SpriteRenderer>();
            tm.midRightTileRenderer = Piece("midRight", treadmill.transform, 8f, -8f).GetComponent<SpriteRenderer>();
            tm.rightTileRenderer = Piece("right", treadmill.transform, 24f, -8f).GetComponent<SpriteRenderer>();
            fm.treadmill = treadmill;

            GameObject display = Piece("resultDisplay", t, 0f, 180f);
            FruitMachineResultDisplay rd = display.AddComponent<FruitMachineResultDisplay>();
            rd.welcomeSprites = Frames("display_welcome", 2);
            // The win animations have 44 frames, the lose animation 32, and the no-fruit screen a
            // single frame.
            rd.winFruitSprites = Frames("display_win_fruit", 44);
            rd.winPowerUpSprites = Frames("display_win_powerup", 44);
            rd.loseSprites = Frames("display_lose", 32);
            rd.spinSprites = Frames("display_spin", 4);
            rd.noFruitSprites = Frames("display_no_fruit", 1);
            fm.resultDisplay = display;

            GameObject bonus = Piece("fruityBonus", t, 0f, 200f);
            FruityBonusDisplay fb = bonus.AddComponent<FruityBonusDisplay>();
            fb.spritesSeq = Frames("fruity_bonus", 4);
            fb.spritesFlash = Frames("fruity_bonus_flash", 2);
            fm.fruityBonus = bonus;

            // The button's origin is at local y 100 (BUTTON_Y + 24). Its solid, non-trigger box
            // runs from there 12 units up and is 32 wide.
            GameObject button = Piece("button", t, 0f, BUTTON_Y + 24f);
            button.layer = LayerMask.NameToLayer("scenery");
            FruitMachineButton fb2 = button.AddComponent<FruitMachineButton>();
            fb2._b2d = Box(button, -16f, 0f, 16f, 12f, false);
            // Gets the machine object itself, not the room prefab.
            fb2.fruitMachineRoom = go;
            fb2.buttonDisplay = Piece("buttonDisplay", button.transform, 0f, 6f);
            fb2.sprites = Frames("button", 4);

            // Fruit prizes get their own prefab. Power-up prizes reuse the shared prefab passed
            // in.
            GameObject fruitPrize = MakePrefab("FruitPrize");
            FruitMachineFruitPrize fp = fruitPrize.AddComponent<FruitMachineFruitPrize>();
            fp.appleSprites = Frames("prize_apple", 4);
            fp.cherrySprites = Frames("prize_cherry", 4);
            fp.bananaSprites = Frames("prize_banana", 4);
            fp.kiwiSprites = Frames("prize_kiwi", 4);
            fp.orangeSprites = Frames("prize_orange", 4);
            fp.strawberrySprites = Frames("prize_strawberry", 4);
            fm.FruitPrizeAnimPF = fruitPrize;
            fm.PowerUpPrizeAnimPF = powerUpPrize;
            return go;
        }

        /// <summary>A one-shot animation started by its owner, kept when it ends.</summary>
        static void Anim(GameObject go, string name, int frames)
        {
            // With manualStart set, the animation waits for a start call. oneShot with
            // destroyAtEnd off leaves it on its last frame.
            BasicAnim a = go.AddComponent<BasicAnim>();
            a.sprites = Frames(name, frames);
            a.manualStart = true;
            a.oneShot = true;
            a.destroyAtEnd = false;
            a.ignoreDeath = true;
        }

        static GameObject PowerUpPrizePrefab()
        {
            // Seven power-up kinds, matching the power-up entries on the reels and in the slot.
            GameObject go = MakePrefab("PowerUpPrize");
            FruitMachinePowerUpPrize p = go.AddComponent<FruitMachinePowerUpPrize>();
            p.invincibleSprites = Frames("prize_invincible", 4);
            p.shieldSprites = Frames("prize_shield", 4);
            p.superShieldSprites = Frames("prize_supershield", 4);
            p.magnetSprites = Frames("prize_magnet", 4);
            p.ironSuitSprites = Frames("prize_ironsuit", 4);
            p.helperEnemySprites = Frames("prize_helper_enemies", 4);
            p.helperSpikesSprites = Frames("prize_helper_spikes", 4);
            return go;
        }

        // ------------------------------------------------------------------ VIP room
        static GameObject VIPRoom(GameObject doorTile, GameObject powerUpPrize)
        {
            GameObject room = MakePrefab("VIPBonusRoom");
            VIPBonusRoom vr = room.AddComponent<VIPBonusRoom>();

            // the present hangs from the ceiling over the middle of the room; a jump bumps it
            GameObject go = Piece("VIPPresent", room.transform, -112f, BUTTON_Y + 12f);
            VIPPresent p = go.AddComponent<VIPPresent>();
            p.hitboxCollider = Box(go, -12f, -12f, 12f, 12f, true);
            go.layer = TRIGGERS;
            go.AddComponent<Animator>();
            p.imageTransform = Piece("image", go.transform, 0f, 0f).transform;
            p.labelPart = Piece("label", go.transform, 6f, -6f);
            p.ropePart = Piece("rope", go.transform, 0f, 40f);
            p.powerUpPrefab = powerUpPrize;
            // The prize starts at the present's origin. It passes a mid point set in room units at
            // (-112, 150), close under the ceiling.
            p.powerUpInitialPoint = new GameObject("powerUpStart").transform;
            p.powerUpInitialPoint.SetParent(go.transform, false);
            p.powerUpMidPoint = new GameObject("powerUpMid").transform;
            p.powerUpMidPoint.SetParent(room.transform, false);
            p.powerUpMidPoint.localPosition = new Vector3(-112f, 150f, 0f);
            // Prize timings in seconds: 0.2 pre-delay, scale up over 0.2 to 1.5x, hold 0.3, scale
            // down over 0.4. Then it moves 0.5 to the mid point, waits 0.3, and takes 0.6 for the
            // final leg.
            p.powerUpPreDelay = 0.2f;
            p.powerUpScaleUp = new Vector2(1.5f, 1.5f);
            p.powerUpScaleUpTime = 0.2f;
            p.powerUpScaleWaitTime = 0.3f;
            p.powerUpScaleDownTime = 0.4f;
            p.powerUpScaleUpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            p.powerUpScaleDownCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            p.powerUpMidTime = 0.5f;
            p.powerUpMidWaitTime = 0.3f;
            p.powerUpFinalTime = 0.6f;
            // A hit pushes the present 8 units and its rope 4, each over 0.4 s along a linear
            // curve.
            p.punchMove = new Vector2(0f, 8f);
            p.punchDuration = 0.4f;
            p.punchCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            p.ropePunchMove = new Vector3(0f, 4f, 0f);
            p.ropePunchDuration = 0.4f;
            p.ropePunchCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            p.explosionParent = new GameObject("explosion");
            p.explosionParent.transform.SetParent(go.transform, false);
            p.explosionParts = new PresentExplosionPart[4];
            // Four fragments. Parts 0 and 1 are pushed left (-200) and parts 2 and 3 right (+200),
            // all with 400 upward, under gravityScale 100.
            for (int i = 0; i < 4; i++)
            {
                GameObject part = Piece("part" + i, p.explosionParent.transform, 0f, 0f);
                // Fragments stay hidden until the explosion, just as their parent is left inactive
                // below.
                part.GetComponent<SpriteRenderer>().enabled = false;
                part.AddComponent<Rigidbody2D>().gravityScale = 100f;
                PresentExplosionPart ep = part.AddComponent<PresentExplosionPart>();
                ep.explosionForce = new Vector2(i < 2 ? -200f : 200f, 400f);
                p.explosionParts[i] = ep;
            }
            p.explosionParent.SetActive(false);
            vr.VIPPresent = p;

            // The same present goes to the room and to its door, so both refer to one object.
            RoomShell<VIPRoomDoor>(room, doorTile).VIPPresent = p;
            return room;
        }

        // ------------------------------------------------------------------ the slot
        /// <summary>
        /// The power-up slot, on the camera near the top left of the screen (above the part of the screen
        /// where a tap jumps): screen pixels (156, 1560). A tap there hands the power-up over.
        /// </summary>
        public static EmptySlot Slot;
        /// <summary>
        /// Given in screen pixels, and converted to camera-local units in BuildEmptySlot.
        /// </summary>
        public static readonly Vector2 SlotScreenPoint = new Vector2(156f, 1560f);

        static void BuildEmptySlot()
        {
            Camera cam = LevelCamera != null ? LevelCamera : Camera.main;
            // An orthographic camera shows 2 * orthographicSize units over the screen height.
            // Example: size 189.6 on a 1920-pixel screen gives 379.2 / 1920 ≈ 0.1975 units per
            // pixel.
            float unitsPerPixel = cam.orthographicSize * 2f / Screen.height;
            // Measured from the screen centre. With the numbers above, x = (156 - 540) * 0.1975 ≈
            // -75.8 and y = (1560 - 960) * 0.1975 + 3 ≈ 121.5. z is 10, in front of the camera.
            Vector3 local = new Vector3((SlotScreenPoint.x - Screen.width * 0.5f) * unitsPerPixel, (SlotScreenPoint.y - Screen.height * 0.5f) * unitsPerPixel + 3f, 10f);
            GameObject go = Piece("EmptySlot", cam.transform, local.x, local.y);
            // Piece set z to 0, so this line puts back the z of 10 from local.
            go.transform.localPosition = local;
            go.layer = LayerMask.NameToLayer("UI");
            // The slot's own sprite is hidden, leaving the corner pieces and power-up frames to be
            // seen.
            go.GetComponent<SpriteRenderer>().enabled = false;
            // A 28x28 trigger on the UI layer, centred on the slot.
            Box(go, -14f, -14f, 14f, 14f, true);
            EmptySlot slot = go.AddComponent<EmptySlot>();
            slot.cornerSprite = Engine.BlankSprite("slot_corner", 8f, 8f);
            slot.curveSprite = Engine.BlankSprite("slot_curve", 8f, 8f);
            slot.cornerContainer = new GameObject("corners");
            slot.cornerContainer.transform.SetParent(go.transform, false);
            slot.cornerTL = Piece("cornerTL", slot.cornerContainer.transform, -10f, 10f);
            slot.cornerTR = Piece("cornerTR", slot.cornerContainer.transform, 10f, 10f);
            slot.cornerBL = Piece("cornerBL", slot.cornerContainer.transform, -10f, -10f);
            slot.cornerBR = Piece("cornerBR", slot.cornerContainer.transform, 10f, -10f);
            slot.invincibleSprites = Frames("slot_invincible", 4);
            slot.shieldSprites = Frames("slot_shield", 4);
            slot.superShieldSprites = Frames("slot_supershield", 4);
            slot.magnetSprites = Frames("slot_magnet", 4);
            slot.ironSuitSprites = Frames("slot_ironsuit", 4);
            slot.helperEnemySprites = Frames("slot_helper_enemies", 4);
            slot.helperSpikesSprites = Frames("slot_helper_spikes", 4);
            Slot = slot;
        }

        // ------------------------------------------------------------------ power-ups
        /// <summary>What the player instantiates for each power-up, where the player's builder left it unset.</summary>
        static void BuildPowerUpPrefabs()
        {
            // With no Player in the scene, no power-up prefab is made at all.
            Player player = Object.FindObjectOfType<Player>();
            if (player == null) return;

            // Each prefab below is created only where the field is still null, so prefabs already
            // assigned are kept.
            if (player.MagnetAnimPF == null) player.MagnetAnimPF = MakePrefab("MagnetAnim");
            // the invincible rainbow leaves a trail of shadows, drawn from a pool on the player
            if (player.GetComponent<ObjectPool>() == null)
            {
                GameObject shadow = MakePrefab("ShadowTrail");
                ShadowEffectContainer sc = shadow.AddComponent<ShadowEffectContainer>();
                sc.fadeTotalTime = 0.5f;
                sc.fadeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                sc.initialFadeValue = 0.5f;
                ObjectPool pool = player.gameObject.AddComponent<ObjectPool>();
                pool.prefab = shadow;
                // Thirty shadow objects, parented under a separately created object named
                // ShadowTrail.
                pool.size = 30;
                pool.createCustomParent = true;
                pool.customParentName = "ShadowTrail";
            }
            if (player.MagnetParticlePF == null)
            {
                player.MagnetParticlePF = MakePrefab("MagnetParticle");
                player.MagnetParticlePF.AddComponent<MagnetParticle>();
            }

            if (player.ShieldPF == null)
            {
                GameObject shield = MakePrefab("PowerUpShield");
                PowerUpShield s = shield.AddComponent<PowerUpShield>();
                s.overlay = Piece("overlay", shield.transform, 0f, 0f);
                s.overlaySprites = Frames("shield_overlay", 4);
                s.destroySprites = Frames("shield_destroy", 4);
                s.normGlow = Engine.BlankSprite("shield_glow");
                s.redGlow = Engine.BlankSprite("shield_glow_red");
                GameObject ball = MakePrefab("ShieldBall");
                ball.AddComponent<PowerUpShieldBall>();
                s.ShieldBallPF = ball;
                player.ShieldPF = shield;
            }

            if (player.RocketSuitPF == null)
            {
                GameObject suit = MakePrefab("RocketSuit");
                Piece("partLeft", suit.transform, -10f, 0f);
                Piece("partRight", suit.transform, 10f, 0f);
                PowerUpRocketSuit r = suit.AddComponent<PowerUpRocketSuit>();
                r.SuitSprites = Frames("rocket_suit", 4);
                r.SuitMegaBoostPF = MakePrefab("SuitMegaBoost");
                r.SuitBoostPF = MakePrefab("SuitBoost");
                player.RocketSuitPF = suit;
            }

            if (player.PetEnemyPF == null)
            {
                GameObject pet = MakePrefab("PetEnemy");
                PowerUpPet pp = pet.AddComponent<PowerUpPet>();
                pp.BiteSprites = Frames("pet_bite", 4);
                pp.FlySprites = Frames("pet_fly", 4);
                pp.WalkSprites = Frames("pet_walk", 4);
                // The pet looks for enemies on the "enemy" layer and for fruit on "Default".
                pp.detectionMask = LayerMask.GetMask("enemy");
                pp.fruitMask = LayerMask.GetMask("Default");
                pp.dissapearAnimPF = MakePrefab("PetDisappear");
                player.PetEnemyPF = pet;
            }

            if (player.PetEnemyIce == null)
            {
                GameObject ice = MakePrefab("PetIce");
                ice.AddComponent<Animator>();
                PetIce pi = ice.AddComponent<PetIce>();
                pi.spriteTransform = Piece("sprite", ice.transform, 0f, 0f).transform;
                pi.targetDetectMask = LayerMask.GetMask("deadly");
                // Targets on the "deadly" layer are sought within 64 units. The pet stays within
                // 48 of the player, following 24 behind and 24 above.
                pi.targetDetectRadius = 64f;
                pi.maxPlayerRadius = 48f;
                pi.followPlayerOffset = new Vector2(-24f, 24f);
                pi.snowflakePrefab = MakePrefab("Snowflake");
                pi.deathEffect = MakePrefab("PetIceDeath");
                player.PetEnemyIce = ice;
            }
        }

        /// <summary>The confetti of a win (ConfettiManager), unless the level has one already.</summary>
        static void BuildConfetti()
        {
            // Built as a scene object, not under the prefab holder, with its own root "Confetti"
            // as the particle container.
            GameObject go = new GameObject("ConfettiManager");
            ConfettiManager cm = go.AddComponent<ConfettiManager>();
            cm.container = new GameObject("Confetti");
            GameObject piece = MakePrefab("confetti");
            AnimatedElement a = piece.AddComponent<AnimatedElement>();
            // Four confetti frames at 15 frames per second.
            a.animationSprites = new List<Sprite>(Frames("confetti", 4));
            a.animationFPS = 15;
            piece.AddComponent<ConfettiParticle>();
            // The manager's prefab array holds just this one confetti piece.
            cm.confettiPrefabs = new GameObject[] { piece };
        }
    }
}
