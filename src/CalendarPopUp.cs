/*
 * Drives the popup for one calendar day. init fills in the day number, weekday name and prize
 * sprite. Start plays a squash-and-stretch scale-in and sets popupBeingDisplayed. The play, reset
 * and unlock handlers seed the level and enemy random generators from the clicked day and record
 * lastPlayedDay. They then play a disappear sequence whose completion calls killObject with fade
 * on, which hands CalendarController's startLevel to the fader. killObject clears the static flag,
 * dismisses the spawned background, fires closedCallback once and destroys the popup. The
 * settings, store and leaderboard buttons forward to other services.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class CalendarPopUp : MonoBehaviour
{
    /// <summary>
    /// Static so that other classes such as AndroidBackButton can tell a popup is open; Start sets
    /// it and only killObject clears it.
    /// </summary>
    public static bool popupBeingDisplayed = false;
    public static bool inGamePopupDisplayed = false;

    public delegate void Callback();

    /// <summary>
    /// Run once from killObject and then cleared; PressCheckpointMode uses it to show the next
    /// popup only after this one is gone.
    /// </summary>
    public Callback closedCallback;

    /// <summary>
    /// Values are those a day's saved result holds (1 bronze, 2 silver, 3 gold, 4 fruit), so
    /// Calendar compares a saved value with them directly. They also index the prizes array, so
    /// the sprite order follows the values, with NONE at index 0.
    /// </summary>
    public enum PRIZE
    {
        NONE = 0,
        FRUIT = 4,
        GOLD = 3,
        SILVER = 2,
        BROWN = 1,
        LOCKED = 5,
    }


    /// <summary>
    /// Indexed by (int)PRIZE in init, so every value passed in needs a sprite; LOCKED (5) needs a
    /// sixth entry.
    /// </summary>
    public Sprite[] prizes;

    public Sprite[] days;

    public SpriteRenderer daySpriteRenderer;
    public SpriteRenderer prizeRenderer;
    public GameObject dayNumberObject;
    public Color color;
    /// <summary>
    /// Set by init; the play, reset and unlock handlers rebuild a DateTime from these, so init must
    /// run first, because new DateTime(0, 0, 0) throws.
    /// </summary>
    private int year = 0;
    private int month = 0;
    private int day = 0;

    private Sequence seq;

    public GameObject backgroundPrefab;
    protected GameObject bck;

    public bool ignoreDay = false;

    public RectTransform canvasParent;

    public GameObject checkpointPopupPrefab;

    public DayCanvas canvas;

    bool dataPrivacyUrlOpened;
    // Use this for initialization
    protected virtual void Start()
    {
        // False plays the scale-in without destroying the popup when it ends.
        doSequence(false);
        popupBeingDisplayed = true;

        if (daySpriteRenderer != null && !ignoreDay)
            daySpriteRenderer.color = color;

        // The background is placed at the calendar camera's x and y with z -3; killObject later
        // hands it to makeDisappear.
        if (backgroundPrefab)
            bck = Instantiate(backgroundPrefab);

        if (CalendarController.instance && CalendarController.instance.cam && bck)
            bck.transform.position = new Vector3(CalendarController.instance.cam.transform.position.x,
                CalendarController.instance.cam.transform.position.y, -3f);
    }

 
    public void setDayName(Sprite s)
    {
        daySpriteRenderer.sprite = s;
    }

    public void doSequence(bool kill)
    {
        // Four 0.1 s steps squash to 0.3×1.2, stretch to 1.2×0.6, then go to 0.6×1.1 and settle at
        // 1×1, so the pop-in lasts 0.4 s. canvasParent is scaled when it is assigned, otherwise
        // this transform.
        float delay = 0.1f;
        seq = DOTween.Sequence();
        if (canvasParent)
        {
            seq.Append(canvasParent.DOScale(new Vector3(0.3f, 1.2f, 1f), delay));
            seq.Append(canvasParent.DOScale(new Vector3(1.2f, 0.6f, 1f), delay));
            seq.Append(canvasParent.DOScale(new Vector3(0.6f, 1.1f, 1f), delay));
            seq.Append(canvasParent.DOScale(new Vector3(1f, 1f, 1f), delay));
        }
            
        else
        {
            seq.Append(transform.DOScale(new Vector3(0.3f, 1.2f, 1f), delay));
            seq.Append(transform.DOScale(new Vector3(1.2f, 0.6f, 1f), delay));
            seq.Append(transform.DOScale(new Vector3(0.6f, 1.1f, 1f), delay));
            seq.Append(transform.DOScale(new Vector3(1f, 1f, 1f), delay));
        }
        

      

        if (kill)
            seq.OnComplete(() => { killObject(false); });
    }

    public void doSequenceDisappear(bool kill, bool fade = false)
    {
        // Steps of 0.1, 0.1 and 0.05 s (0.25 s in all) flatten, then pinch to 0.1×0.1. With kill
        // set, completion calls killObject(fade), so passing fade true is what starts the level.
        float delay = 0.1f;
        seq = DOTween.Sequence();

        if (canvasParent)
        {
            seq.Append(canvasParent.DOScale(new Vector3(1.2f, 0.5f, 1f), delay));
            seq.Append(canvasParent.DOScale(new Vector3(0.1f, 1.3f, 1f), delay));
            seq.Append(canvasParent.DOScale(new Vector3(0.1f, 0.1f, 1f), 0.5f * delay));
        }
        else
        {
            seq.Append(transform.DOScale(new Vector3(1.2f, 0.5f, 1f), delay));
            seq.Append(transform.DOScale(new Vector3(0.1f, 1.3f, 1f), delay));
            seq.Append(transform.DOScale(new Vector3(0.1f, 0.1f, 1f), 0.5f * delay));
        }

        if (kill)
            seq.OnComplete(() => { killObject(fade); });
    }

    /// <summary>
    /// Plays the disappear steps and then the appear steps as one 0.65 s sequence with no
    /// completion handler, so the popup stays alive.
    /// </summary>
    public void DoSequenceRetry()
    {
        float delay = 0.1f;
        seq = DOTween.Sequence();
        if (canvasParent)
        {
            seq.Append(canvasParent.DOScale(new Vector3(1.2f, 0.5f, 1f), delay));
            seq.Append(canvasParent.DOScale(new Vector3(0.1f, 1.3f, 1f), delay));
            seq.Append(canvasParent.DOScale(new Vector3(0.1f, 0.1f, 1f), 0.5f * delay));

            seq.Append(canvasParent.DOScale(new Vector3(0.3f, 1.2f, 1f), delay));
            seq.Append(canvasParent.DOScale(new Vector3(1.2f, 0.6f, 1f), delay));
            seq.Append(canvasParent.DOScale(new Vector3(0.6f, 1.1f, 1f), delay));
            seq.Append(canvasParent.DOScale(new Vector3(1f, 1f, 1f), delay));
        }

        else
        {
            seq.Append(transform.DOScale(new Vector3(1.2f, 0.5f, 1f), delay));
            seq.Append(transform.DOScale(new Vector3(0.1f, 1.3f, 1f), delay));
            seq.Append(transform.DOScale(new Vector3(0.1f, 0.1f, 1f), 0.5f * delay));

            seq.Append(transform.DOScale(new Vector3(0.3f, 1.2f, 1f), delay));
            seq.Append(transform.DOScale(new Vector3(1.2f, 0.6f, 1f), delay));
            seq.Append(transform.DOScale(new Vector3(0.6f, 1.1f, 1f), delay));
            seq.Append(transform.DOScale(new Vector3(1f, 1f, 1f), delay));
        }
    }

    public void init(int y, int m, int d, PRIZE p)
    {

        dayNumberObject.GetComponent<NumberComponent>().SetNumber(d);
        dayNumberObject.GetComponent<NumberComponent>().setColor(color);

        year = y;
        month = m;
        day = d;
        DateTime dt = new DateTime(y, m, d);
        DayOfWeek date = dt.DayOfWeek;
        // DayOfWeek casts to 0 for Sunday through 6 for Saturday, so a Monday passes 1 to
        // ActivateDayName.
        int dayIndex = (int) date;
     

        if (!ignoreDay && canvas)
            canvas.ActivateDayName(dayIndex);


        prizeRenderer.sprite = prizes[(int) p];

        if (canvas != null)
        {
            canvas.CheckSpeedrun(dt);
        }
    }

    public void killObject(bool fade)
    {
        // Only the fading paths (play, reset, unlock) hand startLevel to the fader; the cancel and
        // checkpoint paths just close.
        if (fade && CalendarController.instance && CalendarController.fader)
            CalendarController.fader.setFadeIn(CalendarController.instance.startLevel, true);

        popupBeingDisplayed = false;

        if (bck && bck.GetComponent<CalendarBackground>())
        {
            bck.GetComponent<CalendarBackground>().makeDisappear();
            // Dropped so that a later killObject does not dismiss the same background again.
            bck = null;
        }

        if (closedCallback != null)
        {
            closedCallback();
            closedCallback = null;
        }

        Destroy(gameObject);
    }

    void PlayLevel()
    {
        // The controller ignores buttons from here on, so further calendar taps do nothing during
        // the 0.25 s disappear.
        CalendarController.instance.ignoreButtons = true;
        doSequenceDisappear(true, true);
        // Both generators get the same seed, derived from Globals.lastClickedDay rather than from
        // this popup's year, month and day.
        int number = Globals.getSeed(Globals.lastClickedDay);

        Globals.enemyRNG.initSeed(number);
        Globals.levelRNG.initSeed(number);

        DateTime dt = (new DateTime(year, month, day));
        string date = dt.ToString("yyMMdd");

        Globals.lastPlayedDay = dt;
        // The day's key is six digits, two each for year, month and day. A value of -1 means
        // nothing was ever saved, so a first play stores 0 while an existing result is kept.
        if (PlayerPrefsUtil.GetInt(date, -1) == -1)
        {
            PlayerPrefsUtil.SetInt(date, 0);
        }

        SoundManager.instance.playSound("menu_click", 0.5f);
        SoundManager.instance.fadeOutMusic();

        setDataForFutureUnlockAnimation();
        ResetSavedTrophies();
        PlayerPrefs.Save();
    }

    //PUSH BUTTONS

    public void pressedOK()
    {
  
        PlayLevel();
        Globals.FORCE_LEVEL_RELOAD = false;
    }

    public void pressedSPEEDRUN()
    {

    }

    public void pressedCANCEL()
    {
        doSequenceDisappear(true, false);
        SoundManager.instance.playSound("menu_close", 0.8f);
        Globals.FORCE_LEVEL_RELOAD = false;
    }

    public void pressedCANCELinGift()
    {
        doSequenceDisappear(true, false);
        SoundManager.instance.playSound("menu_close", 0.8f);
        Globals.FORCE_LEVEL_RELOAD = false;


        if (CharacterManager.instance.LatestUnlocked == CharacterManager.PresentType.CHARACTER)
        {
            PlayerPrefs.SetInt("newcharacters", 1);
            Globals.displayWarning = true;
        }
    }

        public void pressedRESET()
    {
        // Reset deletes the day's VIP room data and the yyMMdd keys with suffixes c, f and g, then
        // starts the level as pressedOK does; the plain yyMMdd result key is left untouched.
        VIPRoomData.DeleteCurrentDayData(Globals.lastClickedDay);
        Debug.Log("RESET");

        CalendarController.instance.ignoreButtons = true;
        doSequenceDisappear(true, true);
        SoundManager.instance.playSound("menu_click", 0.5f);
        SoundManager.instance.fadeOutMusic();

        int number = Globals.getSeed(Globals.lastClickedDay);
        Debug.Log("SEED INIT:" + number);
        Globals.enemyRNG.initSeed(number);
        Globals.levelRNG.initSeed(number);

        DateTime dt = (new DateTime(year, month, day));
        string date = dt.ToString("yyMMdd");

        Globals.lastPlayedDay = dt;
        string keyPref = Globals.lastPlayedDay.ToString("yyMMdd") + "c";
        PlayerPrefs.DeleteKey(keyPref);
        keyPref = Globals.lastPlayedDay.ToString("yyMMdd") + "f";
          PlayerPrefs.DeleteKey(keyPref);
          keyPref = Globals.lastPlayedDay.ToString("yyMMdd") + "g";
          PlayerPrefs.DeleteKey(keyPref);

          PlayerPrefs.Save();
        Globals.FORCE_LEVEL_RELOAD = false;
        setDataForFutureUnlockAnimation();
        ResetSavedTrophies();
    }

    public void toggleMusic()
    {
        SoundManager.instance.playSound("menu_back", 0.8f);
        SoundManager.instance.toggleMusic();
    }

    public void toggleSounds()
    {
        SoundManager.instance.playSound("menu_back", 0.8f);
        SoundManager.instance.toggleSound();
    }

    public void toggleAutoCheckpoints()
    {
        SoundManager.instance.playSound("menu_back", 0.8f);
        PremiumCheckpoint.ToggleCheckpointMode();
        PlayerPrefs.Save();
    }

    bool unlockAlreadyPressed = false;

    public void pressedUNLOCKANDPLAY()
    {
        // Blocks a second tap while an ad is pending; nothing in this class clears the flag, so
        // one popup starts at most one ad.
        if (unlockAlreadyPressed) return;

        // A rewarded ad is preferred and an interstitial is the fallback. Either way the listener
        // gets this popup and no chest, music tweens to 0 over 0.3 s and
        // Player.skipAdsForFewDeaths is set to 2. With neither ad ready, only the trophy reset
        // runs.
        if (GameServices.IsRewardedReady())
        {
            unlockAlreadyPressed = true;
            SoundManager.instance.tweenMusicVolume(0, 0.3f);
            IcentivizedAdListener.targetChest = null;
            IcentivizedAdListener.calendarPopUp = this;
            Player.instance.skipAdsForFewDeaths = 2;
            GameServices.AttemptShowRewardedAd();
        }
        else if(GameServices.IsInterstitialReady())
        {
            unlockAlreadyPressed = true;
            IcentivizedAdListener.targetChest = null;
            IcentivizedAdListener.calendarPopUp = this;
            Player.instance.skipAdsForFewDeaths = 2;
            SoundManager.instance.tweenMusicVolume(0, 0.3f);
            GameServices.AttemptShowInterstitialAd();
        }

        ResetSavedTrophies();
    }

    public void setDataForFutureUnlockAnimation()
    {
        DateTime dt = (new DateTime(year, month, day));
        // Passes this popup's date to Globals for the trophy animation and sets
        // playTrophyAchievedAnim to 0.
        Globals.ChangeDayToPlayTrophyAchieved(dt);
        string date = dt.ToString("yyMMdd");

        Globals.playTrophyAchievedAnim = 0;
    }

    /// <summary>
    /// Finishes the unlock flow. Unlike PlayLevel, it stores 0 for the day key unconditionally,
    /// overwriting any earlier result, and it does not reload saved trophies.
    /// </summary>
    public void continueUNLOCKANDPLAY()
    {
        CalendarController.instance.ignoreButtons = true;
        DateTime dt = (new DateTime(year, month, day));
        string date = dt.ToString("yyMMdd");
        PlayerPrefsUtil.SetInt(date, 0);
        doSequenceDisappear(true, true);
        int number = Globals.getSeed(Globals.lastClickedDay);
        Globals.enemyRNG.initSeed(number);
        Globals.levelRNG.initSeed(number);

        Globals.lastPlayedDay = (new DateTime(year, month, day));
        SoundManager.instance.playSound("menu_click", 0.5f);
        SoundManager.instance.fadeOutMusic();

        setDataForFutureUnlockAnimation();
        PlayerPrefsUtil.Save();
    }

    /// <summary>
    /// Clears both purchase-listener targets before asking for a restore, then closes without a
    /// fade, sets timeScale back to 1 and loads TitleScreen.
    /// </summary>
    public void restorePURCHASES()
    {
        InAppPurchaseListener.checkpointLogic = null;
        InAppPurchaseListener.iapChest = null;
        GameServices.RestoreInApp();
        killObject(false);
        Time.timeScale = 1f;
        SceneManager.LoadScene("TitleScreen");
    }

    public void openRALNOZO()
    {
        staticOpenRalnozo();
        SoundManager.instance.playSound("menu_back", 0.8f);
    }

    public static void staticOpenRalnozo()
    {
        Debug.Log("open RALNOZO");
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Ralnozo");
    }

    public void openPrivacyPolicy()
    {
        BrowserManager.OpenPrivacyPolicy();
    }

    public void PressCheckpointMode()
    {
        // The checkpoint popup is created now but shown only from closedCallback, once this
        // popup's 0.25 s disappear has finished.
        CalendarPopUpCheckpointMode popup = CalendarController.instance.CreateCheckpointModePopup();
        closedCallback = () => { popup.Show(); };
        doSequenceDisappear(true);
    }

    void ResetSavedTrophies()
    {
        if (Prizes.AvailableOnAnyDate())
        {
            Prizes.LoadTrophies(Globals.lastClickedDay);
        }
    }

    public void PressOpenLeaderboard()
    {
        if (LeaderboardManager.instance)
        {
            LeaderboardManager.instance.Show();
        }
    }

    public void PressOpenDayLeaderboard()
    {
        // Per-day leaderboards are keyed by the clicked day in yyMMdd form.
        string leaderboardId = Globals.lastClickedDay.ToString("yyMMdd");
        SpeedrunLeaderboard.ShowLeaderboard(leaderboardId);
    }

    public void ToggleHaptic()
    {
        HapticFeedback.ToggleFlag();
    }
}
