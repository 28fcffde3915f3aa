/*
 * Moves a skull missile launched by a HomingMissileCannon. Each fixed step it steers toward the
 * player with acceleration, friction and a speed cap, and drops a pooled trail object every fourth
 * step. After a short cooldown it switches to the hit state when a detectionMask collider is
 * within 8 units. Update cycles the normal sprites and plays the hit sprites once, then removeMe
 * spawns a particle and hands the object back to the cannon. A missile flagged isGhost leaves no
 * trail and never detects; it expires after 10 seconds instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomingMissile : MonoBehaviour
{

    private float maxSpeed = 2.0f;
    private float accel = 0.1f;
    private float _friction = 0.98f;
    private float _detectionRadius = 8.0f;

    private HomingMissileCannon _hmc;
    private Vector3 _eu;
    private float _rot;
    private Vector2 _vels;
    private Vector3 _curPos;

    public GameObject homingSkullParticlePF;
    public GameObject homingSkullTrailPF;
    public LayerMask detectionMask;
    private List<GameObject> _trailCache = new List<GameObject>();

    public bool isGhost;

    private float _lifeTime;
    private float _t;

    private SpriteRenderer _sr;
    public Sprite[] normSprites;
    public Sprite[] hitSprites;

    private int fps = 15;
    private int _spriteIndex;
    private float _fGap;
    private float _ft;

    public enum MissileState { norm, hit, }

    private MissileState _state;

    private int _counter;
    private Rigidbody2D rb2d;
    private NewEnemyBase neb;
    /// <summary>
    /// Seconds after Start before detectionManager is first called.
    /// </summary>
    private float _coolDown = 0.2f;


    void Awake()
    {
        rb2d = GetComponent<Rigidbody2D>();
        neb = GetComponent<NewEnemyBase>();
    }

    void Start()
    {
        _lifeTime = 10;
        _t = _coolDown;
        _sr = gameObject.GetComponent<SpriteRenderer>();

        _fGap = 1.0f / fps;
        _ft = _fGap;
        _spriteIndex = 0;

        _sr.sprite = normSprites[_spriteIndex];
        _state = MissileState.norm;
        _counter = 0;
    }

    /// <summary>
    /// Must be called after spawning. It stores the cannon that removeMe returns the object to,
    /// starts the missile at full speed along dir, and moves it 25 units out from the spawn point.
    /// </summary>
    public void setUp(HomingMissileCannon hmc, Vector2 dir)
    {
        _hmc = hmc;

        _vels.x = dir.x * maxSpeed;
        _vels.y = dir.y * maxSpeed;

        _curPos = transform.position;
        _curPos.x += dir.x * 25.0f;
        _curPos.y += dir.y * 25.0f;
        transform.position = _curPos;
        float rot = degrees(dir) - 90;

        _eu = transform.eulerAngles;
        _eu.z = rot;
        transform.eulerAngles = _eu;
    }

    void FixedUpdate()
    {
        if (Player.instance == null)
        {
            return;
        }

        // Player death forces the hit animation, which ends in removeMe.
        if (Player.instance.dying)
        {
            updateState(MissileState.hit);
            return;
        }

        if (_state == MissileState.norm)
        {
            moveManager();
            if (!isGhost)
            {
                if (_t > 0)
                {
                    _t -= Time.fixedDeltaTime;
                }
                else
                {
                    detectionManager();
                }

                // Trail pieces are dropped on steps 0, 4, 8 and so on.
                if (_counter % 4 == 0)
                {
                    addTrail();
                }
                _counter++;
            }
            else
            {
                _lifeTime -= Time.fixedDeltaTime;
                if (_lifeTime <= 0)
                {
                    removeMe();
                }
            }
        }
    }

    // for animation
    void Update()
    {
        bool update = false;
        _ft -= Time.deltaTime;
        while (_ft < 0)
        {
            _spriteIndex++;
            _ft += _fGap;
            update = true;
        }
        if (update)
        {
            if (_state == MissileState.norm)
            {
                if (_spriteIndex >= normSprites.Length)
                {
                    _spriteIndex = 0;
                }
                _sr.sprite = normSprites[_spriteIndex];
            }
            else
            {
                // The hit sprites play once; running past the last one calls removeMe, which
                // deactivates the object through the cannon, so Update stops running.
                if (_spriteIndex >= hitSprites.Length)
                {
                    removeMe();
                }
                else
                {
                    _sr.sprite = hitSprites[_spriteIndex];
                }
            }
        }
    }


    private void addTrail()
    {
        GameObject go = createTrail();
        go.transform.position = transform.position;
        go.transform.eulerAngles = transform.eulerAngles;
        go.GetComponent<HomingMissileTrail>().init(this);
    }

    private void moveManager()
    {
        // Once neb.dead is set, the missile stops steering and moving here.
        if (neb.dead)
        {
            return;
        }

        _curPos = transform.position;

        Vector3 p = Player.instance.gameObject.transform.position;

        Vector2 acc = new Vector2(p.x - _curPos.x, p.y - _curPos.y);
        acc = acc.normalized;
        acc *= accel;
        _vels.x += acc.x;
        _vels.y += acc.y;
        // Friction is applied after the push. From full speed 2, one step gives (2 + 0.1) × 0.98 =
        // 2.058, which is clamped back to 2, so the missile turns while holding top speed.
        _vels *= _friction;
        float v = _vels.magnitude;
        if (v > maxSpeed)
        {
            _vels = _vels.normalized;
            _vels *= maxSpeed;
        }
        _curPos.x += _vels.x;
        _curPos.y += _vels.y;

        transform.position = _curPos;

        float rot = degrees(new Vector2(_vels.x, _vels.y)) - 90;

        _eu = transform.eulerAngles;
        float p2 = _eu.z;
        // Turns halfway to the new heading each step, much sharper than the ghost's 10%.
        _eu.z = Mathf.LerpAngle(p2, rot, 0.5f);
        transform.eulerAngles = _eu;
    }

    private void updateState(MissileState newState)
    {
        if (newState == _state)
        {
            return;
        }
        _state = newState;
        if (_state == MissileState.hit)
        {
            _ft = _fGap;
            _spriteIndex = 0;
            _sr.sprite = hitSprites[_spriteIndex];
        }
        else
        {
            _ft = _fGap;
            _spriteIndex = 0;
            _sr.sprite = normSprites[_spriteIndex];
        }
    }

    private void detectionManager()
    {
        // The overlap uses detectionMask, so any collider on those layers within the radius starts
        // the hit animation.
        Collider2D playerCol = Physics2D.OverlapCircle(new Vector2(transform.position.x, transform.position.y), _detectionRadius, detectionMask);

        if (playerCol != null)
        {
            updateState(MissileState.hit);
        }
    }

    /// <summary>
    /// The particle takes the last velocity; _hmc must have been set by setUp.
    /// </summary>
    private void removeMe()
    {
        if (Player.instance != null && !Player.instance.dying)
        {
            SoundManager.instance.playDelayedSound("enemy_hit3", 0.1f, 0.8f, false, 1.0f);
        }
        GameObject go = Instantiate(homingSkullParticlePF);
        Vector3 pos = transform.position;
        go.transform.position = pos;
        go.transform.eulerAngles = transform.eulerAngles;
        go.GetComponent<HomingSkullParticle>().setUp(_vels);
        _hmc.removeMissile(gameObject);
    }

    /// <summary>
    /// Reuses the oldest deactivated trail in the cache when one exists, otherwise instantiates a
    /// new one; removeTrail is the return path.
    /// </summary>
    private GameObject createTrail()
    {
        GameObject go = null;

        if (_trailCache.Count > 0)
        {
            go = _trailCache[0];
            go.SetActive(true);
            _trailCache.RemoveAt(0);
        }
        else
        {
            go = Instantiate(homingSkullTrailPF);
        }

        return go;
    }

    /// <summary>
    /// Deactivates a trail and puts it back in the cache for createTrail.
    /// </summary>
    public void removeTrail(GameObject go)
    {
        go.SetActive(false);
        _trailCache.Add(go);
    }

    private float rads(Vector2 v2)
    {
        return Mathf.Atan2(v2.y, v2.x);
    }

    private float degrees(Vector2 v2)
    {
        return rads(v2) * 180 / Mathf.PI;
    }

    /// <summary>
    /// Stops the missile and plays its hit animation, which ends in removeMe.
    /// </summary>
    public void MuscleYolkStop()
    {
        StopMovementCompletely();
        updateState(MissileState.hit);
    }

    private void StopMovementCompletely()
    {
        // Setting neb.dead makes moveManager return early, so the missile stays put whether or not
        // a rigidbody is present.
        neb.dead = true;
        if (rb2d)
        {
            rb2d.constraints = RigidbodyConstraints2D.FreezeAll;
            rb2d.mass = 1;
            rb2d.velocity = Vector2.zero;
            rb2d.angularVelocity = 0;
        }
    }
}
