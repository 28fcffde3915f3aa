/*
 * Keeps the player's character and selfie progress for the whole session and turns collected cups
 * into unlocks. Awake reads saved counters from PlayerPrefs. PostRequest then appends the built-in
 * new ids to the stored locked strings, parses all '#'-separated strings into the five int lists,
 * migrates older saves and sorts the character lists. AddCups adds progress and, when a level
 * threshold is crossed, unlockStuff grants either a random selfie or a random non-special
 * character and writes every list back. Special characters stay out of random unlocks and are
 * granted instead when a day countdown, shortened by a trophy event, reaches zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using Sirenix.OdinInspector;

public class CharacterManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy calls Destroy on its own GameObject.
    /// </summary>
    public static CharacterManager instance;

    /// <summary>
    /// Shared frames added before or after each character's own death, respawn and finish sequences
    /// in SetupAnims.
    /// </summary>
    public List<Sprite> defaultDeathFrames;
    public List<Sprite> defaultRespawnFrames;
    public List<Sprite> defaultBeamFrames;

    /// <summary>
    /// Positions in this list are the character numbers held in every character list and in
    /// PlayerPrefs.
    /// </summary>
    public List<CharacterPack> characterPacks;
    /// <summary>
    /// Positions in this list are the selfie numbers held in the selfie lists; each entry's
    /// characterRef ties it to a character.
    /// </summary>
    public List<SelfieShot> selfieShots;
    /// <summary>
    /// Indexed by currentLevel to give the cost of the next present.
    /// </summary>
    public List<Present> presentList;

    /// <summary>
    /// Characters the player owns, as characterPacks indices; AddToUnlockedCharacters takes each
    /// one out of lockedCharacters when adding it here.
    /// </summary>
    public List<int> unlockedCharacters = new List<int>();
    public List<int> lockedCharacters = new List<int>();
    /// <summary>
    /// Selfies move one way: from lockedSelfies to availableSelfies once their character is
    /// unlocked, then to unlockedSelfies when won or granted.
    /// </summary>
    public List<int> lockedSelfies = new List<int>();
    public List<int> unlockedSelfies = new List<int>();
    public List<int> availableSelfies = new List<int>();
    /// <summary>
    /// Rebuilt by RefreshAvailableLockedCharacters; when specials are not allowed, random unlock
    /// positions index this list instead of lockedCharacters.
    /// </summary>
    private List<int> availableLockedCharacters = new List<int>(); // this excludes the special characters

    /// <summary>
    /// Character index of the last unlock; Awake treats every index up to it as unlocked.
    /// </summary>
    public int latestChar;
    /// <summary>
    /// Selfie index of the last unlock, or NOT_FOUND (-1) when there is none, in which case
    /// GetLatestSelfieUnlocked returns null.
    /// </summary>
    public int latestSelfie;

    /// <summary>
    /// Because this is const false, DebugNewCharacters never logs.
    /// </summary>
    private const bool DEBUG_NEW_CHARACTERS_ENABLED = false;

    // Date at which the new characters are set to be included for all players
    private static int newCharactersDateYear = 2020;
    private static int newCharactersDateMonth = 1;
    private static int newCharactersDateDay = 1;

    private const string NEW_CHARACTERS_DATE_PATH = "http://www.studio.example/dev/leapday/new_characters.xml";
    private const string LOCKED_CHARACTERS_PREFS = "ld_lockedCharacters";
    private const string UNLOCKED_CHARACTERS_PREFS = "ld_unlockedCharacters";
    private const string PREFS_LOCKED_SELFIES = "ld_lockedSelfies";
    private const string PREFS_UNLOCKED_SELFIES = "ld_unlockedSelfies";

    /// <summary>
    /// Ids appended to the stored locked string in the same '#'-separated form the loaders split;
    /// the leading '#' separates them from the existing tail.
    /// </summary>
    private const string NEW_CHARACTERS_STRING = "#46#47#48#49#50#51#52#53#54#55";
    /// <summary>
    /// Selfie ids added together with the new characters, in the same format.
    /// </summary>
    private const string NEW_SELFIE_STRING = "#137#138#139#140#141#142#143#144#145#146#147#148#149#150#151#152#153#154#155#156#157#158#159#160#161#162#163#164#165#166#167";

    /// <summary>
    /// AreNewCharactersAlreadyIn searches for the text of this id to decide whether the append has
    /// already happened.
    /// </summary>
    public const int FIRST_NEW_CHARACTER_ID = 46;
    public const int FIRST_NEW_SELFIE_ID = 137;

    /// <summary>
    /// Matches from the first "#46" to the end of the string, so Regex.Replace drops that entry and
    /// everything after it: "3#9#46#47" becomes "3#9".
    /// </summary>
    private const string FIND_NEW_CHARACTERS_PATTERN = "#46.*";
    private const string FIND_NEW_SELFIES_PATTERN = "#137.*";

    /// <summary>
    /// Percent chance, compared with a roll between 0 and 100, that unlockStuff gives a selfie when
    /// both kinds of present are possible.
    /// </summary>
    const float GET_SELFIE_CHANCES = 10;
    const int NOT_FOUND = -1;

    /// <summary>
    /// Kind of the last unlock; set by each unlock method and read through LatestUnlocked.
    /// </summary>
    public enum PresentType { CHARACTER, SELFIE };
    PresentType latestUnlocked;
    public PresentType LatestUnlocked
    {
        get { return latestUnlocked; }
    }

    /// <summary>
    /// currentCups is the running total across all levels, and currentLevel is derived from it by
    /// dividing by CalendarProgressBar.GetMaxValue.
    /// </summary>
    int currentCharacter = 0;
    int currentLevel = 0;
    int currentCups = 0;

    /// <summary>
    /// Guards AddCharacterSubscription so the subscription child is reparented only once.
    /// </summary>
    bool isCharacterSubscriptionThere = false;

    public int LatestChar
    {
        get { return latestChar; }
    }

    public int CurrentCharacter
    {
        get { return currentCharacter; }
        set { currentCharacter = value; }
    }

    public int CurrentLevel
    {
        get { return currentLevel; }
        set { currentLevel = value; }
    }

    public int CurrentCups
    {
        get { return currentCups; }
        set { currentCups = value; }
    }

    /// <summary>
    /// While the component is enabled, each first reach of the top through Trophy shortens every
    /// special character's countdown by one day; OnDisable removes the same handler.
    /// </summary>
    void OnEnable()
    {
        Trophy.onReachTopFirstTimeEvent += ReduceAllSpecialCharactersUnlockDays;
    }

    void OnDisable()
    {
        Trophy.onReachTopFirstTimeEvent -= ReduceAllSpecialCharactersUnlockDays;
    }

    /// <summary>
    /// The counters are restored first because the unlock flags and the level computed below depend
    /// on latestChar, latestSelfie and currentCups; the list work in PostRequest and the countdown
    /// seeding come after.
    /// </summary>
    void Awake()
    {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        // A missing key falls back to zero, the state of a fresh install.
        if (PlayerPrefs.HasKey("currentCups"))
        {
            currentCups = PlayerPrefs.GetInt("currentCups");
        }
        else
        {
            currentCups = 0;
        }

        if (PlayerPrefs.HasKey("currentLevel"))
        {
            currentLevel = PlayerPrefs.GetInt("currentLevel");
        }
        else
        {
            currentLevel = 0;
        }

        if (PlayerPrefs.HasKey("latestChar"))
        {
            latestChar = PlayerPrefs.GetInt("latestChar");
        }
        else
        {
            latestChar = 0;
        }

        // Read with 0 as the default in one call; SetCurrentCharacter keeps this key up to date.
        currentCharacter = PlayerPrefs.GetInt("currentCharacter", 0);

        // Sets only the in-memory Unlocked flag; with latestChar 5, packs 0 to 5 are flagged.
        for (int i = 0; i < characterPacks.Count; i++)
        {
            if (IsCharacterIndexAvailable(i))
            {
                characterPacks[i].Unlocked = 1;
            }
        }

        // NOT_FOUND keeps the loop below from flagging selfie 0 when nothing has ever been
        // unlocked.
        if (PlayerPrefs.HasKey("latestSelfie"))
        {
            latestSelfie = PlayerPrefs.GetInt("latestSelfie");
        }
        else
        {
            latestSelfie = NOT_FOUND;
        }

        for (int i = 0; i < selfieShots.Count; i++)
        {
            if (i <= latestSelfie)
            {
                selfieShots[i].unlocked = 1;
            }
        }

        // The level is recomputed from cups rather than taken from the stored value; with a
        // maximum of 10, integer division turns 25 cups into level 2.
        PlayerPrefs.SetInt("currentLevel", currentCups / CalendarProgressBar.GetMaxValue());

        // saving the prefs right now for security
        PlayerPrefs.Save();

        // The same division, applied to the field.
        currentLevel = currentCups / CalendarProgressBar.GetMaxValue();

        PostRequest();

        InitSpecialCharactersUnlockDays();
    }

    /// <summary>
    /// True for every index up to and including latestChar, which is how the older save format
    /// marks unlocks.
    /// </summary>
    bool IsCharacterIndexAvailable(int index)
    {
        return index <= latestChar;
    }

    /// <summary>
    /// The string edits in CheckForNewCharacters must land before checkIfUpdated parses the same
    /// PlayerPrefs keys, or the new ids would be missing from the lists.
    /// </summary>
    void PostRequest()
    {
        CheckForNewCharacters();

        checkIfUpdated();

        // IMPORTANT: This method needs to be called in the end as we cannot garantee t order of the functions called above
        SortCharacterLists();        
    }

    /// <summary>
    /// Also publishes the date check on Globals; the append runs at most once per save because
    /// AreNewCharactersAlreadyIn looks for the first new id.
    /// </summary>
    void CheckForNewCharacters()
    {   
        Globals.isDateForNewCharacters = IsDateForNewCharacters();
            
        if (Globals.isDateForNewCharacters)
        {
            DebugNewCharacters("--IT IS THE SET DAY (OR LATER), WE CAN ADD NEW CHARACTERS NOW!");

            if (AreNewCharactersAlreadyIn())
            {
                DebugNewCharacters("-----The new characters are already in, no need to add them again");
            }
            else
            {
                DebugNewCharacters("-----NO NEW CHARACTERS ADDED YET, ADDING NOW!!!");
                AddNewCharactersAndSelfies();
            }
            
        }
        else
        {
            DebugNewCharacters("--Earlier than the set day, dont add new characters yet");
        }
    }

    /// <summary>
    /// Returns true unconditionally, so CheckForNewCharacters always takes the add branch.
    /// </summary>
    public static bool IsDateForNewCharacters()
    {
        return true;
    }

    /// <summary>
    /// Searches both raw stored strings for the text of FIRST_NEW_CHARACTER_ID; the strings are not
    /// parsed.
    /// </summary>
    bool AreNewCharactersAlreadyIn()
    {
        string lockedCharsStr = PlayerPrefs.GetString(LOCKED_CHARACTERS_PREFS, string.Empty);
        string unlockedCharsStr = PlayerPrefs.GetString(UNLOCKED_CHARACTERS_PREFS, string.Empty);

        string firstNewCharStr = FIRST_NEW_CHARACTER_ID.ToString();

        // it is already there if the first new character id is found
        return lockedCharsStr.Contains(firstNewCharStr) || unlockedCharsStr.Contains(firstNewCharStr);
    }

    /// <summary>
    /// Both strings are changed before a single PlayerPrefs.Save, so the pair is written together.
    /// </summary>
    void AddNewCharactersAndSelfies()
    {
        DebugNewCharacters("ADDING NEW CHARACTERS AND SELFIES...");
        AddNewCharacters();
        AddNewSelfies();
        PlayerPrefs.Save();
        DebugNewCharacters("NEW CHARACTERS AND SELFIES ADDED!");
    }

    /// <summary>
    /// Appends without looking at what is already stored; AreNewCharactersAlreadyIn is the guard.
    /// Stored "3#9" becomes "3#9#46#47…#55", and on an empty string the leading '#' yields an empty
    /// first token that the parser skips.
    /// </summary>
    void AddNewCharacters()
    {
        string lockedCharsStr = PlayerPrefs.GetString(LOCKED_CHARACTERS_PREFS, string.Empty);

        DebugNewCharacters("Current Locked Characters string: " + lockedCharsStr);

        string newCharsStr = lockedCharsStr + NEW_CHARACTERS_STRING;

        DebugNewCharacters("NEW Locked Characters string: " + newCharsStr);

        PlayerPrefs.SetString(LOCKED_CHARACTERS_PREFS, newCharsStr);
    }

    /// <summary>
    /// The same append as AddNewCharacters, for the selfie ids starting at FIRST_NEW_SELFIE_ID;
    /// this method does not check for an earlier append.
    /// </summary>
    void AddNewSelfies()
    {
        string lockedSelfiesStr = PlayerPrefs.GetString(PREFS_LOCKED_SELFIES, string.Empty);

        DebugNewCharacters("Current Locked Selfies string: " + lockedSelfiesStr);

        string newSelfiesStr = lockedSelfiesStr + NEW_SELFIE_STRING;

        DebugNewCharacters("NEW Locked SELFIES string: " + newSelfiesStr);

        PlayerPrefs.SetString(PREFS_LOCKED_SELFIES, newSelfiesStr);
    }

    /// <summary>
    /// Reverses AddNewCharactersAndSelfies on the stored strings only; the in-memory lists keep
    /// their ids until they are reloaded.
    /// </summary>
    public void RemoveNewCharactersAndSelfies()
    {
        DebugNewCharacters("REMOVING NEW CHARACTERS AND SELFIES...");
        RemoveNewCharacters();
        RemoveNewSelfies();
        PlayerPrefs.Save();
        DebugNewCharacters("NEW CHARACTERS AND SELFIES REMOVED!");
    }

    /// <summary>
    /// The pattern runs to the end of the string, so every id stored after the first "#46" is
    /// removed too.
    /// </summary>
    void RemoveNewCharacters()
    {
        string lockedCharsStr = PlayerPrefs.GetString(LOCKED_CHARACTERS_PREFS, string.Empty);

        DebugNewCharacters("Current Locked Characters string: " + lockedCharsStr);

        Regex rgx = new Regex(FIND_NEW_CHARACTERS_PATTERN);
        string newCharsStr = rgx.Replace(lockedCharsStr, string.Empty);

        DebugNewCharacters("NEW Locked Characters string: " + newCharsStr);

        PlayerPrefs.SetString(LOCKED_CHARACTERS_PREFS, newCharsStr);
    }

    /// <summary>
    /// The same cut for selfies, from the first "#137" to the end.
    /// </summary>
    void RemoveNewSelfies()
    {
        string lockedSelfiesStr = PlayerPrefs.GetString(PREFS_LOCKED_SELFIES, string.Empty);

       DebugNewCharacters("Current Locked Selfies string: " + lockedSelfiesStr);

        Regex rgx = new Regex(FIND_NEW_SELFIES_PATTERN);
        string newSelfiesStr = rgx.Replace(lockedSelfiesStr, string.Empty);

        DebugNewCharacters("NEW Locked Selfies string: " + newSelfiesStr);

        PlayerPrefs.SetString(PREFS_LOCKED_SELFIES, newSelfiesStr);
    }

    void DebugNewCharacters(string str)
    {
        if (DEBUG_NEW_CHARACTERS_ENABLED)
        {
            Debug.Log(str);
        }
    }

    /// <summary>
    /// Past the last present it returns 0 instead of throwing.
    /// </summary>
    public int TotalCupsForNextPresent()
    {
        if (presentList.Count > currentLevel)
        {
            return presentList[currentLevel].cost;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Every level needs the same number of cups, the progress bar's maximum, whatever the current
    /// level.
    /// </summary>
    public int CupsForNextPresent()
    {
        return CalendarProgressBar.GetMaxValue();
    }

    public CharacterPack GetCurrentCharacter()
    {
        return characterPacks[currentCharacter];
    }

    /// <summary>
    /// There is no range check; an index outside characterPacks throws, which the character loaders
    /// catch to skip bad tokens.
    /// </summary>
    public CharacterPack GetCharacterWithIndex(int c)
    {
        return characterPacks[c];
    }

    /// <summary>
    /// A reference lookup that returns -1 for a pack not in characterPacks.
    /// </summary>
    public int GetIndexForCharacter(CharacterPack character)
    {
        return characterPacks.IndexOf(character);
    }

    /// <summary>
    /// Cups gathered within the current level: with a maximum of 10, level 2 and 23 cups, this
    /// gives 3.
    /// </summary>
    public int CupsCollectedForPresent()
    {
        return currentCups - (currentLevel * CalendarProgressBar.GetMaxValue());
    }

    /// <summary>
    /// Returns true when this call crossed into the next level and triggered an unlock. At most one
    /// level is gained per call, however large the amount.
    /// </summary>
    public bool AddCups(int amount)
    {
        bool levelUp = false;
        // Total at which the current level ends: level 1 with a maximum of 10 gives 20.
        int nextTotal = (currentLevel + 1) * CalendarProgressBar.GetMaxValue();

        // A player's very first cups are replaced by a full level's worth, so the first call
        // reaches nextTotal from zero and unlocks a present at once.
        int cupsToAdd = IsUserFirstPoints() ? CalendarProgressBar.GetMaxValue() : amount;

        // When no non-special character and no selfie is left to win, the cups are discarded and
        // nothing is saved.
        if (IsAnyCharacterAvailable() || availableSelfies.Count > 0 || lockedSelfies.Count > 0)
        {
            currentCups += cupsToAdd;

            // For example, 18 cups plus 5 makes 23, which is at least 20, so unlockStuff runs and
            // the level rises from 1 to 2.
            if (currentCups >= nextTotal)
            {
                //have to unlock stuff
                unlockStuff();

                levelUp = true;

                currentLevel++;
                PlayerPrefs.SetInt("currentLevel", currentLevel);
            }

            //let's just save this :)
            PlayerPrefs.SetInt("currentCups", currentCups);
        }

        return levelUp;
    }

    /// <summary>
    /// Reads through instance rather than this, so it returns false before any manager has run
    /// Awake.
    /// </summary>
    public bool IsUserFirstPoints()
    {
        if (!instance)
        {
            return false;
        }

        return instance.CurrentCups == 0 && instance.CurrentLevel == 0;
    }

    /// <summary>
    /// Adds to the total without checking level thresholds or unlocks; the next AddCups compares
    /// against the new total.
    /// </summary>
    public void AddJustCups(int amount)
    {
        currentCups += amount;
        PlayerPrefs.SetInt("currentCups", currentCups);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Raises latestChar by one instead of setting it to index, which matches the "every index up
    /// to latestChar" rule of the old format; indexes at or past the pack count are ignored.
    /// </summary>
    public void UnlockCharacter(int index)
    {
        if (index < characterPacks.Count)
        {
            characterPacks[index].Unlocked = 1;
            latestChar++;
            PlayerPrefs.SetInt("latestChar", latestChar);

            latestUnlocked = PresentType.CHARACTER;
        }
    }

    /// <summary>
    /// Like UnlockCharacter, this moves latestSelfie forward by one rather than to index, and
    /// throws for an index outside selfieShots.
    /// </summary>
    public void UnlockSelfie(int index)
    {
        SelfieShot ss = selfieShots[index];
        ss.unlocked = 1;

        latestUnlocked = PresentType.SELFIE;

        latestSelfie++;
        PlayerPrefs.SetInt("latestSelfie", latestSelfie);
    }

    /// <summary>
    /// Indexes characterPacks directly, so latestChar must be within range.
    /// </summary>
    public CharacterPack GetLatestCharacterUnlock()
    {
        return characterPacks[latestChar];
    }

    public SelfieShot GetLatestSelfieUnlocked()
    {
        if (latestSelfie >= 0)
        {
            return selfieShots[latestSelfie];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Compares characterRef with the given id across all selfies, locked or not.
    /// </summary>
    public List<SelfieShot> GetSelfiesForCharacter(int ID)
    {
        List<SelfieShot> sl = new List<SelfieShot>();

        for (int i = 0; i < selfieShots.Count; i++)
        {
            if (selfieShots[i].characterRef == ID)
            {
                sl.Add(selfieShots[i]);
            }
        }

        return sl;
    }

    /// <summary>
    /// Counts unlocked selfies whose characterRef equals ID and caps the result at 3, so five
    /// matches give 3.
    /// </summary>
    public int GetUnlockedSelfiesForCharacterNew(int ID)
    {
        int c = 0;
        for (int i = 0; i < unlockedSelfies.Count; i++)
        {
            if (selfieShots[unlockedSelfies[i]].characterRef == ID)
            {
                c++;
            }
        }
        if (c > 3)
        {
            c = 3;
        }
        return c;
    }

    public List<SelfieShot> GetUnlockedSelfiesForCharacter(int ID)
    {
        List<SelfieShot> sl = new List<SelfieShot>();

        for (int i = 0; i < unlockedSelfies.Count; i++)
        {
            if (selfieShots[unlockedSelfies[i]].characterRef == ID)
            {
                sl.Add(selfieShots[unlockedSelfies[i]]);
            }
        }

        return sl;
    }

    public SelfieShot GetRandomSelfie()
    {
        int ID = GetCurrentCharacter().characterID;
        return GetRandomSelfie(ID);
    }

    /// <summary>
    /// Picks only among that character's unlocked selfies; returns null when the player has none.
    /// </summary>
    public SelfieShot GetRandomSelfie(int ID)
    {
        List<SelfieShot> sl = GetUnlockedSelfiesForCharacter(ID);

        if (sl.Count == 0)
        {
            return null;
        }

        // The int overload of Random.Range excludes the upper bound, so every position from 0 to
        // Count - 1 can be chosen.
        return sl[UnityEngine.Random.Range(0, sl.Count)];
    }

    /// <summary>
    /// An index at or past the pack count is ignored and leaves both the field and the stored value
    /// unchanged.
    /// </summary>
    public void SetCurrentCharacter(int index)
    {
        Debug.Log("current character index:" + index);
        if (index < characterPacks.Count)
        {
            currentCharacter = index;
            PlayerPrefs.SetInt("currentCharacter", index);
        }
    }

    /// <summary>
    /// Copies each sprite list of the current pack into new arrays on the Player and then calls
    /// RefreshCharacter, so it must run after CurrentCharacter is set. Later edits to the pack
    /// lists do not reach these arrays.
    /// </summary>
    public void SetupAnims(Player p)
    {
        p.runningSprites = characterPacks[currentCharacter].runningAnim.ToArray();

        p.rollingSprites = characterPacks[currentCharacter].rollingAnim.ToArray();

        p.slideSprites = characterPacks[currentCharacter].slideAnim.ToArray();
        p.dropSprites = characterPacks[currentCharacter].dropAnim.ToArray();

        p.robotHeadOpenRunningSprites = characterPacks[currentCharacter].robotHeadRunningAnim.openAnim.ToArray();
        p.robotHeadCloseRunningSprites = characterPacks[currentCharacter].robotHeadRunningAnim.closeAnim.ToArray();

        p.robotHeadOpenJumpSprites = characterPacks[currentCharacter].robotHeadJumpAnim.openAnim.ToArray();
        p.robotHeadCloseJumpSprites = characterPacks[currentCharacter].robotHeadJumpAnim.closeAnim.ToArray();

        p.robotHeadOpenFallSprites = characterPacks[currentCharacter].robotHeadFallAnim.openAnim.ToArray();
        p.robotHeadCloseFallSprites = characterPacks[currentCharacter].robotHeadFallAnim.closeAnim.ToArray();

        p.robotHeadOpenRollingSprites = characterPacks[currentCharacter].robotHeadRollingAnim.openAnim.ToArray();
        p.robotHeadCloseRollingSprites = characterPacks[currentCharacter].robotHeadRollingAnim.closeAnim.ToArray();

        p.robotHeadOpenSlideSprites = characterPacks[currentCharacter].robotHeadSlideAnim.openAnim.ToArray();
        p.robotHeadCloseSlideSprites = characterPacks[currentCharacter].robotHeadSlideAnim.closeAnim.ToArray();
        p.fireblastSprites = characterPacks[currentCharacter].fireblastAnim.ToArray();

        // Only the muscle character gets the small-form and transformation frames; for other
        // characters these Player arrays keep whatever they already held.
        if (p.IsCurrentCharacterMuscleYolk())
        {
            p.dropkickSprites = characterPacks[currentCharacter].dropkickAnim.ToArray();
            p.punchSprites = characterPacks[currentCharacter].punchAnim.ToArray();
            p.piledriverSprites = characterPacks[currentCharacter].piledriverAnim.ToArray();

            p.transformationBigStartSprites = characterPacks[currentCharacter].muscleTransformBigStartAnim.ToArray();
            p.transformationBigFallingSprites = characterPacks[currentCharacter].muscleTransformBigFallingAnim.ToArray();
            p.transformationBigGroundedSprites = characterPacks[currentCharacter].muscleTransformBigGroundedAnim.ToArray();
            p.transformationSmallHitSprites = characterPacks[currentCharacter].muscleTransformSmallHit.ToArray();
            p.transformationSmallFallingSprites = characterPacks[currentCharacter].muscleTransformSmallFalling.ToArray();
            p.transformationSmallGroundedSprites = characterPacks[currentCharacter].muscleTransformSmallGrounded.ToArray();

            p.smallYolkRunningSprites = characterPacks[currentCharacter].smallYolkRunningAnim.ToArray();
            p.smallYolkSlideSprites = characterPacks[currentCharacter].smallYolkSlideAnim.ToArray();

            // Writes into the first slot of an existing Player array, so that array needs at least
            // one element.
            p.smallYolkJumpSprites[0] = characterPacks[currentCharacter].smallYolkJumpSprite;
            p.smallYolkFallSprites[0] = characterPacks[currentCharacter].smallYolkFallSprite;

            p.smallYolkRollingSprites = characterPacks[currentCharacter].smallYolkRollingAnim.ToArray();

            // Death frames are the character's own followed by the shared ones: 4 own frames and 3
            // defaults give 7 slots, with own frames at 0 to 3 and defaults at 4 to 6.
            Sprite[] deathArray = new Sprite[characterPacks[currentCharacter].smallYolkDeathAnim.Count + defaultDeathFrames.Count];
            characterPacks[currentCharacter].smallYolkDeathAnim.CopyTo(deathArray, 0);
            defaultDeathFrames.CopyTo(deathArray, characterPacks[currentCharacter].smallYolkDeathAnim.Count);
            p.smallYolkDeathSprites = deathArray;

            // Respawn reverses that order: shared frames first, the character's own after them.
            Sprite[] respawnArray = new Sprite[characterPacks[currentCharacter].smallYolkRespawnAnim.Count + defaultRespawnFrames.Count];
            defaultRespawnFrames.CopyTo(respawnArray, 0);
            characterPacks[currentCharacter].smallYolkRespawnAnim.CopyTo(respawnArray, defaultRespawnFrames.Count);
            p.smallYolkRespawnSprites = respawnArray;

            // The finish sequence ends with the shared beam frames.
            Sprite[] finishArray = new Sprite[characterPacks[currentCharacter].smallYolkFinishAnim.Count + defaultBeamFrames.Count];
            characterPacks[currentCharacter].smallYolkFinishAnim.CopyTo(finishArray, 0);
            defaultBeamFrames.CopyTo(finishArray, characterPacks[currentCharacter].smallYolkFinishAnim.Count);
            p.smallYolkFinishSprites = finishArray;
        }

        // The same three compositions as in the muscle branch, applied to the normal-form arrays
        // for every character.
        Sprite[] deathSpritesArray = new Sprite[characterPacks[currentCharacter].deathAnim.Count + defaultDeathFrames.Count];
        characterPacks[currentCharacter].deathAnim.CopyTo(deathSpritesArray, 0);
        defaultDeathFrames.CopyTo(deathSpritesArray, characterPacks[currentCharacter].deathAnim.Count);
        p.deathSprites = deathSpritesArray;

        Sprite[] respawnSpritesArray = new Sprite[characterPacks[currentCharacter].respawnAnim.Count + defaultRespawnFrames.Count];
        defaultRespawnFrames.CopyTo(respawnSpritesArray, 0);
        characterPacks[currentCharacter].respawnAnim.CopyTo(respawnSpritesArray, defaultRespawnFrames.Count);
        p.respawnSprites = respawnSpritesArray;

        Sprite[] finishSpritesArray = new Sprite[characterPacks[currentCharacter].finishAnim.Count + defaultBeamFrames.Count];
        characterPacks[currentCharacter].finishAnim.CopyTo(finishSpritesArray, 0);
        defaultBeamFrames.CopyTo(finishSpritesArray, characterPacks[currentCharacter].finishAnim.Count);
        p.finishSprites = finishSpritesArray;

        // Single-sprite poses go into slot 0 of the Player's existing arrays.
        p.jumpSprites[0] = characterPacks[currentCharacter].jumpSprite;
        p.fallSprites[0] = characterPacks[currentCharacter].fallSprite;

        // Runs last so the Player sees the full set of arrays assigned above.
        p.RefreshCharacter();
    }

    //get dat shit from ya file!
    public void reloadPrefs()
    {
        // Merges saved values into memory by keeping the larger of each, so a reload never lowers
        // cups, level or unlock counters; with 30 cups in memory and 25 saved, 30 stays.
        int v = PlayerPrefs.GetInt("currentCups", 0);
        if (v > currentCups) { currentCups = v; }

        v = PlayerPrefs.GetInt("currentCharacter", 0);

        v = PlayerPrefs.GetInt("currentLevel", 0);
        if (v > currentLevel) { currentLevel = v; }

        v = PlayerPrefs.GetInt("latestChar", 0);
        if (v > latestChar) { latestChar = v; }

        // Defaults to -1, so a missing key reads as "no selfie" and never raises latestSelfie.
        v = PlayerPrefs.GetInt("latestSelfie", -1);
        if (v > latestSelfie) { latestSelfie = v; }
    }

    /// <summary>
    /// Raised at the end of checkIfUpdated, after all lists are loaded and any migration has run.
    /// </summary>
    public delegate void OnUpdateCharactersPrefs();
    public static event OnUpdateCharactersPrefs onUpdateCharactersPrefs;

    /// <summary>
    /// Parses the five stored strings into lists in a fixed order. Characters come first because
    /// makeCharactersSelfiesAvailable moves selfies according to unlockedCharacters.
    /// </summary>
    public void checkIfUpdated()
    {
        // The value 22 marks a save already in the list-based format; any other value, or an empty
        // unlocked list, sends the save through updateToNewSystem.
        int ver = PlayerPrefs.GetInt("version", 0);

        // load locked and unlocked characters strings into int lists
        loadLockedCharacters();
        loadUnlockedCharacters();

        // load locked and unlocked selfies strings into int lists
        loadLockedSelfies();
        loadUnlockedSelfies();

        // load available selfies string into int lists
        loadAvailableSelfies();

        // check which of the locked selfies are available by checking against the unlocked characters
        makeCharactersSelfiesAvailable();

        //been updated
        if (ver != 22 || unlockedCharacters.Count == 0)
        {
            Debug.Log("########## incorrect version or mismatch with unlocked characters!");
            updateToNewSystem();
        }

        if(onUpdateCharactersPrefs != null)
        {
            onUpdateCharactersPrefs();
        }
    }

    /// <summary>
    /// Fills the lists from the older counters, stamps the version, makes the selfies of owned
    /// characters available and writes everything back before recomputing the level.
    /// </summary>
    public void updateToNewSystem()
    {
        convertOldVersionCharactersToNewSystem();
        convertOldVersionSelfiesToNewSystem();

        PlayerPrefs.SetInt("version", 22);

        makeCharactersSelfiesAvailable();

        saveCharactersAndSelfies();

        currentLevel = currentCups / CalendarProgressBar.GetMaxValue();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A character already in either list keeps its place. The rest are unlocked if their index is
    /// at most latestChar and locked otherwise, so latestChar 5 unlocks 0 to 5.
    /// </summary>
    public void convertOldVersionCharactersToNewSystem()
    {
        for (int i = 0; i < characterPacks.Count; i++)
        {
            if (isCharacterAlreadyAdded(i))
            {
                continue;
            }
            else if(i <= latestChar)
            {
                AddToUnlockedCharacters(i);
            }
            else
            {
                AddToLockedCharacters(i);
            }
        }
    }

    /// <summary>
    /// Keeps a character in at most one list: it leaves lockedCharacters before it goes into
    /// unlockedCharacters, and a repeat add does nothing.
    /// </summary>
    public void AddToUnlockedCharacters(int index)
    {
        if (unlockedCharacters.Contains(index))
        {
            return;
        }

        // remove it from locked before adding to unlocked so 2 instances don't happen
        if (lockedCharacters.Contains(index))
        {
            lockedCharacters.Remove(index);
        }

        unlockedCharacters.Add(index);
    }

    /// <summary>
    /// Never locks a character the player already owns, and never adds a duplicate.
    /// </summary>
    public void AddToLockedCharacters(int index)
    {
        if (lockedCharacters.Contains(index))
        {
            return;
        }

        // character already unlocked, no need to lock it
        if (unlockedCharacters.Contains(index))
        {
            return;
        }

        lockedCharacters.Add(index);
    }

    /// <summary>
    /// Linear scans of both lists; true if the index appears in either.
    /// </summary>
    public bool isCharacterAlreadyAdded(int character)
    {
        if (isCharacterAlreadyAddedToLocked(character))
        {
            return true;
        }

        if (isCharacterAlreadyAddedToUnlocked(character))
        {
            return true;
        }

        return false;
    }

    public bool isCharacterAlreadyAddedToUnlocked(int character)
    {
        for (int i = 0; i < unlockedCharacters.Count; i++)
        {
            if (unlockedCharacters[i] == character)
            {
                return true;
            }
        }

        return false;
    }

    public bool isCharacterAlreadyAddedToLocked(int character)
    {
        for (int i = 0; i < lockedCharacters.Count; i++)
        {
            if (lockedCharacters[i] == character)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A selfie not yet in any of the three lists is sorted by its in-memory unlocked flag, which
    /// Awake set from latestSelfie.
    /// </summary>
    public void convertOldVersionSelfiesToNewSystem()
    {
        for (int i = 0; i < selfieShots.Count; i++)
        {
            if (isSelfieAlreadyAdded(i))
            {
                continue;
            }
            else if (selfieShots[i].unlocked == 1)
            {
                unlockedSelfies.Add(i);
            }
            else
            {
                lockedSelfies.Add(i);
            }
        }
    }

    /// <summary>
    /// Checks all three selfie lists, so migration does not add an available selfie again as locked
    /// or unlocked.
    /// </summary>
    public bool isSelfieAlreadyAdded(int selfie)
    {
        if (isSelfieAlreadyAddedToLocked(selfie))
        {
            return true;
        }

        if (isSelfieAlreadyAddedToUnlocked(selfie))
        {
            return true;
        }

        if (isSelfieAlreadyAddedToAvailable(selfie))
        {
            return true;
        }

        return false;
    }

    public bool isSelfieAlreadyAddedToUnlocked(int selfie)
    {
        for (int i = 0; i < unlockedSelfies.Count; i++)
        {
            if (unlockedSelfies[i] == selfie)
            {
                return true;
            }
        }

        return false;
    }

    public bool isSelfieAlreadyAddedToLocked(int selfie)
    {
        for (int i = 0; i < lockedSelfies.Count; i++)
        {
            if (lockedSelfies[i] == selfie)
            {
                return true;
            }
        }

        return false;
    }

    public bool isSelfieAlreadyAddedToAvailable(int selfie)
    {
        for (int i = 0; i < availableSelfies.Count; i++)
        {
            if (availableSelfies[i] == selfie)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Rebuilds unlockedCharacters from the stored '#'-separated string.
    /// </summary>
    public void loadUnlockedCharacters()
    {
        string uStr = PlayerPrefs.GetString(UNLOCKED_CHARACTERS_PREFS, string.Empty);
        // Splitting an empty string yields one empty token, which int.Parse rejects and the empty
        // catch skips.
        string[] uStrArray = uStr.Split('#');

        unlockedCharacters.Clear();

        for (int i = 0; i < uStrArray.Length; i++)
        {
            try
            {
                // A token that fails to parse, or an index past characterPacks that makes
                // GetCharacterWithIndex throw, is skipped by the empty catch below.
                int n = int.Parse(uStrArray[i]);

                // Special characters are filtered out here, so after a load their place in the
                // lists comes only from later calls such as migration or GrantSpecialCharacter.
                if (ShouldCharacterBeLoadedFromPlayerPrefs(n))
                {
                    AddToUnlockedCharacters(n);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// The same parsing as loadUnlockedCharacters, with an early return for an empty string.
    /// </summary>
    public void loadLockedCharacters()
    {
        string lStr = PlayerPrefs.GetString(LOCKED_CHARACTERS_PREFS, string.Empty);
        string[] lStrArray = lStr.Split('#');

        lockedCharacters.Clear();

        if (lStr == string.Empty)
        {
            return;
        }
        
        for (int i = 0; i < lStrArray.Length; i++)
        {
            try
            {
                int n = int.Parse(lStrArray[i]);

                if (ShouldCharacterBeLoadedFromPlayerPrefs(n))
                {
                    AddToLockedCharacters(n);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// True for every pack not flagged isSpecialCharacter; throws for an index outside
    /// characterPacks.
    /// </summary>
    bool ShouldCharacterBeLoadedFromPlayerPrefs(int charIndex)
    {
        if (GetCharacterWithIndex(charIndex).isSpecialCharacter)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Unlike the character loaders, the selfie loaders keep duplicates and do not range-check the
    /// ids.
    /// </summary>
    public void loadUnlockedSelfies()
    {
        string usStr = PlayerPrefs.GetString(PREFS_UNLOCKED_SELFIES, string.Empty);
        string[] lSelfiesArray = usStr.Split('#');

        unlockedSelfies.Clear();

        if (usStr == string.Empty)
        {
            return;
        }

        for (int i = 0; i < lSelfiesArray.Length; i++)
        {
            try
            {
                int n = int.Parse(lSelfiesArray[i]);
                unlockedSelfies.Add(n);
            }
            catch (Exception)
            {
            }
        }
    }

    public void loadLockedSelfies()
    {
        string lsStr = PlayerPrefs.GetString(PREFS_LOCKED_SELFIES, string.Empty);
        string[] lSelfiesArray = lsStr.Split('#');

        lockedSelfies.Clear();

        if (lsStr == string.Empty)
        {
            return;
        }

        for (int i = 0; i < lSelfiesArray.Length; i++)
        {
            try
            {
                int n = int.Parse(lSelfiesArray[i]);
                lockedSelfies.Add(n);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// The available list has its own key, which saveCharactersAndSelfies writes.
    /// </summary>
    public void loadAvailableSelfies()
    {
        string asStr = PlayerPrefs.GetString("ld_availableSelfies", string.Empty);
        string[] lSelfiesArray = asStr.Split('#');

        availableSelfies.Clear();

        if (asStr == string.Empty)
        {
            return;
        }

        for (int i = 0; i < lSelfiesArray.Length; i++)
        {
            try
            {
                int n = int.Parse(lSelfiesArray[i]);
                availableSelfies.Add(n);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Serialises the list without duplicates, keeping the order of first appearance and putting
    /// '#' only between entries: [3, 1, 3] becomes "3#1".
    /// </summary>
    public string getUnlockedCharactersString()
    {
        StringBuilder sb = new StringBuilder();

        // create a copy which only contains unique elements
        List<int> copyList = new List<int>();
        for (int i = 0; i < unlockedCharacters.Count; i++)
        {
            if (!copyList.Contains(unlockedCharacters[i]))
            {
                copyList.Add(unlockedCharacters[i]);
            }
        }

        // There is no separator after the last entry, which matches how the loaders split.
        for (int i = 0; i < copyList.Count; i++)
        {
            sb.Append(copyList[i].ToString());
            if (i != copyList.Count - 1)
            {
                sb.Append("#");
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// The same dedupe-and-join as getUnlockedCharactersString, for lockedCharacters.
    /// </summary>
    public string getLockedCharactersString()
    {
        StringBuilder sb = new StringBuilder();

        // create a copy which only contains unique elements
        List<int> copyList = new List<int>();
        for (int i = 0; i < lockedCharacters.Count; i++)
        {
            if (!copyList.Contains(lockedCharacters[i]))
            {
                copyList.Add(lockedCharacters[i]);
            }
        }

        for (int i = 0; i < copyList.Count; i++)
        {
            sb.Append(copyList[i].ToString());
            if (i != copyList.Count - 1)
            {
                sb.Append("#");
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// The same dedupe-and-join, for unlockedSelfies.
    /// </summary>
    public string getUnlockedSelfiesString()
    {
        StringBuilder sb = new StringBuilder();

        // create a copy which only contains unique elements
        List<int> copyList = new List<int>();
        for (int i = 0; i < unlockedSelfies.Count; i++)
        {
            if (!copyList.Contains(unlockedSelfies[i]))
            {
                copyList.Add(unlockedSelfies[i]);
            }
        }

        for (int i = 0; i < copyList.Count; i++)
        {
            sb.Append(copyList[i].ToString());
            if (i != copyList.Count - 1)
            {
                sb.Append("#");
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// The same dedupe-and-join, for lockedSelfies.
    /// </summary>
    public string getLockedSelfiesString()
    {
        StringBuilder sb = new StringBuilder();

        // create a copy which only contains unique elements
        List<int> copyList = new List<int>();
        for (int i = 0; i < lockedSelfies.Count; i++)
        {
            if (!copyList.Contains(lockedSelfies[i]))
            {
                copyList.Add(lockedSelfies[i]);
            }
        }

        for (int i = 0; i < copyList.Count; i++)
        {
            sb.Append(copyList[i].ToString());
            if (i != copyList.Count - 1)
            {
                sb.Append("#");
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// The same dedupe-and-join, for availableSelfies.
    /// </summary>
    public string getAvailableSelfiesString()
    {
        StringBuilder sb = new StringBuilder();

        // create a copy which only contains unique elements
        List<int> copyList = new List<int>();
        for (int i = 0; i < availableSelfies.Count; i++)
        {
            if (!copyList.Contains(availableSelfies[i]))
            {
                copyList.Add(availableSelfies[i]);
            }
        }

        for (int i = 0; i < copyList.Count; i++)
        {
            sb.Append(copyList[i].ToString());
            if (i != copyList.Count - 1)
            {
                sb.Append("#");
            }
        }

        return sb.ToString();
    }
    

    /// <summary>
    /// Writes all five lists under the keys the loaders read. A later checkIfUpdated restores the
    /// same lists without duplicates, and without special characters in the character lists.
    /// </summary>
    public void saveCharactersAndSelfies()
    {
        Debug.Log("saveCharactersAndSelfies() mehtod");
        PlayerPrefs.SetString(LOCKED_CHARACTERS_PREFS, getLockedCharactersString());
        PlayerPrefs.SetString(UNLOCKED_CHARACTERS_PREFS, getUnlockedCharactersString());

        PlayerPrefs.SetString("ld_availableSelfies", getAvailableSelfiesString());
        PlayerPrefs.SetString(PREFS_LOCKED_SELFIES, getLockedSelfiesString());
        PlayerPrefs.SetString(PREFS_UNLOCKED_SELFIES, getUnlockedSelfiesString());

        PlayerPrefsUtil.Save();
    }

    /* used by CharacterCard itself, the position in the (lockedCharacters) List is stored within the card */
    public void moveCharacterFromLockedToUnlocked(int lockedCharacterPosition)
    {
        // Positions outside the list are ignored; the caller passes a position in
        // lockedCharacters, not a character index.
        if (lockedCharacterPosition >= lockedCharacters.Count || lockedCharacterPosition < 0)
        {
            return;
        }

        AddToUnlockedCharacters(lockedCharacters[lockedCharacterPosition]);
    }

    // will be available if player has unlocked the character when playing the game
    public void moveSelfiesFromLockedToAvailable(int character)
    {
        // Walks backwards so RemoveAt does not shift entries that are still to be visited; a
        // selfie already in availableSelfies stays in lockedSelfies.
        for (int i = lockedSelfies.Count - 1; i >= 0; i--)
        {
            // Compares characterRef with the value passed in, which makeCharactersSelfiesAvailable
            // takes from unlockedCharacters.
            if (selfieShots[lockedSelfies[i]].characterRef == character && !isSelfieAlreadyAddedToAvailable(lockedSelfies[i]))
            {
                availableSelfies.Add(lockedSelfies[i]);
                lockedSelfies.RemoveAt(i);
            }
        }
    }

    // index is the position of the selfie in the availableSelfies list
    public void moveSelfieFromAvailableToUnlocked(int index)
    {
        // index is a position, so a caller looping over this list must go from the end; nothing
        // here stops the same id from appearing twice in unlockedSelfies.
        int selfie = availableSelfies[index];
        unlockedSelfies.Add(selfie);
        availableSelfies.RemoveAt(index);
    }

    public void moveSelfieFromLockedToUnlocked(int index)
    {
        int selfie = lockedSelfies[index];
        unlockedSelfies.Add(selfie);
        lockedSelfies.RemoveAt(index);
    }

    /// <summary>
    /// Run after character unlocks so that each owned character's selfies become winnable presents.
    /// </summary>
    public void makeCharactersSelfiesAvailable()
    {
        for (int i = 0; i < unlockedCharacters.Count; i++)
        {
            moveSelfiesFromLockedToAvailable(unlockedCharacters[i]);
        }
    }

    /// <summary>
    /// Grants every selfie of the character at once, from both the available and the locked list;
    /// both loops run backwards for the same removal reason as moveSelfiesFromLockedToAvailable.
    /// </summary>
    public void unlockSelfiesForGivenCharacterIndex(int characterIndex)
    {
        for (int i = availableSelfies.Count - 1; i >= 0; i--)
        {
            if (selfieShots[availableSelfies[i]].characterRef == characterIndex)
            {
                moveSelfieFromAvailableToUnlocked(i);
            }
        }

        for (int i = lockedSelfies.Count - 1; i >= 0; i--)
        {
            if (selfieShots[lockedSelfies[i]].characterRef == characterIndex)
            {
                moveSelfieFromLockedToUnlocked(i);
            }
        }
    }

    /// <summary>
    /// Chooses and grants one present, then saves all lists.
    /// </summary>
    public void unlockStuff()
    {
        // The cache is rebuilt first so the character check and the random position below use the
        // current locked list.
        RefreshAvailableLockedCharacters();

        // The float overload of Random.Range includes both ends, so the roll lies between 0 and
        // 100.
        float getSelfie = UnityEngine.Random.Range(0f, 100f);
        // Despite the name, true means no selfie can be won, so the character path is taken
        // without using the roll.
        bool forceSelfie = IsAnySelfieAvailable() ? false : true;

        if (forceSelfie)
        {
            unlockCharacter();
            saveCharactersAndSelfies();
            return;
        }

        // A roll of 7.3 is below 10 and gives a selfie. A roll of 42.0 gives a character when a
        // non-special one is locked, and falls back to a selfie otherwise.
        if (getSelfie < GET_SELFIE_CHANCES)
        {
            unlockSelfie();
        }
        else
        {
            if (IsAnyCharacterAvailable())
            {
                unlockCharacter();
            }
            else
            {
                unlockSelfie();
            }
        }

        saveCharactersAndSelfies();
    }

    /// <summary>
    /// The same test as IsAnySelfieAvailable, exposed publicly.
    /// </summary>
    public bool areSelfiesAvailable()
    {
        if (availableSelfies.Count > 0)
        {
            return true;
        }

        return false;
    }

    //for now just randomise this, use the selfieRandomizationCards thing later on
    public void unlockSelfie()
    {
        int unlocked = 0;

        // Returns with no change and no tracking event when no selfie is available.
        if (availableSelfies.Count == 0)
        {
            return;
        }

        // The id is read before the move because moveSelfieFromAvailableToUnlocked removes that
        // position from the list.
        int getRandomAvailableSelfie = UnityEngine.Random.Range(0, availableSelfies.Count);
        unlocked = availableSelfies[getRandomAvailableSelfie];

        moveSelfieFromAvailableToUnlocked(getRandomAvailableSelfie);

        latestUnlocked = PresentType.SELFIE;
        // Here latestSelfie becomes the selfie id itself, unlike UnlockSelfie, which counts up by
        // one.
        latestSelfie = unlocked;

        // The fruit count is -1 when no player object exists, as in the character path.
        GameServices.TrackEventPresentUnlocked("present_unlocked", Globals.lastPlayedDay.ToString("yyMMdd"), CheckpointCounter.lastCheckpointVisited, Player.instance == null ? -1 : Player.instance.FruitCount, Globals.lastChunkWhereDied,
            instance.GetCurrentCharacter().characterName, "selfie", latestSelfie.ToString());
    }

    /// <summary>
    /// Matches on characterID rather than on pack index, and returns the position in
    /// lockedCharacters or NOT_FOUND.
    /// </summary>
    public int findCharacterInLockedCharacters(int c)
    {
        for (int i = 0; i < lockedCharacters.Count; i++)
        {
            if (characterPacks[lockedCharacters[i]].characterID == c)
            {
                return i;
            }
        }

        return NOT_FOUND;
    }

    /* exposed method. It always shows the popup*/
    public void unlockCharacter()
    {
        // Leaves everything unchanged when no non-special character is locked.
        if (!IsAnyCharacterAvailable())
        {
            return;
        }

        // This is a position in availableLockedCharacters, which the overload below resolves with
        // allowSpecials false.
        int getRandomAvailableCharacterPos = GetRandomAvailableCharacterPos();
        unlockCharacter(getRandomAvailableCharacterPos);
    }


    /// <summary>
    /// Unlike the random path, this can unlock a special character because it passes allowSpecials
    /// true.
    /// </summary>
    public void unlockCharacterWithIndex(int index)
    {
        // Turns a character index into its position in lockedCharacters; an index that is not
        // locked leaves everything unchanged.
        int lockedPosition = GetLockedCharacterPosByIndex(index);

        if(lockedPosition == NOT_FOUND)
        {
            return;
        }

        unlockCharacter(lockedPosition, true);
    }

    /// <summary>
    /// Returns the position in lockedCharacters, or NOT_FOUND when the index is not there.
    /// </summary>
    public int GetLockedCharacterPosByIndex(int index)
    {
        // seems from this list it could be counted as character position
        if (lockedCharacters.Contains(index))
        {
            return lockedCharacters.IndexOf(index);
        }

        return NOT_FOUND;
    }

    /// <summary>
    /// lockedCharPosition indexes lockedCharacters when allowSpecials is true and
    /// availableLockedCharacters otherwise; a position at or past the list length is ignored.
    /// </summary>
    public void unlockCharacter(int lockedCharPosition, bool allowSpecials = false)
    {
        if (!IsCharacterByPosAvailableToUnlock(lockedCharPosition, allowSpecials))
        {
            return;
        }

        // Resolves the position in the same list that the check above used.
        int getIndexForLockedCharacterPos = GetAvailableLockedCharacterIndexByPos(lockedCharPosition, allowSpecials);

        // This also removes the character from lockedCharacters; availableLockedCharacters stays
        // as it is until its next rebuild.
        AddToUnlockedCharacters(getIndexForLockedCharacterPos);
        // Moves the new owner's locked selfies into availableSelfies.
        makeCharactersSelfiesAvailable();

        latestUnlocked = PresentType.CHARACTER;

        // mh, this is a bit weird. allowSpecials will be false by default, specially when adding cups only
        // ideally it would show the popup when the time expired and special character has been added to unlock
        // however logically if the special character was not in the available list to unlock it means
        // it was already unlocked, so really this is not needed at all and just some edge case, right?
        if (!GetCharacterWithIndex(getIndexForLockedCharacterPos).isSpecialCharacter)
        {
            // Set to the pack index rather than incremented, and saved at once.
            latestChar = getIndexForLockedCharacterPos;

            PlayerPrefsUtil.SetInt("latestChar", latestChar);
            PlayerPrefs.Save();
        }


        // The event names both the character currently being played and the one at latestChar.
        GameServices.TrackEventPresentUnlocked("present_unlocked", Globals.lastPlayedDay.ToString("yyMMdd"), CheckpointCounter.lastCheckpointVisited, Player.instance == null ? -1 : Player.instance.FruitCount, Globals.lastChunkWhereDied,
                instance.GetCurrentCharacter().characterName, "character", instance.GetCharacterWithIndex(latestChar).characterName);
    }

    bool IsAnySelfieAvailable()
    {
        return availableSelfies.Count > 0;
    }

    /// <summary>
    /// Collects the non-special entries of lockedCharacters in their current order.
    /// </summary>
    void RefreshAvailableLockedCharacters()
    {
        availableLockedCharacters.Clear();

        for (int i = 0; i < lockedCharacters.Count; i++)
        {
            if (!GetCharacterWithIndex(lockedCharacters[i]).isSpecialCharacter)
            {
                availableLockedCharacters.Add(lockedCharacters[i]);
            }

        }
    }

    /// <summary>
    /// Rebuilds only when the cache is empty; a non-empty cache is used as it is, even if
    /// lockedCharacters has changed since.
    /// </summary>
    void ValidateAvailableLockedCharacters()
    {
        if (availableLockedCharacters.Count <= 0)
        {
            RefreshAvailableLockedCharacters();
        }
    }

    /// <summary>
    /// The int Random.Range excludes the upper bound; on an empty list it returns 0, which the
    /// position check in unlockCharacter then rejects.
    /// </summary>
    int GetRandomAvailableCharacterPos(bool allowSpecials = false)
    {
        ValidateAvailableLockedCharacters();

        if (allowSpecials)
        {
            return UnityEngine.Random.Range(0, lockedCharacters.Count);
        }
        else
        {
            return UnityEngine.Random.Range(0, availableLockedCharacters.Count);
        }
    }

    /// <summary>
    /// No bounds check here; unlockCharacter checks the position with
    /// IsCharacterByPosAvailableToUnlock first.
    /// </summary>
    int GetAvailableLockedCharacterIndexByPos(int pos, bool allowSpecials = false)
    {
        ValidateAvailableLockedCharacters();

        if (allowSpecials)
        {
            return lockedCharacters[pos];
        }
        else
        {
            return availableLockedCharacters[pos];
        }
    }
    
    /// <summary>
    /// By default only non-special characters count, so AddCups and unlockStuff ignore locked
    /// special characters.
    /// </summary>
    bool IsAnyCharacterAvailable(bool allowSpecials = false)
    {
        ValidateAvailableLockedCharacters();

        if (allowSpecials)
        {
            return lockedCharacters.Count > 0;
        }
        else
        {
            return availableLockedCharacters.Count > 0;
        }
    }

    /// <summary>
    /// Looks the character up by index rather than by position, in the list chosen by
    /// allowSpecials.
    /// </summary>
    bool IsCharacterByIndexAvailableToUnlock(int characterIndex, bool allowSpecials = false)
    {
        ValidateAvailableLockedCharacters();

        if (allowSpecials)
        {
            return lockedCharacters.Contains(characterIndex);
        }
        else
        {
            return availableLockedCharacters.Contains(characterIndex);
        }
    }

    /// <summary>
    /// Checks only the upper bound of the position.
    /// </summary>
    bool IsCharacterByPosAvailableToUnlock(int characterPos, bool allowSpecials = false)
    {
        ValidateAvailableLockedCharacters();

        if (allowSpecials)
        {
            return characterPos < lockedCharacters.Count;
        }
        else
        {
            return characterPos < availableLockedCharacters.Count;
        }
    }

    /// <summary>
    /// Finds the first locked character whose iapName equals iap, moves it to unlocked and saves.
    /// The selector is updated whenever visually is true and a selector exists, even if nothing
    /// matched.
    /// </summary>
    public void unlockCharacterWithIAP(string iap, bool visually = true)
    {
        //search for character with IAP specified
        int index = -1;
        // index holds a position in lockedCharacters, which is what
        // moveCharacterFromLockedToUnlocked expects.
        for (int i = 0; i < lockedCharacters.Count; i++)
        {
            if (characterPacks[lockedCharacters[i]].iapName == iap)
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            moveCharacterFromLockedToUnlocked(index);
            saveCharactersAndSelfies();  
        }

        if (visually && CharacterSelector.instance != null)
        {
            CharacterSelector.instance.unlockCharacterVisually(iap);
            CharacterSelector.instance.processingIAP = false;
        }
    }

    /// <summary>
    /// Unlike AddCups, this also counts locked special characters.
    /// </summary>
    public bool isThereAnythingLeftToUnlock()
    {
        if (lockedCharacters.Count > 0 || availableSelfies.Count > 0 || lockedSelfies.Count > 0)
        {
            return true;
        }
        return false;
    }

    //method for testing purposes only
    public void unlockAllItemsAcceptOne()
    {
        // Leaves the selfie at position 0 of availableSelfies locked.
        unlockAllCharacters();
        unlockAllSelfies(1);
    }

    public void unlockAllItems()
    {
        unlockAllCharacters();
        unlockAllSelfies(0);
    }


    /// <summary>
    /// The early return looks only at non-special characters, but the loop then unlocks every
    /// locked entry, special ones included.
    /// </summary>
    public void unlockAllCharacters()
    {
        if (!IsAnyCharacterAvailable())
        {
            return;
        }

        Debug.Log("lockedCharacters.Count before " + lockedCharacters.Count);

        // Runs backwards so each removal from lockedCharacters leaves the lower positions intact;
        // latestChar ends as the entry that was at position 0.
        for (int i = lockedCharacters.Count - 1; i >= 0; i--)
        {
            int getUnlockedPos = lockedCharacters[i];
            moveCharacterFromLockedToUnlocked(i);
            latestChar = getUnlockedPos;
        }

        Debug.Log(">>> unlocking character:" + lockedCharacters.Count);
        makeCharactersSelfiesAvailable();
    }

    /// <summary>
    /// minus is the number of leading positions left in availableSelfies: with 5 entries and minus
    /// 1, positions 4 down to 1 are unlocked and position 0 stays.
    /// </summary>
    public void unlockAllSelfies(int minus = 0)
    {
        int unlocked = 0;

        if (availableSelfies.Count == 0)
        {
            return;
        }

        // Only available selfies are unlocked; selfies still in lockedSelfies are not touched.
        for (int i = availableSelfies.Count - 1; i >= minus; i--)
        {
            unlocked = availableSelfies[i];
            moveSelfieFromAvailableToUnlocked(i);

            latestUnlocked = PresentType.SELFIE;
            latestSelfie = unlocked;
        }
    }

    /// <summary>
    /// Ascending order gives the selector a fixed sequence through
    /// GetCharacterAtIndexFromLockedUnlocked.
    /// </summary>
    void SortCharacterLists()
    {
        unlockedCharacters.Sort();
        lockedCharacters.Sort();
    }

    /*
     * Character Subscription - Have a special child popup
     */
    public void AddCharacterSubscription(Transform characterSubscriptionTransform)
    {
        // A repeat call logs and leaves the given transform where it is.
        if (isCharacterSubscriptionThere)
        {
            Debug.Log("Character Subscription child already added to Character Manager");
            return;
        }

        isCharacterSubscriptionThere = true;

        // Children of an object kept with DontDestroyOnLoad survive scene loads along with it.
        characterSubscriptionTransform.SetParent(transform);
    }

    //////////////////////////////

    /*
     * Special Characters
     */
    public void GrantSpecialCharacter(CharacterPack specialChar, bool activatePopup = true)
    {
        // Resolves the pack to its index by reference, with GetIndexForCharacter's -1 for a pack
        // not in the list.
        GrantSpecialCharacter(GetIndexForCharacter(specialChar), activatePopup);
    }

    /// <summary>
    /// Grants a special character whether or not it is in lockedCharacters, and leaves it only in
    /// unlockedCharacters.
    /// </summary>
    public void GrantSpecialCharacter(int specialCharIndex, bool activatePopup = true)
    {
        // This only marks the popup as pending; nothing in this method shows it.
        if(activatePopup && SpecialCharactersPopup.IsNotSet())
        {     
            SpecialCharactersPopup.SetPending();
        }

        // Handles the case where the character is locked; that path also sets latestUnlocked and
        // sends the tracking event.
        unlockCharacterWithIndex(specialCharIndex);

        // Special characters are not loaded from PlayerPrefs, so they may be in neither list and
        // need a direct add.
        if (!unlockedCharacters.Contains(specialCharIndex))
        {
            AddToUnlockedCharacters(specialCharIndex);
        }

        // extra safe, not sure why, but this can sometimes happen when the thing is unlocked while this is a trophie brrr
        if (lockedCharacters.Contains(specialCharIndex))
        {
            lockedCharacters.Remove(specialCharIndex);
        }       
    }

    /// <summary>
    /// Every pack flagged isSpecialCharacter, locked or not, in characterPacks order.
    /// </summary>
    public List<CharacterPack> GetSpecialCharacters()
    {
        List<CharacterPack> specialCharacters = new List<CharacterPack>();

        for (int i = 0; i < characterPacks.Count; i++)
        {
            if (characterPacks[i].isSpecialCharacter)
            {
                Debug.Log("Add Special Character to remaining list: " + characterPacks[i].characterName);
                specialCharacters.Add(characterPacks[i]);
            }
        }

        return specialCharacters;
    }

    /// <summary>
    /// Special packs whose index is not in unlockedCharacters.
    /// </summary>
    public List<CharacterPack> GetLockSpecialCharacters()
    {
        List<CharacterPack> specialCharacters = new List<CharacterPack>();

        for (int i = 0; i < characterPacks.Count; i++)
        {
            if (characterPacks[i].isSpecialCharacter &&
                IsCharacterLock(characterPacks[i]))
            {
                Debug.Log("Add Special Character to remaining list: " + characterPacks[i].characterName);
                specialCharacters.Add(characterPacks[i]);
            }
        }

        return specialCharacters;
    }

    /// <summary>
    /// Treats index as a position in the unlocked-then-locked sequence of
    /// GetCharacterAtIndexFromLockedUnlocked, where positions past the unlocked count are locked
    /// entries.
    /// </summary>
    public bool IsCharacterLock(int index)
    {
        return index >= unlockedCharacters.Count;
    }

    /// <summary>
    /// Locked means absent from unlockedCharacters, so a character in neither list counts as
    /// locked.
    /// </summary>
    public bool IsCharacterLock(CharacterPack character)
    {
        return !unlockedCharacters.Contains(GetIndexForCharacter(character));
    }

    // returns character in locked or unlocked characters list
    // useful to show sequencially from ordered list in CharacterSelector.cs
    public int GetCharacterAtIndexFromLockedUnlocked(int index)
    {
        // Positions below the unlocked count read unlockedCharacters and the rest read
        // lockedCharacters: with 4 unlocked, position 6 returns lockedCharacters[2].
        if(index < unlockedCharacters.Count)
        {
            return unlockedCharacters[index];
        }
        else
        {
            return lockedCharacters[index - unlockedCharacters.Count];
        }
    }
    /////////////////////////////////////

    /*
     * Special Characters Unlock Days
     */

    public void InitSpecialCharactersUnlockDays()
    {
        // Countdowns are seeded only while PremiumSubscription reports available.
        if (!ShouldInitCharactersUnlockDays())
        {
            return;
        }

        // Seeds a missing countdown for each special character and leaves existing values as they
        // are.
        List<CharacterPack> specialCharacters = GetSpecialCharacters();

        for (int i = 0; i < specialCharacters.Count; i++)
        {
            CheckPrefsUnlockDays(specialCharacters[i]);
        }
    }

    /// <summary>
    /// The same subscription test gates ShouldReduceDays.
    /// </summary>
    bool ShouldInitCharactersUnlockDays()
    {
        return PremiumSubscription.IsAvailable();
    }

    /// <summary>
    /// Seeds the key first, so the first query for a character returns its configured daysUnlock.
    /// </summary>
    public int GetUnlockDaysLeft(CharacterPack specialChar)
    {
        CheckPrefsUnlockDays(specialChar);

        return GetPrefsUnlockDays(specialChar);
    }

    /// <summary>
    /// Writes daysUnlock only when the key is absent; an existing countdown, even 0, is kept.
    /// </summary>
    void CheckPrefsUnlockDays(CharacterPack specialChar)
    {
        if (!HavePrefsUnlockDays(specialChar))
        {
            SetPrefsUnlockDays(specialChar, specialChar.unlockData.daysUnlock);
        }
    }

    bool HavePrefsUnlockDays(CharacterPack specialChar)
    {
        return PlayerPrefs.HasKey(specialChar.unlockData.prefsKey);
    }

    void SetPrefsUnlockDays(CharacterPack specialChar, int newDaysUnlock)
    {
        PlayerPrefs.SetInt(specialChar.unlockData.prefsKey, newDaysUnlock);
    }

    /// <summary>
    /// The default matters only when the key is missing, which CheckPrefsUnlockDays normally
    /// prevents.
    /// </summary>
    int GetPrefsUnlockDays(CharacterPack specialChar)
    {
        int defValue = specialChar.unlockData.daysUnlock;

        return PlayerPrefs.GetInt(specialChar.unlockData.prefsKey, defValue);
    }

    /// <summary>
    /// Called on each first reach of the top through the Trophy event.
    /// </summary>
    public void ReduceAllSpecialCharactersUnlockDays()
    {
        List<CharacterPack> specialCharacters = GetSpecialCharacters();

        for (int i = 0; i < specialCharacters.Count; i++)
        {
            ReduceUnlockDays(specialCharacters[i]);
        }
    }

    /// <summary>
    /// A countdown moves only while the subscription is available and the character is still
    /// locked.
    /// </summary>
    bool ShouldReduceDays(CharacterPack specialChar)
    {
        // ideally they should never call this if they ddin't have the premium pass
        if (!PremiumSubscription.IsAvailable())
        {
            return false;
        }

        if (!IsCharacterLock(specialChar))
        {
            Debug.Log("[unlock-special-chars] RETURN! Special Character: " + specialChar.characterName + " is already unlocked, aborting...");
            return false;
        }

        return true;
    }

    public void ReduceUnlockDays(CharacterPack specialChar)
    {
        Debug.Log("[unlock-special-chars] Reducing special character: " + specialChar.characterName + " unlock days...");

        if (!ShouldReduceDays(specialChar))
        {
            return;
        }
   
        // GetUnlockDaysLeft also seeds a missing key, so a character with daysUnlock 3 goes to 2
        // on its first reduction.
        int daysLeft = GetUnlockDaysLeft(specialChar);

        // Clamped at zero so repeated reductions stay at 0: a count of 1 becomes 0, and 0 stays 0.
        int newDaysLeft = daysLeft - 1;

        if(newDaysLeft <= 0)
        {
            newDaysLeft = 0;
        }

        Debug.Log("[unlock-special-chars] Special Character new unlock days value: " + newDaysLeft);

        SetPrefsUnlockDays(specialChar, newDaysLeft);

        // Grants the character as soon as the stored count reaches 0.
        CheckCharacterUnlockDays(specialChar);
    }

    /// <summary>
    /// Reads the count, seeding it if needed, and grants the character without a popup when the
    /// count is 0 or less.
    /// </summary>
    public void CheckCharacterUnlockDays(CharacterPack specialChar)
    {
        int daysLeft = GetUnlockDaysLeft(specialChar);

        if (daysLeft <= 0)
        {
            // show popup must be false when trophy triggers 0
            GrantSpecialCharacter(specialChar, false);
        }
    }

    /////////////////////////////////////

    //////////////////USED FOR STATS//////////////////
    public static int GetPlayerPrefsCharactersUnlocked()
    {
        // Counts the '#'-separated tokens in the raw stored string; an empty string still splits
        // into one token, so the result is then 1.
        string uStr = PlayerPrefs.GetString(UNLOCKED_CHARACTERS_PREFS, string.Empty);
        string[] uStrArray = uStr.Split('#');
        return uStrArray.Length;
    }

    /// <summary>
    /// -1 means the key has never been written.
    /// </summary>
    public static int GetPlayerPrefsCurrentCups()
    {
        int uStr = PlayerPrefs.GetInt("currentCups", -1);
        return uStr;
    }
    //////////////////////////////////////////////////

    void OnApplicationFocus(bool hasFocus)
    {
        // Each focus change is reported to Level: gaining focus as a start and losing it as a
        // quit.
        if (hasFocus)
        {
            Level.LevelEventStart(true);
        }
        else
        {
            Level.LevelEventQuit();
        }
    }
    
    /// <summary>
    /// On pause the cached analytics events are flushed; resuming does nothing here.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            UnityAnalyticsWrapper.SendAllCachedEvents();
            return;
        }
    }
    
    /// <summary>
    /// Flushes the same cache on quit.
    /// </summary>
    void OnApplicationQuit()
    {
        UnityAnalyticsWrapper.SendAllCachedEvents();
    }

    //////CLASSES/////

    [Serializable]
    public class CharacterPack
    {
        /// <summary>
        /// A private field without SerializeField, so Unity does not save it; Awake and
        /// UnlockCharacter set it in memory only.
        /// </summary>
        [HideInInspector] int unlocked;
        public int Unlocked
        {
            get { return unlocked; }
            set { unlocked = value; }
        }
        
        public string characterName;

        /// <summary>
        /// A separate value from the pack's position in characterPacks; GetRandomSelfie and
        /// findCharacterInLockedCharacters compare against it.
        /// </summary>
        public int characterID;

        //these are our characters
        public Sprite jumpSprite;
        public Sprite fallSprite;
        public List<Sprite> runningAnim;
        public List<Sprite> rollingAnim;
        public List<Sprite> slideAnim;
        public List<Sprite> deathAnim;
        public List<Sprite> respawnAnim;
        public List<Sprite> finishAnim;

        public Sprite portrait;
        public Sprite nameSprite;

        public bool isGetAppCharacter;
        public string urlToGetApp;

        public string iapName;

        public Vector3 nameOffset;
        public Vector3 portraitOffset;

        public bool showOnSubscriptionEnabled = false;

        // specific characters selected sprite

        [Header("Specific Character Selected Sprite")]
        public bool haveSpecificCharSelectedSprite = false;
        /// <summary>
        /// Odin's ShowIf only shows or hides the field in the inspector; the field is serialized
        /// either way.
        /// </summary>
        [ShowIf("haveSpecificCharSelectedSprite", true)]
        public Sprite specificCharSelectedSprite;

        // special characters
        public bool isSpecialCharacter = false;

        [ShowIf("isSpecialCharacter", true)]
        public SpecialCharactersController.SpecialCharacter specialCharacter;

        [ShowIf("isSpecialCharacter", true)]
        public SpecialCharactersController.UnlockData unlockData;

        /// <summary>
        /// Paired frame lists for the robot head's open and closed states; SetupAnims copies each
        /// half into its own Player array.
        /// </summary>
        [Serializable]
        public struct RobotHeadAnim { public List<Sprite> openAnim; public List<Sprite> closeAnim; }

        [Header("Unique Animations - Super Yolk")]
        [ShowIf("IsCharacterSuperYolk", true)]
        public List<Sprite> dropAnim;

        [Header("Unique Animations - Robot Yolk")]
        [ShowIf("IsCharacterRobotYolk", true)]
        public RobotHeadAnim robotHeadRunningAnim;
        [ShowIf("IsCharacterRobotYolk", true)]
        public RobotHeadAnim robotHeadJumpAnim;
        [ShowIf("IsCharacterRobotYolk", true)]
        public RobotHeadAnim robotHeadFallAnim;
        [ShowIf("IsCharacterRobotYolk", true)]
        public RobotHeadAnim robotHeadRollingAnim;
        [ShowIf("IsCharacterRobotYolk", true)]
        public RobotHeadAnim robotHeadSlideAnim;
        [ShowIf("IsCharacterRobotYolk", true)]
        public List<Sprite> fireblastAnim;

        [Header("Unique Animations - Muscle Yolk")]
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> dropkickAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> punchAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> piledriverAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> muscleTransformBigStartAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> muscleTransformBigFallingAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> muscleTransformBigGroundedAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> muscleTransformSmallHit;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> muscleTransformSmallFalling;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> muscleTransformSmallGrounded;

        [Header("Small Yolk - Muscle Yolk")]
        [ShowIf("IsCharacterMuscleYolk", true)]
        public Sprite smallYolkJumpSprite;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public Sprite smallYolkFallSprite;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> smallYolkRunningAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> smallYolkRollingAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> smallYolkSlideAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> smallYolkDeathAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> smallYolkRespawnAnim;
        [ShowIf("IsCharacterMuscleYolk", true)]
        public List<Sprite> smallYolkFinishAnim;

        /*
         * Specific characters methods
         */ 

        public bool IsCharacterSuperYolk()
        {
            // Compares the enum value set in the inspector; the ShowIf attributes above refer to
            // these three methods by name.
            return specialCharacter.Equals(SpecialCharactersController.SpecialCharacter.SUPER_YOLK);
        }

        public bool IsCharacterRobotYolk()
        {
            return specialCharacter.Equals(SpecialCharactersController.SpecialCharacter.ROBOT_YOLK);
        }

        public bool IsCharacterMuscleYolk()
        {
            return specialCharacter.Equals(SpecialCharactersController.SpecialCharacter.MUSCLE_YOLK);
        }
    }

    [Serializable]
    public class SelfieShot
    {
        /// <summary>
        /// Matched against the character argument of the selfie lookups and moves.
        /// </summary>
        public int characterRef;
        /// <summary>
        /// 1 means unlocked; set by Awake and UnlockSelfie, and read when migrating to the list
        /// format.
        /// </summary>
        public int unlocked;
        public Sprite image;
    }

    /// <summary>
    /// TotalCupsForNextPresent reads cost from the entry at currentLevel.
    /// </summary>
    [Serializable]
    public class Present
    {
        public PresentType type;
        public int cost;
    }
}
