/*
 * Holds process-wide static state: test and debug switches, the two seeded random generators, day
 * tracking, release thresholds, economy constants and price tables. UpdateDate takes the day from
 * getCurrentTime and turns it into lastPlayedDay, the trophy-day string and one seed shared by
 * both generators. Per-day progress is kept in PlayerPrefs under the day's yyMMdd key, created at
 * 0 and read as completed at 3 or more. getUpdateNumber maps lastPlayedDay onto the release
 * thresholds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Globals
{

	public static int val = 777;
    public static bool secondRun = false;

    /// <summary>
    /// UpdateDate, RefreshSeed and ForceReloadLevel always reseed both generators with the same
    /// value, so the two restart together.
    /// </summary>
    public static CustomRNG levelRNG = new CustomRNG();
    public static CustomRNG enemyRNG = new CustomRNG();

    /// <summary>
    /// Holds the raw system clock, without the offset and floor that getCurrentTime applies, until
    /// UpdateDate replaces it.
    /// </summary>
    public static System.DateTime lastPlayedDay = System.DateTime.Now;

	public static int playTrophyAchievedAnim = 0;
	public static int playTrophyAchievedPoints = 0;
	public static int playTrophyAchievedCupAnim = 0;
	public static System.DateTime lastClickedDay = System.DateTime.Now;

	public static bool BonusRoomAvail = false;
	public static bool canPressCOG = false;
	
	public static bool invincible = false;
	public static bool testAllElements = false;
	public static bool testAllEnemies = false;
    public static bool isIphoneX = false;

    public static Vector3 iPhoneXOffset = new Vector3(0, -16, 0);
	public static bool testNewEnemiesEasy = false;
	public static bool testNewEnemies1 = false;
	public static bool testNewEnemies2 = false;
	public static bool testNewEnemies3 = false;
	public static bool testNewEnemiesHard = false;
	
	public static bool testAllCasino1 = false;
	public static bool testAllCasino2 = false;
	public static bool testAllCasino3 = false;
	public static bool testAllCasinoFix = false;
	public static bool testAllABBots = false;

    public static bool testAdColony = false;
    public static bool testAppLovin = false;
    public static bool testChartBoost = false;
    public static bool testVungle = false;
    public static bool testIronSource = false;

    public static bool debugFlyUp = false;

    public static bool CHANGE_LEVEL_AFTER_PREMIUM = true;

	public static Player.Power testPowerUp = Player.Power.none;

    public static bool FORCE_LEVEL_RELOAD = false;

	public static bool isDateForNewCharacters = false;
	public static bool isNameSubmitCompleted = true;
	public static bool test3Bday = false;

    public static string uniqueID = string.Empty;
    public static string GetABGroupID()
    {
        // The group is the last character of uniqueID, so an ID ending in 7 gives "7"; a null,
        // empty or one-character ID gives "-1".
        if (string.IsNullOrEmpty(Globals.uniqueID) || (Globals.uniqueID != null && Globals.uniqueID.Length <= 1))
        {
            return "-1";
        }

        return Globals.uniqueID[Globals.uniqueID.Length - 1].ToString();
    }

	public static bool IsLeaderboardSubmitComplete()
	{
		// With the leaderboard disabled, the name submit is treated as done.
		if (!SpeedrunLeaderboard.IsEnabled())
		{
			return true;
		}
		return isNameSubmitCompleted;
	}

	/// <summary>
	/// Keeps the DateTime and its yyMMdd string in step; set both through here.
	/// </summary>
	public static void ChangeDayToPlayTrophyAchieved(DateTime dt)
	{
		dayToPlayTrophyAchieved = dt;
		dayStringToPlayTrophyAchieved = dayToPlayTrophyAchieved.ToString("yyMMdd");
	}

	public static bool isTestLevel()
	{
		// The casino, AB and ad test flags are not part of this check.
		return testAllEnemies || testAllElements || testNewEnemies1 || testNewEnemies2 || testNewEnemies3 || testNewEnemiesHard || testNewEnemiesEasy || test3Bday || IsTestPowerUpActive();
	}

    public static bool IsTestingAds()
    {
        return testAdColony || testAppLovin || testChartBoost || testVungle || testIronSource;
    }

    public static bool IsTestPowerUpActive()
    {
        // Any value other than none makes isTestLevel report a test level.
        return !testPowerUp.Equals(Player.Power.none);
    }

    public static void ResetTestPowerUp()
    {
        testPowerUp = Player.Power.none;
    }

	public static bool debugON
	{
		get
		{
			// Read from PlayerPrefs on every access; any value other than 1, including a missing
			// key read as 0, gives false.
			if( PlayerPrefs.GetInt("DDLN") == 1 )
			{
				return true;
			}
			return false;
		}
		
		// Assignments are ignored, so the value can change only through the stored preference.
		set
		{
		}
	}

    public static bool HaveLastChunkWhereDied()
    {
        return Globals.lastChunkWhereDied != string.Empty;
    }

    /// <summary>
    /// Packs the date into a decimal yyyyMMdd number: month times 100 plus day fills the low four
    /// digits, so month 12 day 31 ends in 1231, and two different calendar days never share a seed.
    /// </summary>
    public static int getSeed(System.DateTime date)
    {
        int z = (date.Year*10000 + date.Month*100 + date.Day);
        return z;
    }

    public static void UpdateDate()
    {
        // One moment feeds the trophy day, lastPlayedDay, lastClickedDay and the seed, before the
        // day entry is created in PlayerPrefs.
        DateTime cur = Globals.getCurrentTime();
        Globals.ChangeDayToPlayTrophyAchieved(cur);
        Globals.lastPlayedDay = Globals.lastClickedDay = cur;
        int z = Globals.getSeed(Globals.lastClickedDay);

        enemyRNG.initSeed(z);
        levelRNG.initSeed(z);

        Globals.UpdateDateSave(Globals.lastPlayedDay);

        // dt2 holds the same value as FIRST_DAY and as the floor in getCurrentTime.
        DateTime dt2 = new DateTime(2016, 5, 11);
        if (Globals.getCurrentTime() >= dt2)
            Globals.firstDay = dt2;
        else
            Globals.firstDay = dt2.AddDays(-21);
    }
    

	public static void UpdateDateSave(DateTime d)
	{
		string dayString = d.ToString("yyMMdd");
		// -1 marks a missing key, so an existing day's progress value is never overwritten with 0.
		int alreadyThere = PlayerPrefs.GetInt(dayString,-1);
		if (alreadyThere == -1)
		{
			PlayerPrefsUtil.SetInt(dayString,0);
			PlayerPrefsUtil.Save();
		}
	}

    public static DateTime FIRST_DAY = new DateTime(2016,5,11);

	public static DateTime UPDATE2_DATE = new DateTime(2016, 7, 4);
	
	public static DateTime UPDATE3_DATE = new DateTime(2016, 7, 14);
	
	public static DateTime UPDATE4_DATE = new DateTime(2016, 9, 1);
	
	public static DateTime UPDATE4_1_DATE = new DateTime(2016, 9, 2);
	
	public static DateTime UPDATE4_2_DATE = new DateTime(2016, 9, 3);
	
	public static DateTime UPDATE4_3_DATE = new DateTime(2016, 9, 4);
	
	public static DateTime UPDATE4_5_DATE = new DateTime(2016, 9, 6);

	public static DateTime UPDATE4_7_DATE = new DateTime(2016, 9, 9);

	public static DateTime UPDATE4_8_DATE = new DateTime(2016, 9, 16);

	public static DateTime UPDATE4_9_DATE = new DateTime(2016, 9, 23);

	public static DateTime UPDATE4_10_DATE = new DateTime(2016, 9, 30);

	public static DateTime UPDATE4_11_DATE = new DateTime(2016, 10, 7);

	public static DateTime UPDATE5_DATE = new DateTime(2016, 9, 9);

	// Update 6 - Halloween

	public static DateTime UPDATE6_DATE = new DateTime(2016, 10, 31);

    // Update 7
    public static DateTime UPDATE7_DATE = new DateTime(2016, 11, 7);
    public static DateTime HALLOWEEN_DATE = new DateTime(2016, 10, 31);
	public static DateTime UPDATE8_CHRISTMAS_DATE = new DateTime(2016, 12, 22);
	public static DateTime UPDATE8_CHRISTMAS_DATE2 = new DateTime(2016, 12, 22 +1);
	public static DateTime UPDATE8_CHRISTMAS_DATE3 = new DateTime(2016, 12, 22 +2);
	public static DateTime UPDATE8_CHRISTMAS_DATE4 = new DateTime(2016, 12, 22 +3);
	public static DateTime UPDATE8_CHRISTMAS_DATE5 = new DateTime(2016, 12, 22 +4);
	public static DateTime UPDATE8_CHRISTMAS_DATE6 = new DateTime(2016, 12, 22 +5);
	public static DateTime UPDATE8_CHRISTMAS_DATE7 = new DateTime(2016, 12, 22 +6);

	//update 9
	public static DateTime VALENTINES_DAY_DATE = new DateTime(2017, 02, 14);

	//update 10
	public static DateTime UPDATE10_DATE = new DateTime(2017, 5, 11);

	//update 11
	public static DateTime UPDATE11_DATE = new DateTime(2017, 12, 6);
    /// <summary>
    /// Static initializers run in textual order, so these derived days rely on UPDATE11_DATE being
    /// declared above them; otherwise they would be offsets from default(DateTime).
    /// </summary>
    public static DateTime UPDATE11_DATE2 = UPDATE11_DATE.AddDays(1);
    public static DateTime UPDATE11_DATE3 = UPDATE11_DATE.AddDays(2);
    public static DateTime UPDATE11_DATE4 = UPDATE11_DATE.AddDays(3);
    public static DateTime UPDATE11_DATE5 = UPDATE11_DATE.AddDays(4);
    public static DateTime UPDATE11_DATE6 = UPDATE11_DATE.AddDays(5);
    public static DateTime UPDATE11_DATE7 = UPDATE11_DATE.AddDays(6);

    //update 13
    public static DateTime UPDATE13_DATE = new DateTime(2018, 3, 28);

	//update 14
	public static DateTime UPDATE14_DATE = new DateTime(2018, 5, 9);

	//update 15
	public static DateTime UPDATE15_DATE = new DateTime(2019, 5, 11);
    /// <summary>
    /// These rely on UPDATE15_DATE being declared above them, for the same reason.
    /// </summary>
    public static DateTime UPDATE15_DATE2 = UPDATE15_DATE.AddDays(1);
    public static DateTime UPDATE15_DATE3 = UPDATE15_DATE.AddDays(2);
    public static DateTime UPDATE15_DATE4 = UPDATE15_DATE.AddDays(3);
    public static DateTime UPDATE15_DATE5 = UPDATE15_DATE.AddDays(4);
    public static DateTime UPDATE15_DATE6 = UPDATE15_DATE.AddDays(5);
    public static DateTime UPDATE15_DATE7 = UPDATE15_DATE.AddDays(6);
    public static DateTime UPDATE15_DATE8 = UPDATE15_DATE.AddDays(7);
    public static DateTime UPDATE15_DATE9 = UPDATE15_DATE.AddDays(8);
    public static DateTime UPDATE15_DATE10 = UPDATE15_DATE.AddDays(9);

	public static DateTime getCurrentTime()
	{
		System.DateTime dt = System.DateTime.Now;
		
		// When the DFPL preference is 1, the clock is moved 21 days ahead.
		if (UnityEngine.PlayerPrefs.GetInt("DFPL") == 1)
		{
			dt = dt.AddDays(21);
		}

        // Earlier times are raised to this value, which equals FIRST_DAY, so callers never see a
        // day before it.
        DateTime minDate = new DateTime(2016, 5, 11);
        if (dt < minDate)
        {
            return minDate;
        }
        
        return dt;
	}
	
	public static string GetCurrentDayStr()
	{
		return getCurrentTime().ToString("yyMMdd");
	}
	
	public static bool IsThisDateTodays(DateTime _date)
	{
		// Only the calendar day is compared, so any time of day on the same day matches.
		return getCurrentTime().Date.Equals(_date.Date);
	}
	
	public static bool IsThisDateCompleted(DateTime date)
	{
		string dayString = date.ToString("yyMMdd");
		
		int dayValue = UnityEngine.PlayerPrefs.GetInt(dayString,-1);
		
		// A day counts as completed once its stored value reaches 3; a missing key reads as -1 and
		// does not.
		return dayValue >= 3;
	}
	
	public static void RefreshSeed(DateTime date)
	{
		// Uses the same getSeed number as UpdateDate, so passing lastPlayedDay reproduces the
		// seeds UpdateDate set.
		int z = Globals.getSeed(date);
		RefreshSeed(z);
	}
	
	public static void RefreshSeed(int seed)
	{		
		enemyRNG.initSeed(seed);
		levelRNG.initSeed(seed);
	}
	
	public static int getUpdateNumber()
	{
      // Thresholds are checked newest first, so the first one reached wins. TimeSpan.Days
      // truncates toward zero, so a time less than a full day before a threshold gives 0 and
      // counts as reached.
      TimeSpan val2 = Globals.lastPlayedDay - Globals.VALENTINES_DAY_DATE;
      if (val2.Days >= 0)
      {
        return 9;
      }

		TimeSpan time = Globals.lastPlayedDay - Globals.UPDATE8_CHRISTMAS_DATE;
		if( time.Days >= 0 )
		{
			return 8;	
		}

		time = Globals.lastPlayedDay - Globals.UPDATE7_DATE;
		if( time.Days >= 0 )
		{
			return 7;	
		}
		
		time = Globals.lastPlayedDay - Globals.UPDATE6_DATE;
		if( time.Days >= 0 )
		{
			return 6;	
		}
		
		time = Globals.lastPlayedDay - Globals.UPDATE5_DATE;
		if( time.Days >= 0 )
		{
			return 5;	
		}

		time = Globals.lastPlayedDay - Globals.UPDATE4_DATE;
		if( time.Days >= 0 )
		{
			return 4;	
		}
		
		time = Globals.lastPlayedDay - Globals.UPDATE3_DATE;
		if( time.Days >= 0 )
		{
			return 3;	
		}
		
		// Anything before this threshold falls through to 0; no branch returns 1.
		time = Globals.lastPlayedDay - Globals.UPDATE2_DATE;
		if( time.Days >= 0 )
		{
			return 2;	
		}
		
		// return original one first
		return 0;
	}

	public static string getLastPlayedDayStr()
	{
		return Globals.lastPlayedDay.ToString("yyMMdd");
	}
	
	public static void ForceReloadLevel()
	{
		// Seeds and the trophy day come from lastPlayedDay rather than the clock, so the same
		// day's level is rebuilt; clearing playTrophyAchievedAnim and FORCE_LEVEL_RELOAD ends the
		// request.
		int z = Globals.getSeed(Globals.lastPlayedDay);
		enemyRNG.initSeed(z);
		levelRNG.initSeed(z);
		ChangeDayToPlayTrophyAchieved(Globals.lastPlayedDay);
		playTrophyAchievedAnim = 0;
		FORCE_LEVEL_RELOAD = false;
	}

	public const string TEST_LEVEL = "Levels/test_1";

	public static uint checksum = 0;

	public const int version = 22;

	public const int CHECKPOINT_FRUIT_COST = 20;
	public const int CHECKPOINTS_NUMBER = 15;
	public const int CHUNKS_BETWEEN_CHECKPOINT = 2;

	public const int CHECKPOINT_SILVER = 5;
	public const int CHECKPOINT_BRONZE = 10;

	public static int unlockedCheckpointNumber = 0;

	public const int LENGTH_OF_HARDER_SECTION = 4;
	public const int BRONZE_TROPHY_AT = 10;
	public const int SILVER_TROPHY_AT = 5;
	public const float TIME_DELAY_ON_ADVERT = 10.0f;

	public const int BIG_FRUIT_VALUE = 5;

    public static Dictionary<string, string> characterPrices = new Dictionary<string, string>();
	public static Dictionary<string, float> characterPricesValues = new Dictionary<string, float>();
	public static Dictionary<string, string> characterPricesCodes = new Dictionary<string, string>();

    public static string removeAdsPrice = "...";

    public static bool dontInitialize = false;

    public static bool displayWarning = false;

	public static bool trapsOverriden = false;
	public static bool enemiesOverriden = false;

	public static int trapRule = 0;

	public static int extraWeightMediumTraps = 0;
	public static int extraWeightEnemy1 = 0;
	public static int extraWeightEnemy2 = 0;
	public static int extraWeightEnemy3 = 0;
	public static int extraWeightEnemy4 = 0;

	public static bool ignoreRegularButtons = false;

    public static bool immortality = true;

    public static string promoCode = null;

    public static bool DEBUG_EXPORT_STARTED = false;

	public static System.DateTime DEBUG_EXPORT_CHUNKS_START = new DateTime(2017, 12, 6);

	public static System.DateTime DEBUG_EXPORT_CHUNKS_END = new DateTime(2020, 5, 11);

    public static string currencySymbol;

	/// <summary>
	/// Assigned in UpdateDate, and stays default(DateTime) until that runs.
	/// </summary>
	public static System.DateTime firstDay;
	public static System.DateTime dayToPlayTrophyAchieved;
	public static string dayStringToPlayTrophyAchieved;

	/// <summary>
	/// An empty string means no chunk is recorded, which is what HaveLastChunkWhereDied tests for.
	/// </summary>
	public static string lastChunkWhereDied = string.Empty;
	public static int lastSavedCheckpoint = 0;
}
