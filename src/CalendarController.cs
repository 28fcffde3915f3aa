/*
 * Drives a vertically scrolling calendar screen. It keeps a list of month objects stacked top to
 * bottom and moves the camera through them by touch drag with momentum. It adds the neighbouring
 * month whenever the camera nears either end of the list. A year change is not scrolled: a year
 * arrow is placed instead, and pressing it fades everything out, rebuilds the list around December
 * or January of that year and fades it back in. Update reads touches, then LateUpdate extends the
 * ends, applies momentum and steps the fade. The class also opens the screen's popups and tears
 * the screen down when play resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;

public class CalendarController : MonoBehaviour
{

    /// <summary>
    /// Raised from goBackToLevel before the fade back to play starts.
    /// </summary>
    public delegate void OnReturnToLevel();
    public static event OnReturnToLevel onReturnLevelEvent;

    /// <summary>
    /// INACTIVE lets arrows start a year change. The two fade-out states fade the current year away
    /// and record which year to rebuild. FADE_IN raises alpha back to 1.
    /// </summary>
    public enum STATE { INACTIVE, FADE_OUT_PREV, FADE_OUT_NEXT, FADE_IN};

    public delegate void arrowPressedDelegate();
    
    /// <summary>
    /// Set in Start to the most recently started instance.
    /// </summary>
    public static CalendarController instance;
    /// <summary>
    /// Found in the scene in Start; goBackToLevel hands it playLevel or startLevel as callbacks.
    /// </summary>
    public static Fade fader;

    public Camera cam;

    public GameObject playerPrefsLoader;

    public GameObject monthPrefab;
    public GameObject arrowUpPrefab;
    public GameObject arrowDownPrefab;
    public GameObject warningObject;

    /// <summary>
    /// Scrolling up stops at this date's month; set from Globals.firstDay in Start.
    /// </summary>
    public DateTime launchDate;
    /// <summary>
    /// Scrolling down stops at this date's month.
    /// </summary>
    public DateTime currentDay;

    /// <summary>
    /// Camera scroll per frame in world units; positive moves the camera down. LateUpdate
    /// multiplies it by 0.95 each frame, so a fling of 10 becomes 9.5, then 9.025, and dies away.
    /// </summary>
    public float velocity;
    /// <summary>
    /// Velocity as it was before this frame's decay.
    /// </summary>
    public float velocityPrime;

    /// <summary>
    /// Highest camera y allowed. Beyond it drags are halved and an idle camera is pulled back. It
    /// is set once the launch month or an up arrow is reached.
    /// </summary>
    public float miny;
    /// <summary>
    /// Lowest camera y allowed, the mirror of miny for the bottom end.
    /// </summary>
    public float maxy;

    /// <summary>
    /// World units from one month's centre to the next; new months and arrows are placed at this
    /// spacing.
    /// </summary>
    private float verticalDistanceBetweenMonths = 370;

    /// <summary>
    /// Year of the last up or down arrow placed; manageFade rebuilds the list from it after the
    /// fade out.
    /// </summary>
    private int prevYear;
    private int nextYear;

    /// <summary>
    /// Month and arrow objects, ordered from top (index 0, earliest) to bottom (latest).
    /// </summary>
    List<GameObject> months = new List<GameObject>();

    private Sequence s;
    /// <summary>
    /// Shared opacity for the fade. It starts at 0 with state FADE_IN, so the first month fades in
    /// when the screen opens.
    /// </summary>
    public float alpha = 0f;

    private STATE state = STATE.FADE_IN;

    public GameObject normalPopupPrefab;
    public GameObject unlockPopupPrefab;
    public GameObject restartPopupPrefab;
    public GameObject infoPopupPrefab;
    public GameObject yellowPopupPrefab;
    public GameObject characterSelectPopupPrefab;

    /// <summary>
    /// Last popup created by any show method.
    /// </summary>
    public GameObject currentPopup;

    public bool ignoreButtons;
    public const int EDGEDIST = 70;
    public const int HALFSIZE = 177;

    private Camera cachedCamera;

    private void Start()
    {
        // The trace spans the first frames of the screen; see TimeCalendarLoad.
        FirebasePerformanceMonitoring.Trace trace = FirebasePerformanceMonitoring.Start("calendar_load");
        StartCoroutine(TimeCalendarLoad(trace));


        ignoreButtons = false;
        fader = FindObjectOfType<Fade>();

        s = DOTween.Sequence();
        // Tweens created after this ignore Time.timeScale by default, so they keep running even at
        // time scale 0.
        DOTween.defaultTimeScaleIndependent = true;

        instance = this;
        Globals.UpdateDateSave(Globals.getCurrentTime());
        currentDay = Globals.getCurrentTime();
        months.Clear();

        launchDate = Globals.firstDay;
        // The list starts with a single month, the one of the last played day. checkAndManageTop
        // and checkAndManageBottom fill in the rest frame by frame.
        instantiateMonth(new Vector3(56 * 2, -10, 0), Globals.lastPlayedDay.Year, Globals.lastPlayedDay.Month, true);

        // Get Unity's main camera reference
        cachedCamera = Camera.main;

        CheckFirstPremium();

        Achievements.RefreshPrefs();

        // A completed day (Trophy -> ReviewRequestManager.dayCompleted) leaves a review request for the next time the calendar opens.
        if (ReviewRequestManager.reviewRequestAvail)
        {
            ReviewRequestManager.instance.requestReview();
        }
    }

    /// <summary>
    /// Stops the trace after twelve end-of-frame waits, so the measured span covers the first
    /// twelve rendered frames.
    /// </summary>
    public IEnumerator TimeCalendarLoad(FirebasePerformanceMonitoring.Trace trace)
    {

        for (int i = 0; i < 12; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        trace.Stop();

    }

    /// <summary>
    /// Parents a new month under this object at localPos. It goes at the top of the list when
    /// inFront, else at the bottom; callers pass positions that keep the list in vertical order.
    /// </summary>
    public void instantiateMonth(Vector3 localPos, int year, int month, bool inFront)
    {
        GameObject monthObj = Instantiate(monthPrefab);
        monthObj.transform.parent = transform;
        monthObj.transform.localPosition = localPos;
        monthObj.GetComponent<Calendar>().init(year, month);
        if (inFront)
        {
            months.Insert(0, monthObj);
        }
        else
        {
            months.Add(monthObj);
        }
    }

    // Update is called once per frame
    void Update()
    {
        checkTouches();
        CheckSpecialCharacters();
    }

    private void LateUpdate()
    {
        // Holding A or Q sets a fixed scroll of 5 or -5 per frame.
        if (Input.GetKey(KeyCode.A))
        {
            velocity = 5;
        }
        if (Input.GetKey(KeyCode.Q))
        {
            velocity = -5;
        }
        // Ends are extended before the camera moves, using the position left by this frame's touch
        // handling.
        checkAndManageBottom();
        checkAndManageTop();
        moveMonths(velocity);
        velocityPrime = velocity;
        velocity *= .95f;

        manageFade();
    }

    private void checkAndManageTop()
    {
        // Adds at most one item above per frame, once the camera is above the top item or less
        // than 25 units below it. An arrow has no Calendar component, so once an arrow is on top
        // this stops adding.
        Vector3 pos = months[0].transform.localPosition;
        if ((cam.transform.localPosition.y - pos.y) < 25 && ((months[0].GetComponent("Calendar") as Calendar) != null))
        {
            int prevy = months[0].GetComponent<Calendar>().year;
            int prevm = months[0].GetComponent<Calendar>().month;
            // Example: a top month of January 2020 gives prevm 0, which wraps to December 2019.
            prevm -= 1;
            if (prevm < 1)
            {
                prevm = 12;
                prevy -= 1;
            }

            // Before the launch month nothing is added; only the upper limit is set.
            if (prevy < launchDate.Year || (prevm < launchDate.Month && prevy == launchDate.Year))
            {
                miny = pos.y + verticalDistanceBetweenMonths / 2 - EDGEDIST;
                miny = pos.y + verticalDistanceBetweenMonths / 2 - cam.orthographicSize;
            }
            else
            {
                // December means the year changes. An arrow for that year is placed instead of the
                // month, and pressing it swaps the whole list to that year.
                if (prevm == 12)
                {
                    GameObject arrow = instantiateArrowUp(pos + new Vector3(0, verticalDistanceBetweenMonths / 2 + 30, 0));
                    arrow.GetComponent<CalendarArrow>().setYear(prevy);
                    arrow.GetComponent<CalendarArrow>().del = arrowUpPressed;
                    prevYear = prevy;
                }
                else
                {
                    instantiateMonth(pos + new Vector3(0, verticalDistanceBetweenMonths, 0), prevy, prevm, true);
                }
            }
        }
    }

    private void checkAndManageBottom()
    {
        Vector3 pos = months[months.Count - 1].transform.localPosition;
        // Mirror of checkAndManageTop. It runs once the camera is below the bottom item or less
        // than 25 units above it, stops after the current month, and places a down arrow instead
        // of January.
        if ((cam.transform.localPosition.y - pos.y) > -25 && ((months[months.Count - 1].GetComponent("Calendar") as Calendar) != null))
        {
            int nexty = months[months.Count - 1].GetComponent<Calendar>().year;
            int nextm = months[months.Count - 1].GetComponent<Calendar>().month;
            nextm += 1;
            if (nextm > 12)
            {
                nextm = 1;
                nexty += 1;
            }

            if (nexty > currentDay.Year || (nextm > currentDay.Month && nexty == currentDay.Year))
            {
                maxy = pos.y - verticalDistanceBetweenMonths / 2 + cam.orthographicSize;
            }
            else
            {
                if (nextm == 1)
                {
                    GameObject arrow = instantiateArrowDown(pos + new Vector3(0, -verticalDistanceBetweenMonths / 2 - 30, 0));
                    arrow.GetComponent<CalendarArrow>().setYear(nexty);
                    arrow.GetComponent<CalendarArrow>().del = arrowDownPressed;
                    nextYear = nexty;
                }
                else
                {
                    instantiateMonth(pos + new Vector3(0, -verticalDistanceBetweenMonths, 0), nexty, nextm, false);
                }
            }
        }
    }

    /// <summary>
    /// Adds the arrow at the top of the list and moves the upper limit to it, so the camera can
    /// reach the arrow but not pass it.
    /// </summary>
    private GameObject instantiateArrowUp(Vector2 localPos)
    {
        GameObject retVal = Instantiate(arrowUpPrefab);
        retVal.transform.parent = transform;
        retVal.transform.localPosition = localPos;
        months.Insert(0, retVal);
        miny = localPos.y - EDGEDIST;
        miny = localPos.y + 50 - cam.orthographicSize;

        return retVal;
    }

    /// <summary>
    /// Adds the arrow at the bottom of the list and moves the lower limit to it.
    /// </summary>
    private GameObject instantiateArrowDown(Vector2 localPos)
    {
        GameObject retVal = Instantiate(arrowDownPrefab);
        retVal.transform.parent = transform;
        retVal.transform.localPosition = localPos;
        months.Add(retVal);
        maxy = localPos.y + EDGEDIST;
        maxy = localPos.y - 50 + cam.orthographicSize;
        return retVal;
    }

    private void moveMonths(float delta)
    {
        // Positive delta lowers the camera, which brings later months into view.
        cam.transform.localPosition = cam.transform.localPosition + new Vector3(0, -delta, 0);
    }

    /// <summary>
    /// Maps a pixel y to world units from the centre of the orthographic view. With Screen.height
    /// 1000 and orthographicSize 500, y 750 gives 0.75 × 1000 − 500 = 250. Only differences of two
    /// results are used, so the offset cancels.
    /// </summary>
    private float getScreenY(float mousePosY)
    {
        float a = mousePosY / Screen.height;
        float b = cachedCamera.orthographicSize * 2;
        return a * b - b / 2f;
    }

    private bool touchInProgress = false;

    private Vector3 delta = Vector3.zero, delta2 = Vector3.zero, initial, screenPos, cameraInitial, lastTouch;
    private void checkTouches()
    {
        // While a popup is open, any drag is dropped and momentum is cleared, so the list stays
        // still under the popup.
        if (CalendarPopUp.popupBeingDisplayed)
        {
            touchInProgress = false;
            velocity = 0;
            velocityPrime = 0;
            return;
        }
        bool isTouchInProgress = false;
        Vector3 s = Vector3.zero;
        // Only the first touch is followed; an ended or cancelled touch counts as no touch.
        if (UnityEngine.Input.touchCount > 0)
        {
            Touch t = UnityEngine.Input.GetTouch(0);
            if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
            {
                isTouchInProgress = true;
                s = t.position;
            }
        }

        if (isTouchInProgress)
        {
            // First frame of a drag: record the touch and stop any momentum.
            if (!touchInProgress)
            {
                initial = cam.ScreenToWorldPoint(s);
                cameraInitial = cam.transform.localPosition;
                screenPos = s;
                delta = Vector3.zero;
                delta2 = Vector3.zero;
                touchInProgress = true;
                lastTouch = s;
                velocity = 0;
                velocityPrime = 0;
            }
            else
            {
                // delta holds this frame's move and delta2 the previous one, for the fling speed
                // on release.
                delta2 = delta;
                delta = new Vector3(0,
                                    getScreenY(s.y) - getScreenY(lastTouch.y));
                float dampFactor = 1f;
                // Past either limit the drag moves the camera half as far, which resists
                // overscrolling.
                if (cam.transform.localPosition.y > miny ||
                    cam.transform.localPosition.y < maxy)
                {
                    dampFactor = 0.5f;
                }
                delta.y *= dampFactor;
                // The camera moves against the finger, so the content follows it.
                cam.transform.position = cam.transform.position - delta;
                lastTouch = s;
            }
        }
        else
        {
            if (touchInProgress)
            {
                touchInProgress = false;
                // On release, the mean of the last two frame moves becomes the momentum, which
                // LateUpdate keeps applying and decaying.
                velocity = (delta.y + delta2.y) / 2f;
            }
            else
            {
                // When idle past a limit, the camera closes 60% of the gap each frame: 100 units
                // past becomes 40, then 16.
                if (cam.transform.localPosition.y > miny)
                {
                    Vector3 del = new Vector3(0, miny - cam.transform.localPosition.y, 0);
                    cam.transform.localPosition = cam.transform.localPosition + del * 0.6f;
                }
                if (cam.transform.localPosition.y < maxy)
                {
                    Vector3 del = new Vector3(0, maxy - cam.transform.localPosition.y, 0);
                    cam.transform.localPosition = cam.transform.localPosition + del * 0.6f;
                }
            }
        }


    }

    /// <summary>
    /// Arrow presses are ignored while any fade runs, including the opening fade in.
    /// </summary>
    public void arrowUpPressed()
    {
        if (state == STATE.INACTIVE)
        {
            state = STATE.FADE_OUT_PREV;
            alpha = 1f;
        }
    }

    public void arrowDownPressed()
    {
        if (state == STATE.INACTIVE)
        {
            state = STATE.FADE_OUT_NEXT;
            alpha = 1f;
        }
    }

    /// <summary>
    /// Runs each LateUpdate. Fading out lowers alpha by 0.05 per frame, about twenty frames, and
    /// fading in raises it the same way. All months and arrows share the value.
    /// </summary>
    private void manageFade()
    {
        if (state == STATE.FADE_OUT_PREV || state == STATE.FADE_OUT_NEXT)
        {
            for (int i = 0; i < months.Count; i++)
            {
                if(months[i].GetComponent<Calendar>() != null)
                {
                    months[i].GetComponent<Calendar>().setAlpha(alpha);
                }
                else if (months[i].GetComponent<CalendarArrow>() != null)
                {
                    months[i].GetComponent<CalendarArrow>().setAlpha(alpha);
                }
            }
            if (alpha > 0.0f)
            {
                alpha -= 0.05f;
                // When the fade out is done, every item is destroyed and the list is rebuilt from
                // one month: December of prevYear or January of nextYear. It starts invisible for
                // the fade in, and the camera's y is reset to 0, where that month sits.
                if (alpha < 0)
                {
                    alpha = 0;

                    for (int i = 0; i < months.Count; i++)
                    {
                        Destroy(months[i]);
                    }
                    months.Clear();

                    if (state == STATE.FADE_OUT_PREV)
                    {
                        instantiateMonth(new Vector3(56 * 2, 0, 0), prevYear, 12, true);
                    }
                    else
                    {
                        instantiateMonth(new Vector3(56 * 2, 0, 0), nextYear, 1, true);
                    }
                    months[0].GetComponent<Calendar>().setAlpha(0);
                    state = STATE.FADE_IN;
                    cam.transform.localPosition = new Vector3(56 * 2 * 10, 0, -10);
                }
            }
        }
        else if (state == STATE.FADE_IN)
        {
            if (alpha < 1)
            {
                alpha += 0.05f;
                // Arrows work again only after alpha passes 1.
                if (alpha > 1)
                {
                    alpha = 1;
                    state = STATE.INACTIVE;
                }
            }

            for (int i = 0; i < months.Count; i++)
            {
                if (months[i].GetComponent<Calendar>() != null)
                {
                    months[i].GetComponent<Calendar>().setAlpha(alpha);
                }
                else if (months[i].GetComponent<CalendarArrow>() != null)
                {
                    months[i].GetComponent<CalendarArrow>().setAlpha(alpha);
                }
            }
        }
    }

    /// <summary>
    /// The three day popups open even while another popup is shown. Each is centred on the camera
    /// and given the day and prize.
    /// </summary>
    public void showPopUpNormal(DateTime d, bool locked, CalendarPopUp.PRIZE p)
    {
        GameObject popup = Instantiate(normalPopupPrefab);
        popup.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
        popup.GetComponent<CalendarPopUp>().init(d.Year, d.Month, d.Day, p);
        currentPopup = popup;
    }

    public void showPopUpUnlock(DateTime d, bool locked, CalendarPopUp.PRIZE p)
    {
        GameObject popup = Instantiate(unlockPopupPrefab);
        popup.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
        popup.GetComponent<CalendarPopUp>().init(d.Year, d.Month, d.Day, p);
        currentPopup = popup;
    }

    public void showPopUpRestart(DateTime d, bool locked, CalendarPopUp.PRIZE p)
    {
        GameObject popup = Instantiate(restartPopupPrefab);
        popup.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
        popup.GetComponent<CalendarPopUp>().init(d.Year, d.Month, d.Day, p);
        currentPopup = popup;
    }



    /// <summary>
    /// This and the other menu popups do nothing while a popup is displayed, so they never stack.
    /// </summary>
    public void showPopUpInfo()
    {
        if (CalendarPopUp.popupBeingDisplayed)
        {
            return;
        }

        GameObject popup = Instantiate(infoPopupPrefab);
        popup.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
        currentPopup = popup;

        SoundManager.instance.playSound("menu_open", 0.8f, false, 1);
    }

    public void showPopUpYellow(CalendarPopUp.Callback closedCallback = null)
    {
        if (CalendarPopUp.popupBeingDisplayed)
        {
            return;
        }

        GameObject popup = Instantiate(yellowPopupPrefab);
        popup.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
        currentPopup = popup;

        // closedCallback is set only when given, keeping the component's own value otherwise.
        if (closedCallback != null)
        {
            popup.GetComponent<CalendarPopUp>().closedCallback = closedCallback;
        }

        SoundManager.instance.playSound("menu_open", 0.8f, false, 1);
    }

    public void showCharacterSelect()
    {
        if (CalendarPopUp.popupBeingDisplayed)
        {
            return;
        }

        GameObject popup = Instantiate(characterSelectPopupPrefab);
        popup.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
        currentPopup = popup;

        SoundManager.instance.playSound("menu_open", 0.8f, false, 1);

        // Opening the character list clears the new-characters flag. Globals.displayWarning is
        // cleared only when warningObject is assigned.
        PlayerPrefs.SetInt("newcharacters", 0);
        if (warningObject != null)
        {
            Debug.Log("WARNING OBJECT SET!");
            Globals.displayWarning = false;
        }
    }

    public void startLevel()
    {
        Time.timeScale = 1;
        Level.LoadLevelScene();
    }

    public void goBackToLevel(bool cog = false)
    {
        // canPressCOG is cleared right away, so further presses here do nothing while it stays
        // false.
        if (Globals.canPressCOG && !CalendarPopUp.popupBeingDisplayed)
        {
            if (onReturnLevelEvent != null)
            {
                onReturnLevelEvent();
            }
            // The fader is handed playLevel, which tears this screen down.
            fader.setFadeIn(playLevel, false);
            Globals.canPressCOG = false;
            if (cog)
            {
                SoundManager.instance.playSound("menu_open", 0.8f, false, 1);
            }

            SoundManager.instance.tweenMusicVolume(1, 1);

            // Player input is turned back on one frame later.
            StartCoroutine(frameDelay());

            // With a forced reload, the level is reloaded and startLevel is also handed to the
            // fader.
            if (Globals.FORCE_LEVEL_RELOAD)
            {
                Globals.ForceReloadLevel();
                fader.setFadeIn(startLevel, true);
            }

            AndroidBackButton.instance.showingCalendar = false;
        }
    }

    private IEnumerator frameDelay()
    {
        // yield return 0 waits one frame.
        yield return 0;
        Player.instance.AllowInput = true;
    }

    public void playLevel()
    {
        Time.timeScale = 1;
        foreach (Transform child in Camera.main.transform)
        {
            if (child.gameObject.GetComponent<TweenAnimatedElement>())
            {
                child.gameObject.GetComponent<TweenAnimatedElement>().Play(false, true);
            }
        }

        // destroy runs 0.1 s later, whatever Time.timeScale is.
        DOVirtual.DelayedCall(0.1f, destroy, true);
    }

    public void destroy()
    {
        if (CalendarProgressBar.instance != null)
        {
            CalendarProgressBar.instance = null;
        }

        if (cam)
        {
            Destroy(cam.gameObject);
        }

        if (playerPrefsLoader)
        {
            Destroy(playerPrefsLoader);
        }

        // Destroy takes effect at the end of the frame, so transform.parent can still be read
        // after this call.
        Destroy(gameObject);

        if(transform.parent != null)
        {
            Destroy(transform.parent.gameObject);
        }

        // Fireworks that have already started are told they may play, now that the calendar is
        // gone.
        if (NewyearFireworks.instance != null && NewyearFireworks.instance.started)
        {
            Debug.Log("READY TO PLAY");
            NewyearFireworks.instance.ready = true;
        }
    }
    #region Checkpoint
    public GameObject checkpointPopupPrefab;
    public CalendarPopUpCheckpointMode CreateCheckpointModePopup()
    {
        var checkpointModeObject = GameObject.Instantiate(checkpointPopupPrefab);
        return checkpointModeObject.GetComponent<CalendarPopUpCheckpointMode>();
    }

    /// <summary>
    /// Creates the first-checkpoint flag as enabled if it does not exist yet. With ads removed, an
    /// enabled flag opens the checkpoint popup, and OpenCheckpointModePopup then disables it so the
    /// popup opens only once.
    /// </summary>
    void CheckFirstPremium()
    {
        // Checks if desired State exists, if not set it!
        if (!PremiumCheckpoint.DoesFirstCheckpointModeExists())
        {
            PremiumCheckpoint.EnableFirstCheckpointMode();
        }

        // If disabled, skip
        if (!AdsManager.instance.AreAdsRemoved())
        {
            return;
        }

        // Checks if it should open the Popup once
        if (PremiumCheckpoint.IsFirstCheckpointModeEnabled())
        {
            OpenCheckpointModePopup();
        }
    }


    private bool ShouldCheckForSpecialCharacters()
    {
        if (!PremiumSubscription.IsPrefsSubscriptionActive())
        {
            return false;
        }
        if (!SpecialCharactersPopup.IsPending())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Called every frame. While the subscription is active and the popup is pending, it shows the
    /// yellow popup if characters remain, else marks it done. showPopUpYellow returns early while a
    /// popup is open, so it does not stack one each frame.
    /// </summary>
    private void CheckSpecialCharacters()
    {
        if (!ShouldCheckForSpecialCharacters())
        {
            return;
        }
        bool remaining = SpecialCharactersPopup.AreSpecialCharactersRemaining();
        if (remaining)
        {
            showPopUpYellow(null);
        }
        else
        {
            SpecialCharactersPopup.SetDone();
        }
    }

    private void OpenCheckpointModePopup()
    {
        var popup = CreateCheckpointModePopup();
        popup.Show();
        PremiumCheckpoint.DisableFirstCheckpointMode();
    }
    #endregion

    public GameObject settingsPopupPrefab;
    public void ShowPopUpSettings()
    {
        if (CalendarPopUp.popupBeingDisplayed)
        {
            return;
        }

        GameObject popup = Instantiate(settingsPopupPrefab);
        popup.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
        currentPopup = popup;

        SoundManager.instance.playSound("menu_open", 0.8f, false, 1);

    }

}
