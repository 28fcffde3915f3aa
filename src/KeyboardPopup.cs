/*
 * Works as a hidden developer code console. The tenth click or tap on this object opens the
 * on-screen keyboard, and Update polls it until input is finished, then hands the text to
 * processCode. processCode matches the text against the string constants below in one if/else
 * chain, so the first match wins. Depending on the code, it rewrites saved progress, sets the test
 * flags on Globals, switches ad provider or language, or opens an upsell popup. After any branch
 * that does not return early, CheckTestPowerUp also gets the text, so power-up codes can set
 * Globals.testPowerUp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class KeyboardPopup : MonoBehaviour {

    /// <summary>
    /// Set in the Inspector. When true, Awake routes the Button's onClick through the same click
    /// counter that mouse clicks use.
    /// </summary>
    public bool useButtonUI;

    /// <summary>
    /// Codes compared against the whole input with ==, so case and spaces must match exactly. Most
    /// of the test codes below switch one Globals test mode on and clear the others.
    /// </summary>
    public const string UNLOCK_DEBUG_TEST_ENEMIES = "testallenemies";
    public const string UNLOCK_DEBUG_TEST_ELEMENTS = "testalltraps";
    public const string UNLOCK_DEBUG_TEST_NEW_ENEMIES_EASY = "testnewenemieseasy";
    public const string UNLOCK_DEBUG_TEST_NEW_ENEMIES_1 = "testnewenemies1";
    public const string UNLOCK_DEBUG_TEST_NEW_ENEMIES_2 = "testnewenemies2";
    public const string UNLOCK_DEBUG_TEST_NEW_ENEMIES_3 = "testnewenemies3";
    public const string UNLOCK_DEBUG_TEST_NEW_ENEMIES_HARD = "testnewenemieshard";
    public const string UNLOCK_DEBUG_TEST_ALL_CASINO_1 = "testallcasino1";
    public const string UNLOCK_DEBUG_TEST_ALL_CASINO_2 = "testallcasino2";
    public const string UNLOCK_DEBUG_TEST_ALL_CASINO_3 = "testallcasino3";
    public const string UNLOCK_DEBUG_TEST_ALL_CASINO_FIX = "testallcasinofix";
    /// <summary>
    /// A single "1" is a complete code: the input "1" turns testAllABBots on.
    /// </summary>
    public const string UNLOCK_DEBUG_TEST_ALL_AB_BOT = "1";
    public const string DEBUG_TEST_ALL_PRIZES = "testallprizes";
    public const string DEBUG_FLYBY = "testflyby";
    public const string UNLOCK_DEBUG_TEST_ADCOLONY = "testadcolony";
    public const string UNLOCK_DEBUG_TEST_APPLOVIN = "testapplovin";
    public const string UNLOCK_DEBUG_TEST_CHARTBOOST = "testchartboost";
    public const string UNLOCK_DEBUG_TEST_VUNGLE = "testvungle";
    public const string UNLOCK_DEBUG_TEST_IRONSOURCE = "testironsource";
    public const string UNLOCK_DEBUG_REMOVE_AD_TESTING = "removeadtesting";

    /// <summary>
    /// A range code is "days" followed by exactly 14 characters and a single-day code is "days"
    /// followed by exactly 7. Any other length after "days" falls through the chain and has no
    /// effect.
    /// </summary>
    public const string UNLOCK_DAY_RANGE = "days"; // code structure days200601-200630s (start from days if doing single day)

    /// <summary>
    /// As a prefix followed by a name, this unlocks one character. The bare string equals
    /// UNLOCK_ALL_CHARS, and the prefix branch excludes it so that it reaches the unlock-all
    /// branch.
    /// </summary>
    public const string UNLOCK_CHARS_RANGE = "chars"; //for characters
    public const string UNLOCK_ALL_CHARS = "chars";
    /// <summary>
    /// Prefix followed by a decimal level number from 1 to 150. Any input starting with "level"
    /// ends in that branch, whether or not a number follows.
    /// </summary>
    public const string UNLOCK_LEVEL = "level";

    /// <summary>
    /// Toggles rather than sets: entering it a second time turns invincibility off again.
    /// </summary>
    public const string UNLOCK_INVINCIBILITY = "iddqd";
    public const string UNLOCK_CLEAR_DATA = "idclearsavedata";

    /// <summary>
    /// These codes match no branch in processCode's chain. They act only through unlockablePowerups
    /// in CheckTestPowerUp.
    /// </summary>
    public const string UNLOCK_POWERUP_INVINCIBLE = "testinvincible";
    public const string UNLOCK_POWERUP_MAGNET = "testmagnet";
    public const string UNLOCK_POWERUP_SHIELD = "testshield";
    public const string UNLOCK_POWERUP_IRONSUIT = "testironsuit";
    public const string UNLOCK_POWERUP_PET_ENEMY = "testpetenemy";
    public const string UNLOCK_POWERUP_PET_ICE = "testpetice";

    /// <summary>
    /// REMOVE_PREMIUM also leaves the calendar popup through ReturnToLevel. REMOVE_NEW_CHARACTERS
    /// stays where it is.
    /// </summary>
    public const string REMOVE_PREMIUM = "testremovepremium";
    public const string REMOVE_NEW_CHARACTERS = "testremovenewchars";

    /// <summary>
    /// Each forces GameServices onto one AD_PROVIDER. REMOVE_ADS_TESTING sets AD_PROVIDER.ALL, and
    /// TEST_ALL_ADS loads a scene instead.
    /// </summary>
    public const string TEST_ADS_ADMOB = "adsadmob";
    public const string TEST_ADS_FACEBOOK = "adsfacebook";
    public const string TEST_ADS_IRONSOURCE = "adsironsource";
    public const string TEST_ADS_MOPUB = "adsmopub";
    public const string TEST_ADS_UNITY = "adsunity";
    public const string REMOVE_ADS_TESTING = "adsremovetesting";
    public const string TEST_ALL_ADS = "testallads";

    /// <summary>
    /// Each calls Languages.ChangeLanguage with the matching Languages.Language value.
    /// </summary>
    public const string TEST_LANG_ENGLISH = "testenglish";
    public const string TEST_LANG_SPANISH = "testspanish";
    public const string TEST_LANG_CHINESE = "testchinese";
    public const string TEST_LANG_RUSSIAN = "testrussian";
    public const string TEST_LANG_GERMAN = "testgerman";
    public const string TEST_LANG_FRENCH = "testfrench";
    public const string TEST_LANG_PORTUGUESE = "testportuguese";

    /// <summary>
    /// Call GameServices.RemoveOldAdsPremium or its discount variant.
    /// </summary>
    public const string TEST_OLD_PREMIUM = "testoldpremium";
    public const string TEST_OLD_DISCOUNT_PREMIUM = "testoldpremiumdiscount";

    /// <summary>
    /// Each opens the VIP upsell popup with one VIPUpsellAds.Type. Note that "dragon" maps to
    /// CHARACTER_GOLDEN.
    /// </summary>
    public const string TEST_UPSELL_INFO = "testupsellinfo";
    public const string TEST_UPSELL_NOADS = "testupsellnoads";
    public const string TEST_UPSELL_DRAGON = "testupselldragon";
    public const string TEST_UPSELL_ROBOT = "testupsellrobot";
    public const string TEST_UPSELL_MUSCLE = "testupsellmuscle";
    public const string TEST_UPSELL_INVINCIBILITY = "testupsellinvin";
    public const string TEST_UPSELL_IRONSUIT = "testupselliron";
    public const string TEST_UPSELL_TORNADOPET = "testupselltpet";
    public const string TEST_UPSELL_YELLOWPET = "testupsellypet";

    public const string TEST_3BDAY = "test3bday";

    /// <summary>
    /// Upper bound for day codes. A range whose end is later is clamped to this value, but a
    /// single-day code later than it is rejected.
    /// </summary>
    DateTime maxDate = new DateTime(2017, 7, 25);

    /// <summary>
    /// Built in Start, keyed by the UNLOCK_POWERUP_* codes. CheckTestPowerUp looks up every
    /// processed input here.
    /// </summary>
    public Dictionary<string, Player.Power> unlockablePowerups;
    public Dictionary<string, Player.Power> unlockableInfinitePowerups;

    /// <summary>
    /// Counts clicks since the keyboard last opened. It has no timeout, so ten clicks spread over
    /// any length of time still open it.
    /// </summary>
    int clicks;
    /// <summary>
    /// Assigned only in OnMouseUpAsButton, right before opened is set, so Update never reads it
    /// while it is still null.
    /// </summary>
    TouchScreenKeyboard keyboard;
    /// <summary>
    /// True from opening the keyboard until Update sees it done. It keeps the same text from being
    /// processed on later frames.
    /// </summary>
    bool opened;

    /// <summary>
    /// Value written for every day in the pending range: 4 for "f", 3 for "g", 2 for "s", and 1 for
    /// any other letter.
    /// </summary>
    int trophy;
    /// <summary>
    /// Shared with the unlockDays coroutine as a moving cursor, advanced one day per write, while
    /// end is the inclusive last day. A second day code entered before the coroutine finishes
    /// overwrites start, end and trophy, and the running coroutine picks up the new values.
    /// </summary>
    DateTime start;
    DateTime end;

    Button buttonUI;

    /// <summary>
    /// Awake runs before Start, so the listener is in place before any click can arrive.
    /// </summary>
    void Awake()
    {
        if (useButtonUI)
        {
            InitButton();
        }
    }

    /// <summary>
    /// Expects a Button component on the same GameObject, because GetComponent returns null
    /// otherwise and AddListener would then fail. The delegate simply forwards to
    /// OnMouseUpAsButton, so button presses and mouse clicks share the click counter.
    /// </summary>
    private void InitButton()
    {
        buttonUI = GetComponent<Button>();
        buttonUI.onClick.AddListener(delegate
        {
            OnMouseUpAsButton();
        });
    }

    // Use this for initialization
    void Start () {
        // Defaults only. Both fields are overwritten by a valid day code before unlockDays runs.
        start = new DateTime(2016, 05, 11);
        end = new DateTime(2017, 07, 25);
        clicks = 0;
        opened = false;
        // Fills the dictionary here rather than on declaration. Start runs before the first
        // Update, so it is ready before any keyboard text is processed.
        InitializeDictionaries();
    }

    /// <summary>
    /// Maps each power-up code to its Player.Power. A code that is not listed here never reaches
    /// ActivatePowerUp.
    /// </summary>
    void InitializeDictionaries()
    {
        unlockablePowerups = new Dictionary<string, Player.Power>{
            {UNLOCK_POWERUP_INVINCIBLE, Player.Power.invincible},
            {UNLOCK_POWERUP_MAGNET, Player.Power.magnet},
            {UNLOCK_POWERUP_SHIELD, Player.Power.shield},
            {UNLOCK_POWERUP_IRONSUIT, Player.Power.ironsuit},
            {UNLOCK_POWERUP_PET_ENEMY, Player.Power.pet_enemy},
            {UNLOCK_POWERUP_PET_ICE, Player.Power.pet_ice}
        };
    }

    // Update is called once per frame
    void Update () {
        // Polls every frame while open. keyboard.done turns true once the user finishes input, and
        // the text is then read once.
        if (opened)
        {
            if (keyboard.done)
            {
                // Cleared before processing so the next frame does not run the same code again,
                // even if processCode starts a coroutine or changes scene.
                opened = false;
                Debug.Log(" KEYBOARD:" + keyboard.text);
                processCode(keyboard.text);
            }
        }
    }

    /// <summary>
    /// Called by Unity on mouse-up over this object's collider, and by the Button listener when
    /// useButtonUI is set. Example: with clicks at 9, this call makes 10, resets the counter to 0
    /// and opens an empty default keyboard.
    /// </summary>
    public void OnMouseUpAsButton()
    {
        Debug.Log("CLICK");
        clicks++;

        if(clicks >= 10)
        {
            clicks = 0;
            Debug.Log("OPEN");
            keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default);
            opened = true;
        }
    }

    /// <summary>
    /// Checks the text against each code in order. The day and prefix tests come first, so longer
    /// inputs starting with "days", "chars" or "level" never reach the exact-match branches. The
    /// Math.Min in each prefix test keeps Substring in range for inputs shorter than the prefix.
    /// Branches that return early skip CheckTestPowerUp at the end.
    /// </summary>
    void processCode(string t)
    {
        // Range form. For an 18-character input, characters 4–9 are the first yyMMdd date,
        // character 10 is ignored as a separator, 11–16 are the second date and 17 is the trophy
        // letter.
        if (t.Substring(0,Math.Min(UNLOCK_DAY_RANGE.Length,t.Length)) == UNLOCK_DAY_RANGE && t.Length == (UNLOCK_DAY_RANGE.Length + 14))
        {
            int o = UNLOCK_DAY_RANGE.Length;

            string dateString1 = t.Substring(o, 6);
            // o+7 skips the six digits of the first date plus the one separator character,
            // whatever it is.
            string dateString2 = t.Substring(o+7, 6);
            string trophyString = t.Substring(o+13, 1);

            DateTime date1;
            DateTime date2;

            // ParseExact with "yyMMdd" and the invariant culture rejects non-digits and impossible
            // dates such as month 13. Either failure aborts with only a log line.
            try
            {
                date1 = DateTime.ParseExact(dateString1, "yyMMdd", CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                Debug.Log("parse error");
                return;
            }

            try
            {
                date2 = DateTime.ParseExact(dateString2, "yyMMdd", CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                Debug.Log("parse error");
                return;
            }

            // Compared before clamping to maxDate. An inverted range is rejected here, and an end
            // past maxDate is clamped afterwards.
            if (date1 > date2)
            {
                Debug.Log("start date bigger than end");
                return;
            }

            // Days before Globals.FIRST_DAY are ignored without any log or flash.
            if (date1 < Globals.FIRST_DAY)
            {
                return;
            }

            if (date2 > maxDate) date2 = maxDate;

            if (trophyString == "f") trophy = 4;
            else if (trophyString == "g") trophy = 3;
            else if(trophyString == "s") trophy = 2;
            else trophy = 1;

            // Stored in fields because unlockDays reads them across frames instead of taking
            // parameters.
            start = date1;
            end = date2;

            Debug.Log("out:" + date1.ToString("yyMMdd"));

            // The writes are spread over frames by the coroutine, so this method returns before
            // any day is saved.
            StartCoroutine(unlockDays());

        }else if (t.Substring(0, Math.Min(UNLOCK_DAY_RANGE.Length, t.Length)) == UNLOCK_DAY_RANGE && t.Length == (UNLOCK_DAY_RANGE.Length + 7))
        {
            // Single-day form: characters 4–9 are the date and character 10 is the trophy letter,
            // e.g. an 11-character input. start and end are set equal, so unlockDays writes
            // exactly one key.
            int o = UNLOCK_DAY_RANGE.Length;
            string dateString1 = t.Substring(o, 6);
            string trophyString = t.Substring(o + 6, 1);

            DateTime date1;

            try
            {
                date1 = DateTime.ParseExact(dateString1, "yyMMdd", CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                Debug.Log("parse error");
                return;
            }

            if (date1 < Globals.FIRST_DAY)
            {
                return;
            }
            // Unlike the range form, a date past maxDate is refused rather than clamped.
            if (date1 > maxDate) return;

            start = date1;
            end = date1;

            if (trophyString == "f") trophy = 4;
            else if (trophyString == "g") trophy = 3;
            else if (trophyString == "s") trophy = 2;
            else trophy = 1;

            Debug.Log("out:" + date1.ToString("yyMMdd"));

            StartCoroutine(unlockDays());
        }
        else if(t != UNLOCK_ALL_CHARS && t.Substring(0,Math.Min(UNLOCK_CHARS_RANGE.Length,t.Length)) == UNLOCK_CHARS_RANGE)
        {
            // The rest of the input after "chars" must equal a characterName exactly, case
            // included; an unknown name does nothing. "chars" alone unlocks all, further down.
            string cn = t.Substring(UNLOCK_CHARS_RANGE.Length);

            // Linear search by exact characterName. The first pack with that name wins, and -1
            // means no match.
            int index = -1;
            for(int i = 0; i < CharacterManager.instance.characterPacks.Count; i++)
            {
                if (CharacterManager.instance.characterPacks[i].characterName == cn)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                // Only matches at positions 0 to 35 of characterPacks are unlocked; a match at a
                // later position does nothing.
                if (index < 36)
                {
                    // Translates the pack index into a position in the locked list before moving
                    // it, because moveCharacterFromLockedToUnlocked takes the locked-list
                    // position. The character's selfies are then unlocked by pack index.
                    int lockedIndex = CharacterManager.instance.findCharacterInLockedCharacters(index);
                    CharacterManager.instance.moveCharacterFromLockedToUnlocked(lockedIndex);
                    CharacterManager.instance.unlockSelfiesForGivenCharacterIndex(index);

                    // Persists the character lists first, then flushes PlayerPrefs to disk. The
                    // flash confirms success between the two.
                    CharacterManager.instance.saveCharactersAndSelfies();

                    CalendarScreenFlash.instance.flashScreen();

                    PlayerPrefs.Save();
                }
            }
        }
        else if(t.Substring(0,Math.Min(UNLOCK_LEVEL.Length,t.Length)) == UNLOCK_LEVEL)
        {
            // Everything after "level" must parse as an int. "level" alone or "levelabc" fails
            // TryParse and returns without side effects.
            string newLevelStr = t.Substring(UNLOCK_LEVEL.Length);
            int newLevel;
            if (int.TryParse(newLevelStr, out newLevel))
            {
                // Valid levels are 1 to 150; out-of-range values return with nothing written.
                if (newLevel < 1 || newLevel > 150) return;

                // Stored zero-based, at 8 cups per level. Example: "level5" stores currentLevel 4
                // and currentCups (5-1)*8 = 32.
                PlayerPrefs.SetInt("currentCups", (newLevel - 1) * 8);
                PlayerPrefs.SetInt("currentLevel", newLevel - 1);
                // Writes the same values to CharacterManager and to PlayerPrefs, then calls
                // reloadPrefs. Both copies agree whichever one is read next.
                CharacterManager.instance.CurrentLevel = newLevel - 1;
                CharacterManager.instance.CurrentCups = (newLevel - 1) * 8;
                PlayerPrefs.Save();

                // stop progress bar being loaded at old level
                if (CalendarProgressBar.instance != null)
                {
                    // The progress bar receives the one-based level, while the two stored values
                    // are zero-based.
                    CalendarProgressBar.instance.lvl = newLevel;
                }

                // Runs after PlayerPrefs.Save, so the reload reads the values just written.
                CharacterManager.instance.reloadPrefs();
                CalendarScreenFlash.instance.flashScreen();
            }
            else
            {
                return;
            }
        }
        else if(t == UNLOCK_ALL_CHARS)
        {
            // Saving happens here, not in unlockCharacters, so the rebuilt lists are written only
            // after updateToNewSystem has run.
            Debug.Log("unlocking chars.");
            unlockCharacters();
            CharacterManager.instance.saveCharactersAndSelfies();

            PlayerPrefs.Save();
        }
        else if(t == UNLOCK_INVINCIBILITY)
        {
            // Flips the shared flag and copies it onto the current player. This requires
            // Player.instance to exist when the code is entered.
            Globals.invincible = !Globals.invincible;
            Player.instance.invulnerable = Globals.invincible;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if(t == UNLOCK_DEBUG_TEST_ELEMENTS)
        {
            // Each test-mode branch turns one Globals flag on and the others it names off. This
            // branch and the enemies branch do not touch the testNewEnemies* flags or
            // testAllCasinoFix, so those keep their earlier values.
            Debug.Log("test all elements");
            Globals.testAllElements = true;
            Globals.testAllEnemies = false;
            Globals.testAllCasino1 = false;
			Globals.testAllCasino2 = false;
			Globals.testAllCasino3 = false;
			Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_ENEMIES)
        {
            Debug.Log("test all enemies");
            Globals.testAllEnemies = true;
            Globals.testAllElements = false;
            Globals.testAllCasino1 = false;
			Globals.testAllCasino2 = false;
			Globals.testAllCasino3 = false;
			Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_NEW_ENEMIES_EASY)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = true;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_NEW_ENEMIES_1)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = true;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_NEW_ENEMIES_2)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = true;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_NEW_ENEMIES_3)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = true;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_NEW_ENEMIES_HARD)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = true;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
		else if (t == DEBUG_TEST_ALL_PRIZES)
		{
			// Calls CharacterManager.unlockAllItemsAcceptOne. No save follows in this branch.
			CharacterManager.instance.unlockAllItemsAcceptOne();
			CalendarScreenFlash.instance.flashScreen();
		}
		else if (t == DEBUG_FLYBY)
		{
			// Only ever sets debugFlyUp to true; no code here turns it back off.
			Globals.debugFlyUp = true;
			CalendarScreenFlash.instance.flashScreen();
		}
        else if (t == UNLOCK_DEBUG_TEST_ALL_CASINO_1)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = true;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
		else if (t == UNLOCK_DEBUG_TEST_ALL_CASINO_2)
		{
			Globals.testAllEnemies = false;
			Globals.testAllElements = false;
			Globals.testNewEnemiesEasy = false;
			Globals.testNewEnemies1 = false;
			Globals.testNewEnemies2 = false;
			Globals.testNewEnemies3 = false;
			Globals.testNewEnemiesHard = false;
			Globals.testAllCasino1 = false;
			Globals.testAllCasino2 = true;
			Globals.testAllCasino3 = false;
			Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
			CalendarScreenFlash.instance.flashScreen();
		}
		else if (t == UNLOCK_DEBUG_TEST_ALL_CASINO_3)
		{
			Globals.testAllEnemies = false;
			Globals.testAllElements = false;
			Globals.testNewEnemiesEasy = false;
			Globals.testNewEnemies1 = false;
			Globals.testNewEnemies2 = false;
			Globals.testNewEnemies3 = false;
			Globals.testNewEnemiesHard = false;
			Globals.testAllCasino1 = false;
			Globals.testAllCasino2 = false;
			Globals.testAllCasino3 = true;
			Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
			CalendarScreenFlash.instance.flashScreen();
		}
        else if (t == UNLOCK_DEBUG_TEST_ALL_AB_BOT)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = true;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_ADCOLONY)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = true;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_APPLOVIN)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = true;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_CHARTBOOST)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = true;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_VUNGLE)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = true;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_IRONSOURCE)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = true;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_REMOVE_AD_TESTING)
        {
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_CLEAR_DATA)
        {
            Debug.Log("clearing save data");
            // Deletes every PlayerPrefs key, including the per-day trophy keys and the level and
            // cup values that the branches above write. Save then flushes the empty state.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == REMOVE_PREMIUM)
        {
            Debug.Log("Removing Premium...");
            // After removing premium, ReturnToLevel closes the popup and goes back to the level.
            AdsManager.RemovePremium();
            CalendarScreenFlash.instance.flashScreen();
            ReturnToLevel();
        }
        else if (t == REMOVE_NEW_CHARACTERS)
        {
            Debug.Log("Removing New Characters...");
            CharacterManager.instance.RemoveNewCharactersAndSelfies();
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_ADS_ADMOB)
        {
            GameServices.SetSpecificAdProvider(AD_PROVIDER.ADMOB);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_ADS_FACEBOOK)
        {
            GameServices.SetSpecificAdProvider(AD_PROVIDER.FACEBOOK);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_ADS_IRONSOURCE)
        {
            GameServices.SetSpecificAdProvider(AD_PROVIDER.IRONSOURCE);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_ADS_MOPUB)
        {
            GameServices.SetSpecificAdProvider(AD_PROVIDER.MOPUB);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_ADS_UNITY)
        {
            GameServices.SetSpecificAdProvider(AD_PROVIDER.UNITY);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == REMOVE_ADS_TESTING)
        {
            GameServices.SetSpecificAdProvider(AD_PROVIDER.ALL);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_ALL_ADS)
        {
            // Loads the scene by name, replacing the current scene with no flash.
            SceneManager.LoadScene("DemoHome");
        }
        else if (t == TEST_LANG_ENGLISH)
        {
            Languages.ChangeLanguage(Languages.Language.ENGLISH);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_LANG_SPANISH)
        {
            Languages.ChangeLanguage(Languages.Language.SPANISH);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_LANG_CHINESE)
        {
            Languages.ChangeLanguage(Languages.Language.CHINESE);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_LANG_RUSSIAN)
        {
            Languages.ChangeLanguage(Languages.Language.RUSSIAN);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_LANG_GERMAN)
        {
            Languages.ChangeLanguage(Languages.Language.GERMAN);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_LANG_FRENCH)
        {
            Languages.ChangeLanguage(Languages.Language.FRENCH);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_LANG_PORTUGUESE)
        {
            Languages.ChangeLanguage(Languages.Language.PORTUGUESE);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_OLD_PREMIUM)
        {
            GameServices.RemoveOldAdsPremium();
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_OLD_DISCOUNT_PREMIUM)
        {
            GameServices.RemoveOldAdsPremiumWithDiscount();
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_UPSELL_INFO)
        {
            AdsManager.instance.vipUpsellManager.ShowPopup(VIPUpsellAds.Type.INFO);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_UPSELL_DRAGON)
        {
            AdsManager.instance.vipUpsellManager.ShowPopup(VIPUpsellAds.Type.CHARACTER_GOLDEN);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_UPSELL_ROBOT)
        {
            AdsManager.instance.vipUpsellManager.ShowPopup(VIPUpsellAds.Type.CHARACTER_ROBOT);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_UPSELL_MUSCLE)
        {
            AdsManager.instance.vipUpsellManager.ShowPopup(VIPUpsellAds.Type.CHARACTER_MUSCLE);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_UPSELL_NOADS)
        {
            AdsManager.instance.vipUpsellManager.ShowPopup(VIPUpsellAds.Type.NO_ADS);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_UPSELL_INVINCIBILITY)
        {
            AdsManager.instance.vipUpsellManager.ShowPopup(VIPUpsellAds.Type.POWERUP_INVINCIBILITY);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_UPSELL_IRONSUIT)
        {
            AdsManager.instance.vipUpsellManager.ShowPopup(VIPUpsellAds.Type.POWERUP_IRONSUIT);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_UPSELL_TORNADOPET)
        {
            AdsManager.instance.vipUpsellManager.ShowPopup(VIPUpsellAds.Type.POWERUP_TORNADOPET);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_UPSELL_YELLOWPET)
        {
            AdsManager.instance.vipUpsellManager.ShowPopup(VIPUpsellAds.Type.POWERUP_YELLOWPET);
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == TEST_3BDAY)
        {
            // Clears the same flags as the enemies branch and sets only test3Bday. The
            // testNewEnemies* flags and testAllCasinoFix keep their earlier values.
            Debug.Log("test 3bday enemies");
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = true;
            CalendarScreenFlash.instance.flashScreen();
        }
        else if (t == UNLOCK_DEBUG_TEST_ALL_CASINO_FIX)
        {
            // The only branch that sets testAllCasinoFix. No branch here clears it afterwards.
            Globals.testAllEnemies = false;
            Globals.testAllElements = false;
            Globals.testNewEnemiesEasy = false;
            Globals.testNewEnemies1 = false;
            Globals.testNewEnemies2 = false;
            Globals.testNewEnemies3 = false;
            Globals.testNewEnemiesHard = false;
            Globals.testAllCasino1 = false;
            Globals.testAllCasino2 = false;
            Globals.testAllCasino3 = false;
            Globals.testAllABBots = false;
            Globals.testAdColony = false;
            Globals.testAppLovin = false;
            Globals.testChartBoost = false;
            Globals.testVungle = false;
            Globals.testIronSource = false;
            Globals.test3Bday = false;
            Globals.testAllCasinoFix = true;
            CalendarScreenFlash.instance.flashScreen();
        }

        // Reached after every branch that did not return, including non-matching input. Only
        // power-up codes change anything here.
        CheckTestPowerUp(t);
    }

    /// <summary>
    /// Cancels the enclosing CalendarPopUp if one exists above this object, then clears the static
    /// popupBeingDisplayed flag. Finally it asks CalendarController to go back to the level. The
    /// flag is cleared even when no parent popup was found.
    /// </summary>
    private void ReturnToLevel()
    {
        CalendarPopUp calendarPopUp = gameObject.GetComponentInParent<CalendarPopUp>();
        if (calendarPopUp) calendarPopUp.pressedCANCEL();

        CalendarPopUp.popupBeingDisplayed = false;
        CalendarController.instance.goBackToLevel(false);
    }

    /// <summary>
    /// Dictionary lookup by exact text. Unknown codes return quietly.
    /// </summary>
    private void CheckTestPowerUp(string code)
    {
        if (!unlockablePowerups.ContainsKey(code)) return;

        ActivatePowerUp(unlockablePowerups[code]);
    }

    private void ActivatePowerUp(Player.Power _testPowerUp)
    {
        // Only one test power-up is held at a time; a later power-up code replaces the earlier
        // one.
        Globals.testPowerUp = _testPowerUp;
        CalendarScreenFlash.instance.flashScreen();
    }

    /// <summary>
    /// Sets latestChar to 35 and cups to 1200 in both CharacterManager and PlayerPrefs. It then
    /// marks selfieShots 0 through 107 unlocked and empties the five character and selfie lists.
    /// updateToNewSystem is called after the clearing, so it runs with all five lists empty. The
    /// caller saves the result.
    /// </summary>
    private void unlockCharacters()
    {
        CharacterManager.instance.latestChar = 35;
        PlayerPrefs.SetInt("latestChar", 35);
        PlayerPrefs.SetInt("currentCups", 1200);
        CharacterManager.instance.CurrentCups = 1200;
        // Assumes selfieShots holds at least 108 entries; indexing past its end would throw.
        for(int i = 0; i < 108; i++)
        {
            CharacterManager.instance.selfieShots[i].unlocked = 1;
        }

        CharacterManager.instance.lockedCharacters.Clear();
        CharacterManager.instance.unlockedCharacters.Clear();
        CharacterManager.instance.unlockedSelfies.Clear();
        CharacterManager.instance.lockedSelfies.Clear();
        CharacterManager.instance.availableSelfies.Clear();

        CharacterManager.instance.updateToNewSystem();
        CalendarScreenFlash.instance.flashScreen();
    }

    private IEnumerator unlockDays()
    {
        // Writes at most 10 days per frame, then yields. Example: a 25-day range writes 10, 10 and
        // 5 keys over three frames. The inner start <= end check stops a final partial batch from
        // going past end.
        while (start <= end)
        {
            for(int i = 0; i < 10; i++)
            {
                if (start <= end)
                {
                    // Each day is keyed by its yyMMdd string, and trophy is stored as its value.
                    string d = start.ToString("yyMMdd");

                    PlayerPrefsUtil.SetInt(d, trophy);

                    start = start.AddDays(1);
                    Debug.Log("day:" + d);
                }
            }
            // yield return 0 waits until the next frame before continuing with the next batch.
            yield return 0;
        }
        // The while loop exits only once start has passed end, so this save and flash run at the
        // end of every completed run.
        if(start > end)
        {
            PlayerPrefs.Save();
            CalendarScreenFlash.instance.flashScreen();
        }
    }
}
