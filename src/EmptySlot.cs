/*
 * Shows a power-up slot whose four corner pieces slide outward when a power-up is offered, plays a
 * looping sprite animation of that power-up, and hands the power-up to Player when the slot is
 * clicked. addPowerUp runs openUp and showPowerUp, either at once or after a delay. Update then
 * animates the sprite and watches for a mouse press whose 2D raycast hits a collider whose name
 * contains "EmptySlot". On that press triggerPowerUp maps the wheel selection to a Player.Power.
 * Timed powers keep the slot shown, swap the corners to curve sprites and rotate the corner
 * container each frame, while untimed ones hide and close the slot. startFlicker and endFlicker
 * switch a sprite blink that runs only during that rotation, and reset returns the slot to its
 * closed, empty state.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EmptySlot : MonoBehaviour
{
    /// <summary>
    /// Power-ups that can be offered; LENGTH is the exclusive upper bound for GetRandomPowerUp, and
    /// neither it nor NONE has an entry in the selection table.
    /// </summary>
    public enum PowerUp
    {
        NONE                =      0,
        INVINCIBLE          =      1,
        MAGNET              =      2,
        HELPER_ENEMIES      =      3,
        HELPER_SPIKES       =      4,
        SHIELD              =      5,
        SUPER_SHIELD        =      6,
        IRONSUIT            =      7,
        LENGTH              =      8
    }

    /// <summary>
    /// Degrees per second the corner container turns while a timed power-up is active.
    /// </summary>
    private float _rotateSpeed = 100;
    private Vector3 _eu;
    /// <summary>
    /// Distance each corner moves out along both x and y when the slot opens.
    /// </summary>
    private float _range = 5;
    public Sprite cornerSprite;
    public Sprite curveSprite;
    public GameObject cornerContainer;
    public GameObject cornerTL;
    public GameObject cornerTR;
    public GameObject cornerBL;
    public GameObject cornerBR;
    /// <summary>
    /// Closed positions are the corners' local positions read in Start; the out positions are the
    /// same points pushed diagonally away by _range.
    /// </summary>
    private Vector3 tlInPos;
    private Vector3 trInPos;
    private Vector3 blInPos;
    private Vector3 brInPos;
    private Vector3 tlOutPos;
    private Vector3 trOutPos;
    private Vector3 blOutPos;
    private Vector3 brOutPos;
    private bool _canShow;
    private bool _currentlyShowing;
    private bool _isOpen;
    /// <summary>
    /// Set in Awake, so the last EmptySlot to wake is the one other code reaches through this
    /// field.
    /// </summary>
    public static EmptySlot instance;

    private SpriteRenderer _sr;

    public Sprite[] invincibleSprites;
    public Sprite[] shieldSprites;
    public Sprite[] superShieldSprites;
    public Sprite[] magnetSprites;
    public Sprite[] ironSuitSprites;
    public Sprite[] helperEnemySprites;
    public Sprite[] helperSpikesSprites;
    /// <summary>
    /// Sprite series chosen by showPowerUp for the current type and stepped through by
    /// animatePowerUp.
    /// </summary>
    private Sprite[] _curSprites;

    private int _spriteIndex;
    /// <summary>
    /// Animation rate; _fGap is one frame's length in seconds (1/15, about 0.067) and _t counts
    /// down to the next frame.
    /// </summary>
    private int _fps = 15;
    private float _t;
    private float _fGap;

    /// <summary>
    /// _hasPowerUp means a power-up is on show and waiting for a click; _powerUpActive means a
    /// timed one has been triggered and the slot is rotating.
    /// </summary>
    private bool _hasPowerUp;
    private bool _powerUpActive;
    /// <summary>
    /// Filled once by the static constructor.
    /// </summary>
    private static Dictionary<PowerUp, FruitMachineWheelItem.SelectionType> selectionPowerUp;
    /// <summary>
    /// Type currently held; addPowerUp ignores a call with this same type, so it is set to none
    /// whenever the slot empties. prevPowerUpType keeps the last type offered and reset does not
    /// clear it.
    /// </summary>
    private FruitMachineWheelItem.SelectionType _powerUpType;
    public FruitMachineWheelItem.SelectionType prevPowerUpType;

    /// <summary>
    /// Seconds between flicker toggles; _flickerTime counts down to the next toggle.
    /// </summary>
    private float _flickerGap = 0.1f;
    private bool _canFlicker;
    private float _flickerTime;

    /// <summary>
    /// Click state for this frame and the previous one, compared so that a trigger needs a fresh
    /// press.
    /// </summary>
    private bool _touch;
    private bool _lastTouch;

    private Camera cachedCamera;

    static EmptySlot()
    {
        selectionPowerUp = new Dictionary<PowerUp, FruitMachineWheelItem.SelectionType>();
        selectionPowerUp.Add(PowerUp.INVINCIBLE, FruitMachineWheelItem.SelectionType.invicible);
        selectionPowerUp.Add(PowerUp.MAGNET, FruitMachineWheelItem.SelectionType.magnet);
        selectionPowerUp.Add(PowerUp.HELPER_ENEMIES, FruitMachineWheelItem.SelectionType.helper_enemies);
        selectionPowerUp.Add(PowerUp.HELPER_SPIKES, FruitMachineWheelItem.SelectionType.helper_spikes);
        selectionPowerUp.Add(PowerUp.SHIELD, FruitMachineWheelItem.SelectionType.shield);
        selectionPowerUp.Add(PowerUp.SUPER_SHIELD, FruitMachineWheelItem.SelectionType.superShield);
        selectionPowerUp.Add(PowerUp.IRONSUIT, FruitMachineWheelItem.SelectionType.ironsuit);
    }

    public static FruitMachineWheelItem.SelectionType GetSelectionByPowerUp(PowerUp powerUp)
    {
        // NONE, LENGTH or any other value missing from the table maps to none instead of throwing.
        if (!selectionPowerUp.ContainsKey(powerUp))
        {
            return FruitMachineWheelItem.SelectionType.none;
        }
        return selectionPowerUp[powerUp];
    }

    public static PowerUp GetRandomPowerUp()
    {
        // The integer overload of Random.Range excludes its upper bound, so this yields 1 to 7 and
        // never NONE or LENGTH.
        return (PowerUp)Random.Range(1, (int)(PowerUp.LENGTH));
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        _eu = cornerContainer.transform.eulerAngles;

        tlOutPos = tlInPos = cornerTL.transform.localPosition;
        trOutPos = trInPos = cornerTR.transform.localPosition;
        blOutPos = blInPos = cornerBL.transform.localPosition;
        brOutPos = brInPos = cornerBR.transform.localPosition;

        // Each corner moves away from the centre: with _range 5, a top-left corner at (-1, 1)
        // opens to (-6, 6) and a bottom-right one at (1, -1) opens to (6, -6).
        tlOutPos.x -= _range;
        trOutPos.x += _range;
        blOutPos.x -= _range;
        brOutPos.x += _range;

        tlOutPos.y += _range;
        trOutPos.y += _range;
        blOutPos.y -= _range;
        brOutPos.y -= _range;

        _isOpen = false;

        _hasPowerUp = false;
        _powerUpActive = false;

        // ShouldDisplaySlot returns true, so Start takes the branch that activates the corners.
        if (ShouldDisplaySlot())
        {
            _canShow = true;
            showAll();
        }
        else
        {
            hideAll();
        }

        roundPos();

        // reset and showPowerUp use _sr, so they rely on Start having run first.
        _sr = GetComponent<SpriteRenderer>();

        prevPowerUpType = FruitMachineWheelItem.SelectionType.none;

        cachedCamera = Camera.main;
    }

    /// <summary>
    /// Snaps the slot to whole world units and then lowers it by 3: a position of (2.4, 7.6)
    /// becomes (2, 5).
    /// </summary>
    private void roundPos()
    {
        Vector3 np = transform.position;
        np.x = Mathf.Round(np.x);
        np.y = Mathf.Round(np.y);
        np.y -= 3f;
        transform.position = np;
    }

    void Update()
    {
        // Rotation and flicker run whenever a timed power-up is active, even after the click has
        // cleared _hasPowerUp.
        if (_powerUpActive)
        {
            // The angle is reread from the transform each frame and lowered by _rotateSpeed times
            // the smoothed frame time, so the container turns at about 100 degrees per second.
            _eu = cornerContainer.transform.eulerAngles;
            _eu.z -= _rotateSpeed * Time.smoothDeltaTime;

            // Adds a full turn when the stored angle drops below -180.
            if (_eu.z < -180)
            {
                _eu.z += 360;
            }

            cornerContainer.transform.eulerAngles = _eu;

            // flicker
            if (_canFlicker)
            {
                flashFlicker();
            }
        }

        // The sprite animation and the click test below need an offered power-up, so they stop
        // once triggerPowerUp clears the flag.
        if (!_hasPowerUp)
        {
            return;
        }

        animatePowerUp();

        _touch = false;

        // Clicks are ignored while the player is dying.
        if (!Player.instance.dying)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The mouse position becomes a world point, and a zero-length 2D raycast there
                // acts as a point test against colliders.
                Vector3 mousePosTemp = cachedCamera.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D hit = Physics2D.Raycast(mousePosTemp, Vector2.zero);

                // The slot is recognised by its collider's name, not by a reference to this
                // object.
                if (hit && hit.collider != null && hit.collider.name.Contains("EmptySlot"))
                {
                    _touch = true;
                }
            }
        }

        // Fires only on the frame where _touch turns true after being false, so one press triggers
        // once.
        if (_touch && _touch != _lastTouch)
        {
            triggerPowerUp();
        }

        _lastTouch = _touch;
    }

    private bool ShouldDisplaySlot()
    {
        return true;
    }

    private void showAll()
    {
        cornerTL.SetActive(true);
        cornerTR.SetActive(true);
        cornerBL.SetActive(true);
        cornerBR.SetActive(true);

        _currentlyShowing = true;
    }

    private void hideAll()
    {
        cornerTL.SetActive(false);
        cornerTR.SetActive(false);
        cornerBL.SetActive(false);
        cornerBR.SetActive(false);

        _currentlyShowing = false;
    }

    /// <summary>
    /// Puts the corner sprites back, closes the corners, stops and zeroes the rotation, hides the
    /// sprite, clears the type and ends flicker; addPowerUp calls it before replacing an active
    /// power-up.
    /// </summary>
    public void reset()
    {
        showCornerSprites();

        closeDown();
        _powerUpActive = false;

        _sr.enabled = false;

        _eu = cornerContainer.transform.eulerAngles;
        _eu.z = 0;
        cornerContainer.transform.eulerAngles = _eu;

        _powerUpType = FruitMachineWheelItem.SelectionType.none;
        endFlicker();
    }

    private void openUp()
    {
        // The _isOpen guard keeps repeated calls from restarting the tweens; closeDown uses the
        // same guard in reverse.
        if (_isOpen)
        {
            return;
        }

        // OutBack overshoots the out position slightly before settling on it.
        tweenTo(cornerTL, tlOutPos, Ease.OutBack);
        tweenTo(cornerTR, trOutPos, Ease.OutBack);
        tweenTo(cornerBL, blOutPos, Ease.OutBack);
        tweenTo(cornerBR, brOutPos, Ease.OutBack);

        _isOpen = true;
    }

    private void closeDown()
    {
        if (!_isOpen)
        {
            return;
        }

        tweenTo(cornerTL, tlInPos, Ease.InOutBack);
        tweenTo(cornerTR, trInPos, Ease.InOutBack);
        tweenTo(cornerBL, blInPos, Ease.InOutBack);
        tweenTo(cornerBR, brInPos, Ease.InOutBack);

        _isOpen = false;
    }

    private void tweenTo(GameObject go, Vector3 target, Ease easeType)
    {
        // Each call starts its own 0.5-second local move towards the target.
        Sequence s = DOTween.Sequence();
        s.Append(go.transform.DOLocalMove(target, 0.5f).SetEase(easeType));
    }

    public void addPowerUp(FruitMachineWheelItem.SelectionType type, float preDelay = 0)
    {
        // Re-offering the held type does nothing; after reset the held type is none, so passing
        // none at that point is ignored too.
        if (type == _powerUpType)
        {
            return;
        }
        
        // A timed power-up that is still running is cleared first, so the new one starts from the
        // closed state.
        if (_powerUpActive)
        {
            reset();
        }

        _powerUpType = type;

        prevPowerUpType = _powerUpType;
        Debug.Log("prevPowerUpType set " + prevPowerUpType);

        // With a delay, both steps run later through Invoke, which looks the private methods up by
        // name, so these strings must keep matching openUp and showPowerUp.
        if (preDelay > 0f)
        {
            Invoke("openUp", preDelay);
            Invoke("showPowerUp", preDelay);
        }
        else
        {
            openUp();
            showPowerUp();
        }
    }

    public void addPowerUp(PowerUp powerUp, float preDelay = 0)
    {
        // NONE and LENGTH arrive here as none through GetSelectionByPowerUp.
        addPowerUp(GetSelectionByPowerUp(powerUp), preDelay);
    }

    private void showPowerUp()
    {
        // select the right sprite series
        if (_powerUpType == FruitMachineWheelItem.SelectionType.invicible)
        {
            _curSprites = invincibleSprites;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.shield)
        {
            _curSprites = shieldSprites;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.superShield)
        {
            _curSprites = superShieldSprites;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.magnet)
        {
            _curSprites = magnetSprites;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.ironsuit)
        {
            _curSprites = ironSuitSprites;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.helper_enemies)
        {
            _curSprites = helperEnemySprites;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.helper_spikes)
        {
            _curSprites = helperSpikesSprites;
        }

        // Shows the first frame at once and sets the countdown to one full frame length, so the
        // second frame appears about 0.067 seconds later.
        _spriteIndex = 0;
        _sr.enabled = true;
        _sr.sprite = _curSprites[_spriteIndex];
        _fGap = 1f / _fps;
        _t = _fGap;

        // Setting this last turns on the animation and the click check in Update.
        _hasPowerUp = true;
    }

    private void animatePowerUp()
    {
        bool changeSprite = false;

        // The loop catches up after long frames: with _t at 0.067 and a 0.15-second frame, _t goes
        // to -0.083, then -0.016, then 0.05, advancing two frames at once.
        _t -= Time.smoothDeltaTime;
        while (_t < 0)
        {
            _t += _fGap;
            _spriteIndex++;
            changeSprite = true;
        }

        // The index wraps to 0 once it runs past the last sprite.
        if (_spriteIndex >= _curSprites.Length)
        {
            _spriteIndex = 0;
        }

        if (changeSprite)
        {
            _sr.sprite = _curSprites[_spriteIndex];
        }
    }

    private void triggerPowerUp()
    {
        Debug.Log("Give the player the power up!");

        // Clearing this first stops the animation and further clicks before the power-up is handed
        // over.
        _hasPowerUp = false;

        // select the right power up
        Player.Power powerUp = Player.Power.none;

        if (_powerUpType == FruitMachineWheelItem.SelectionType.invicible)
        {
            powerUp = Player.Power.invincible;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.shield)
        {
            powerUp = Player.Power.shield;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.superShield)
        {
            powerUp = Player.Power.super_shield;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.magnet)
        {
            powerUp = Player.Power.magnet;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.ironsuit)
        {
            powerUp = Player.Power.ironsuit;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.helper_enemies)
        {
            powerUp = Player.Power.pet_enemy;
        }
        else if (_powerUpType == FruitMachineWheelItem.SelectionType.helper_spikes)
        {
            powerUp = Player.Power.pet_ice;
        }

        // Whether the power is timed is read before triggering it; timed ones keep the sprite and
        // switch to the rotating curved look, and untimed ones empty the slot.
        bool hasTimer = Player.instance.isPowerUpTimed(powerUp);
        Player.instance.triggerPowerUp(powerUp);

        if (hasTimer)
        {
            _powerUpActive = true;
            showCurveSprites();
        }
        else
        {
            _powerUpActive = false;
            _sr.enabled = false;
            closeDown();

            // Clearing the type lets the same power-up be offered again through addPowerUp.
            _powerUpType = FruitMachineWheelItem.SelectionType.none;
        }
    }

    private void showCurveSprites()
    {
        // Curve sprites mark a running timed power-up; showCornerSprites restores the plain
        // corners on reset.
        cornerTL.GetComponent<SpriteRenderer>().sprite = curveSprite;
        cornerTR.GetComponent<SpriteRenderer>().sprite = curveSprite;
        cornerBL.GetComponent<SpriteRenderer>().sprite = curveSprite;
        cornerBR.GetComponent<SpriteRenderer>().sprite = curveSprite;
    }

    private void showCornerSprites()
    {
        cornerTL.GetComponent<SpriteRenderer>().sprite = cornerSprite;
        cornerTR.GetComponent<SpriteRenderer>().sprite = cornerSprite;
        cornerBL.GetComponent<SpriteRenderer>().sprite = cornerSprite;
        cornerBR.GetComponent<SpriteRenderer>().sprite = cornerSprite;
    }

    /// <summary>
    /// Flicker only has an effect while a timed power-up is active, because Update calls
    /// flashFlicker only then.
    /// </summary>
    public void startFlicker()
    {
        if (_canFlicker)
        {
            return;
        }

        _canFlicker = true;
    }

    public void endFlicker()
    {
        if (!_canFlicker)
        {
            return;
        }

        _canFlicker = false;
    }

    private void flashFlicker()
    {
        if (!_canFlicker)
        {
            return;
        }

        // Counts down the gap; when it runs out, one gap is added back and the renderer is
        // toggled, so the sprite blinks every 0.1 seconds.
        if (_flickerTime > 0)
        {
            _flickerTime -= Time.smoothDeltaTime;
        }
        else
        {
            _flickerTime += _flickerGap;

            // isVisible serves as the current state: a visible sprite is switched off, and
            // otherwise the renderer is switched back on.
            if (_sr.isVisible)
            {
                _sr.enabled = false;
            }
            else
            {
                _sr.enabled = true;
            }
        }
    }
}
