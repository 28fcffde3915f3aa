/*
 * Runs one day cell of the calendar. init fixes its date, its starting lock state and its prize.
 * The date's "yyMMdd" string is the PlayerPrefs key for the day's score, and the same string plus
 * "c" is the key for its map id. On a short tap, RefreshPopUp works out the day's state again from
 * those saved values, from ad-removal status and from the SelneVan future-days window. It then
 * picks the unlock, normal or restart popup delegate and calls it. Separately, Start and Update
 * turn trophy flags stored in PlayerPrefs into cup rewards, and Update plays the matching trophy
 * animation for the day named in Globals.
 */
using UnityEngine;
using System;

public class CalendarDay : MonoBehaviour {

    public Calendar.SetDayDelegate del;

    public Sprite startDay;
    public Sprite unlockedDay;
    public Sprite lockedDay;
    public Sprite emptyDay;

    SpriteRenderer sr;
    public int saveState;
    public int dayNumber;
    public bool ignore;

    public SpriteRenderer daySpriteRenderer;

    bool dayIsLocked;
    /// <summary>
    /// initDayIsLocked and initPrize keep the values given to init, so RefreshPopUp can restore
    /// them once the day is no longer LOCKED.
    /// </summary>
    bool initDayIsLocked;
    CalendarPopUp.PRIZE initPrize;

    public DateTime date;
    string dateString;

    CalendarPopUp.PRIZE prize;

    Vector3 startPoint;

    public Sprite[] bronzeAchieved;
    public Sprite[] silverAchieved;
    public Sprite[] goldAchieved;
    public Sprite[] fruitAchieved;

    public GameObject prizeAnimObject;

    public CalendarAssetsHolder calendarAssetsHolder;

    public enum DayState
    {
        NONE,
        LOCKED,
        NORMAL,
        RESTART
    }

    DayState currentDayState;

    /// <summary>
    /// The "yyMMdd" form doubles as a PlayerPrefs key and is compared with date strings in Globals.
    /// For example, 29 Feb 2016 becomes "160229".
    /// </summary>
    public void ChangeDate(DateTime dt)
    {
        date = dt;
        dateString = date.ToString("yyMMdd");
    }

    // Use this for initialization
    void Awake () {

        sr = GetComponent<SpriteRenderer>();
         
	}

    private void Start()
    {
        CheckIfAnyTrophyLeft();
    }

    // Update is called once per frame
    void Update () {

        // Only the cell whose date string matches Globals.dayStringToPlayTrophyAchieved reacts
        // here.
        if (Globals.dayStringToPlayTrophyAchieved == dateString)
        {
            {
                if (Globals.playTrophyAchievedAnim > 0)
                {

                    Debug.Log("same day:" + saveState + "/" + Globals.playTrophyAchievedAnim);
                    {
                        Debug.Log("STH CHANGED!!");
                        sr.sprite = unlockedDay;
                        // The cups are counted only after the trophy animation finishes, through
                        // this callback.
                        prizeAnimObject.GetComponent<AnimatedElement>().cb = CheckIfAnyTrophyLeft;
                        // Values 1 to 4 pick the bronze, silver, gold or fruit frames; fruit uses
                        // 20 in place of 10 and a different sound.
                        if (Globals.playTrophyAchievedAnim == 1)
                        {
                            prizeAnimObject.GetComponent<AnimatedElement>().init(bronzeAchieved, 10);
                            prizeAnimObject.GetComponent<AnimatedElement>().start();
                            Debug.Log("bronze!!");

                            SoundManager.instance.playSound("calendar_cup", 0.8f, false, 1f);
                        }
                        else if (Globals.playTrophyAchievedAnim == 2)
                        {
                            prizeAnimObject.GetComponent<AnimatedElement>().init(silverAchieved, 10);
                            prizeAnimObject.GetComponent<AnimatedElement>().start();
                            Debug.Log("silver!!");

                            SoundManager.instance.playSound("calendar_cup", 0.8f, false, 1f);
                        }
                        else if (Globals.playTrophyAchievedAnim == 3)
                        {
                            prizeAnimObject.GetComponent<AnimatedElement>().init(goldAchieved, 10);
                            prizeAnimObject.GetComponent<AnimatedElement>().start();
                            Debug.Log("gold!!");

                            SoundManager.instance.playSound("calendar_cup", 0.8f, false, 1f);
                        }
                        else if (Globals.playTrophyAchievedAnim == 4)
                        {
                            prizeAnimObject.GetComponent<AnimatedElement>().init(fruitAchieved, 20);
                            prizeAnimObject.GetComponent<AnimatedElement>().start();
                            Debug.Log("fruit!!");

                            SoundManager.instance.playSound("calendar_fruit", 0.8f, false, 1f);
                        }

                        // Setting this back to 0 lets the animation start only once. After that,
                        // the else branch below calls CheckIfAnyTrophyLeft every frame.
                        Globals.playTrophyAchievedAnim = 0;
                    }
                }
                else
                {
                    CheckIfAnyTrophyLeft();
                }
            }
        }
    }

    /// <summary>
    /// Counts pending trophies and adds them as cups. Each of the "bb", "sb", "gb" and "fb" flags
    /// equal to 1 adds the trophy multiplier and is set to 2, so it is never counted twice, even
    /// across all day cells. newStartingPoint ends as the lowest starting point among the pending
    /// trophies. For example, with bb and gb pending and a multiplier of 2, the player gains 4
    /// cups.
    /// </summary>
    void CheckIfAnyTrophyLeft()
    {
        bool checkIfrecentlyFinishedLevelOnDay = (Globals.getCurrentTime().ToString("yyMMdd")==dateString);
        int multiplier = ScoringSystem.GetTrophyMultiplier();
        // Rewards are granted only if prizes count on any date, or if the current game time falls
        // on this cell's day.
        if (Prizes.AvailableOnAnyDate() || checkIfrecentlyFinishedLevelOnDay)
        {
            int thisCupsGained = 0;
            int newStartingPoint = ScoringSystem.GetStartingTrophyPoint(ScoringSystem.TrophyCup.FRUIT);
            if (PlayerPrefs.GetInt("bb", 0) == 1)
            {
                thisCupsGained += multiplier;

                PlayerPrefs.SetInt("bb", 2);

                if (newStartingPoint > ScoringSystem.GetStartingTrophyPoint(ScoringSystem.TrophyCup.BRONZE))
                {
                    newStartingPoint = ScoringSystem.GetStartingTrophyPoint(ScoringSystem.TrophyCup.BRONZE);
                }
            }
            if (PlayerPrefs.GetInt("sb", 0) == 1)
            {
                thisCupsGained += multiplier;

                PlayerPrefs.SetInt("sb", 2);

                if (newStartingPoint > ScoringSystem.GetStartingTrophyPoint(ScoringSystem.TrophyCup.SILVER))
                {
                    newStartingPoint = ScoringSystem.GetStartingTrophyPoint(ScoringSystem.TrophyCup.SILVER);
                }
            }
            if (PlayerPrefs.GetInt("gb", 0) == 1)
            {
                thisCupsGained += multiplier;
                PlayerPrefs.SetInt("gb", 2);

                if (newStartingPoint > ScoringSystem.GetStartingTrophyPoint(ScoringSystem.TrophyCup.GOLD))
                {
                    newStartingPoint = ScoringSystem.GetStartingTrophyPoint(ScoringSystem.TrophyCup.GOLD);
                }
            }
            if (PlayerPrefs.GetInt("fb", 0) == 1)
            {
                thisCupsGained += multiplier;
                PlayerPrefs.SetInt("fb", 2);

                if (newStartingPoint > ScoringSystem.GetStartingTrophyPoint(ScoringSystem.TrophyCup.FRUIT))
                {
                    newStartingPoint = ScoringSystem.GetStartingTrophyPoint(ScoringSystem.TrophyCup.FRUIT);
                }
            }

            if (thisCupsGained > 0)
            {
                // The cup animation starting point is stored in Globals, the cups are added and
                // PlayerPrefs are saved, but only when at least one flag was pending.
                Globals.playTrophyAchievedCupAnim = newStartingPoint;

                CharacterManager.instance.AddCups(thisCupsGained);

                PlayerPrefs.Save();
            }
        }
    }

    public void init(DateTime d, bool locked, CalendarPopUp.PRIZE p)
    {
        dayIsLocked = locked;
        initDayIsLocked = locked;
        ChangeDate(d);
        prize = p;
        initPrize = p;
    }

    public void setDaySprite(Sprite s)
    {
        daySpriteRenderer.sprite = s;
    }

    public void setDayColor(Color c)
    {
        daySpriteRenderer.color = c;
    }

    public void setBackgroundSprite(Sprite s)
    {
        sr.sprite = s;
    }

    void OnMouseDown()
    {
        startPoint = Input.mousePosition;
    }

    void OnMouseUp()
    {
        // Dividing both sides by Screen.height cancels out, so this is a tap only if the pointer
        // moved less than 20 pixels between press and release.
        float dragDistance = (Input.mousePosition - startPoint).magnitude / (float)Screen.height;

        if ((!CalendarController.instance.ignoreButtons) 
            && (!ignore)
            && (!CalendarPopUp.popupBeingDisplayed) 
            && dragDistance < 20f / (float)Screen.height)
        {
            HapticFeedback.Instance.PressButton();

            // The state is recomputed at tap time, so a purchase or a game played since init
            // changes which popup opens.
            RefreshPopUp();

            Globals.lastClickedDay = date;
            del(date, dayIsLocked, prize);
            SoundManager.instance.playSound("menu_open", 0.8f, false, 1f);

            
        }
    }

    void RefreshPopUp()
    {
        currentDayState = GetDayState();
        // Before the popup opens, the delegate is swapped for the one matching the day's current
        // state.
        del = null;
        del = GetDelegatePopup();
        if (currentDayState.Equals(DayState.LOCKED))
        {
            dayIsLocked = true;
            prize = CalendarPopUp.PRIZE.LOCKED;
        }
        else
        {
            dayIsLocked = initDayIsLocked;
            prize = initPrize;
        }
    }

    DayState GetDayState()
    {
        // A value of -1 from both keys means nothing has been saved for this day.
        var dayScore = PlayerPrefs.GetInt(dateString, -1);
        var mapKey = dateString + "c";
        var mapID = PlayerPrefs.GetInt(mapKey, -1);

        bool checkIfAdsAreNotPurchased = AdsManager.instance != null && !AdsManager.instance.AreAdsRemoved();
        bool checkIfCurrentDayIsntFuture = !IsPartOfFutureDays();

        bool checkIfDayIsUnlocked = dayScore == -1 && mapID == -1;
        // An unplayed day is locked only while ads are not removed and the day is not one of the
        // future days opened by SelneVan.
        if (checkIfAdsAreNotPurchased && checkIfCurrentDayIsntFuture && checkIfDayIsUnlocked)
        {
            return DayState.LOCKED;
        }

        // Only a positive map id makes the state RESTART; a map id of 0 falls through to NORMAL.
        if (mapID > 0)
        {
            return DayState.RESTART;
        }

        return DayState.NORMAL;
    }

    /// <summary>
    /// Inside the SelneVan window, days later than the real clock stay open while they are no later
    /// than Globals.getCurrentTime().
    /// </summary>
    bool IsPartOfFutureDays()
    {
        if (!SelneVan.IsActive())
        {
            return false;
        }
        DateTime currentDate = DateTime.Now;
        return date > currentDate && date <= Globals.getCurrentTime();
    }

    Calendar.SetDayDelegate GetDelegatePopup()
    {
        // LOCKED opens the unlock popup, RESTART opens the restart popup, and NONE and NORMAL fall
        // to the default, the normal popup.
        switch (currentDayState)
        {
            case DayState.LOCKED:
                return CalendarController.instance.showPopUpUnlock;

            default:
                return CalendarController.instance.showPopUpNormal;

            case DayState.RESTART:
                return CalendarController.instance.showPopUpRestart;
        }
    }

    /// <summary>
    /// Changes only the alpha of the day-number and background renderers and keeps their RGB.
    /// </summary>
    public void setAlpha(float a) {
        Color c = daySpriteRenderer.color;
        c.a = a;
        daySpriteRenderer.color = c;

        c = sr.color;
        c.a = a;
        sr.color = c;
    }
}
