using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main part of the level: its types and inspector data, the day's start (theme, chunk
/// selection and the tower of TileMaps), checkpoints and their saved state, and the respawn.
/// Level.cs fills and overrides the 49 chunk slots, Level.ChunkScan.cs scans the chunk XML and
/// replays saved days.
/// </summary>
public partial class Level : MonoBehaviour
{
    #region types
    public enum BONUS_ROOM
    {
        NONE,
        FRUIT_MACHINE_ROOM,
        VIP_ROOM
    }

    public enum Screen
    {
        LEFT,
        CENTER,
        RIGHT
    }

    public enum ELEMENT_TYPE
    {
        ELEMENT_NONE,
        ELEMENT_ENEMY,
        ELEMENT_TRAP
    }

    /// <summary>
    /// The value is the index into themeFilters and newThemeFilters.
    /// </summary>
    public enum Theme
    {
        Electricity,
        Desert,
        City,
        Castle,
        Waterfall,
        Totem,
        Tropical,
        Windy,
        SpaceTheme,
        Spooky,
        Forest,
        Magma,
        Clockwork,
        Beach,
        Icetemple,
        Snow,
        Newyear,
        Casino,
        Swamp,
        Toxic
    }

    /// <summary>
    /// The value is the index into updateIndicators; NONE shows nothing.
    /// </summary>
    public enum UPDATE_INDICATOR
    {
        NONE,
        NEW_CHUNKS,
        NEW_ENEMIES,
        NEW_TRAPS
    }

    [Serializable]
    public class ELEMENT_NEEDED
    {
        public ELEMENT_TYPE elementType;
        public string elementName;
        public float difficulty = 1f;
        public int howMany = 1;
    }

    [Serializable]
    public class ELEMENT_NEEDED_SET
    {
        public List<ELEMENT_NEEDED> mustHaveElements = new List<ELEMENT_NEEDED>();
        public List<ELEMENT_NEEDED> enemyElements = new List<ELEMENT_NEEDED>();
        public List<ELEMENT_NEEDED> trapElements = new List<ELEMENT_NEEDED>();
        public List<ELEMENT_NEEDED> forbiddenElements = new List<ELEMENT_NEEDED>();
    }

    /// <summary>
    /// A saved day: its date as yyMMdd, the chunk paths from bottom to top and the enemy names.
    /// </summary>
    [Serializable]
    public class LEVEL_DEF
    {
        public string date;
        public List<string> chunks = new List<string>();
        public List<string> enemies = new List<string>();
    }

    /// <summary>
    /// One chunk slot. A struct, so a new CHUNK_DEF[49] has every slot ready to write.
    /// </summary>
    [Serializable]
    public struct CHUNK_DEF
    {
        public string name;
        public bool isEndchunk;
        public bool isCheckpoint;
        public int checkpointNumber;
        public int index;
        public BONUS_ROOM bonusRoom;
    }

    public class CHUNK_SCAN_RESULT
    {
        public string chunkName;
        public float difficulty;
        public bool shouldBeDiscarded;
        public List<CHUNK_SCAN_ELEMENT_RESULT> elements;
    }

    public class CHUNK_SCAN_ELEMENT_RESULT
    {
        public ELEMENT_TYPE elementType;
        public string elementName;
    }

    /// <summary>
    /// A pool of chunk paths for one element type, element name and difficulty. It starts with the
    /// one chunk that created it.
    /// </summary>
    public class ELEMENT_CHUNKS
    {
        public ELEMENT_TYPE elementType;
        public string elementName;
        public float difficulty;
        public List<string> chunks = new List<string>();

        public ELEMENT_CHUNKS(ELEMENT_TYPE elementType, string elementName, float difficulty, string chunkName)
        {
            this.elementType = elementType;
            this.elementName = elementName;
            this.difficulty = difficulty;
            chunks.Add(chunkName);
        }
    }

    /// <summary>
    /// Exactly these four fields: findAllDefsOfGivenDifficultyAndType fills a declared, unassigned
    /// variable field by field.
    /// </summary>
    public struct ELEMENT_SIMPLE_DEF
    {
        public string chunk;
        public float difficulty;
        public ELEMENT_TYPE type;
        public string name;

        public override string ToString()
        {
            return chunk;
        }
    }

    /// <summary>
    /// Chunks from minDate on ("*" for every day); version marks the day in the calendar.
    /// </summary>
    [Serializable]
    public struct DATESTAMPED_CHUNK_LIST
    {
        public string minDate;
        public UPDATE_INDICATOR version;
        public List<string> chunks;
    }

    [Serializable]
    public struct CHUNK_OVERRIDE
    {
        public int chunkNr;
        public string chunkPath;
    }

    /// <summary>
    /// Slot overrides for one day, date as yyMMdd.
    /// </summary>
    [Serializable]
    public class DATED_CHUNK_OVERRIDE
    {
        public string date;
        public List<CHUNK_OVERRIDE> chunks = new List<CHUNK_OVERRIDE>();
    }
    #endregion

    #region statics
    public static Level instance;

    /// <summary>
    /// Parent of the chunk TileMaps, bottom chunk first.
    /// </summary>
    public static GameObject levels;
    /// <summary>
    /// Parent for loose objects that belong to the level, such as pieces enemies leave behind.
    /// </summary>
    public static GameObject additionalFixableStuff;
    /// <summary>
    /// Height of the tallest chunk built; enemies farther than this from the player stand down.
    /// </summary>
    public static float chunkMaxSize = 192f;
    /// <summary>
    /// Slot of the finish chunk, the last of the 49.
    /// </summary>
    public const int LAST_CHUNK_INDEX = 48;
    public static Theme currentTheme = Theme.Electricity;

    public delegate void OnSaveCheckpoint();
    public static event OnSaveCheckpoint onSaveCheckpointEvent;
    public delegate void OnSaveCheckpointIndex(int index);
    public static event OnSaveCheckpointIndex onSaveCheckpointIndexEvent;

    private static bool playerInsideCheckpointChunk = false;
    private static bool levelLoadedBefore = false;
    #endregion

    #region inspector
    [Header("Scene")]
    public Player player;
    public GameObject chunkPrefab;
    public List<GameObject> tilePrefabs = new List<GameObject>();
    public BonusRoomAssets bonusRoomAssets;
    public GameObject calendarMainPrefab;
    public GameObject[] updateIndicators;
    /// <summary>
    /// Where the player stands in the first chunk and in a checkpoint chunk, from the chunk's
    /// lower left corner.
    /// </summary>
    public Vector3 playerStartOffset = new Vector3(112f, 40f, 0f);

    [Header("Chunks")]
    public List<DATESTAMPED_CHUNK_LIST> masterChunks = new List<DATESTAMPED_CHUNK_LIST>();
    public List<string> chunksList = new List<string>();
    public List<string> endChunksList8 = new List<string>();
    public List<string> endChunksList10 = new List<string>();
    public List<string> endChunksList13 = new List<string>();
    public List<string> endChunksList14 = new List<string>();
    public List<string> endChunksList15 = new List<string>();
    public List<DATED_CHUNK_OVERRIDE> overrideChunksNew = new List<DATED_CHUNK_OVERRIDE>();

    [Header("Themes")]
    public ThemeFilter[] themeFilters = new ThemeFilter[20];
    public NewThemeFilter[] newThemeFilters = new NewThemeFilter[20];
    public ELEMENT_NEEDED_SET whatWeWantSet = new ELEMENT_NEEDED_SET();
    public List<ELEMENT_NEEDED> whatWeWant = new List<ELEMENT_NEEDED>();

    [Header("Saved days")]
    public List<LEVEL_DEF> oldLevelDefs = new List<LEVEL_DEF>();
    public int[] oldLevelsIndexes = new int[0];
    public bool[] oldLevelsIsCheckpoint = new bool[0];

    [Header("Test sets")]
    public List<TextAsset> testAllTraps = new List<TextAsset>();
    public List<TextAsset> testAllEnemies = new List<TextAsset>();
    public List<TextAsset> test3Bday = new List<TextAsset>();
    public List<TextAsset> testNewEnemiesEasy = new List<TextAsset>();
    public List<TextAsset> testNewEnemies1 = new List<TextAsset>();
    public List<TextAsset> testNewEnemies2 = new List<TextAsset>();
    public List<TextAsset> testNewEnemies3 = new List<TextAsset>();
    public List<TextAsset> testNewEnemiesHard = new List<TextAsset>();
    public List<TextAsset> testAllCasino1 = new List<TextAsset>();
    public List<TextAsset> testAllCasino2 = new List<TextAsset>();
    public List<TextAsset> testAllCasino3 = new List<TextAsset>();
    public List<TextAsset> testAllABBots = new List<TextAsset>();
    #endregion

    #region state
    [HideInInspector] public List<TileMap> chunks = new List<TileMap>();
    [HideInInspector] public List<CHUNK_DEF> levelChunks = new List<CHUNK_DEF>();
    [HideInInspector] public CHUNK_DEF[] newLevelChunks = new CHUNK_DEF[0];
    [HideInInspector] public List<CHUNK_DEF> medChunksUnused = new List<CHUNK_DEF>();
    [HideInInspector] public List<ELEMENT_CHUNKS> chunksNotUsed = new List<ELEMENT_CHUNKS>();
    [HideInInspector] public List<ELEMENT_CHUNKS> chunksUsed = new List<ELEMENT_CHUNKS>();
    [HideInInspector] public List<ELEMENT_NEEDED> chosenEnemies = new List<ELEMENT_NEEDED>();
    [HideInInspector] public List<ELEMENT_NEEDED> chosenTraps = new List<ELEMENT_NEEDED>();
    [HideInInspector] public List<ELEMENT_NEEDED> extraRandomElements = new List<ELEMENT_NEEDED>();
    [HideInInspector] public List<int> freeIndexesMedium = new List<int>();
    [HideInInspector] public int numberOfEnemies;
    [HideInInspector] public int numberOfTraps;
    public Dictionary<string, string> preloadedChunks = new Dictionary<string, string>();

    [HideInInspector] public List<float> checkpointsYPos = new List<float>();
    [HideInInspector] public float bronzeYPos;
    [HideInInspector] public float silverYPos;
    [HideInInspector] public int numberOfCheckpointsUnlocked;
    [HideInInspector] public int numberOfCheckpointsUnlockedByAds;
    [HideInInspector] public int numberOfCheckpointsUnlockedByFruits;
    [HideInInspector] public int deathsPerDay;

    private Dictionary<string, GameObject> tilePrefabsByName;
    private List<CheckpointCounter> checkpointCounters = new List<CheckpointCounter>();
    private List<BreakBlock> breakBlocks = new List<BreakBlock>();
    private Dictionary<int, int> checkpointFruits = new Dictionary<int, int>();
    private FinalChunk finalChunk;
    private float levelTopY;
    /// <summary>
    /// Chunk index of the checkpoint the player comes back to, or -1 for the level start.
    /// </summary>
    private int respawnChunkIndex = -1;
    /// <summary>
    /// Number of the saved checkpoint as its rosette shows it (15 lowest, 1 highest), 0 for none.
    /// </summary>
    private int savedCheckpointNumber = 0;
    #endregion

    public static void LoadLevelScene()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Level");
    }

    /// <summary>
    /// The instance and the chunk parents exist before anything else wakes, because EnemyInstancer
    /// asks the level for the day's theme in its own Awake.
    /// </summary>
    void Awake()
    {
        instance = this;
        currentTheme = CalculateTheme(Globals.lastPlayedDay);
        playerInsideCheckpointChunk = false;

        levels = new GameObject("Levels");
        levels.transform.SetParent(transform, false);
        additionalFixableStuff = new GameObject("AdditionalFixableStuff");
        additionalFixableStuff.transform.SetParent(transform, false);

        BuildTilePrefabTable();
    }

    /// <summary>
    /// Runs after every Awake, so EnemyInstancer's day setup is done and the RNGs hold the seed
    /// the caller gave them (the day's date through Globals).
    /// </summary>
    void Start()
    {
        if (player == null)
        {
            player = Player.instance;
        }

        CreateLevel();
        // The level is ready: the player's taps count from now on (the calendar and pop-ups take
        // input away and give it back).
        if (player != null)
        {
            player.AllowInput = true;
        }
        LevelEventStart(false);
        levelLoadedBefore = true;
    }

    #region level creation
    public void CreateLevel()
    {
        if (GlobalDebug.instance.LOG_DATE_SEED)
        {
            Debug.Log("LEVEL DAY: " + Globals.lastPlayedDay.ToString("yyMMdd") + " theme: " + currentTheme);
        }

        whatWeWantSet = GetThemeElements(currentTheme);
        PreloadTestChunks();

        levelChunks.Clear();
        // A saved day is rebuilt as it was; any other day is generated from the seeded RNGs.
        if (!loadPredefinedChunk())
        {
            GenerateLevelChunks();
        }

        BuildChunks();
        RestoreSavedCheckpoint();
    }

    /// <summary>
    /// The generation order: pick the day's elements, sort the chunks into pools by what they
    /// hold, lay out the 49 slots, fill easy, easy-medium, medium and hard slots, then apply test
    /// sets or dated overrides.
    /// </summary>
    public void GenerateLevelChunks()
    {
        CreateChunksListFromMaster();
        chunksNotUsed.Clear();
        chunksUsed.Clear();
        medChunksUnused.Clear();

        prepare();
        filterChunks();
        fillBaseChunks();
        fillEasyChunks();
        fillEasyMediumChunks();
        fillMediumChunks2();
        fillHardChunks();
        checkAndOverrideChunks();

        levelChunks.AddRange(newLevelChunks);
    }

    /// <summary>
    /// Like EnemyInstancer's master lists: every entry whose minDate ("*" or yyMMdd) the day has
    /// reached adds its chunks, each path once. Without master lists, chunksList is used as set.
    /// </summary>
    public void CreateChunksListFromMaster()
    {
        if (masterChunks.Count == 0)
            return;

        int today = int.Parse(Globals.lastPlayedDay.ToString("yyMMdd"));
        chunksList.Clear();
        for (int i = 0; i < masterChunks.Count; i++)
        {
            if (masterChunks[i].minDate == "*" || int.Parse(masterChunks[i].minDate) <= today)
            {
                if (masterChunks[i].chunks == null)
                    continue;
                for (int j = 0; j < masterChunks[i].chunks.Count; j++)
                {
                    if (!chunksList.Contains(masterChunks[i].chunks[j]))
                    {
                        chunksList.Add(masterChunks[i].chunks[j]);
                    }
                }
            }
        }
    }

    private ELEMENT_NEEDED_SET GetThemeElements(Theme theme)
    {
        int index = (int)theme;
        if (newThemeFilters != null && index < newThemeFilters.Length && newThemeFilters[index] != null)
        {
            return newThemeFilters[index].whatWeWantSet;
        }
        return whatWeWantSet;
    }

    /// <summary>
    /// Test chunks are given as text assets, so their text is kept under the asset name, which is
    /// the name the test override writes into the slots.
    /// </summary>
    private void PreloadTestChunks()
    {
        List<TextAsset>[] sets = { testAllTraps, testAllEnemies, test3Bday, testNewEnemiesEasy, testNewEnemies1, testNewEnemies2,
            testNewEnemies3, testNewEnemiesHard, testAllCasino1, testAllCasino2, testAllCasino3, testAllABBots };
        for (int i = 0; i < sets.Length; i++)
        {
            for (int j = 0; j < sets[i].Count; j++)
            {
                if (sets[i][j] != null)
                {
                    preloadedChunks[sets[i][j].name] = sets[i][j].text;
                }
            }
        }
    }

    /// <summary>
    /// Stacks one TileMap per slot from the bottom up. Each chunk starts where the previous one's
    /// height ends; checkpoint chunks count five rows less, so the next chunk overlaps their top.
    /// </summary>
    private void BuildChunks()
    {
        chunks.Clear();
        checkpointsYPos.Clear();
        float y = 0f;
        float maxSize = 0f;

        for (int i = 0; i < levelChunks.Count; i++)
        {
            CHUNK_DEF def = levelChunks[i];
            if (string.IsNullOrEmpty(def.name))
            {
                Debug.LogError("!!! NO CHUNK FOR SLOT " + i);
                continue;
            }

            GameObject go = chunkPrefab != null ? Instantiate(chunkPrefab) : new GameObject();
            go.name = def.name;
            go.transform.SetParent(levels.transform, false);
            go.transform.localPosition = new Vector3(0f, y, 0f);

            TileMap tileMap = go.GetComponent<TileMap>();
            if (tileMap == null)
            {
                tileMap = go.AddComponent<TileMap>();
            }
            tileMap.level = this;
            tileMap.checkpointNum = def.checkpointNumber;
            tileMap.chunkNumber = def.checkpointNumber;
            tileMap.endChunk = def.isEndchunk;
            tileMap.bonusRoomType = def.bonusRoom;
            tileMap.setChunkName(def.name);
            tileMap.LoadLevel(def.name, go.transform.position.y);
            go.SetActive(true);
            chunks.Add(tileMap);

            if (def.isCheckpoint)
            {
                float checkpointY = go.transform.position.y + playerStartOffset.y;
                if (def.checkpointNumber == Globals.BRONZE_TROPHY_AT)
                    bronzeYPos = checkpointY;
                else if (def.checkpointNumber == Globals.SILVER_TROPHY_AT)
                    silverYPos = checkpointY;
                else
                    checkpointsYPos.Add(checkpointY);
            }

            float height = tileMap.getHeight();
            maxSize = Mathf.Max(maxSize, height);
            y += height;
        }

        levelTopY = y;
        if (maxSize > 0f)
        {
            chunkMaxSize = maxSize;
        }

        Debug.Log("LEVEL " + Globals.lastPlayedDay.ToString("yyMMdd") + " (" + currentTheme + "): " + chunks.Count + " chunks, height " + levelTopY);
    }
    #endregion

    #region tiles
    private void BuildTilePrefabTable()
    {
        tilePrefabsByName = new Dictionary<string, GameObject>();
        for (int i = 0; i < tilePrefabs.Count; i++)
        {
            if (tilePrefabs[i] != null)
            {
                tilePrefabsByName[tilePrefabs[i].name] = tilePrefabs[i];
            }
        }
    }

    /// <summary>
    /// The prefab of that name, or null for an unknown name (such as the empty cells of a map).
    /// </summary>
    public GameObject getTilePrefab(string name)
    {
        if (tilePrefabsByName == null)
        {
            BuildTilePrefabTable();
        }
        GameObject prefab;
        if (name != null && tilePrefabsByName.TryGetValue(name, out prefab))
        {
            return prefab;
        }
        return null;
    }

    /// <summary>
    /// Fruit cells take one of EnemyInstancer's fruit prefabs, picked by the cell's position so a
    /// chunk always shows the same fruit; other names are a plain lookup.
    /// </summary>
    public GameObject getTilePrefab(string name, Vector2 pos)
    {
        if (name == FRUIT_TILE_NAME && EnemyInstancer.instance != null && EnemyInstancer.instance.fruitsToSpawn != null
            && EnemyInstancer.instance.fruitsToSpawn.Length > 0)
        {
            int cell = Mathf.Abs((int)(pos.x / 16f) + (int)(pos.y / 16f));
            return EnemyInstancer.instance.fruitsToSpawn[cell % EnemyInstancer.instance.fruitsToSpawn.Length];
        }
        return getTilePrefab(name);
    }

    public const string FRUIT_TILE_NAME = "fruit";
    #endregion

    #region themes
    /// <summary>
    /// Halloween is always Spooky, and New Year's Eve and Day are Newyear, which no other day gets.
    /// Any other day draws from the themes already released by that date, with a draw that depends
    /// only on the date, so it leaves the level and enemy sequences untouched.
    /// </summary>
    public Theme CalculateTheme(DateTime date)
    {
        if (date.Month == Globals.HALLOWEEN_DATE.Month && date.Day == Globals.HALLOWEEN_DATE.Day)
        {
            return Theme.Spooky;
        }
        if ((date.Month == 12 && date.Day == 31) || (date.Month == 1 && date.Day == 1))
        {
            return Theme.Newyear;
        }

        List<Theme> available = new List<Theme>();
        for (int i = 0; i < 20; i++)
        {
            if ((Theme)i != Theme.Newyear && GetThemeInitialDate((Theme)i) <= date.Date)
            {
                available.Add((Theme)i);
            }
        }
        if (available.Count == 0)
        {
            return Theme.Desert;
        }

        int pick = Globals.levelRNG.getSeededRange(Globals.getSeed(date), 0, available.Count);
        return available[pick];
    }

    /// <summary>
    /// The name the TV channels and art use for a theme, e.g. "swamp".
    /// </summary>
    public string GetThemePrefix(Theme theme)
    {
        if (theme == Theme.SpaceTheme)
        {
            return "space";
        }
        return theme.ToString().ToLower();
    }

    /// <summary>
    /// The first day a theme can come up, the update that brought it.
    /// </summary>
    public static DateTime GetThemeInitialDate(Theme theme)
    {
        switch (theme)
        {
            case Theme.Electricity:
            case Theme.SpaceTheme:
                return Globals.UPDATE4_DATE;
            case Theme.Spooky:
                return Globals.UPDATE6_DATE;
            case Theme.Forest:
            case Theme.Magma:
                return Globals.UPDATE7_DATE;
            case Theme.Icetemple:
            case Theme.Snow:
            case Theme.Newyear:
                return Globals.UPDATE8_CHRISTMAS_DATE;
            case Theme.Clockwork:
            case Theme.Beach:
                return Globals.UPDATE10_DATE;
            case Theme.Casino:
                return Globals.UPDATE11_DATE;
            case Theme.Swamp:
                return Globals.UPDATE13_DATE;
            case Theme.Toxic:
                return Globals.UPDATE14_DATE;
            default:
                return Globals.FIRST_DAY;
        }
    }
    #endregion

    #region chunks and positions
    /// <summary>
    /// Index of the chunk that holds the height y, or -1 below the first or above the last.
    /// </summary>
    public int ChunkIndexAtY(float y)
    {
        for (int i = 0; i < chunks.Count; i++)
        {
            float bottom = chunks[i].transform.position.y;
            if (y >= bottom && y < bottom + chunks[i].getHeight())
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The main path is the chunks' width, 14 tiles from the level's left edge; bonus rooms lie
    /// outside it.
    /// </summary>
    public bool IsInsideMainPath(float x)
    {
        float left = levels != null ? levels.transform.position.x : 0f;
        return x >= left && x <= left + CHUNK_WIDTH_TILES * TILE_SIZE;
    }

    public float GetChunkLowerPosByIndex(int index)
    {
        if (chunks.Count == 0)
            return 0f;
        index = Mathf.Clamp(index, 0, chunks.Count - 1);
        return chunks[index].transform.position.y;
    }

    private const int CHUNK_WIDTH_TILES = 14;
    private const float TILE_SIZE = 16f;

    /// <summary>
    /// The first checkpoint chunk under chunksParent above the player (or above the level start),
    /// with its rosette number.
    /// </summary>
    public string GetNextCheckpoint(Transform chunksParent)
    {
        float y = Player.instance != null ? Player.instance.transform.position.y : 0f;
        foreach (Transform t in chunksParent)
        {
            TileMap tileMap = t.GetComponent<TileMap>();
            if (tileMap != null && t.name.Contains("checkpoint") && t.position.y > y)
            {
                return tileMap.checkpointNum + " (" + t.name + " @" + t.position.y + ")";
            }
        }
        return "none";
    }

    public void AddBreakBlock(BreakBlock breakBlock)
    {
        breakBlocks.Add(breakBlock);
    }

    private float GetLevelStartY()
    {
        return chunks.Count > 0 ? chunks[0].transform.position.y : 0f;
    }

    private float GetLevelEndY()
    {
        if (finalChunk != null)
        {
            return finalChunk.transform.position.y;
        }
        return chunks.Count > 0 ? chunks[chunks.Count - 1].transform.position.y : levelTopY;
    }

    /// <summary>
    /// Where v lies between a (0) and b (1), clamped to that range.
    /// </summary>
    public float DistanceBetweenValues01(float a, float b, float v)
    {
        if (Mathf.Approximately(a, b))
        {
            return v >= b ? 1f : 0f;
        }
        return Mathf.Clamp01((v - a) / (b - a));
    }

    /// <summary>
    /// Progress of a height from the level start (0) to the finish (1).
    /// </summary>
    public float DistanceToEndOnValues01(float y)
    {
        return DistanceBetweenValues01(GetLevelStartY(), GetLevelEndY(), y);
    }

    /// <summary>
    /// Progress of the player through the final chunk's timer fade band.
    /// </summary>
    public float GetValueDistanceToEnd()
    {
        if (finalChunk == null || Player.instance == null)
        {
            return 0f;
        }
        return DistanceBetweenValues01(finalChunk.GetLimitStartTimerFadeout(), finalChunk.GetLimitEndTimerFadeout(), Player.instance.transform.position.y);
    }
    #endregion

    #region checkpoints
    /// <summary>
    /// Counters register as they are spawned, before they are placed in their chunk.
    /// </summary>
    public void SetCheckpoints(CheckpointCounter checkpointCounter)
    {
        if (!checkpointCounters.Contains(checkpointCounter))
        {
            checkpointCounters.Add(checkpointCounter);
        }
    }

    public void SetFinalChunk(FinalChunk _finalChunk)
    {
        finalChunk = _finalChunk;
    }

    /// <summary>
    /// Index of the checkpoint chunk that holds y, or else the highest checkpoint chunk below y.
    /// </summary>
    private int FindCheckpointChunkIndex(float y)
    {
        int found = -1;
        for (int i = 0; i < chunks.Count; i++)
        {
            if (!IsCheckpointChunk(i))
                continue;
            if (chunks[i].transform.position.y <= y)
                found = i;
            else
                break;
        }
        return found;
    }

    private bool IsCheckpointChunk(int chunkIndex)
    {
        return chunks[chunkIndex].name.Contains("checkpoint");
    }

    private int FindCheckpointChunkByNumber(int number)
    {
        for (int i = 0; i < chunks.Count; i++)
        {
            if (IsCheckpointChunk(i) && chunks[i].checkpointNum == number)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// The fruit picked up by the time the player reaches the checkpoint at y; saved with it when
    /// it is unlocked.
    /// </summary>
    public void setCheckpointFruits(float y, int fruits)
    {
        int index = FindCheckpointChunkIndex(y);
        if (index >= 0)
        {
            checkpointFruits[index] = fruits;
        }
    }

    /// <summary>
    /// Makes the checkpoint at y the respawn point and saves it for the day: "c" holds its rosette
    /// number, "f" the fruit picked up on the way there and "g" the fruit in the counter. A
    /// checkpoint lower than the one already saved changes nothing.
    /// </summary>
    public void unlockCheckpoint(float y)
    {
        int index = FindCheckpointChunkIndex(y);
        if (index < 0)
        {
            Debug.Log("!!! NO CHECKPOINT AT " + y);
            return;
        }
        int number = chunks[index].checkpointNum;
        if (savedCheckpointNumber > 0 && number >= savedCheckpointNumber)
        {
            return;
        }

        respawnChunkIndex = index;
        savedCheckpointNumber = number;
        Globals.lastSavedCheckpoint = number;
        int checkpointIndex = Globals.CHECKPOINTS_NUMBER + 1 - number;

        int fruits = 0;
        int fruitCount = 0;
        if (player != null)
        {
            player.lastUnlockedCheckpoint = checkpointIndex;
            fruits = player.fruitsPickedUp;
            fruitCount = player.FruitCount;
        }
        if (checkpointFruits.ContainsKey(index))
        {
            fruits = checkpointFruits[index];
        }

        string day = Globals.lastPlayedDay.ToString("yyMMdd");
        PlayerPrefsUtil.SetInt(day + "c", number);
        PlayerPrefsUtil.SetInt(day + "f", fruits);
        PlayerPrefsUtil.SetInt(day + "g", fruitCount);
        // PlayerPrefsUtil also sends the saved days to the cloud; without it the prefs are saved
        // on the device only.
        if (PlayerPrefsUtil.instance != null)
        {
            PlayerPrefsUtil.Save();
        }
        else
        {
            PlayerPrefs.Save();
        }

        if (onSaveCheckpointEvent != null)
        {
            onSaveCheckpointEvent();
        }
        if (onSaveCheckpointIndexEvent != null)
        {
            onSaveCheckpointIndexEvent(checkpointIndex);
        }
    }

    /// <summary>
    /// A day with a saved checkpoint starts there, with the fruit it was saved with; fruit in the
    /// chunks below it stays hidden. Otherwise the level starts at the bottom with all fruit.
    /// </summary>
    private void RestoreSavedCheckpoint()
    {
        string day = Globals.lastPlayedDay.ToString("yyMMdd");
        int saved = PlayerPrefs.GetInt(day + "c", -1);
        int index = saved > 0 && !Globals.isTestLevel() ? FindCheckpointChunkByNumber(saved) : -1;

        if (index >= 0)
        {
            savedCheckpointNumber = saved;
            respawnChunkIndex = index;
            Globals.unlockedCheckpointNumber = saved;
            Globals.lastSavedCheckpoint = saved;
        }
        else
        {
            savedCheckpointNumber = 0;
            respawnChunkIndex = -1;
            Globals.unlockedCheckpointNumber = Globals.CHECKPOINTS_NUMBER + 1;
            Globals.lastSavedCheckpoint = 0;
        }

        if (player != null)
        {
            if (savedCheckpointNumber > 0)
            {
                player.lastUnlockedCheckpoint = Globals.CHECKPOINTS_NUMBER + 1 - savedCheckpointNumber;
                player.fruitsPickedUp = PlayerPrefs.GetInt(day + "f", 0);
                player.FruitCount = PlayerPrefs.GetInt(day + "g", 0);
            }
            player.transform.position = GetRespawnPosition();
        }
    }

    public Vector3 GetRespawnPosition()
    {
        float baseY = 0f;
        if (respawnChunkIndex >= 0 && respawnChunkIndex < chunks.Count)
        {
            baseY = chunks[respawnChunkIndex].transform.position.y;
        }
        else if (chunks.Count > 0)
        {
            baseY = chunks[0].transform.position.y;
        }
        float left = levels != null ? levels.transform.position.x : 0f;
        return new Vector3(left + playerStartOffset.x, baseY + playerStartOffset.y, playerStartOffset.z);
    }

    /// <summary>
    /// After a death: the player goes back to the last unlocked checkpoint (or the start), broken
    /// blocks come back and the enemies are set up again.
    /// </summary>
    public void Continue()
    {
        if (player == null)
        {
            player = Player.instance;
        }
        if (player != null)
        {
            player.transform.position = GetRespawnPosition();
            Rigidbody2D rb = player.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                rb.velocity = Vector2.zero;
            }
        }

        for (int i = breakBlocks.Count - 1; i >= 0; i--)
        {
            if (breakBlocks[i] == null)
            {
                breakBlocks.RemoveAt(i);
                continue;
            }
            breakBlocks[i].Reset();
        }

        if (EnemiesTracker.instance != null)
        {
            EnemiesTracker.instance.resetEnemies();
        }
    }

    /// <summary>
    /// True while the day being played has no saved checkpoint.
    /// </summary>
    public static bool HaveNoCheckpointsActive()
    {
        return PlayerPrefs.GetInt(Globals.lastPlayedDay.ToString("yyMMdd") + "c", -1) <= 0;
    }

    public static void EnterCheckpointChunk()
    {
        playerInsideCheckpointChunk = true;
    }

    public static void ExitCheckpointChunk()
    {
        playerInsideCheckpointChunk = false;
    }

    public static bool IsPlayerInsideCheckpointChunk()
    {
        return playerInsideCheckpointChunk;
    }
    #endregion

    #region analytics
    /// <summary>
    /// Reports a level start: from boot for the first level of a run, from the calendar for a
    /// later one, or a resume when the app comes back into focus.
    /// </summary>
    public static void LevelEventStart(bool resumed)
    {
        if (instance == null)
            return;

        string loadedFrom = resumed ? "RESUME" : (levelLoadedBefore ? "CALENDAR" : "BOOT");
        UnityAnalyticsWrapper.TrackLevelStart(Globals.getLastPlayedDayStr(), currentTheme.ToString(), loadedFrom,
            instance.savedCheckpointNumber, Time.realtimeSinceStartup);
    }

    public static void LevelEventQuit()
    {
        if (instance == null)
            return;

        string currentChunk = string.Empty;
        if (Player.instance != null)
        {
            int index = instance.ChunkIndexAtY(Player.instance.transform.position.y);
            if (index >= 0)
                currentChunk = instance.chunks[index].name;
        }
        UnityAnalyticsWrapper.TrackLevelQuit(Globals.lastChunkWhereDied, currentChunk, CheckpointCounter.lastCheckpointVisited, instance.deathsPerDay);
    }
    #endregion
}
