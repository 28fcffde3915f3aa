// Builds the Level scene: the objects the scene file held (Level with its chunk lists, theme filters
// and tile prefabs; EnemyInstancer with its enemy and trap lists; the TileMap prefab; the camera).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Prefabs are GameObjects under the inactive "Prefabs" holder (they wake only as clones). Tile
/// names are the ones the chunks in src/Resources/Levels use: tile01 (solid), tile11..tile14 (walls;
/// TileMap picks them at the edges), cloud01, trap04 and trap04_right_edge (spikes), saw01, spring01,
/// block01 (the trap groups spikes, saws, springs, blocks), checkpoint_01, chests01, trophy01,
/// finalchunk01, tv01, cake01, ennemy0 (an enemy cell; the enemy is picked at spawn), and fruit (one
/// of EnemyInstancer.fruitsToSpawn). Later builders replace a placeholder through SetTilePrefab or
/// add prefabs through SetEnemyPrefab (every name of EnemyNames: LevelScene.Enemies.cs) before the
/// level wakes, or add to the scene after Build's steps.
/// </summary>
public static partial class LevelScene
{
    public const float TILE = 16f;

    /// <summary>Enemies the themes draw from (base names; the chunks also use their variants).</summary>
    public static readonly string[] ThemeEnemies = { "cactusmed", "ghostL", "wallplantL", "woolyTrunky", "tonguePlantL", "fruitMimic" };
    /// <summary>The newer enemies, each drawn by one theme in place of the last of its four (one chunk each: e_name_1).</summary>
    static readonly Dictionary<Level.Theme, string> ThemeNewerEnemies = new Dictionary<Level.Theme, string> {
        { Level.Theme.Castle, "homingcannonDown" }, { Level.Theme.Icetemple, "candleSoldier" }, { Level.Theme.City, "ABBlueBot" } };
    public static readonly string[] TrapGroups = { "spikes", "saws", "springs", "blocks" };
    /// <summary>Every enemy prefab name EnemyInstancer knows: the bases and their variants.</summary>
    public static readonly string[] EnemyNames = {
        "cactusmed", "cactussmall", "cactusbig", "ghostL", "ghostR", "wallplantL", "wallplantR", "woolyTrunky", "woolyTrunkySr",
        "tonguePlantL", "tonguePlantR", "fruitMimic", "fruitMimicNoStop", "homingcannonDown", "homingcannonLeft", "homingcannonRight",
        "homingcannonUp", "candleSoldier", "candleSoldierOff", "balloonWithSoldier", "GhostPotLeft", "GhostPotRight", "GhostPotUp",
        "GhostPotLeftBig", "GhostPotRightBig", "GhostPotUpBig", "eelVertFirst", "eelHoriFirst", "eelTopLeftFirst", "eelBtmRightFirst",
        "eelTopRightFirst", "eelBtmLeftFirst", "ABBlueBot", "ABRedBot" };
    public static readonly string[] FruitNames = { "fruit0_strawberry", "fruit1_apple", "fruit2_banana", "fruit3_cherry", "fruit4_kiwi", "fruit5_orange" };
    /// <summary>Chunks placed by name, never drawn from the pools.</summary>
    static readonly string[] NotScanned = { "checkpoint", "finish", "end_", "test_", "tom_tv", "cake_tv" };

    public static GameObject Prefabs;
    public static EnemyInstancer Instancer;
    public static Camera LevelCamera;
    public static readonly Dictionary<string, GameObject> TilePrefabs = new Dictionary<string, GameObject>();
    public static readonly Dictionary<string, GameObject> EnemyPrefabs = new Dictionary<string, GameObject>();

    public static void Build()
    {
        // Loaded directly (no title screen ran): seed the level and enemy generators from the day,
        // as the start flow would.
        if (Globals.firstDay == default(DateTime))
        {
            Globals.RefreshSeed(Globals.lastPlayedDay);
        }

        TilePrefabs.Clear();
        EnemyPrefabs.Clear();
        EnsureManagers();
        Prefabs = new GameObject("Prefabs");
        Prefabs.SetActive(false);
        BuildTilePrefabs();
        PlayPrefabs();
        EnemyPrefabsReal();
        BonusRoomPrefabs();
        BuildLevel();
        BuildEnemyInstancer();
        new GameObject("SpawnedEnemies");
        new GameObject("EnemiesTracker").AddComponent<EnemiesTracker>();
        BuildCamera();
        Level level = UnityEngine.Object.FindObjectOfType<Level>();
        PlayObjects(level);
        EnemyObjects(level);
        BonusRoomObjects(level);
        CalendarObjects(level);
        SpeedrunObjects(level);
        PremiumObjects(level);
        AdsObjects(level);
        SettingsObjects(level);
    }

    // Each part of the scene that a job needs is built in its own file (LevelScene.<Part>.cs):
    // the prefab steps replace placeholders before the level and the instancer read them, the
    // object steps add to the scene once the level object exists.
    static partial void PlayPrefabs();
    static partial void EnemyPrefabsReal();
    static partial void BonusRoomPrefabs();
    static partial void PlayObjects(Level level);
    static partial void EnemyObjects(Level level);
    static partial void BonusRoomObjects(Level level);
    static partial void CalendarObjects(Level level);
    static partial void SpeedrunObjects(Level level);
    static partial void PremiumObjects(Level level);
    static partial void AdsObjects(Level level);
    static partial void SettingsObjects(Level level);

    /// <summary>Managers the level reads that the start scenes normally create (kept across loads).</summary>
    static void EnsureManagers()
    {
        Managers.Ensure();
        if (GlobalDebug.instance == null) new GameObject("GlobalDebug").AddComponent<GlobalDebug>();
        if (BonusRoomChecker.instance == null) new GameObject("BonusRoomChecker").AddComponent<BonusRoomChecker>();
    }

    // ------------------------------------------------------------------ prefabs
    /// <summary>A prefab under the holder: blank sprite with its pivot at the top left, as the tile maps place cells.</summary>
    public static GameObject MakePrefab(string name, string layer = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(Prefabs.transform, false);
        if (layer != null) go.layer = LayerMask.NameToLayer(layer);
        if (tag != null) go.tag = tag;
        Texture2D tex = new Texture2D(16, 16);
        tex.name = name;
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0f, 0f, 16f, 16f), new Vector2(0f, 1f), 1f);
        return go;
    }

    /// <summary>A box over the tile's cell (the cell runs right and down from the pivot).</summary>
    public static BoxCollider2D AddCellBox(GameObject go, bool trigger)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(TILE, TILE);
        box.offset = new Vector2(TILE * 0.5f, -TILE * 0.5f);
        box.isTrigger = trigger;
        return box;
    }

    public static GameObject SetTilePrefab(GameObject prefab)
    {
        TilePrefabs[prefab.name] = prefab;
        return prefab;
    }

    public static GameObject SetEnemyPrefab(GameObject prefab)
    {
        EnemyPrefabs[prefab.name] = prefab;
        return prefab;
    }

    static void Solid(string name, string layer = "scenery")
    {
        GameObject go = MakePrefab(name, layer);
        AddCellBox(go, false);
        SetTilePrefab(go);
    }

    static void Deadly(string name)
    {
        GameObject go = MakePrefab(name, "deadly", "Spike");
        AddCellBox(go, true);
        SetTilePrefab(go);
    }

    static void Marker(string name)
    {
        SetTilePrefab(MakePrefab(name));
    }

    static void BuildTilePrefabs()
    {
        foreach (string n in new[] { "tile01", "tile11", "tile12", "tile13", "tile14", "block01", "spring01" }) Solid(n);
        Solid("cloud01", "CloudPlatform");
        foreach (string n in new[] { "trap04", "trap04_right_edge", "saw01" }) Deadly(n);

        GameObject checkpoint = MakePrefab("checkpoint_01", "scenery");
        AddCellBox(checkpoint, false);
        GameObject arrow = new GameObject("chck_arr");
        arrow.transform.SetParent(checkpoint.transform, false);
        arrow.AddComponent<SpriteRenderer>();
        SetTilePrefab(checkpoint);

        GameObject trophy = MakePrefab("trophy01");
        AddCellBox(trophy, true);
        SetTilePrefab(trophy);
        foreach (string n in new[] { "chests01", "finalchunk01", "tv01", "cake01", "ennemy0" }) Marker(n);

        for (int i = 0; i < FruitNames.Length; i++)
        {
            GameObject fruit = MakePrefab(FruitNames[i], null, "Gem");
            CircleCollider2D circle = fruit.AddComponent<CircleCollider2D>();
            circle.radius = 6f;
            circle.offset = new Vector2(TILE * 0.5f, -TILE * 0.5f);
            circle.isTrigger = true;
            TilePrefabs[FruitNames[i]] = fruit;
        }
    }

    // ------------------------------------------------------------------ level
    /// <summary>Chunk paths in src/Resources/Levels (as copied beside the program), sorted, so every run scans them in the same order.</summary>
    public static List<string> ChunkPaths(bool scanned)
    {
        List<string> list = new List<string>();
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Levels");
        if (!Directory.Exists(dir))
        {
            Debug.LogError("No chunk folder: " + dir);
            return list;
        }
        foreach (string file in Directory.GetFiles(dir, "*.xml"))
        {
            string name = Path.GetFileNameWithoutExtension(file);
            bool special = false;
            foreach (string prefix in NotScanned) special |= name.StartsWith(prefix, StringComparison.Ordinal);
            if (special != scanned) list.Add("Levels/" + name);
        }
        list.Sort(StringComparer.Ordinal);
        return list;
    }

    static void BuildLevel()
    {
        GameObject go = new GameObject("Level");
        Level level = go.AddComponent<Level>();

        GameObject chunk = new GameObject("TileMap");
        chunk.transform.SetParent(Prefabs.transform, false);
        chunk.AddComponent<TileMap>();
        level.chunkPrefab = chunk;
        level.tilePrefabs = new List<GameObject>(TilePrefabs.Values);
        level.bonusRoomAssets = ScriptableObject.CreateInstance<BonusRoomAssets>();

        Level.DATESTAMPED_CHUNK_LIST all = new Level.DATESTAMPED_CHUNK_LIST();
        all.minDate = "*";
        all.version = Level.UPDATE_INDICATOR.NONE;
        all.chunks = ChunkPaths(true);
        level.masterChunks.Add(all);

        List<string> ends = new List<string>();
        foreach (string path in ChunkPaths(false)) if (path.StartsWith("Levels/end_", StringComparison.Ordinal)) ends.Add(path);
        // The list before update 10 is read with a day count that is negative before its date
        // (Level.fillHardChunks), so it holds one chunk: any count modulo 1 is 0.
        level.endChunksList8 = ends.GetRange(0, Math.Min(1, ends.Count));
        level.endChunksList10 = ends.GetRange(0, Math.Min(2, ends.Count));
        level.endChunksList13 = new List<string>(ends);
        level.endChunksList14 = new List<string>(ends);
        level.endChunksList15 = new List<string>(ends);

        level.updateIndicators = new GameObject[4];
        for (int i = 1; i < level.updateIndicators.Length; i++) level.updateIndicators[i] = MakePrefab("update_" + (Level.UPDATE_INDICATOR)i);

        // the layout of a saved day, slot by slot: checkpoints at 3 and every third slot from 7 to 46
        level.oldLevelsIndexes = new int[49];
        level.oldLevelsIsCheckpoint = new bool[49];
        int number = Globals.CHECKPOINTS_NUMBER + 1;
        for (int i = 0; i < 49; i++)
        {
            bool isCheckpoint = i == 3 || (i >= 7 && i <= 46 && (i - 7) % 3 == 0);
            if (isCheckpoint) number--;
            level.oldLevelsIsCheckpoint[i] = isCheckpoint;
            level.oldLevelsIndexes[i] = number;
        }

        BuildThemeFilters(level, go.transform);
    }

    /// <summary>One ThemeFilter (what EnemyInstancer may pick) and one NewThemeFilter (what the level wants) per theme.</summary>
    static void BuildThemeFilters(Level level, Transform parent)
    {
        level.themeFilters = new ThemeFilter[20];
        level.newThemeFilters = new NewThemeFilter[20];
        for (int t = 0; t < 20; t++)
        {
            GameObject go = new GameObject("Theme " + (Level.Theme)t);
            go.transform.SetParent(parent, false);

            List<GameObject> enemies = new List<GameObject>();
            Level.ELEMENT_NEEDED_SET set = new Level.ELEMENT_NEEDED_SET();
            for (int i = 0; i < 4; i++)
            {
                string name = ThemeEnemies[(t + i) % ThemeEnemies.Length];
                if (i == 3 && ThemeNewerEnemies.ContainsKey((Level.Theme)t)) name = ThemeNewerEnemies[(Level.Theme)t];
                enemies.Add(EnemyPrefabs[name]);
                set.enemyElements.Add(Element(Level.ELEMENT_TYPE.ELEMENT_ENEMY, name));
            }
            List<string> traps = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                string name = TrapGroups[(t + i) % TrapGroups.Length];
                traps.Add(name);
                set.trapElements.Add(Element(Level.ELEMENT_TYPE.ELEMENT_TRAP, name));
            }
            if ((Level.Theme)t == Level.Theme.Casino)
            {
                set.mustHaveElements.Add(Element(Level.ELEMENT_TYPE.ELEMENT_TRAP, TrapGroups[(t + 3) % TrapGroups.Length]));
            }

            ThemeFilter filter = go.AddComponent<ThemeFilter>();
            ThemeFilter.DATESTAMPED_GAMEOBJECT_LIST allowedEnemies = new ThemeFilter.DATESTAMPED_GAMEOBJECT_LIST();
            allowedEnemies.minDate = "*";
            allowedEnemies.gameObjects = enemies;
            filter.allowedEnemies.Add(allowedEnemies);
            ThemeFilter.DATESTAMPED_STRING_LIST allowedTraps = new ThemeFilter.DATESTAMPED_STRING_LIST();
            allowedTraps.minDate = "*";
            allowedTraps.strings = traps;
            filter.allowedTraps.Add(allowedTraps);
            level.themeFilters[t] = filter;

            NewThemeFilter wanted = go.AddComponent<NewThemeFilter>();
            wanted.whatWeWantSet = set;
            level.newThemeFilters[t] = wanted;
        }
    }

    /// <summary>Each wanted element asks for two medium chunks.</summary>
    static Level.ELEMENT_NEEDED Element(Level.ELEMENT_TYPE type, string name)
    {
        Level.ELEMENT_NEEDED e = new Level.ELEMENT_NEEDED();
        e.elementType = type;
        e.elementName = name;
        e.difficulty = 1f;
        e.howMany = 2;
        return e;
    }

    static void BuildEnemyInstancer()
    {
        EnemyInstancer ei = new GameObject("EnemyInstancer").AddComponent<EnemyInstancer>();
        Instancer = ei;

        EnemyInstancer.DATESTAMPED_ENEMY_LIST master = new EnemyInstancer.DATESTAMPED_ENEMY_LIST();
        master.minDate = "*";
        master.enemies = new List<GameObject>();
        foreach (string n in ThemeEnemies) master.enemies.Add(EnemyPrefabs[n]);
        ei.masterEnemies.Add(master);
        EnemyInstancer.DATESTAMPED_TRAP_LIST traps = new EnemyInstancer.DATESTAMPED_TRAP_LIST();
        traps.minDate = "*";
        traps.trapGroups = new List<string>(TrapGroups);
        ei.masterTraps.Add(traps);

        foreach (string n in EnemyNames) ei.enemyFullList.Add(EnemyPrefabs[n]);

        GameObject[] fruits = new GameObject[FruitNames.Length];
        for (int i = 0; i < fruits.Length; i++) fruits[i] = TilePrefabs[FruitNames[i]];
        ei.fruitsToSpawn = fruits;
        ei.fruitsOnPathToSpawn = fruits;
        ei.bigFruitsOnPathToSpawn = fruits;

        ei.FruitMimicNoStop = EnemyPrefabs["fruitMimicNoStop"];
        ei.GhostPotR = EnemyPrefabs["GhostPotRight"];
        ei.GhostPotU = EnemyPrefabs["GhostPotUp"];
        ei.GhostPotBigL = EnemyPrefabs["GhostPotLeftBig"];
        ei.GhostPotBigR = EnemyPrefabs["GhostPotRightBig"];
        ei.GhostPotBigU = EnemyPrefabs["GhostPotUpBig"];
        ei.EelHori = EnemyPrefabs["eelHoriFirst"];
        ei.EelTopLeft = EnemyPrefabs["eelTopLeftFirst"];
        ei.EelBtmRight = EnemyPrefabs["eelBtmRightFirst"];
        ei.EelTopRight = EnemyPrefabs["eelTopRightFirst"];
        ei.EelBtmLeft = EnemyPrefabs["eelBtmLeftFirst"];
        ei.wallplantR = EnemyPrefabs["wallplantR"];
        ei.cactussmall = EnemyPrefabs["cactussmall"];
        ei.cactusbig = EnemyPrefabs["cactusbig"];
        ei.ghostR = EnemyPrefabs["ghostR"];
        ei.woolyTrunkySr = EnemyPrefabs["woolyTrunkySr"];
        ei.tonguePlantR = EnemyPrefabs["tonguePlantR"];
        ei.homingcannonLeft = EnemyPrefabs["homingcannonLeft"];
        ei.homingcannonRight = EnemyPrefabs["homingcannonRight"];
        ei.homingcannonUp = EnemyPrefabs["homingcannonUp"];
        ei.candleSoldierOff = EnemyPrefabs["candleSoldierOff"];
        ei.balloonWithSoldier = EnemyPrefabs["balloonWithSoldier"];
        ei.backupEnemyBasic = EnemyPrefabs["cactusmed"];
        ei.ABRedBot = EnemyPrefabs["ABRedBot"];
    }

    /// <summary>The level's camera: orthographic, 14 tiles wide on the portrait screen, at the bottom of the tower.</summary>
    static void BuildCamera()
    {
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        LevelCamera = go.AddComponent<Camera>();
        LevelCamera.orthographic = true;
        LevelCamera.orthographicSize = 200f;
        go.transform.position = new Vector3(7f * TILE, 200f, -10f);
    }
}
