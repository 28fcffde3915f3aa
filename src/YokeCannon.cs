/*
 * A cannon that captures the player on trigger entry, pins them just below its centre while it may
 * spin, and fires them along its facing on a fresh mouse press in the lower part of the screen.
 * Start derives spin direction, spin ability, vertical boost and a preset angle from substrings of
 * the object's name. FixedUpdate follows an OnPath path, steps the sprite animation, rotates,
 * holds or releases the player and runs the warm-up and cool-down timers. releasePlayer computes
 * the launch velocity, which DelayedVelSet applies one frame later.
 */
using UnityEngine;
using System.Collections;

public class YokeCannon : MonoBehaviour {

    private Player _player;
    /// <summary>
    /// With _rotDir at 1 the z angle decreases each physics step, and with -1 it increases;
    /// _rotSpeed is degrees per step.
    /// </summary>
    private int _rotDir = 1;
    private bool _canSpin;
    private float _rotSpeed = 3f;

    private bool _holdingPlayer;
    private bool _releasingPlayer;
    private float _releaseVelocity = 400f;
    private bool _oldMouseButton;

    /// <summary>
    /// _warmUp is the seconds after capture before jumpDetect is polled. _coolDown is the seconds
    /// _releasingPlayer stays set after firing, during which spinning and recapture are skipped.
    /// </summary>
    private float _warmUp = 0.1f;
    private float _coolDown = 0.5f;
    private bool _yBoost;

    public Sprite[] faceSpritesAbsorb;
    public Sprite[] faceSpritesFire;

    public Sprite[] barrelSpritesAbsorb;
    public Sprite[] barrelSpritesFire;
    private SpriteRenderer _sr;
    private float _fGap;
    private int _fps = 15;
    private float _t;
    private int _index;
    private bool _animate;
    private bool _animIn;

    /// <summary>
    /// Recorded at the start of each physics step, before path movement, so releasePlayer can
    /// measure how far the path moved the cannon in y during that step.
    /// </summary>
    private Vector3 deltaPos;

    private GameObject _face;
    public GameObject blastAnim;

    // Use this for initialization
    void Start () {
        _sr = GetComponent<SpriteRenderer>();
        _index = 0;
        _fGap = 1f / _fps;
        _t = 0f;
        _animate = false;
        _animIn = false;

        _sr.sprite = barrelSpritesAbsorb[_index];

        _face = transform.GetChild(0).gameObject;
        _face.GetComponent<SpriteRenderer>().sprite = faceSpritesAbsorb[_index];
        getPlayer();

        _holdingPlayer = false;
        _canSpin = true;

        var yokeName = gameObject.name;
        // A name containing cannon_2 reverses the spin. Cannons 3 to 8 do not spin. Cannons 4, 5
        // and 8 get the vertical boost, and cannons 4 to 8 are set to a preset z angle. Other
        // names keep their scene rotation.
        if (yokeName.Contains("trap_yolk_cannon_2"))
            _rotDir = -1;

        var eul = transform.eulerAngles;
        if (yokeName.Contains("trap_yolk_cannon_3"))
        {
            _canSpin = false;
        }
        else if (yokeName.Contains("trap_yolk_cannon_4"))
        {
            _canSpin = false;
            _yBoost = true;
            eul.z = 270f;
        }
        else if (yokeName.Contains("trap_yolk_cannon_5"))
        {
            _canSpin = false;
            _yBoost = true;
            eul.z = 90f;
        }
        else if (yokeName.Contains("trap_yolk_cannon_6"))
        {
            _canSpin = false;
            eul.z = 180f;
        }
        else if (yokeName.Contains("trap_yolk_cannon_7"))
        {
            _canSpin = false;
            eul.z = 45f;
        }
        else if (yokeName.Contains("trap_yolk_cannon_8"))
        {
            _canSpin = false;
            _yBoost = true;
            eul.z = 305f;
        }

        transform.eulerAngles = eul;

        deltaPos = transform.localPosition;
    }

    void getPlayer()
    {
        _player = Player.instance;
    }

    void FixedUpdate()
    {
        deltaPos = transform.localPosition;

        // awkward curved path adjustments
        OnPath _onPath = this.GetComponent<OnPath>();
        if (_onPath != null && _onPath.path != null && _onPath.path.speed != 0)
        {
            Vector3 newPos = new Vector3(_onPath.path.getPosition().x, _onPath.path.getPosition().y, 0f);
            // A float differs from itself only when it is NaN, so invalid path coordinates are
            // replaced with fixed fallback values.
            if (newPos.x != newPos.x)
            {
                newPos.x = -1000; // nan
            }
            if (newPos.y != newPos.y)
            {
                newPos.y = 0; // nan
            }
            transform.localPosition = newPos;
        }
        

        if (_animate)
            animateSprites();

        if (_player == null)
        {
            getPlayer();
            return;
        }

        // A dying player gets physics and input back and the hold is dropped.
        if (_player.dying)
        {
            _player.GetComponent<Rigidbody2D>().isKinematic = false;
            _holdingPlayer = false;
            _player.AllowInput = true;
        }
        
        float screenDist = Vector3.Distance(transform.position, _player.gameObject.transform.position);
        // Beyond 300 units from the player, spinning, holding and timers are skipped, but the path
        // movement and animation above still run.
        if (screenDist > 300f)
            return;

        if (!_releasingPlayer)
        {
            if (_canSpin)
            {
                float ang = transform.eulerAngles.z;
                Vector3 eul = transform.eulerAngles;

                // The angle wraps into 0 to 360: at 1.5 with _rotDir 1 it becomes -1.5 and then
                // 358.5.
                ang -= _rotDir * _rotSpeed;
                if (ang > 360f)
                    ang -= 360f;
                else if (ang < 0)
                    ang += 360f;

                eul.z = ang;

                transform.eulerAngles = eul;
            }

            if (_holdingPlayer)
            {
                if (_warmUp > 0f)
                {
                    _warmUp -= Time.deltaTime;
                }
                else
                {
                    // Fire input is polled only after _warmUp runs out; until then the player just
                    // stays pinned.
                    jumpDetect();
                }
                if (!_releasingPlayer)
                {
                    // Each step the held player is placed 8 units below the cannon's world
                    // position and kept kinematic, so gravity and collisions do not move them.
                    Vector3 vpos = transform.position;
                    vpos.y -= 8f;
                    _player.gameObject.transform.position = vpos;
                    _player.GetComponent<Rigidbody2D>().isKinematic = true;
                }
            }
        }
        else
        {
            if (_coolDown > 0f)
            {
                _coolDown -= Time.deltaTime;

                // dust
                if (_coolDown > .25f)
                {
                    // Dust is emitted during the first half of the cool-down, while it is above
                    // 0.25 s, with its vector scaled by the sign of the player's horizontal
                    // velocity.
                    _player.EmitParticle(_player.dust, 6, Mathf.Sign(_player.CurrentHorizontalVel) * new Vector2(2f,4f), new Vector2(-3f, -2f));
                }
            }
            else
            {
                _releasingPlayer = false;
            }
        }

        Quaternion rot = transform.localRotation;

        // For a rotation purely about z, negating the quaternion's z component gives the inverse
        // rotation, so the face child cancels the cannon's turn.
        rot.z *= -1f;
        _face.transform.localRotation = rot;
    }

    void jumpDetect()
    {
        var m = Input.GetMouseButton(0);

        // Presses in the top 22.5% of the screen are ignored and do not update _oldMouseButton.
        if (Input.mousePosition.y > Screen.height*.775f) return;

        if (m && !_oldMouseButton)
        {
            releasePlayer();
        }

        _oldMouseButton = m;
    }

    void releasePlayer()
    {
        _player.GetComponent<Rigidbody2D>().isKinematic = false;

        SoundManager.instance.playSound("yolk_fire", 0.8f, false, 1f);
        Shake.Instance.DoShakeRotation(.2f, 3f, 100);
        animateOut();
        addGunFlash();
        _releasingPlayer = true;
        _holdingPlayer = false;
        _player.periodicFootDust.Play(true);
        _coolDown = .5f;

        var eul = transform.eulerAngles;
        float rot = eul.z;

        // The angle is mapped to -180..180 and then to a fraction of a turn from 0 to 0.5, and
        // dOut is 1.75 minus that fraction. For z 270: -90, then 0.25, then dOut 1.5, giving a
        // vertical force of 600.
        if (rot > 180f)
            rot -= 360f;

        rot = Mathf.Abs(rot) / 360f;

        float dOut = roundToDecimalPlace(1.75f - (rot),2);
        // Adding 90 means z 0 launches at 90 degrees, straight up.
        float dir = roundToDecimalPlace(eul.z + 90f,2);

        if (_canSpin)
        {
            // Spinning cannons subtract one more rotation step, the angle the cannon reaches on
            // the following step.
            dir -= _rotDir * _rotSpeed;
        }

        // x uses a magnitude of 400 and y uses 400 * dOut, so at z 0 the velocity is about (0,
        // 700).
        var v = vectorFromAngle(dir, _releaseVelocity, _releaseVelocity * dOut);
        if (_yBoost)
        {
            var yOutOfAlignment = transform.localPosition.y - deltaPos.y;
            // Boosted cannons add 150 upward plus 50 times the y distance the path moved the
            // cannon this step.
            v.y += 150f + yOutOfAlignment * 50f;
        }

        // The player's collision flags are set on the side opposite the horizontal launch
        // direction.
        if (v.x > 0f)
        {
            _player.leftColliding = true;
            _player.rightColliding = false;
        }
        else
        {
            _player.rightColliding = true;
            _player.leftColliding = false;
        }
        _player.PlayRollingAnimation = true;
        _player.rollingReset();

        // The velocity is applied on the next frame, after isKinematic has already been cleared
        // above.
        StartCoroutine(DelayedVelSet(v));
    }

    IEnumerator DelayedVelSet(Vector2 v)
    {
        yield return null;
        _player.gameObject.GetComponent<Rigidbody2D>().velocity = v;
    }

    float roundToDecimalPlace(float num, int numDecimals)
    {
        // For example, 1.754 to 2 places becomes 175.4, rounds to 175, and gives 1.75.
        float tenpow = Mathf.Pow(10f, (float)numDecimals);
        float val = Mathf.Round(num * tenpow) / tenpow;
        return val;
    }
    /// <summary>
    /// Angle in degrees of the line from va to vb, computed with Atan2 of their difference.
    /// </summary>
    float degrees(Vector2 va, Vector2 vb)
    {
        return radsToDegrees(rads(va, vb));
    }
    float rads(Vector2 va, Vector2 vb)
    {
        return Mathf.Atan2(vb.y - va.y, vb.x - va.x);
    }

    float radsToDegrees(float radians)
    {
        return (radians * 180f / Mathf.PI);
    }

    public float degreesToRads(float degrees)
    {
        return (degrees / 180f * Mathf.PI);
    }

    /// <summary>
    /// Cosine and sine get separate magnitudes, so output directions trace an ellipse rather than a
    /// circle.
    /// </summary>
    public Vector2 vectorFromAngle(float angle,float xForce, float yForce) {
        float xOut = Mathf.Cos(degreesToRads(angle)) * xForce;
        float yOut = Mathf.Sin(degreesToRads(angle)) * yForce;

        return new Vector2(xOut,yOut);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Player") {
            // Capture happens only when neither holding nor cooling down. It zeroes velocity,
            // resets the warm-up and jump allowance, and disables player input.
            if (!_releasingPlayer && !_holdingPlayer)
            {
                animateIn();
                _holdingPlayer = true;
                _player.periodicFootDust.Play(false);
                _warmUp = .1f;
                _player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                _player.AllowInput = false;
                _player.JumpAllowance = _player.MaxJumpAllowance;
                SoundManager.instance.playSound("yolk_absorb", 0.8f, false, 1f);
            }
        }
	}

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.tag == "Player")
        {
            // Player input comes back as soon as the player's collider leaves the trigger.
            _player.AllowInput = true;
        }
    }

    void animateIn()
    {
        _animIn = true;
        _animate = true;
    }

    void animateOut()
    {
        _animate = true;
    }

    void addGunFlash()
    {
        GameObject gunFlash = Instantiate(blastAnim);
        Vector3 pos = transform.position;
        Vector3 rot = transform.eulerAngles;
        // The offset at z - 90 is subtracted, which equals adding 22 units at z + 90, the launch
        // direction. Parenting keeps the flash moving and turning with the cannon.
        Vector2 dVec = vectorFromAngle(rot.z - 90f, 22f);
        pos.x -= dVec.x;
        pos.y -= dVec.y;
        gunFlash.transform.position = pos;
        gunFlash.transform.eulerAngles = rot;
        gunFlash.transform.parent = transform;
    }

    Vector2 vectorFromAngle(float angle, float dist)
    {
        float xOut = Mathf.Cos(degreesToRads(angle)) * dist;
        float yOut = Mathf.Sin(degreesToRads(angle)) * dist;

        return new Vector2(xOut, yOut);
    }

    /// <summary>
    /// Both animations share _index and the 15 fps gap, and _animIn selects the absorb set over the
    /// fire set. Past the end, the index wraps to 0, frame 0 is shown and the animation stops. The
    /// barrel array length bounds the index for the face array too.
    /// </summary>
    void animateSprites()
    {
        bool success = false;

        _t -= Time.fixedDeltaTime;
        while (_t < 0)
        {
            _t += _fGap;
            _index++;
            success = true;
        }

        if (success) {
            if (_animIn)
            {
                if (_index >= barrelSpritesAbsorb.Length)
                {
                    _index = 0;
                    _animate = false;
                    _animIn = false;
                }
                _face.GetComponent<SpriteRenderer>().sprite = faceSpritesAbsorb[_index];
                _sr.sprite = barrelSpritesAbsorb[_index];
            }
            else
            {
                if (_index >= barrelSpritesFire.Length)
                {
                    _index = 0;
                    _animate = false;
                }
                _face.GetComponent<SpriteRenderer>().sprite = faceSpritesFire[_index];
                _sr.sprite = barrelSpritesFire[_index];
            }
        }
    }
}
