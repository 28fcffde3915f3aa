/*
 * Builds one month of a Monday-first calendar on a 6 by 7 grid and keeps its current day in step
 * with the clock. init creates a cell for each day and reads each day's saved prize from
 * PlayerPrefs under a yyMMdd key. It colours past, present and future days, attaches level-update
 * indicators and, walking the days in order, tracks prize streaks that unlock achievements.
 * InitTime stores an end-of-day boundary that Update compares with Globals.lastPlayedDay every
 * frame; crossing it moves the boundary on a day and re-initialises the cell for the new date.
 * OnApplicationPause does the same refresh from the real clock, and setAlpha fades every created
 * object together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Calendar : MonoBehaviour {
    public GameObject dayPrefab;
    public GameObject dayNotAvailable;
    public GameObject selectedDayObject;
    /// <summary>
    /// Every cell created by init, in date order; pre-launch cells come from the dayNotAvailable
    /// prefab, which is why loops over this list check for a null CalendarDay before using one.
    /// </summary>
    public List<GameObject> days = new List<GameObject>();

    public SpriteRenderer monthNameSpriteRenderer;

    /// <summary>
    /// Local position of the top-left grid cell; each column adds 28 on x, each row subtracts 35 on
    /// y, and every cell is pushed back 3 on z.
    /// </summary>
    public Vector3 startPointTopLeftLocal;
    /// <summary>
    /// Added to a cell position to place the selection marker, both in init and in setActiveDay.
    /// </summary>
    public Vector3 markerOffset = new Vector3(15, -20, 0);
    public GameObject firstDayMarker;

    public int year;
    public int month;

    public Sprite[] monthNameSprites;
    public MonthCanvas monthCanvas;

    /// <summary>
    /// Indexed directly by day of month, so it needs at least numDays + 1 entries; slot 0 is never
    /// read here.
    /// </summary>
    public Sprite[] dayDateSprites;
    public Sprite unlockedDay;
    public Sprite lockedDay;

    public Color unlockedColor;
    public Color lockedColor;
    public Color unavailableColor;

    public Sprite noPrize;
    public Sprite prizeFruit;
    public Sprite prizeGold;
    public Sprite prizeSilver;
    public Sprite prizeBronze;
    /// <summary>
    /// Zero-based offset of Globals.lastPlayedDay from the first of the displayed month; only a
    /// value from 0 to numDays - 1 matches a cell and gets the marker.
    /// </summary>
    public int selectedDay = 0;

    public CalendarProgressBar progressBar;

    /// <summary>
    /// Same parameter shape as the CalendarDay.init calls made in init: date, locked flag and
    /// prize.
    /// </summary>
    public delegate void SetDayDelegate(DateTime d, bool locked, CalendarPopUp.PRIZE p);

    /// <summary>
    /// Launch-date marker, created only when a cell's date equals the launch date; otherwise null,
    /// which setAlpha checks.
    /// </summary>
    private GameObject firstDayObject;

    /// <summary>
    /// Written from the real clock by InitTime but overwritten from Globals.lastPlayedDay every
    /// frame by Update; RefreshCurrentDays reads whichever was written last.
    /// </summary>
    private DateTime currentTime;
    /// <summary>
    /// One second before the end of the tracked day; Update moves it forward a day at a time.
    /// </summary>
    private DateTime midnight;


	// Use this for initialization
	void Start () {
        InitTime();
	}

    public void InitTime()
    {
        currentTime = Globals.getCurrentTime();
        // Midnight should be 12am of the next day, at this point in the code, 
        // the day is always older then currentTime
        // therefore having the year/month/day match, means its calendar day..
        // anything else will fail the midnight condition..
        midnight = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 23, 59, 59);
    }

    /// <summary>
    /// Appends to days without clearing it, so it is meant to run once per displayed month; it
    /// reads CalendarController.instance and Level.instance, so both must exist before it is
    /// called.
    /// </summary>
    public void init(int y, int m)
    {
        year = y;
        month = m;

        int numDays = DateTime.DaysInMonth(year, month);
        // When prizes are not playable on any date, the bar is switched off for any month other
        // than the real current one, and also when the last played day is not today; comparing
        // yyMMdd strings compares calendar days and ignores time of day.
        if (!Prizes.AvailableOnAnyDate())
        {
            if (progressBar != null &&
            ((year != Globals.getCurrentTime().Year || month != Globals.getCurrentTime().Month) ||
            Globals.lastPlayedDay.ToString("yyMMdd") != Globals.getCurrentTime().ToString("yyMMdd")))
            {
                progressBar.disableBar();
            }
        }

        // Month names are stored zero-based, so January uses index 0.
        monthCanvas.ActivateMonthName(month - 1);

        DateTime firstDayOfMonth = new DateTime(year, month, 1);

        DayOfWeek day = firstDayOfMonth.DayOfWeek;
        // Converts Sunday-first DayOfWeek into a Monday-first column. Example: a month starting on
        // Wednesday (3) gives column 2, so cells 0 and 1 stay empty; a month starting on Sunday
        // (0) gives -1, wrapped to 6.
        int dayNameIndex = (int)day - 1;
        if (dayNameIndex < 0)
        {
            dayNameIndex += 7;
        }

        // get which day is lastplayedday
        DateTime tData = Globals.lastPlayedDay;

        DateTime firstDayDateTime = new DateTime(year, month, 1);
        TimeSpan span = tData - firstDayDateTime;

        // Whole days from the first of the month to the last played day; a value outside 0 to
        // numDays - 1 matches no cell below.
        selectedDay = (int)span.Days;

        // set if achievements for fruit run are unlocked
        int perfectCountGold = 0;
        // Lengths of the current runs of consecutive days: the gold count covers days saved with
        // gold or fruit, the fruit count only fruit; any other result resets both.
        int perfectCountFruit = 0;
        // These flags are set by any day that rules out the month-wide achievement: a pre-launch
        // day, a future day or a day without the needed prize. If one is still false after the
        // loop, every day in the month qualified.
        bool unlockGoldMile = false;
        bool unlockFruitSalad = false;

        // Six rows of seven fit every month: the longest case, 31 days starting on a Sunday, ends
        // at cell 36 in the sixth row.
        for (int r = 0; r < 6; ++r)
        {
            for (int c = 0; c < 7; ++c)
            {
                // Cell number in row-major order; the day of month in it is index - dayNameIndex +
                // 1.
                int index = c + r * 7;

                // see if this day is passed the beginning of the month
                if (index < dayNameIndex)
                {
                    // skip
                    continue;
                }

                // Cells past the month's last day. Example: with 30 days and dayNameIndex 2, cell
                // 32 would be day 31 and is skipped.
                if ((index - dayNameIndex + 1) > numDays)
                {
                    //skip
                    continue;
                }

                // Midnight of this cell's date. Streaks are checked next, before this day's prize
                // is counted, so a run of seven that ended on the previous day is rewarded here.
                DateTime t = firstDayOfMonth.AddDays(index - dayNameIndex);


                // count for perfect golds and fruits
                if (perfectCountGold >= 7)
                {
                    // unlock gold run achievement
                    Achievements.unlockAchievement(Achievements.ACHIEVEMENT.GOING_FOR_GOLD);
                    // Restarting from zero means each further seven days in the same run trigger
                    // the unlock call again.
                    perfectCountGold = 0;
                }

                if (perfectCountFruit >= 7)
                {
                    // unlock gold and fruit run achievement
                    Achievements.unlockAchievement(Achievements.ACHIEVEMENT.FRUIT_BASKET);
                    // A fruit run also satisfies the gold run, so it requests both achievements.
                    Achievements.unlockAchievement(Achievements.ACHIEVEMENT.GOING_FOR_GOLD);
                    perfectCountFruit = 0;
                }


                // Two-digit year, month and day with no separators; the same string keys the saved
                // prize and is matched against level chunk minDate values.
                string key = t.ToString("yyMMdd");

                // Example: row 1, column 2 sits 56 right of and 35 below the top-left cell.
                Vector3 loc = startPointTopLeftLocal + new Vector3(c * 28, -r * 35, -3);

                if (t < CalendarController.instance.launchDate)
                {
                    // Days before launch get the placeholder prefab only, with no date, prize or
                    // input setup.
                    GameObject daytemp = Instantiate(dayNotAvailable);
                    daytemp.transform.parent = transform;
                    daytemp.transform.localPosition = loc;

                    days.Add(daytemp);

                    // force locked so it wont unlock the unlock all days achievement
                    unlockGoldMile = true;
                    unlockFruitSalad = true;
                }
                else
                {
                    GameObject temp = Instantiate(dayPrefab);
                    temp.transform.parent = transform;
                    temp.transform.localPosition = loc;

                    temp.GetComponent<CalendarDay>().dayNumber = index - dayNameIndex + 1;
                    temp.GetComponent<CalendarDay>().setDaySprite(dayDateSprites[index - dayNameIndex + 1]);

                    // -1 when no prize has been saved for this date.
                    temp.GetComponent<CalendarDay>().saveState = PlayerPrefs.GetInt(key, -1);

                    temp.GetComponent<CalendarDay>().ChangeDate(t);

                    days.Add(temp);

                    // mark launch date
                    // set first day date
                    if (t == CalendarController.instance.launchDate)
                    {
                        // Only a launch date exactly equal to this cell's midnight gets the
                        // marker.
                        GameObject firstDayMark = Instantiate(firstDayMarker);
                        firstDayMark.transform.parent = transform;
                        firstDayMark.transform.localPosition = loc;

                        firstDayObject = firstDayMark;
                    }


                    ////////////////////////////
                    ///  Set Level Versions  ///
                    ////////////////////////////
                    for (int i = 0; i < Level.instance.masterChunks.Count; ++i)
                    {
                        // initial start is * so skip
                        if (Level.instance.masterChunks[i].minDate == "*")
                        {
                            continue;
                        }

                        // do for each
                        if (Level.instance.masterChunks[i].minDate == key)
                        {
                            // copy from Level Chunks to CalendarDay dates
                            if (Level.instance.masterChunks[i].version != Level.UPDATE_INDICATOR.NONE)
                            {
                                // Each chunk dated this day with a version other than NONE adds
                                // one indicator, picked by the version's enum value as an index
                                // into updateIndicators and centred on the cell; several chunks on
                                // one date add several indicators.
                                GameObject updateInd = Instantiate(Level.instance.updateIndicators[(int)Level.instance.masterChunks[i].version]);
                                updateInd.transform.parent = temp.transform;
                                updateInd.transform.localPosition = new Vector3(0, 0, 0);
                            }
                        }
                    }
                    ////////////////////////////


                    if (t > CalendarController.instance.currentDay)
                    {
                        // day is in the future
                        temp.GetComponent<CalendarDay>().setDayColor(unavailableColor);
                        // set ignore to true. so they cant press
                        temp.GetComponent<CalendarDay>().ignore = true;

                        // force locked so it wont unlock the unlock all days achievement 
                        unlockGoldMile = true;
                        unlockFruitSalad = true;
                    }
                    else
                    {

                        // Past days and today: the saved prize decides both the streak counters
                        // and the trophy sprite.
                        int savedPrize = PlayerPrefs.GetInt(key, -1);


                        // The last played day gets the animated marker and its prize here; the
                        // shared code below then runs for it as well, reapplying colour, sprite
                        // and init with the same prize.
                        if ((index - dayNameIndex) == selectedDay)
                        {
                            selectedDayObject.SetActive(true);
                            selectedDayObject.transform.localPosition = loc + markerOffset;
                            selectedDayObject.GetComponent<AnimatedElement>().start();

                            temp.GetComponent<CalendarDay>().setDayColor(unlockedColor);

                            ////////////////////////
                            /// unlocked unique logic
                            CalendarPopUp.PRIZE p = CalendarPopUp.PRIZE.GOLD;

                            if (savedPrize == (int)CalendarPopUp.PRIZE.FRUIT)
                            {
                                temp.GetComponent<CalendarDay>().prizeAnimObject
                                    .GetComponent<SpriteRenderer>().sprite = prizeFruit;
                                p = CalendarPopUp.PRIZE.FRUIT;
                            }
                            else if (savedPrize == (int)CalendarPopUp.PRIZE.GOLD)
                            {
                                temp.GetComponent<CalendarDay>().prizeAnimObject
                                    .GetComponent<SpriteRenderer>().sprite = prizeGold;
                                p = CalendarPopUp.PRIZE.GOLD;
                            }
                            else if (savedPrize == (int)CalendarPopUp.PRIZE.SILVER)
                            {
                                temp.GetComponent<CalendarDay>().prizeAnimObject
                                    .GetComponent<SpriteRenderer>().sprite = prizeSilver;

                                p = CalendarPopUp.PRIZE.SILVER;
                            }
                            else if (savedPrize == (int)CalendarPopUp.PRIZE.BROWN)
                            {
                                temp.GetComponent<CalendarDay>().prizeAnimObject
                                    .GetComponent<SpriteRenderer>().sprite = prizeBronze;

                                p = CalendarPopUp.PRIZE.BROWN;
                            }
                            else
                            {
                                temp.GetComponent<CalendarDay>().prizeAnimObject
                                    .GetComponent<SpriteRenderer>().sprite = noPrize;

                                p = CalendarPopUp.PRIZE.NONE;
                            }

                            temp.GetComponent<CalendarDay>().init(t, false, p);
                        }



                        // Every past or present day is set up unlocked; no call here passes true
                        // for the locked flag.
                        temp.GetComponent<CalendarDay>().setDayColor(unlockedColor);

                        ////////////////////////
                        /// unlocked unique logic
                        if (savedPrize == (int)CalendarPopUp.PRIZE.FRUIT)
                        {
                            // A fruit day extends both runs and sets neither blocking flag.
                            ++perfectCountGold;
                            ++perfectCountFruit;

                            temp.GetComponent<CalendarDay>().init(t, false, CalendarPopUp.PRIZE.FRUIT);

                            temp.GetComponent<CalendarDay>().prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeFruit;
                        }
                        else if (savedPrize == (int)CalendarPopUp.PRIZE.GOLD)
                        {
                            // Gold extends the gold run but ends the fruit run.
                            ++perfectCountGold;
                            perfectCountFruit = 0;

                            // force this unlocked so it wont unlock the fruit salad achievement
                            unlockFruitSalad = true;

                            temp.GetComponent<CalendarDay>().setBackgroundSprite(unlockedDay);

                            temp.GetComponent<CalendarDay>().init(t, false, CalendarPopUp.PRIZE.GOLD);

                            temp.GetComponent<CalendarDay>().prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeGold;
                        }
                        else if (savedPrize == (int)CalendarPopUp.PRIZE.SILVER)
                        {
                            // Silver, bronze and no saved prize end both runs and block both
                            // month-wide achievements.
                            perfectCountGold = 0;
                            perfectCountFruit = 0;

                            // force locked so it wont unlock the gold mile achievement
                            unlockGoldMile = true;
                            unlockFruitSalad = true;


                            temp.GetComponent<CalendarDay>().init(t, false, CalendarPopUp.PRIZE.SILVER);

                            temp.GetComponent<CalendarDay>().prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeSilver;
                        }
                        else if (savedPrize == (int)CalendarPopUp.PRIZE.BROWN)
                        {
                            perfectCountGold = 0;
                            perfectCountFruit = 0;

                            // force locked so it wont unlock the gold mile achievement
                            unlockGoldMile = true;
                            unlockFruitSalad = true;

                            temp.GetComponent<CalendarDay>().init(t, false, CalendarPopUp.PRIZE.BROWN);

                            temp.GetComponent<CalendarDay>().prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeBronze;
                        }
                        else
                        {
                            perfectCountGold = 0;
                            perfectCountFruit = 0;

                            // force locked so it wont unlock the gold mile achievement
                            unlockGoldMile = true;
                            unlockFruitSalad = true;

                            temp.GetComponent<CalendarDay>().init(t, false, CalendarPopUp.PRIZE.NONE);

                            temp.GetComponent<CalendarDay>().prizeAnimObject.GetComponent<SpriteRenderer>().sprite = noPrize;
                        }

                    }
                }
            }
        }

        // Reached only if every day of the month was on or after launch, not in the future, and
        // saved with fruit.
        if (!unlockFruitSalad)
        {
            // special achievement for got fruit salad
            Achievements.unlockAchievement(Achievements.ACHIEVEMENT.FRUIT_SALAD);

            // also golden mile achievement, as every day got gold or better
            Achievements.unlockAchievement(Achievements.ACHIEVEMENT.GOLDEN_MILE);
        }

        // Reached only if every day was gold or fruit; an all-fruit month requests GOLDEN_MILE
        // twice.
        if (!unlockGoldMile)
        {
            // special achievement for reaching gold mile , gold and above every day
            Achievements.unlockAchievement(Achievements.ACHIEVEMENT.GOLDEN_MILE);
        }
    }

    // Update is called once per frame
    void Update() {

        // update date
        currentTime = Globals.lastPlayedDay;

        // get the difference in time..
        // real purpose is to see if passed day , to refresh calendar
        if ((midnight - currentTime).TotalSeconds <= 0)
        {
            // Moves at most one day per frame, so a gap of several days is caught up over that
            // many frames, flashing and refreshing each time. Example: a boundary at 23:59:59 and
            // a lastPlayedDay of 00:00:05 the next day differ by -6 seconds, so the boundary moves
            // to 23:59:59 of that next day.
            midnight = midnight.AddDays(1);

            // flash screen
            Camera.main.GetComponent<LocalScreenFlash>().flashScreen();

            #region refresh
            // refresh days
            for (int i = 0; i < days.Count; ++i)
            {
                // Only the cell whose date equals the new day changes: it becomes pressable, opens
                // the normal popup when pressed, and shows its saved prize, with -1 falling
                // through to NONE.
                CalendarDay cd = days[i].GetComponent<CalendarDay>();

                if (cd != null)
                {
                    // see if the day board should change..
                    if (cd.date == currentTime.Date)
                    {
                        // make unlocked
                        cd.setBackgroundSprite(unlockedDay);
                        // set del of day
                        cd.del = CalendarController.instance.showPopUpNormal;

                        // set background
                        cd.setDayColor(unlockedColor);

                        // set prize
                        string key = currentTime.Date.ToString("yyMMdd");
                        int savedPrize = PlayerPrefs.GetInt(key, -1);

                        if (savedPrize == (int)CalendarPopUp.PRIZE.FRUIT)
                        {
                            cd.prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeFruit;

                            cd.init(cd.date, false, CalendarPopUp.PRIZE.FRUIT);
                        }
                        else if (savedPrize == (int)CalendarPopUp.PRIZE.GOLD)
                        {
                            cd.prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeGold;

                            cd.init(cd.date, false, CalendarPopUp.PRIZE.GOLD);
                        }
                        else if (savedPrize == (int)CalendarPopUp.PRIZE.SILVER)
                        {
                            cd.prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeSilver;

                            cd.init(cd.date, false, CalendarPopUp.PRIZE.SILVER);
                        }
                        else if (savedPrize == (int)CalendarPopUp.PRIZE.BROWN)
                        {
                            cd.prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeBronze;

                            cd.init(cd.date, false, CalendarPopUp.PRIZE.BROWN);
                        }
                        else
                        {
                            cd.prizeAnimObject.GetComponent<SpriteRenderer>().sprite = noPrize;

                            cd.init(cd.date, false, CalendarPopUp.PRIZE.NONE);
                        }


                        // change to locked = false
                        cd.ignore = false;
                    }

                }
            }
            #endregion
        }
	}

    /// <summary>
    /// Same per-cell update as the refresh in Update, keyed on currentTime as last written; after
    /// InitTime that is the real clock rather than lastPlayedDay.
    /// </summary>
    void RefreshCurrentDays()
    {
        // refresh days
        for (int i = 0; i < days.Count; ++i)
        {
            CalendarDay cd = days[i].GetComponent<CalendarDay>();

            if (cd != null)
            {
                // see if the day board should change..
                if (cd.date == currentTime.Date)
                {
                    // make unlocked
                    cd.setBackgroundSprite(unlockedDay);
                    // set del of day
                    cd.del = CalendarController.instance.showPopUpNormal;

                    // set background
                    cd.setDayColor(unlockedColor);

                    // set prize
                    string key = currentTime.Date.ToString("yyMMdd");
                    int savedPrize = PlayerPrefs.GetInt(key, -1);

                    if (savedPrize == (int)CalendarPopUp.PRIZE.FRUIT)
                    {
                        cd.prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeFruit;

                        cd.init(cd.date, false, CalendarPopUp.PRIZE.FRUIT);
                    }
                    else if (savedPrize == (int)CalendarPopUp.PRIZE.GOLD)
                    {
                        cd.prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeGold;

                        cd.init(cd.date, false, CalendarPopUp.PRIZE.GOLD);
                    }
                    else if (savedPrize == (int)CalendarPopUp.PRIZE.SILVER)
                    {
                        cd.prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeSilver;

                        cd.init(cd.date, false, CalendarPopUp.PRIZE.SILVER);
                    }
                    else if (savedPrize == (int)CalendarPopUp.PRIZE.BROWN)
                    {
                        cd.prizeAnimObject.GetComponent<SpriteRenderer>().sprite = prizeBronze;

                        cd.init(cd.date, false, CalendarPopUp.PRIZE.BROWN);
                    }
                    else
                    {
                        cd.prizeAnimObject.GetComponent<SpriteRenderer>().sprite = noPrize;

                        cd.init(cd.date, false, CalendarPopUp.PRIZE.NONE);
                    }


                    // change to locked = false
                    cd.ignore = false;
                }
            }
        }
    }

    /// <summary>
    /// Unity calls this on both pause and resume, so the boundary is rebuilt from the real clock
    /// and today's cell refreshed in both cases.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        InitTime();
        RefreshCurrentDays();
    }

    /// <summary>
    /// Moves the shared marker to cell position p, offset as in init, and restarts its animation.
    /// </summary>
    public void setActiveDay(int d, Vector3 p)
    {
        selectedDayObject.SetActive(true);

        selectedDayObject.transform.localPosition = p + markerOffset;

        selectedDayObject.GetComponent<AnimatedElement>().start();
    }


    public void DisplayCharacterSelect()
    {
        CalendarController.instance.showCharacterSelect();
    }

    /// <summary>
    /// Sets the month name, the board, the marker and the launch marker to white with alpha a,
    /// replacing any tint. Cells with a CalendarDay fade themselves; other cells keep their colour
    /// and only take the new alpha.
    /// </summary>
    public void setAlpha(float a)
    {
        Color c = new Color(1, 1, 1, a);
        monthNameSpriteRenderer.color = c;
        this.GetComponent<SpriteRenderer>().color = c;
        selectedDayObject.GetComponent<SpriteRenderer>().color = c;
        // Unity's object test: false when no launch marker was created.
        if (firstDayObject)
        {
            firstDayObject.GetComponent<SpriteRenderer>().color = c;
        }

        for (int i = 0; i < days.Count; ++i)
        {
            if (days[i].GetComponent<CalendarDay>() != null)
            {
                days[i].GetComponent<CalendarDay>().setAlpha(a);
            }
            else
            {
                Color cNE = days[i].GetComponent<SpriteRenderer>().color;
                cNE.a = a;
                days[i].GetComponent<SpriteRenderer>().color = cNE;
            }
        }
    }

    public void openRALNOZO2()
    {
        CalendarPopUp.staticOpenRalnozo();
    }

    /// <summary>
    /// Answers false whenever the leaderboard is disabled, without asking about the date.
    /// </summary>
    bool IsLeaderboardDayEvent(string dateString)
    {
        if (!SpeedrunLeaderboard.IsEnabled())
        {
            return false;
        }

        return SpeedrunLeaderboard.IsDayEvent(dateString);
    }

    public void PressNewNoAdsButton()
    {
        GameServices.OnNewNoAdsButtonPress();
    }

    public void PressVIPSubscriptionButton()
    {
        // Opens the VIP upsell in its INFO form.
        AdsManager.instance.vipUpsellManager.ShowPopup(VIPUpsellAds.Type.INFO);
    }

}
