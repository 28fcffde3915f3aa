/*
 * Drives one reel of a fruit machine. It stacks wheel item prefabs in a wrapper object and scrolls
 * that wrapper down by a fixed step each physics frame, jumping it back after one full loop. spin
 * starts a countdown, and FixedUpdate holds each reel after the first until the reel at index - 1
 * is running and their positions line up. stop picks the item to land on and bends it towards the
 * machine's forceWinType when forceWin or teaseWin is set. The landing is a short DOTween sequence
 * when the target is within three items; otherwise the reel keeps scrolling until it is. Reels
 * report progress through FruitMachine.updateState, and the reel with index 2 reports finished
 * when its landing tween completes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FruitMachineWheel : MonoBehaviour
{
    public GameObject WheelItemPF;
    public Sprite[] overlayShaderSprites;
    public GameObject shadedOverlay;

    private bool hasBlurredOverlay;

    private FruitMachine _fm;
    private bool _firstSpin;
    private GameObject _wrapper;
    /// <summary>
    /// Vertical distance between neighbouring items; every conversion between index and wrapper
    /// position uses it.
    /// </summary>
    private float _spacer = 30f;
    private Vector3 _lp;
    /// <summary>
    /// Items in wrapper order; an item's index matches its place here, and its local y is index
    /// times _spacer.
    /// </summary>
    private List<GameObject> _wheelItems = new List<GameObject>();

    private float _startSpinSpeed = 5f;
    /// <summary>
    /// Wrapper units moved per physics step.
    /// </summary>
    private float _spinSpeed = 5f;
    /// <summary>
    /// Length of one full loop (item count times _spacer), computed on the first spin after items
    /// are added.
    /// </summary>
    private float _maxDist;
    /// <summary>
    /// Seconds added to the stop countdown for each place in the spin order, and the base value for
    /// resetTimeLeft.
    /// </summary>
    private float _maxSpinTime = 2.5f;
    private float _timer;
    /// <summary>
    /// Reel position in the machine, set by setIndex; it decides the start order, the state
    /// updates, the sound panning and which reel reports finished.
    /// </summary>
    private int _index;

    /// <summary>
    /// Type of the item the reel will land on, set at the end of stop.
    /// </summary>
    public FruitMachineWheelItem.SelectionType resultType;
    private bool _spin;
    /// <summary>
    /// Target item index; during stop it may run past the item count before it is wrapped back.
    /// </summary>
    private int _stoppedIndex = -1;
    /// <summary>
    /// Set when stop finds the target more than three items ahead; FixedUpdate keeps scrolling
    /// until the target is close enough.
    /// </summary>
    private bool _contSpin;
    public bool waitingToSpin;
    private float _preSpinPause;

    /// <summary>
    /// Indexes changed by itemSelectionTempChange and restored by resetForcedItems.
    /// </summary>
    private List<int> _changedIndexes = new List<int>();
    private int _forcedTargetIndex = -1;
    private bool _selectionChanged;

    void Start()
    {
        _spin = false;
        _stoppedIndex = -1;
        _selectionChanged = false;
        // The FruitMachine is read from the parent object, so a reel must sit directly under it.
        _fm = this.transform.parent.gameObject.GetComponent<FruitMachine>();

        // Global DOTween default: tweens created after this ignore Time.timeScale.
        DOTween.defaultTimeScaleIndependent = true;

        hasBlurredOverlay = false;
    }

    public void setIndex(int i)
    {
        _index = i;
    }

    private void setOverlaySprite(bool still = true)
    {        
        int spriteIndex = 0;

        // Index 0 of overlayShaderSprites is the still overlay and index 1 the spinning one;
        // hasBlurredOverlay records which is set.
        if (still)
        {
            hasBlurredOverlay = false;
        }
        else
        {
            hasBlurredOverlay = true;
            spriteIndex = 1;
        }

        shadedOverlay.GetComponent<SpriteRenderer>().sprite = overlayShaderSprites[spriteIndex];
    }

    private void animateOverlay()
    {
        Vector3 scale = shadedOverlay.transform.localScale;
        // Mirrors the overlay horizontally; it is called on every moving physics step, so the
        // overlay flips back and forth.
        scale.x *= -1f;
        shadedOverlay.transform.localScale = scale;
    }

    private void FixedUpdate()
    {
        // Runs only while the reel spins, or while it scrolls on towards a target after stop.
        if (!_spin && !_contSpin)
        {
            return;
        }

        if (waitingToSpin)
        {
            // check if next wheel is spinning, then we can go
            if (_index == 0)
            {
                waitingToSpin = false;

                blurSpinFrame();
            }
            else
            {
                int nexWhellIndex = _index - 1;
                
                // A later reel waits until reel index - 1 leaves its waiting state, then waits out
                // a 0.2-second pause measured in unscaled time.
                if (_fm.wheels[nexWhellIndex].GetComponent<FruitMachineWheel>().waitingToSpin)
                {
                    return;
                }

                if (_preSpinPause > 0)
                {
                    _preSpinPause -= Time.fixedUnscaledDeltaTime;
                    return;
                }

                // Starts only when the line one item below this reel's wrapper is within one speed
                // step of the previous reel's wrapper, directly or one loop higher: with own y 0,
                // _spacer 30 and the previous reel at -27, belowY is -3 and the reel starts.
                float nextWheelYPos = _fm.wheels[nexWhellIndex].GetComponent<FruitMachineWheel>().getWrapperY();
                float lineY = _wrapper.transform.localPosition.y - _spacer;

                // get top and bottom point
                float belowY = lineY - nextWheelYPos;
                float aboveY = (lineY + _maxDist) - nextWheelYPos;

                if (Mathf.Abs(belowY) <= _spinSpeed || Mathf.Abs(aboveY) <= _spinSpeed)
                {
                    waitingToSpin = false;

                    blurSpinFrame();
                }
            }

            // While a reel waits, its wrapper does not move and its countdown does not run.
            return;
        }

        // new Position
        Vector3 newPos = _wrapper.transform.localPosition;
        newPos.y -= _spinSpeed;


        // math around the number of items to carry over
        if (Mathf.Abs(newPos.y) >= _maxDist + _spacer)
        {
            newPos.y += _maxDist;

            // Only reel 2 plays the reel sound, once per loop.
            if (_index == 2)
            {
                SoundManager.instance.playSound("reelspin", 1.4f, false, 1f);
            }
        }

        _wrapper.transform.localPosition = newPos;

        // The first moving step swaps to the blurred overlay and plays the spin sound, panned
        // -0.4, -0.2 and 0 for reels 0, 1 and 2; later steps only flip the overlay.
        if (hasBlurredOverlay)
        {
            animateOverlay();
        }
        else
        {
            setOverlaySprite(false);

            float pan = (0f - 2 + _index) * 0.2f;            
            SoundManager.instance.playSound("wheel_spin", pan, 0.8f, false, 1f, 128);
        }

        if (_contSpin)
        {
            // when done here, we always end up with a little spinning left to do in continous speed
			int newIndex = getCurrentReelIndex ();
			// A wrapped target of 0 gets the item count added so it can be compared with indexes
			// read past the loop point: with 6 items a target of 0 becomes 6, and a current index
			// of 4 then gives a difference of 2.
			if (_stoppedIndex < 1)
			{
				_stoppedIndex += _wheelItems.Count;
			}
			if (newIndex <= _stoppedIndex)
			{
				// we can leap
				int indexDif = _stoppedIndex - newIndex;
                // Lands once the target is zero to three items ahead.
                if (indexDif <= 3 && indexDif >= 0)
                {
                    tweenToDestination (indexDif);
                    _contSpin = false;
                }
			}
        }
        else if (_timer > 0)
        {
            // Inside FixedUpdate Time.deltaTime is the fixed step; stop is called when the
            // countdown passes below zero.
            _timer -= Time.deltaTime;

            if (_timer < 0)
            {
                stop();
            }
        }
	}

    /// <summary>
    /// Initially set up the whole machine
    /// </summary>
    /// <param name="type">Type.</param>
    public void addSelectionType(FruitMachineWheelItem.SelectionType type)
    {
        // Marks the loop length as out of date, so the next spin recomputes it.
        _firstSpin = true;        

        // The wrapper is created on the first call and kept afterwards; clearWheel removes only
        // the items.
        if (_wrapper == null)
        {
            _wrapper = new GameObject();
            _wrapper.transform.position = this.transform.position;
            _wrapper.transform.SetParent(this.transform);
        }
        else if (_wheelItems.Count > 0)
        {
            // Each item after the first goes one _spacer higher, so with _spacer 30 the items sit
            // at y 0, 30, 60 and so on inside the wrapper.
            _lp.y += _spacer;
        }
        
        GameObject addItem = Instantiate(WheelItemPF);
        addItem.GetComponent<FruitMachineWheelItem>().setType(type);
        addItem.name = type.ToString();
        addItem.GetComponent<FruitMachineWheelItem>().index = _wheelItems.Count;
        addItem.transform.SetParent(_wrapper.transform);
        addItem.transform.localPosition = _lp;
        _wheelItems.Add(addItem);
    }

    public void clearWheel()
    {
        if (_wheelItems.Count == 0)
        {
            return;
        }

        // Resetting _lp makes the next added item start again at y 0.
        _lp = Vector2.zero;

        for (int i = _wheelItems.Count - 1; i >= 0; i--)
        {
            Destroy(_wheelItems[i]);
        }

        _wheelItems.Clear();
    }

    public void randomise()
    {
        // Picks an index from 0 to count - 2: with 8 items, (8 - 2) times Random.value is rounded
        // up to a value from 0 to 6.
        int randomIndex = Mathf.CeilToInt((_wheelItems.Count - 2) * Random.value);
        float randomY = randomIndex * _spacer;

        // animate wrapper moving down
        Sequence s = DOTween.Sequence();
        // Moving the wrapper down by index times _spacer puts that item at the reel's own
        // position.
        s.Append(_wrapper.transform.DOLocalMoveY(-randomY, 1.5f).SetEase(Ease.OutElastic));
    }

    public void setWheelToIndex(int index)
    {
        float yPos = index * _spacer;

        // animate wrapper moving down
        Sequence s = DOTween.Sequence();
        s.Append(_wrapper.transform.DOLocalMoveY(-yPos, 1.5f).SetEase(Ease.OutElastic));
    }

    /// <summary>
    /// Starts the spin animation
    /// </summary>
    public void spin(int orderIndex, float addedRandomTime)
    {
        if (_spin)
        {
            // don't continue if the wheel is already spinning - do not disrupt what is going on
            return;
        }

        if (_firstSpin)
        {
            // The loop length is set from the current item count, and each item receives it
            // through setDuplicateSprite.
            _maxDist = _wheelItems.Count * _spacer;

            for (int i = 0; i < _wheelItems.Count; i++)
            {
                _wheelItems[i].GetComponent<FruitMachineWheelItem>().setDuplicateSprite(_maxDist);
            }

            _firstSpin = false;
        }

        // Each later place in the spin order adds 2.5 seconds: with orderIndex 2 and 0.3 random
        // seconds, the countdown is 5.3 seconds once the reel moves.
        _timer = addedRandomTime + orderIndex * _maxSpinTime;
        _spinSpeed = _startSpinSpeed;
        _preSpinPause = 0.2f;
        waitingToSpin = true;

        _contSpin = false;

        // startSpin sets _spin right away, but the reel stays still until FixedUpdate clears
        // waitingToSpin.
        startSpin();

        // Items changed in an earlier spin are restored 0.6 seconds in, through Invoke by method
        // name.
        if (_selectionChanged)
        {
            Invoke("resetForcedItems", 0.6f);
        }
    }

    /// <summary>
    /// Recieves the stop command and stops the spinning after a few items have gone past the reel
    /// </summary>
    public void stop(bool playerSaysStop = false)
    {        
        // A player stop zeroes the countdown, so FixedUpdate will not call stop again during this
        // spin.
        if (playerSaysStop)
        {
            _timer = 0;
        }

        if (!_spin)
        {
            return;
        }

        _spin = false;

        // Reel 0 moves the machine to spin2 and reel 1 moves it to spin1.
        if (_index == 0)
        {
            _fm.updateState(FruitMachine.State.spin2);
        }
        else if (_index == 1)
        {
            _fm.updateState(FruitMachine.State.spin1);
        }

        // Both indexes come from the same position: newIndex is the item at the line and
        // _stoppedIndex is the next one. With y -75 and _spacer 30, newIndex is 3 and
        // _stoppedIndex is 4.
        int newIndex = getCurrentReelIndex();

		setUnconditionedStoppedIndex ();

		// targetIndex is _stoppedIndex wrapped into the item range.
		int targetIndex = conditionIndex (_stoppedIndex, _wheelItems.Count);
        
        FruitMachineWheelItem.SelectionType naturalType = _wheelItems[targetIndex].GetComponent<FruitMachineWheelItem>().itemType;

		// Under a forced or teased win, a reel that finds forceWinType set to none fixes it to its
		// own natural result; other reels push their target forward to the first item of that
		// type.
		if (_fm.forceWin || _fm.teaseWin) {
			if (_fm.forceWinType == FruitMachineWheelItem.SelectionType.none) {
				_fm.forceWinType = naturalType;
			} else {
                int winIndex = getTargetSelectionIndex(_fm.forceWinType);

                if (winIndex < 0)
                {
                    // reset to natural type
                    Debug.Log("Trying to force a type but cannot find it - setting to natural type");
                    _fm.forceWinType = naturalType;
                }
                else
                {
                    // add to the stoppedIndex (as it can lead to spinning)
                    if (_stoppedIndex != winIndex && targetIndex != winIndex)
                    {
                        // The target only moves forward, the way the reel runs. With 6 items,
                        // _stoppedIndex 4 and the win item at 1, the last branch adds 6 + 1 - 4 =
                        // 3, giving 7, which wraps to item 1.
                        if (_stoppedIndex < winIndex)
                        {
                            _stoppedIndex += (winIndex - _stoppedIndex);
                        }
                        else
                        {
                            // we need to increase target to the end of wheel then add up the difference
                            if (targetIndex < _stoppedIndex)
                            {
                                if (targetIndex < winIndex)
                                {
                                    _stoppedIndex += (winIndex - targetIndex);
                                }
                                else
                                {
                                    _stoppedIndex += (_wheelItems.Count + winIndex - targetIndex);
                                }
                            }
                            else
                            {
                                _stoppedIndex += (_wheelItems.Count + winIndex - _stoppedIndex);
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("stopping at correct type by chance!");
                    }
                }

                // Limits _stoppedIndex to two loops minus two items: with 6 items, an index of 11
                // becomes 5.
                if (_stoppedIndex >= (_wheelItems.Count*2) - 1)
                {
                    // DOTween bug, we cannot get to the last 2 above
                    _stoppedIndex -= _wheelItems.Count;
                }
            }
        }

        // In a tease, reels with an index above 1 land one item away from the computed target: one
        // item later when the wrapped index is in the first half of the reel, one earlier
        // otherwise.
        if (_fm.teaseWin && _index > 1)
        {
            int normalStopIndex = conditionIndex(_stoppedIndex, _wheelItems.Count);
            // stop our wheel's animation before landing
            if (normalStopIndex < _wheelItems.Count * 0.5f)
            {
                _stoppedIndex += 1;
            }
            else
            {
                _stoppedIndex -= 1;
            }
        }

        // Within three items ahead the landing tween starts now; otherwise _contSpin keeps the
        // reel scrolling until FixedUpdate finds the target close enough.
        int indexDif = _stoppedIndex - newIndex;
		// we already know the stopped index, so checking just the distance to it
		if (indexDif <= 3 && indexDif >= 0)
        {
			tweenToDestination (indexDif);
		}
		else
        {
			_contSpin = true;
		}

        // The index is wrapped only after the tween choice, so the check above can use values past
        // the loop point.
        _stoppedIndex = conditionIndex(_stoppedIndex, _wheelItems.Count);
        resultType = _wheelItems[_stoppedIndex].GetComponent<FruitMachineWheelItem>().itemType;
        Debug.Log("ended on item :: " + resultType.ToString());
    }

    /// <summary>
    /// Changes the landed item itself instead of moving the target. A reel that finds no forced
    /// type records its own result; under forceWin any later reel, and in a tease reel 1, takes the
    /// recorded type and rewrites the item at _stoppedIndex.
    /// </summary>
    private void stopAllowingTargetIndex()
    {
        if (_fm.forceWin)
        {
            if (_fm.forceWinType == FruitMachineWheelItem.SelectionType.none)
            {
                _fm.forceWinType = resultType;
            }
            else
            {
                resultType = _fm.forceWinType;

                // change the item here
                itemSelectionTempChange(_stoppedIndex);
            }
        }
        else if (_fm.teaseWin)
        {
            // only have a reference to wheel index 0 (reel 3)
            if (_index == 0)
            {
                _fm.forceWinType = resultType;
            }
            else if (_index == 1)
            {
                resultType = _fm.forceWinType;

                // change the item here
                itemSelectionTempChange(_stoppedIndex);
            }
        }
    }

    private int getCurrentReelIndex()
    {
        // could be leaping past our target index
        Vector3 newPos = _wrapper.transform.localPosition;
        // Flooring a negative y rounds away from zero, so a y of -75 gives -3 and the absolute
        // value gives item 3.
        int reelItemIndex = Mathf.FloorToInt(newPos.y / _spacer);
        
        // reelItemIndex is negative, so we need to get the correct index
        return Mathf.Abs(reelItemIndex);
    }

    private void setUnconditionedStoppedIndex()
    {
        // could be leaping past our target index
        Vector3 newPos = _wrapper.transform.localPosition;
        int reelItemIndex = Mathf.FloorToInt(newPos.y / _spacer);
        
        // reelItemIndex is negative, so we need to get the correct index and so additional +1
        _stoppedIndex = Mathf.Abs(reelItemIndex) + 1;
    }

    private void tweenToDestination(int indexDif)
    {
        // The machine is told that a stop cooldown has begun, the overlay returns to its still
        // sprite (which also lets the spin sound play on the next spin), and each item switches to
        // its focused display.
        _fm.addStopCooldown();
        setOverlaySprite();

        for (int i = 0; i < _wheelItems.Count; i++)
        {
            _wheelItems[i].GetComponent<FruitMachineWheelItem>().focusDisplay();
        }

        // The wrapper overshoots 10 units past the target at a steady speed, taking 0.2 s plus 0.2
        // s per item still to go, then settles back onto the target over 0.6 s with a strong back
        // ease; for indexDif 2 the first leg takes 0.6 s.
        float yPos = -_stoppedIndex * _spacer;
        float dur = 0.2f + (0.2f * indexDif);

        Sequence s = DOTween.Sequence();
        s.Append(_wrapper.transform.DOLocalMoveY(yPos - 10, dur).SetEase(Ease.Linear));
        s.Append(_wrapper.transform.DOLocalMoveY(yPos, 0.6f).SetEase(Ease.InOutBack, 2.5f));
        s.OnComplete(stopComplete);

        // The stop sound plays 0.3 s into the settling leg.
        float sfxWait = dur + 0.3f;
        Invoke("playStopSFX", sfxWait);
    }

    /// <summary>
    /// Follows the same steps as stopAllowingTargetIndex.
    /// </summary>
    private void stopAllowingItemsToChange()
    {
        // stop and let other wheels change the item if they are forcing an item
        if (_fm.forceWin)
        {
            if (_fm.forceWinType == FruitMachineWheelItem.SelectionType.none)
            {
                _fm.forceWinType = resultType;
            }
            else
            {
                resultType = _fm.forceWinType;

                // change the item here
                itemSelectionTempChange(_stoppedIndex);
            }
        }
        else if (_fm.teaseWin)
        {
            // only have a reference to wheel index 0 (reel 3)
            if (_index == 0)
            {
                _fm.forceWinType = resultType;
            }
            else if (_index == 1)
            {
                resultType = _fm.forceWinType;

                // change the item here
                itemSelectionTempChange(_stoppedIndex);
            }
        }
    }

    private void setTheWinIndex()
    {
        // Records the first index of resultType on this reel, or -1 when it is not there.
        _forcedTargetIndex = getTargetSelectionIndex(resultType);
    }

    private void itemSelectionTempChange(int i)
    {
        // Rewrites item i to resultType. A neighbour that already shows resultType takes the type
        // of the item beyond it, and all three indexes are logged so that resetForcedItems can
        // restore them.
        _selectionChanged = true;
        _wheelItems[i].GetComponent<FruitMachineWheelItem>().forceNewSelection(resultType);

        // update the item on either side, so we get 2 in a row - consistency
        int lowerIndex = conditionIndex(i - 1, _wheelItems.Count);
        int higherIndex = conditionIndex(i + 1, _wheelItems.Count);

        if (_wheelItems[lowerIndex].GetComponent<FruitMachineWheelItem>().itemType == resultType)
        {
            _wheelItems[lowerIndex].GetComponent<FruitMachineWheelItem>().forceNewSelection(
                _wheelItems[conditionIndex(lowerIndex - 1, _wheelItems.Count)].GetComponent<FruitMachineWheelItem>().itemType
            );
        }

        if (_wheelItems[higherIndex].GetComponent<FruitMachineWheelItem>().itemType == resultType)
        {
            _wheelItems[higherIndex].GetComponent<FruitMachineWheelItem>().forceNewSelection(
                _wheelItems[conditionIndex(higherIndex + 1, _wheelItems.Count)].GetComponent<FruitMachineWheelItem>().itemType
            );
        }

        _changedIndexes.Add(i);
        _changedIndexes.Add(lowerIndex);
        _changedIndexes.Add(higherIndex);
    }

    private int conditionIndex(int i, int numIndexAvail)
    {
        // Wraps by one loop only, so results are in range only for inputs from -count to 2 times
        // count - 1: with 6 items, -1 becomes 5 and 7 becomes 1.
        if (i < 0)
        {
            i += numIndexAvail;
        }
        else if (i >= numIndexAvail)
        {
            i -= numIndexAvail;
        }

        return i;
    }

    private void stopComplete()
    {
        // Only reel 2 reports finished.
        if (_index == 2)
        {
            _fm.updateState(FruitMachine.State.finished);
        }
    }

    private void playStopSFX()
    {
        // Reels 0 and 1 pan the stop sound left of centre; other reels use a shorter overload.
        if (_index == 0)
        {
            SoundManager.instance.playSound("machine_stop", -0.2f, 0.8f, false, 1.0f, 128);
        }
        else if (_index == 1)
        {
            SoundManager.instance.playSound("machine_stop", -0.1f, 0.8f, false, 1.0f, 128);
        }
        else
        {
            SoundManager.instance.playSound("machine_stop", 0.8f, false, 1.0f);
        }
    }

    public void updateTime(float t)
    {
        // Adds time to the countdown unless the result would be zero or less, so this cannot end a
        // spin: with 1 second left, -1.5 is refused and -0.5 leaves 0.5.
        if (_timer + t <= 0)
        {
            return;
        }

        _timer += t;
    }

    /// <summary>
    /// Clears the pre-spin pause and restarts the countdown at 2.5 seconds, or 5 seconds with
    /// lastPause.
    /// </summary>
    public void resetTimeLeft(bool lastPause = false)
    {
        _preSpinPause = 0f;

        _timer = _maxSpinTime;

        if (lastPause)
        {
            _timer += _maxSpinTime;
        }
    }

    /// <summary>
    /// Waits 0.5 s, moves the wrapper elastically so that the item at index sits at the reel's
    /// position, then starts spinning when the sequence completes.
    /// </summary>
    private void snapToItem(int index)
    {
        float yPos = index * (0f - _spacer);

        Sequence s = DOTween.Sequence();
        s.Append(_wrapper.transform.DOLocalMoveY(yPos, 0.8f).SetEase(Ease.OutElastic));
        s.PrependInterval(0.5f);
        s.OnComplete(startSpin);

        if (_selectionChanged)
        {
            Invoke("resetForcedItems", 0.6f);
        }
    }

    private void startSpin()
    {
        _spin = true;

        // Reel 0 starting moves the machine to spin3.
        if (_index == 0)
        {
            _fm.updateState(FruitMachine.State.spin3);
        }
    }

    private void blurSpinFrame()
    {
        for (int i = 0; i < _wheelItems.Count; i++)
        {
            _wheelItems[i].GetComponent<FruitMachineWheelItem>().blurDisplay();
        }
    }

    private int getTargetSelectionIndex(FruitMachineWheelItem.SelectionType type)
    {
        // Returns the first item of that type, or -1 when the reel has none.
        int result = -1;

        for (int i = 0; i < _wheelItems.Count; i++)
        {
            if (_wheelItems[i].GetComponent<FruitMachineWheelItem>().itemType == type)
            {
                return i;
            }
        }

        return result;
    }

    private void resetForcedItems()
    {
        Debug.Log("reset forced items");

        // Calls reset on every logged item, including neighbours logged without being changed,
        // then clears the log and the flag.
        for (int i = 0; i < _changedIndexes.Count; i++)
        {
            _wheelItems[_changedIndexes[i]].GetComponent<FruitMachineWheelItem>().reset();
        }

        _changedIndexes.Clear();
        _selectionChanged = false;
    }

    /// <summary>
    /// Gets the wrapper y - used as reference
    /// </summary>
    /// <returns>The wrapper y.</returns>
    public float getWrapperY()
    {
        return _wrapper.transform.localPosition.y;
    }
}
