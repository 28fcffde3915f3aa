/*
 * Runs a bonus-room slot machine that charges one fruit per spin and pays out fruit or a power-up
 * when all wheels stop on the same symbol. init builds one list of eight symbol types and loads it
 * onto every wheel. buttonTrigger drives a state machine: one press starts a spin, and later
 * presses stop the wheels one at a time. A random roll before each spin sets the forceWin and
 * teaseWin flags. When updateState moves to finished, checkResult scores the wheels, sends
 * analytics and spawns prize animations. Update counts down the stop cooldown and records whether
 * a passing player used the machine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using DG.Tweening;

/// <summary>
/// Scene references are assigned in the inspector, and wheels is expected to hold at least three
/// entries with FruitMachineWheel components.
/// </summary>
public class FruitMachine : MonoBehaviour
{
    public GameObject fruityBonus;
    public GameObject costSign;
    public GameObject fruitCostIcon;
    public GameObject[] wheels;
    public GameObject arm;
    public GameObject fruitTweenAnim;
    public GameObject treadmill;
    public GameObject resultDisplay;
    public Sprite[] resultSprites;

    /// <summary>
    /// spin3, spin2 and spin1 mean three, two or one wheels are left to stop by button presses.
    /// ready and finished both allow a new spin, and wait ignores presses.
    /// </summary>
    public enum State { spin3, spin2, spin1, ready, finished, wait };

    /// <summary>
    /// Stays at spin3 until initReels sets it to ready, so presses before init take the stop-wheel
    /// branch.
    /// </summary>
    private State _state = State.spin3;

    public enum Bonus { fruit, powerup, nothing };

    private Bonus _prize;
    private FruitMachineWheelItem.SelectionType _prizeItem;

    /// <summary>
    /// Overwritten on every spin by setReelManipulation: 0.9 when the player has 5 or fewer fruit,
    /// otherwise 0.95. A roll above it sets forceWin, which gives a 10% or 5% chance.
    /// </summary>
    public static float numToWin = 0.9f;

    /// <summary>
    /// A roll above this but not above numToWin sets teaseWin. For example, with 4 fruit a roll of
    /// 0.7 teases, 0.92 forces a win, and 0.5 sets neither flag.
    /// </summary>
    public static float numToTease = 0.6f;

    /// <summary>
    /// none means no specific type is requested. instaWin makes the next buttonTrigger hand out
    /// this power-up at once, with no spin and no fruit cost.
    /// </summary>
    public FruitMachineWheelItem.SelectionType forceWinType;
    public bool forceWin = false;
    public bool teaseWin = false;
    public bool instaWin = false;

    /// <summary>
    /// Tier 1 and tier 2 hold power-up types and tier 3 holds fruit types; setItemTypes fills them
    /// once.
    /// </summary>
    private List<FruitMachineWheelItem.SelectionType> _tier1Types = new List<FruitMachineWheelItem.SelectionType>();
    private List<FruitMachineWheelItem.SelectionType> _tier2Types = new List<FruitMachineWheelItem.SelectionType>();
    private List<FruitMachineWheelItem.SelectionType> _tier3Types = new List<FruitMachineWheelItem.SelectionType>();
    /// <summary>
    /// Added to a 0 to 1 random value to give the spin time shared by all wheels, so it falls
    /// between 5 and 6.
    /// </summary>
    private const float TIER_7_TIMER_OFFSET = 5f;
    /// <summary>
    /// Passed to updateTime on the wheels that are still spinning after an earlier wheel is
    /// stopped.
    /// </summary>
    private const float TIER_8_TIMER_OFFSET = 1f;
    private const float TIER_9_TIMER_OFFSET = 1f;

    private float weightingType1 = 1f;
    /// <summary>
    /// Chance that each unpicked tier type joins the fill pool; at 1 almost every one does.
    /// </summary>
    private float weightingType2 = 1f;
    private float weightingType3 = 1f;
    private List<FruitMachineWheelItem.SelectionType> _typesAvail = new List<FruitMachineWheelItem.SelectionType>();
    /// <summary>
    /// Number of distinct symbol types put on every wheel.
    /// </summary>
    private int _numOfWheelItems = 8;

    public AnimatedElement denyCrossObject;

    public GameObject FruitPrizeAnimPF;
    public GameObject PowerUpPrizeAnimPF;

    /// <summary>
    /// Seconds during which buttonTrigger ignores presses; addStopCooldown sets it and Update
    /// counts it down.
    /// </summary>
    private float _stopCoolDown = 0;

    /// <summary>
    /// Static counters, so all machines share them; checkResult reports and resets them after every
    /// fifth scored play.
    /// </summary>
    static public int playCount = 0;
    static public int numWins = 0;
    static public int numFruitWins = 0;
    static public int numPowerUpWins = 0;

    /// <summary>
    /// Used only by the analytics in Update; initReels resets all four.
    /// </summary>
    private bool _beenPlayed = false;
    private bool _useEventDispatched = false;
	private bool _playerInRange = false;
	private int _fruitAtTimeOfDetection = 0;

    // Use this for initialization
    void Start()
    {
        // Tweens created after this line ignore Time.timeScale.
        DOTween.defaultTimeScaleIndependent = true;
        initElements();
    }

    public void init()
    {
        // _typesAvail is filled only by setItemTypes, so this makes init run its setup once per
        // machine.
        if (_typesAvail.Count > 0)return;

        setItemTypes();
        initReels();
        fruitCostIcon.GetComponent<SpriteRenderer>().sprite = IngameUI.instance.fruitIcon.GetComponent<SpriteRenderer>().sprite;
    }

    private void setItemTypes()
    {
        // The power-up in EmptySlot's prevPowerUpType is left out of both power-up tiers, so the
        // wheels cannot offer it.
        FruitMachineWheelItem.SelectionType prevPowerUp = EmptySlot.instance.prevPowerUpType;

        if (prevPowerUp != FruitMachineWheelItem.SelectionType.ironsuit)
        {
            _tier1Types.Add(FruitMachineWheelItem.SelectionType.ironsuit);
        }
        if (prevPowerUp != FruitMachineWheelItem.SelectionType.invicible)
        {
            _tier1Types.Add(FruitMachineWheelItem.SelectionType.invicible);
        }
        if (prevPowerUp != FruitMachineWheelItem.SelectionType.superShield)
        {
            _tier1Types.Add(FruitMachineWheelItem.SelectionType.superShield);
        }
        if (prevPowerUp != FruitMachineWheelItem.SelectionType.shield)
        {
            _tier2Types.Add(FruitMachineWheelItem.SelectionType.shield);
        }
        if (prevPowerUp != FruitMachineWheelItem.SelectionType.magnet)
        {
            _tier2Types.Add(FruitMachineWheelItem.SelectionType.magnet);
        }
        if (prevPowerUp != FruitMachineWheelItem.SelectionType.helper_enemies)
        {
            _tier2Types.Add(FruitMachineWheelItem.SelectionType.helper_enemies);
        }
        if (prevPowerUp != FruitMachineWheelItem.SelectionType.helper_spikes)
        {
            _tier2Types.Add(FruitMachineWheelItem.SelectionType.helper_spikes);
        }
        _tier3Types.Add(FruitMachineWheelItem.SelectionType.fruit_apple);
        _tier3Types.Add(FruitMachineWheelItem.SelectionType.fruit_orange);
        _tier3Types.Add(FruitMachineWheelItem.SelectionType.fruit_cherry);
        _tier3Types.Add(FruitMachineWheelItem.SelectionType.fruit_banana);
        _tier3Types.Add(FruitMachineWheelItem.SelectionType.fruit_kiwi);
        _tier3Types.Add(FruitMachineWheelItem.SelectionType.fruit_strawberry);

        List<FruitMachineWheelItem.SelectionType> tempTypesAvail = new List<FruitMachineWheelItem.SelectionType>();

        int typeItr = 0;
        int i = 0;

		// One tier-1 type is always placed on the wheels; the other tier-1 types are not added to
		// the fill pool.
		typeItr = Mathf.FloorToInt(UnityEngine.Random.value * _tier1Types.Count);
        for (i = 0; i < _tier1Types.Count; i++)
        {
            if (i == typeItr)
            {
                _typesAvail.Add(_tier1Types[i]);
            }
        }

		// The chosen tier-2 type is always used, and the rest may go into the fill pool.
		typeItr = Mathf.FloorToInt(UnityEngine.Random.value * _tier2Types.Count);
        for (i = 0; i < _tier2Types.Count; i++)
        {
            if (i == typeItr)
            {
                _typesAvail.Add(_tier2Types[i]);
            }
			else if (UnityEngine.Random.value < weightingType2)
            {
                tempTypesAvail.Add(_tier2Types[i]);
            }
        }

		typeItr = Mathf.FloorToInt(UnityEngine.Random.value * _tier3Types.Count);
        for (i = 0; i < _tier3Types.Count; i++)
        {
            if (i == typeItr)
            {
                _typesAvail.Add(_tier3Types[i]);
            }
			else if (UnityEngine.Random.value < weightingType3)
            {
                tempTypesAvail.Add(_tier3Types[i]);
            }
        }

        // One type comes from each tier, so 5 slots are left. With no type excluded, the pool
        // holds 3 tier-2 and 5 tier-3 candidates.
        int totalAdded = _numOfWheelItems - _typesAvail.Count; 
        for (i = 0; i < totalAdded; i++)
        {
			// Each pick is removed from the pool, so no type appears twice in _typesAvail.
			typeItr = Mathf.FloorToInt(UnityEngine.Random.value * tempTypesAvail.Count);
            _typesAvail.Add(tempTypesAvail[typeItr]);
            tempTypesAvail.RemoveAt(typeItr);
       }
    }

    private void initReels()
    {
        int wheelStartPos = 1;
		// Start positions are spaced by 8 / 3 = 2 items, so the three wheels begin at positions 1,
		// 3 and 5.
		int amountInc = Mathf.FloorToInt(_numOfWheelItems / 3);
		for (int i = 0; i < wheels.Length; i++)
		{
			wheels[i].name = "wheel_" + i;
            // Every wheel gets the same types in the same order; only the start position differs.
            for (int t = 0; t < _typesAvail.Count; t++)
            {
                wheels[i].GetComponent<FruitMachineWheel>().addSelectionType(_typesAvail[t]);
            }
			wheels[i].GetComponent<FruitMachineWheel>().setIndex(i);
            wheels[i].GetComponent<FruitMachineWheel>().setWheelToIndex(wheelStartPos);
            wheelStartPos += amountInc;
		}

        _state = State.ready;
        // Both this line and the flag resets put the machine into a clean ready state after setup.
        forceWinType = FruitMachineWheelItem.SelectionType.none;

        _beenPlayed = false;
        _useEventDispatched = false;
        _playerInRange = false;
        _fruitAtTimeOfDetection = 0;
    }

	private void initElements()
	{
		resultDisplay.GetComponent<FruitMachineResultDisplay>().setResultAnimation(FruitMachineResultDisplay.DisplayType.welcome);
        // Looks up the bonus room on this object or its parents and hands it to the treadmill.
        FruitMachineBonusRoom bonusParent = (FruitMachineBonusRoom)gameObject.GetComponentInParent(typeof(FruitMachineBonusRoom));
		treadmill.GetComponent<FruitMachineTreadmill>().init(bonusParent);
	}

    public void addStopCooldown()
    {
        _stopCoolDown = 0.5f;
    }

    /// <summary>
    /// One button does both jobs: from ready or finished it starts a spin, and while spinning each
    /// press stops the next wheel.
    /// </summary>
    public void buttonTrigger()
    {
        // Skips every state check, so it works even in the middle of a spin.
        if (instaWin)
        {
            givePrizePowerUp(forceWinType);
            instaWin = false;
            return;
        }
        if (_state == State.wait || _stopCoolDown > 0)
        {
            return;
        }
        bool stillWaiting = false;
        // A press is also ignored while any wheel still reports waitingToSpin.
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].GetComponent<FruitMachineWheel>().waitingToSpin == true)
            {
                stillWaiting = true;
            }
        }
        if (stillWaiting == true) return;

        if (_state == State.ready || _state == State.finished)
        {
            
            // Starting again after a result puts the bonus display back from FLASH to NORM.
            if(_state == State.finished)
            {
                fruityBonus.GetComponent<FruityBonusDisplay>().updateState(FruityBonusDisplay.State.NORM);
            }

            // With no fruit the machine shows the denial feedback, and the state is left
            // unchanged.
            if (Player.instance.FruitCount <= 0)
            {
                Debug.Log("NOT ENOUGH FRUIT MY FRIEND!");
                if (denyCrossObject != null)
                {
					denyCrossObject.start();
                }
				SoundManager.instance.playSound("cannot_open_chest", 0.8f, false, 1);
				resultDisplay.GetComponent<FruitMachineResultDisplay>().setResultAnimation(FruitMachineResultDisplay.DisplayType.no_fruit);
                return;
            }
            _beenPlayed = true;
			treadmill.GetComponent<FruitMachineTreadmill>().setActive();
            // The manipulation flags are set before the wheels start spinning.
            setReelManipulation();
            spinTheWheels();
            // spinTheWheels sets wait through updateState, and this line then sets spin3, so the
            // next press stops wheel 0.
            _state = State.spin3;
			resultDisplay.GetComponent<FruitMachineResultDisplay>().setResultAnimation(FruitMachineResultDisplay.DisplayType.spin);

        }else if(_state == State.spin3)
        {
            // Only the first stop passes false; the later stops pass true.
            wheels[0].GetComponent<FruitMachineWheel>().stop(false);
            updateState(State.spin2);
            wheels[1].GetComponent<FruitMachineWheel>().updateTime(TIER_8_TIMER_OFFSET);
            wheels[2].GetComponent<FruitMachineWheel>().updateTime(TIER_9_TIMER_OFFSET);
        }
        else if (_state == State.spin2)
        {
            // From the second stop on, the manipulation flags and forceWinType are cleared before
            // stop(true) is called.
            clearReelManipulation();
            wheels[1].GetComponent<FruitMachineWheel>().stop(true);
            updateState(State.spin1);
            wheels[2].GetComponent<FruitMachineWheel>().updateTime(TIER_9_TIMER_OFFSET);
        }
        else if (_state == State.spin1)
        {
            clearReelManipulation();
            // The state stays spin1 here. Scoring happens only when something calls
            // updateState(State.finished).
            wheels[2].GetComponent<FruitMachineWheel>().stop(true);
        }
    }

    private void setReelManipulation()
    {
        // numToWin is static, so this value is seen by every machine.
        numToWin = Player.instance.FruitCount <= 5 ? 0.9f : 0.95f;
        float randomPercent = Random.value;
        Debug.Log("fruit machine random: " + randomPercent);
        if (randomPercent > numToWin)
        {
            forceWin = true;
        }
        else if (randomPercent > numToTease)
        {
            teaseWin = true;
        }
    }

    private void clearReelManipulation()
    {
        forceWin = false;
        teaseWin = false;
        forceWinType = FruitMachineWheelItem.SelectionType.none;
    }

    /// <summary>
    /// Takes one fruit and flies a fruit sprite from the HUD fruit icon to the cost icon.
    /// </summary>
    private void fruitSpend()
    {
        Player.instance.FruitCount--;
       
        fruitTweenAnim.GetComponent<SpriteRenderer>().sprite = fruitCostIcon.GetComponent<SpriteRenderer>().sprite;
        Vector3 fruitPos = IngameUI.instance.fruitIcon.transform.position;
        Vector3 costPos = fruitCostIcon.transform.position;
        fruitTweenAnim.transform.position = fruitPos;

        var sequence = DOTween.Sequence();
        // Two sequences run together: a 0.6 s move, and a 0.3 s scale up followed by a 0.3 s scale
        // down. They end together, and the pulse's completion lights the cost sign.
        sequence.Append(fruitTweenAnim.transform.DOMove(costPos, 0.6f).SetEase(Ease.InOutQuad));
        
        float delayTime = 0.3f;
        var seqTemp = DOTween.Sequence();
        seqTemp.Append(fruitTweenAnim.transform.DOScale(new Vector3(1.8f, 1.8f, 1f), delayTime));
        seqTemp.Append(fruitTweenAnim.transform.DOScale(new Vector3(1f, 1f, 1f), delayTime));
        seqTemp.OnComplete(shineTheCostSign);
    }

    private void shineTheCostSign()
    {
        costSign.transform.GetChild(0).GetComponent<BasicAnim>().play(30);
		SoundManager.instance.playSound("machine_pay", 1, false);
    }

    /// <summary>
    /// Every wheel gets the same maxTimer, between 5 and 6 seconds.
    /// </summary>
    private void spinTheWheels()
    {
        pullLeverArm();
        fruitSpend();
        float randomTimer = Random.value;
        float maxTimer = randomTimer + TIER_7_TIMER_OFFSET;
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].GetComponent<FruitMachineWheel>().spin(i, maxTimer);
        }
        updateState(State.wait);
    }

    private void playReelSpinLoop()
    {
        SoundManager.instance.playSound("reelspin", 1.2f, true);
		resultDisplay.GetComponent<FruitMachineResultDisplay>().setResultAnimation(FruitMachineResultDisplay.DisplayType.spin);
	}

    private void pullLeverArm()
    {
        arm.GetComponent<BasicAnim>().play(15);
    }

    /// <summary>
    /// A win needs every wheel's resultType to match wheel 0's.
    /// </summary>
    private void checkResult()
    {
        bool hasWon = true;
        _prizeItem = wheels[0].GetComponent<FruitMachineWheel>().resultType;
        for (int i = 1; i < wheels.Length; i++)
        {
            FruitMachineWheelItem.SelectionType item = wheels[i].GetComponent<FruitMachineWheel>().resultType;
            if (item != _prizeItem)
            {
                hasWon = false;
            }
        }

		// The result is reported even on a loss, in which case prize holds wheel 0's type.
		string resultType = _prizeItem.ToString();
		Analytics.CustomEvent(
			"fruitMachineResult",
			new Dictionary<string, object>()
			{
				{ "fruit", Player.instance.FruitCount },
				{ "hasWon", hasWon },
				{ "prize", resultType }
			}
		);
		
		if (hasWon)
		{
			numWins ++;
			
			// Whether the prize is fruit or a power-up is decided by whether the enum name
			// contains "fruit".
			if (_prizeItem.ToString().Contains("fruit"))
			{
				numFruitWins++;

			}
			else
			{
				numPowerUpWins++;
			}
		}

		playCount++;
		// Every fifth scored play across all machines sends a summary event and zeroes the shared
		// counters.
		if (playCount >= 5)
		{
			Analytics.CustomEvent(
				"fruitMachineFivePlays",
				new Dictionary<string, object>()
				{
					{ "numWins", numWins },
					{ "numFruitWins", numFruitWins },
					{ "numPowerUpWins", numPowerUpWins }
				}
			);

			playCount = 0;
			numWins = 0;
			numFruitWins = 0;
			numPowerUpWins = 0;
		}

		if (hasWon)
        {
            fruityBonus.GetComponent<FruityBonusDisplay>().updateState(FruityBonusDisplay.State.FLASH);
            SoundManager.instance.playDelayedSound("crowd_cup_cheer", 0.8f, 0.8f, false);
            if (_prizeItem.ToString().Contains("fruit"))
            {
                //WON FRUIT
                _prize = Bonus.fruit;
                Debug.Log(Time.timeSinceLevelLoad + "WIN!! FRUIT");
				resultDisplay.GetComponent<FruitMachineResultDisplay>().setResultAnimation(FruitMachineResultDisplay.DisplayType.win_fruit);
                givePrizeFruit();
                SoundManager.instance.playDelayedSound("machine_win", 0.4f, 0.8f, false);
                ConfettiManager.instance.bonusRoomLightConfetti();
            }
            else
            {
                //WON POWERUP
                _prize = Bonus.powerup;
                Debug.Log(Time.timeSinceLevelLoad + "WIN!! POWERUP");
				resultDisplay.GetComponent<FruitMachineResultDisplay>().setResultAnimation(FruitMachineResultDisplay.DisplayType.win_powerup);
                givePrizePowerUp(_prizeItem);
                SoundManager.instance.playDelayedSound("machine_win", 0.4f, 0.8f, false);
                SoundManager.instance.playDelayedSound("machine_win_powerup", 2.4f, 0.8f, false);
                ConfettiManager.instance.bonusRoomHeavyConfetti();
            }
        }
        else
        {
            _prize = Bonus.nothing;
            Debug.Log(Time.timeSinceLevelLoad + "YOU LOSE!!!");
			resultDisplay.GetComponent<FruitMachineResultDisplay>().setResultAnimation(FruitMachineResultDisplay.DisplayType.lose);
            SoundManager.instance.playDelayedSound("casino_lose", 0.8f, 0.8f, false);
        }
        // setReelManipulation only ever sets the flags to true, so clearing them here stops a flag
        // carrying over into the next spin.
        forceWin = false;
        forceWinType = FruitMachineWheelItem.SelectionType.none;
        teaseWin = false;
    }

    /// <summary>
    /// Returning early on the same state means checkResult and releasePlayer run once for each
    /// entry into finished.
    /// </summary>
    public void updateState(State newState)
    {   
        if (_state == newState) return;

        _state = newState;
        if (_state == State.finished)
        {
            checkResult();
			treadmill.GetComponent<FruitMachineTreadmill>().releasePlayer();
        }
    }

    /// <summary>
    /// forceWinType none asks for a forced win without naming a symbol.
    /// </summary>
    public void setForceWin()
    {
        forceWinType = FruitMachineWheelItem.SelectionType.none;
        forceWin = true;
    }

    public void setForceWin(FruitMachineWheelItem.SelectionType type)
    {
        forceWinType = type;
        forceWin = true;
    }

    public void setTeaseWin()
    {
        teaseWin = true;
    }

    /// <summary>
    /// Spawns one prize at each of the first three wheels. The outer two fly 80 units above the
    /// middle wheel. The middle one goes there and then to 5 units below EmptySlot, and the
    /// power-up is handed to EmptySlot.
    /// </summary>
    private void givePrizePowerUp(FruitMachineWheelItem.SelectionType type)
    {
        GameObject powerUpPrize = Instantiate(PowerUpPrizeAnimPF);
        GameObject powerUpPrize2 = Instantiate(PowerUpPrizeAnimPF);
        GameObject powerUpPrize3 = Instantiate(PowerUpPrizeAnimPF);

        Vector3 pos = wheels[0].transform.position;
        Vector3 pos2 = wheels[1].transform.position;
        Vector3 pos3 = wheels[2].transform.position;
        powerUpPrize.transform.position = pos;
        powerUpPrize2.transform.position = pos2;
        powerUpPrize3.transform.position = pos3;

        powerUpPrize.GetComponent<FruitMachinePowerUpPrize>().init(type);
        powerUpPrize2.GetComponent<FruitMachinePowerUpPrize>().init(type);
        powerUpPrize3.GetComponent<FruitMachinePowerUpPrize>().init(type);

        Vector3 loc = pos2;
        loc.y += 80;

        Vector3 loc2 = loc;
        loc2.x = EmptySlot.instance.transform.position.x;
        loc2.y = EmptySlot.instance.transform.position.y;
        loc2.y -= 5;

        List<Vector3> tweenTargets = new List<Vector3>();
        tweenTargets.Add(loc); tweenTargets.Add(loc2);

        powerUpPrize.GetComponent<FruitMachinePowerUpPrize>().tweenToDestroy(loc, 0.7f, 1f, Ease.InSine);
        powerUpPrize3.GetComponent<FruitMachinePowerUpPrize>().tweenToDestroy(loc, 0.7f, 1f, Ease.InSine);
        powerUpPrize2.GetComponent<FruitMachinePowerUpPrize>().tweensToDestroy(tweenTargets, 0.7f, 1f, Ease.InSine);

        EmptySlot.instance.addPowerUp(type,2.3f);
    }

    private void givePrizeFruit()
    {
        // Starting fruit index 0 to 5; it wraps below, so the five prizes show consecutive fruit
        // types.
        int type = Mathf.FloorToInt(Random.value * 6);
        Vector3 initLoc = fruitCostIcon.transform.position;
        Vector3 loc6 = IngameUI.instance.fruitIcon.transform.position;
        Vector3 tweenLoc = initLoc;

        List<Vector3> tLoc = new List<Vector3>();
        for (int i = 0; i < 5; i++)
        {
            GameObject fruitPrize = Instantiate(FruitPrizeAnimPF);
            FruitMachineFruitPrize temp = fruitPrize.GetComponent<FruitMachineFruitPrize>();
            temp.init(type);
            fruitPrize.transform.position = initLoc;
            float overallAngle = 30;
            // The angle steps down by 30 per prize: 148, 118, 88, 58 and 28. The prizes fan out
            // around a point 80 units above the cost icon, shifted 4 units right.
            Vector2 FPRotateV2 = RalnozoUtils.vectorFromAngle((88 + overallAngle * 2) + (-overallAngle) * i, 64, 56);
            tweenLoc.x = initLoc.x + FPRotateV2.x;

            tweenLoc.x = tweenLoc.x + 4;
            tweenLoc.y = initLoc.y + 80 + FPRotateV2.y;

            // tLoc keeps every earlier target, so prize i moves through i + 1 points, the fan
            // points 0 to i.
            tLoc.Add(tweenLoc);
            setMultiTween(fruitPrize, tLoc, 0.4f);
            // Each later prize gets 0.2 s more to reach the HUD fruit icon: 1.5, 1.7, 1.9 and so
            // on.
            temp.tweenToFinish(loc6, 1.5f + i * 0.2f);
            type++;
            if (type > 5) type = 0;
        }
    }

    /// <summary>
    /// Moves through each target in 0.2 s steps after preDelay; for example, three targets with a
    /// 0.4 delay take 1.0 s.
    /// </summary>
    private void setMultiTween(GameObject go, List<Vector3> targets, float preDelay = 0)
    {
        var sequence = DOTween.Sequence();
        for (int i = 0; i < targets.Count; i++)
        {
            sequence.Append(go.transform.DOMove(targets[i], 0.2f).SetEase(Ease.OutSine));
        }
        sequence.PrependInterval(preDelay);
    }

	private void Update()
    {
        if (_stopCoolDown > 0)
        {
            // smoothDeltaTime is used, so a 0.5 cooldown lasts about half a second of smoothed
            // frame time.
            _stopCoolDown -= Time.smoothDeltaTime;
        }

		// Is audience event dispatched?
		if(!_useEventDispatched)
		{
			// Not Played, In Range?
			if(!_playerInRange)
			{
				// The player counts as in range within 100 units vertically, and the fruit held at
				// that moment is recorded.
				if(Mathf.Abs(Player.instance.transform.position.y - transform.position.y) < 100)
				{
					_playerInRange = true;
					_fruitAtTimeOfDetection = Player.instance.FruitCount;
				}
			}
			// Player, Not out of Range?
			else
			{
				// Once the player is more than 100 units above the machine, exactly one of three
				// events is sent, and _useEventDispatched stops any repeat.
				if(Player.instance.transform.position.y > transform.position.y + 100)
				{
					_useEventDispatched = true;
					
					// Played.
					if(_beenPlayed)
					{
						Analytics.CustomEvent("PLAYED_FM");
					}
					// Did not play but had fruits.
					else if(_fruitAtTimeOfDetection > 0)
					{
						Analytics.CustomEvent("NOT_PLAYED_FM");
					}
					// Did not play but could not.
					else
					{
						Analytics.CustomEvent("COULD_NOT_FM");
					}
				}
			}
		}
	}
}
