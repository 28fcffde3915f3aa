/*
 * Runs the end-of-level trophy sequence. A press through startPressedAnimation fires the reach-top
 * events, stores the day's best bank in PlayerPrefs and starts the celebration effects, and from
 * then on FixedUpdate steps the frame animation and shows the fruit percentage. The ShowPercentage
 * coroutine counts currentPercent up to the target, then calls ShowFruitComplete, which switches
 * to the crown animation at 100% and reveals the sharing options. Update runs regardless of the
 * press and stops the player rising above the trophy chunk. The press uses the selfie button and
 * percent display that Start sets up, so Start must have run first.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

using System.Collections.Generic;
using LeapDay;

public class Trophy : MonoBehaviour {

    /// <summary>
    /// Stepped each fixed step after the press; ShowFruitComplete re-initialises it with appleCrown
    /// when the target is 100.
    /// </summary>
    protected FrameAnimation anim = new FrameAnimation();

    public Sprite[] animationSprites;
    public Sprite[] appleCrown;

    public int animationFPS = 60;

    /// <summary>
    /// Set to a prefab in the inspector; Start replaces it with a clone parented to the trophy, so
    /// afterwards it refers to that clone.
    /// </summary>
    public GameObject fruitPercent;
    public Sprite appleShare;
    public Sprite googleShare;

    public SpriteRenderer beamingRenderer;
    public Sprite fruitBeam;
    public SpriteRenderer characterRenderer;

    public float percentSignOffset = 100f;
    
    public GameObject shineFace;
    
    protected SpriteRenderer spriteRenderer;
    /// <summary>
    /// The displayed count, written by the tween in ShowPercentage and pushed to the digits by
    /// FixedUpdate.
    /// </summary>
    protected int currentPercent = 0;
    /// <summary>
    /// True only while the count tween runs; with a target below 100 it plays a ping on every fixed
    /// step.
    /// </summary>
    protected bool tickPercent = false;
    protected NumberComponent fruitPercentNumbers;
    /// <summary>
    /// Keeps the all-fruit fanfare to one play per press.
    /// </summary>
    protected bool playedFanfare = false;

    protected GameObject selfieButton;

    public enum Final { GOLD, FRUIT }
    
    public delegate void OnReachTop();
    public static event OnReachTop onReachTopEvent;

	public delegate void OnReachTopTrophy(Final finalTrophy);
	public static event OnReachTopTrophy onReachTopTrophyEvent;
	
	public delegate void OnReachTopFirstTime();
	public static event OnReachTopFirstTime onReachTopFirstTimeEvent;

    /// <summary>
    /// Indexed by the enum's int value, so its order must match Final: GOLD is 0 and maps to
    /// "Gold".
    /// </summary>
    public static string[] finalTrophyStr = new string[] {"Gold","Fruit" };
	
    public static string GetFinalStr(Final finalTrophy)
    {
        return finalTrophyStr[(int)finalTrophy];
    }
    /// <summary>
    /// Brings back the selfie button that startPressedAnimation hid.
    /// </summary>
    void OnDisable()
    {
        if (selfieButton != null)
        {
            selfieButton.SetActive(true);
        }
    }
    // Use this for initialization
    void Start () {

        selfieButton = GameObject.FindGameObjectWithTag("SelfieButton");

        spriteRenderer = GetComponent<SpriteRenderer>();
        anim.Init(animationSprites, animationFPS, false);

        fruitPercent = Instantiate(fruitPercent);
        fruitPercent.transform.SetParent(transform);
        fruitPercent.transform.localPosition = new Vector3(0, percentSignOffset);

        fruitPercentNumbers = fruitPercent.GetComponentInChildren<NumberComponent>();
        // Stays hidden until ShowPercentage reveals it one second after the press.
        fruitPercent.SetActive(false);

    }

    /// <summary>
    /// Stays -1 until ShowPercentage sets it, so before then neither the fanfare nor the ping can
    /// fire.
    /// </summary>
    protected int targetPercent = -1;
    bool pressed = false;
    void FixedUpdate()
    {
        if ( pressed )
        {
            // Clears any active power on every fixed step once the trophy is pressed.
            if (Player.instance.getCurPower() != Player.Power.none)
                Player.instance.triggerPowerUp(Player.Power.none);

            anim.UpdateAnimation(spriteRenderer, -1);
            // A count of 0 never enables the digits here; ShowPercentage enables them itself when
            // the target is 0.
            if (currentPercent > 0)
                fruitPercentNumbers.gameObject.SetActive(true);
            fruitPercentNumbers.SetNumber(currentPercent);


            // The fanfare waits until the count passes 10, so it lands during the count-up rather
            // than at its start.
            if (targetPercent == 100 && !playedFanfare && currentPercent > 10)
            {
                playedFanfare = true;
                SoundManager.instance.playSound("all_fruit_fanfare", 1f);
            }else if ( targetPercent < 100 && tickPercent )
                SoundManager.instance.playSound("ping", .5f);
        }
    }

    /// <summary>
    /// Distance below the trophy used by GetChunkLowerPos.
    /// </summary>
    private const float CHUNK_LOWER_OFFSET = 200;
    void Update()
    {
        //Make sure the player aint above the trophy chunk. When near leve's end, player could stay up and finish.
        if (!Player.instance.dying)
        {
            float flyPos = Player.instance.transform.position.y;
            if (Player.instance.getCurPower() == Player.Power.ironsuit)
            {
                // The iron suit is cancelled once the player is more than 16 units above the
                // trophy.
                if (flyPos > this.transform.position.y + 16)
                    Player.instance.triggerPowerUp(Player.Power.none);
            }else if ( Globals.debugFlyUp && ( flyPos > GetChunkLowerPos() ) )
                Globals.debugFlyUp = false;
        }
    }

    public void startPressedAnimation()
    {
        Debug.Log("### PRESSED");
        // Later presses are ignored, so events, saving and effects happen once.
        if (pressed)
            return;

        selfieButton.SetActive(false);

        // Bank 3 is gold. Bank 4 is fruit and is chosen only when no fruit remains. The bank is
        // compared with the stored value further down so a day's bank only rises.
        int newBank = 3;
        int fruitsRemaining = Player.instance.fruitsTotalCount - Player.instance.fruitsPickedUp;
        Final finalTrophy = Final.GOLD;
        if (fruitsRemaining <= 0)
        {
            newBank = 4;
            finalTrophy = Final.FRUIT;
			Achievements.unlockAchievement (Achievements.ACHIEVEMENT.AN_APPLE_A_DAY);
        }

        if (onReachTopEvent != null)
        {
            onReachTopEvent();
        }

		if(onReachTopTrophyEvent != null)
		{
			onReachTopTrophyEvent(finalTrophy);
		}

        beamingRenderer.enabled = true;
        characterRenderer.enabled = true;

        if(newBank == 4)
        {
            beamingRenderer.sprite = fruitBeam;
        }

        characterRenderer.sprite = CharacterManager.instance.GetCurrentCharacter().jumpSprite;
        
        if(Player.instance.lastUnlockedCheckpoint == 0)
        {
            Achievements.unlockAchievement(Achievements.ACHIEVEMENT.CHECKPOINT_CHARLIE);
        }

        if (newBank == 3)
        {
            Achievements.unlockAchievement(Achievements.ACHIEVEMENT.FIRST_GOLD);
        }

        // Example: 37 of 40 fruits gives 92.5, floored to 92. When no fruit remains the value is
        // forced to 100, and Min caps it at 100 in every case.
        float flatFruitsPercentage = ((float)Player.instance.fruitsPickedUp / (float)Player.instance.fruitsTotalCount) * 100;
        Debug.Log("PERC float:" + flatFruitsPercentage);
        int fruitsPercentage = Mathf.FloorToInt(flatFruitsPercentage);
        if (fruitsRemaining <= 0)
            fruitsPercentage = 100;
        Debug.Log("PERC int:" + fruitsPercentage);
        fruitsPercentage = Mathf.Min(100, fruitsPercentage);
        Debug.Log("PERC min:" + fruitsPercentage);

        StartCoroutine(ShowPercentage(fruitsPercentage));

        //Just to make sure that the user have not cheated by setting the values in pref
        string key = Globals.lastPlayedDay.ToString("yyMMdd");
        // Keyed by the last played day as yyMMdd; -1 means nothing is stored for that day.
        int _lastFruitBank = PlayerPrefs.GetInt(key, -1);
        if (_lastFruitBank < newBank)
        {
            PlayerPrefsUtil.SetInt(key, newBank);
            Globals.ChangeDayToPlayTrophyAchieved(Globals.lastPlayedDay);
            Globals.playTrophyAchievedAnim = newBank;
            // If bankedday does not hold today's date, all four bank flags are reset to 0 and
            // today is stored. The tracking events below fire only when the date already matched.
            bool trophiesBlank = PlayerPrefs.GetString("bankedday", string.Empty) == Globals.getCurrentTime().ToString("yyMMdd");
            Debug.Log("bankedday: " + PlayerPrefs.GetString("bankedday", string.Empty));
            Debug.Log("Globals.getCurrentTime() yyMMdd: " + Globals.getCurrentTime().ToString("yyMMdd"));
            if (!trophiesBlank)
            {
                PlayerPrefs.SetInt("bb", 0);
                PlayerPrefs.SetInt("sb", 0);
                PlayerPrefs.SetInt("gb", 0);
                PlayerPrefs.SetInt("fb", 0);
                PlayerPrefs.SetString("bankedday", Globals.getCurrentTime().ToString("yyMMdd"));
            }
            // A flag value of 2 skips this block; otherwise the gold flag becomes 1 and the
            // first-time event fires.
            if (newBank >= 3 && PlayerPrefs.GetInt("gb", 0) != 2)
            {
                PlayerPrefs.SetInt("gb", 1);
                if (trophiesBlank && newBank == 3)
                    GameServices.TrackEventTrophy("gold");
                if (onReachTopFirstTimeEvent != null)
                    onReachTopFirstTimeEvent();
            }
            // Same as gold, for the fruit flag, and it happens only at bank 4.
            if (newBank >= 4 && PlayerPrefs.GetInt("fb", 0) != 2)
            {
                PlayerPrefs.SetInt("fb", 1);
                if (trophiesBlank)
                    GameServices.TrackEventTrophy("fruit");
            }
            PlayerPrefsUtil.Save();
        }

        shineFace.GetComponent<AnimatedElement>().start();
        // Setting pressed lets FixedUpdate start animating the trophy and the count.
        pressed = true;
        anim.Reset();
        // Invoke finds the method by its name string, so renaming startFireworks breaks this call.
        Invoke("startFireworks", 1.5f);
        Shake.Instance.DoShakeRotation(1f, 6, 100);
        ScreenFlash.instance.flashScreen();
        SoundManager.instance.playSound("impact_big", .8f);
        SoundManager.instance.tweenMusicVolume(0.1f, 1f);

        if (fruitsPercentage == 100)
        {
            SoundManager.instance.playDelayedSound("crowd_end_level_cheer", 0.5f, .5f);
        }else
        {
            SoundManager.instance.playDelayedSound("crowd_cup_cheer", 0.5f, .5f);
        }
        SoundManager.instance.playDelayedSound("firework_bg", 1, .5f);
        SoundManager.instance.playDelayedSound("beam_up", .4f, .8f);
        ConfettiManager.instance.explodeConfetti();

        Debug.Log("FRUITS FOUND: " + Player.instance.fruitsPickedUp + "/" + Player.instance.fruitsTotalCount);

        ReviewRequestManager.instance.dayCompleted();
    }



    /// <summary>
    /// Timeline: wait 1 s and show the display at four times its scale, wait one frame, shrink it
    /// to normal in 0.1 s with an impact, set the target, wait 0.5 s, count up linearly over 1.5 s,
    /// then after 0.01 s finish with ShowFruitComplete.
    /// </summary>
    IEnumerator ShowPercentage(int p)
    {
        yield return new WaitForSeconds(1f);
        fruitPercent.SetActive(true);
        fruitPercent.transform.localScale = new Vector3(4, 4);
        fruitPercentNumbers.gameObject.SetActive(false);

        yield return 0;

        fruitPercent.transform.DOScale(1, .1f);

        yield return new WaitForSeconds(0.1f);
        SoundManager.instance.playSound("impact_small", .8f);
        Shake.Instance.DoShakeRotation(0.4f,2,  100);

        targetPercent = p;
        yield return new WaitForSeconds(.5f);

        tickPercent = true;

        // At a target of 0 the count never rises above 0, so FixedUpdate would leave the digits
        // hidden.
        if (targetPercent == 0)
            fruitPercentNumbers.gameObject.SetActive(true);

        DOTween.To(() => currentPercent, x => { currentPercent = x; }, targetPercent, 1.5f).OnComplete(() =>
        {
            DOVirtual.DelayedCall(0.01f, () => {
                ShowFruitComplete();
                tickPercent = false;
            });
        }).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Runs once the count-up ends, with targetPercent already at its final value.
    /// </summary>
    void ShowFruitComplete()
    {
        if (targetPercent == 100)
        {
            anim.Init(appleCrown, animationFPS, false);
            anim.Reset();
            ScreenFlash.instance.flashScreen();
        }

        // Only z changes, to -190; x and y stay where Start placed them.
        fruitPercent.transform.localPosition = new Vector3(fruitPercent.transform.localPosition.x, 
                                                                    fruitPercent.transform.localPosition.y, -190);

        GameObject sharing_options = fruitPercent.GetComponentInChildren<ShareTag>().gameObject;

        ShareScreen.instance.RenderLast();

        // The final true makes the zero delay ignore time scale. Child sprite renderers are
        // enabled and given the googleShare sprite; children with a mesh renderer instead get that
        // renderer and their Button enabled.
        DOVirtual.DelayedCall(0, () => {
            for (int i = 0; i < sharing_options.transform.childCount; i++)
            {
                var obj = sharing_options.transform.GetChild(i).gameObject;
                SpriteRenderer spr = obj.GetComponent<SpriteRenderer>();
                if (spr != null)
                {
                    spr.enabled = true;
                    obj.GetComponent<SpriteRenderer>().sprite = googleShare;
                }
                else if (obj.GetComponent<MeshRenderer>() != null)
                {
                    obj.GetComponent<MeshRenderer>().enabled = true;
                    obj.GetComponent<LeapDay.Button>().enabled = true;
                }
            }
        }, true);

        SoundManager.instance.playDelayedSound("finish_level", .8f, .8f);
        Shake.Instance.DoShakeRotation(0.4f, 2, 100);

    }



    public void startFireworks()
    {
        NewyearFireworks.instance.startFireworks();
        ConfettiManager.instance.explodeConfetti();
    }

	/// <summary>
	/// The point 200 units below the trophy; Update clears the debug fly flag once the player rises
	/// above it.
	/// </summary>
	public float GetChunkLowerPos()
	{
		return transform.position.y - CHUNK_LOWER_OFFSET;
	}

}
