/*
 * Shows progress toward the next character present as a fill bar with a moving ticker, and
 * animates it one cup at a time. Start reads the level and collected cups from CharacterManager
 * and places the bar without animation; after that Update polls for more cups or a level rise.
 * Each step runs prepareCupAnimation, then disappearFinished, then a DOTween scale whose
 * completion calls finishedUpdating, which starts the next step or, at the maximum, plays the gift
 * animation. The ready flag stops polling while a chain runs, and the chain ends in the yellow
 * popup, whose closing resets the bar for the next level.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CalendarProgressBar : MonoBehaviour
{
    /// <summary>
    /// Set in Start only by an active bar; an inactive month never registers.
    /// </summary>
    public static CalendarProgressBar instance;

    public GameObject progressFillObject;
    public GameObject progressTickerObject;
    public GameObject inactiveObject;

    public NumberComponent leftNumber;
    public NumberComponent rightNumber;
    public AnimatedElement giftAnimation;

    /// <summary>
    /// currentProgress is what the bar shows now; targetProgress is where the running step chain is
    /// heading.
    /// </summary>
    public int currentProgress;
    public int targetProgress;
    public float targetProgressPixels;

    /// <summary>
    /// Cups per full bar; 0 means nothing is left to unlock and stops all updates.
    /// </summary>
    public int maxVal;
    /// <summary>
    /// Bar length per cup: the full bar is 133 units, so 8 cups per bar gives 16.625 each.
    /// </summary>
    public float unitLength;

    /// <summary>
    /// Ticker position at zero progress; its x plus the fill length places the ticker.
    /// </summary>
    public Vector3 originalLocalPosition;

    public TinyCupAnim bronzeCupAnim;
    public TinyCupAnim silverCupAnim;
    public TinyCupAnim goldCupAnim;
    public TinyCupAnim fruitCupAnim;
    public GameObject emptyCup;

    public string[] sounds;
    /// <summary>
    /// Cup shown by the previous step, which hides before the next one appears.
    /// </summary>
    TinyCupAnim lastCupAnim;

    public bool inactiveMonth;

    private const float MOVE_TIME = 1.5f;
    /// <summary>
    /// True while no step chain is running; checkForChanges does nothing while it is false.
    /// </summary>
    private bool ready;
    /// <summary>
    /// lvl is the level the bar is showing; it trails CharacterManager's level until each gift
    /// cycle moves it up by one.
    /// </summary>
    public int lvl;
    public int currentlevel;
    private int soundIndex;

    public Text levelBarText;

    //Has a loop of 15 cups, and repeats after that level. so 8 points should be good..
    private const int DEFAULT_LEVEL_POINTS = 8;

    public static int GetMaxValue()
    {
        return DEFAULT_LEVEL_POINTS;
    }

    // Use this for initialization
    private void Start()
    {
        // A bar disabled before Start keeps its inactive look and never becomes instance.
        if (inactiveMonth)
        {
            return;
        }
        
        instance = this;

        lastCupAnim = null;
        soundIndex = 0;
        lvl = currentlevel = CharacterManager.instance.CurrentLevel;
        
        maxVal = CharacterManager.instance.CupsForNextPresent();
        // The value kept is GetMaxValue, so the first bar always spans 8 cups; popupclosed later
        // uses CupsForNextPresent instead.
        maxVal = GetMaxValue();

        debugVals();

        if (maxVal > 0)
        {
            unitLength = 133f / maxVal;
        }

        // With nothing left to unlock the bar collapses: zero length, no ticker, and maxVal 0, so
        // the label reads MAXIMUM and checkForChanges returns at once.
        if (!CharacterManager.instance.isThereAnythingLeftToUnlock())
        {
            unitLength = 0;
            progressTickerObject.SetActive(false);
            maxVal = 0;
        }

        updateLevelText();
        currentProgress = targetProgress = CharacterManager.instance.CupsCollectedForPresent();
        originalLocalPosition = progressTickerObject.transform.localPosition;
        // Example: 3 cups with 8 per bar gives a fill of 49.875 and a ticker 49.875 right of its
        // start.
        targetProgressPixels = currentProgress * unitLength;
        updateBarFill();

        // set bar to level..
        Vector3 ls = progressFillObject.transform.localScale;
        // The fill's length is its x scale itself.
        ls.x = targetProgressPixels;
        progressFillObject.transform.localScale = ls;

        Vector3 tickLocal = originalLocalPosition;
        tickLocal.x = originalLocalPosition.x + targetProgressPixels;
        progressTickerObject.transform.localPosition = tickLocal;

        leftNumber.SetNumber(currentProgress);
        rightNumber.SetNumber(maxVal);
        ready = true;
    }

    /// <summary>
    /// Hides every direct child, then shows the inactive placeholder, so the placeholder stays
    /// visible even if it is one of those children; inactiveMonth makes Start and checkForChanges
    /// skip this bar.
    /// </summary>
    public void disableBar()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
        inactiveObject.SetActive(true);
        levelBarText.enabled = false;
        inactiveMonth = true;
    }

    private int currentlvl()
    {
        return CharacterManager.instance.CurrentLevel;
    }

    // Update is called once per frame
    private void Update()
    {
        checkForChanges();
    }

    private void checkForChanges()
    {
        if(!ready || inactiveMonth || maxVal == 0)
        {
            return;
        }

        // level up the meter
        if (currentlvl() > lvl)
        {
            // animate to Max
            targetProgress = maxVal;

            // A level rise first drives the bar to full so the gift can play; if it is already
            // full, no step starts here.
            if (currentProgress < maxVal)
            {
                prepareCupAnimation();
                ready = false;
            }
        }
        // check progress
        // on same level..
        else if (currentlvl() == lvl)
        {
            // if current (targetProgress really) is less then actual
            if (CharacterManager.instance.CupsCollectedForPresent() > targetProgress)
            {
                int cupsOnPresent = CharacterManager.instance.CupsCollectedForPresent();

                // cant go beyond
                cupsOnPresent = cupsOnPresent > maxVal ? maxVal : cupsOnPresent;

                if (cupsOnPresent > currentProgress)
                {
                    // then run prepare cup animation
                    prepareCupAnimation();
                }

                // prepare the animation to happen..
                targetProgress = cupsOnPresent;
                ready = false;
            }
        }
    }

    private void finishedUpdating()
    {
        // if this level is finished, and gift animation not started...
        if (currentProgress == targetProgress)
        {
            // Called when each fill tween completes. Steps repeat until the target is reached;
            // reaching maxVal starts the gift once, guarded by giftAnimation.started.
            if (currentProgress == maxVal && !giftAnimation.started)
            {
                GrantGift();
            }

            ready = true;
        }
        // there is more to show
        else if (currentProgress < targetProgress)
        {
            prepareCupAnimation();
        }

        leftNumber.SetNumber(currentProgress);
    }

    private void GrantGift()
    {
        // animate off the handle
        progressTickerObject.transform.DOScale(0, 0.25f);
        giftAnimation.cb = giftAnimationFinished;
        giftAnimation.start();

        SoundManager.instance.playSound("gift_stretch", 0.8f, true, 1f);
    }

    // called by callback for scaling up and down the thingy
    private void prepareCupAnimation()
    {
        // The first step has no earlier cup to hide, so it goes straight on; later steps bump
        // Globals.playTrophyAchievedCupAnim and wait for the previous cup's disappear sequence to
        // finish.
        if (lastCupAnim == null)
        {
            disappearFinished();
        }
        else
        {
            ++Globals.playTrophyAchievedCupAnim;
            lastCupAnim.startDisappearSequence(disappearFinished);
        }
    }

    private void disappearFinished()
    {
        // The shared counter picks which trophy cup appears; if no trophy range matches, the cups
        // stay as they were but the bar still advances.
        int cupanim = Globals.playTrophyAchievedCupAnim;

        if (cupanim >= 1 && cupanim <= ScoringSystem.GetPointAnimationMax())
        {
            emptyCup.SetActive(false);
        }

        if (ScoringSystem.ArePointsCorrectForTrophy(ScoringSystem.TrophyCup.BRONZE, cupanim))
        {
            bronzeCupAnim.gameObject.SetActive(true);
            silverCupAnim.gameObject.SetActive(false);
            goldCupAnim.gameObject.SetActive(false);
            fruitCupAnim.gameObject.SetActive(false);
            bronzeCupAnim.startSequence(null);
            lastCupAnim = bronzeCupAnim; 
        }
        else if (ScoringSystem.ArePointsCorrectForTrophy(ScoringSystem.TrophyCup.SILVER, cupanim))
        {
            bronzeCupAnim.gameObject.SetActive(false);
            silverCupAnim.gameObject.SetActive(true);
            goldCupAnim.gameObject.SetActive(false);
            fruitCupAnim.gameObject.SetActive(false);
            silverCupAnim.startSequence(null);
            lastCupAnim = silverCupAnim;
        }
        else if (ScoringSystem.ArePointsCorrectForTrophy(ScoringSystem.TrophyCup.GOLD, cupanim))
        {
            bronzeCupAnim.gameObject.SetActive(false);
            silverCupAnim.gameObject.SetActive(false);
            goldCupAnim.gameObject.SetActive(true);
            fruitCupAnim.gameObject.SetActive(false);
            goldCupAnim.startSequence(null);
            lastCupAnim = goldCupAnim;
        }
        else if (ScoringSystem.ArePointsCorrectForTrophy(ScoringSystem.TrophyCup.FRUIT, cupanim))
        {
            bronzeCupAnim.gameObject.SetActive(false);
            silverCupAnim.gameObject.SetActive(false);
            goldCupAnim.gameObject.SetActive(false);
            fruitCupAnim.gameObject.SetActive(true);
            fruitCupAnim.startSequence(null);
            lastCupAnim = fruitCupAnim;
        }

        // One cup per step; only the fill tween calls back on completion, while the ticker tween
        // runs alongside for the same 1.5 seconds.
        ++currentProgress;
        targetProgressPixels = currentProgress * unitLength;

		progressFillObject.transform.DOScaleX(targetProgressPixels, MOVE_TIME).OnComplete(finishedUpdating);
		progressTickerObject.transform.DOLocalMoveX(originalLocalPosition.x + targetProgressPixels, MOVE_TIME);

        // Cycles through the sounds in order; the array must not be empty, since the index is
        // taken modulo its length.
        SoundManager.instance.playSound(sounds[soundIndex++ % sounds.Length], 0.8f, false, 1f);
    }

    private void giftAnimationFinished()
    {
        // Without a calendar controller there is nowhere to show the gift popup, so the step ends
        // here.
        if (CalendarController.instance == null)
        {
            return;
        }

        // close any opoen pop ups
        if (CalendarController.instance.currentPopup != null)
        {
            // An open CalendarPopUp is cancelled first, with openYellowPopup as its close
            // callback, so the yellow popup appears only after it has closed; an open popup of any
            // other kind means no yellow popup is requested here.
            CalendarPopUp cp = CalendarController.instance.currentPopup.GetComponent<CalendarPopUp>();

            // if calendar pop up, safety check?
            if (cp != null)
            {
                // set callback for when pop up closes, then turn it off..
                cp.closedCallback = openYellowPopup;
                cp.pressedCANCEL();
            }
        }
        // if not any pop up... just call it..
        else
        {
            CalendarController.instance.showPopUpYellow(popupclosed);
        }
    }

    private void openYellowPopup()
    {
        CalendarController.instance.showPopUpYellow(popupclosed);
    }

    private void updateBarFill()
    {
    }

    // set the bar back after the animation plays.
    // changeing level higher then currentlevel
    // here is where you set the bar, or move it back..
    private void popupclosed()
    {
        // move back to default to start the animations back...
        Vector3 move = originalLocalPosition;
        move.x = originalLocalPosition.x;
        progressTickerObject.transform.localPosition = move;
        progressFillObject.transform.DOScaleX(0f, 0.25f);

        // Moves lvl up by just one per closed gift popup, takes the real cup count for the next
        // present, and restarts the bar from zero, animating straight away toward any cups already
        // collected.
        if (currentlvl() > lvl)
        {
            // start playing animation again
            giftAnimation.started = false;
            lvl++;

            maxVal = CharacterManager.instance.CupsForNextPresent();

            updateLevelText();
            if (maxVal > 0)
            {
                unitLength = 133f / maxVal;
            }
            else
            {
                unitLength = 0;
                progressTickerObject.SetActive(false);
            }
            currentProgress = targetProgress = 0;
            targetProgressPixels = 0;

            // animate between...
            if (CharacterManager.instance.CupsCollectedForPresent() > currentProgress)
            {
                targetProgress = CharacterManager.instance.CupsCollectedForPresent();
                prepareCupAnimation();
            }


            ready = true;

            leftNumber.SetNumber(currentProgress);
            rightNumber.SetNumber(maxVal);
            updateBarFill();
            progressTickerObject.transform.DOScale(1, 0.25f);
            debugVals();
        }
    }

    private void debugVals()
    {
    }

    private void updateLevelText()
    {
        if(maxVal == 0)
        {
            levelBarText.text = "MAXIMUM";
        }
        else
        {
            // lvl is zero-based and shown with two digits: lvl 4 reads LEVEL 05.
            levelBarText.text = "LEVEL " + (lvl+1).ToString("00");
        }
    }
}
