/*
 * Fires homing skull missiles at the player from a fixed cannon. After a 3-second cooldown, if the
 * player is within 96 units of a point 40 units ahead along fireDir, a 15 fps firing animation
 * plays with a muzzle effect, and its last frame spawns a HomingMissile. Firing then stays
 * disabled until the missile returns through removeMissile, so only one missile is out at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomingMissileCannon : MonoBehaviour
{
    private float _coolDown = 3.0f;
    private float _t;
    public Vector2 fireDir;
    public GameObject HomingMissilePF;
    private List<GameObject> _missileCache = new List<GameObject>();
    private bool _oneShot = true;
    private int fps = 15;

    private bool _canFire;
    private float _detectionRange = 96.0f;

    public Sprite[] cannonSprites;

    public GameObject fireAnimPF;

    private int _spriteIndex;
    private float _fGap;
    private float _ft;

    private SpriteRenderer _sr;
    private AppearDisappear ad;

    private bool _firing;


    void OnEnable()
    {

        _t = _coolDown;
        _canFire = true;
        _fGap = 1.0f / fps;
        _ft = _fGap;
        _spriteIndex = 0;

        _sr = gameObject.GetComponent<SpriteRenderer>();
        _sr.sprite = cannonSprites[_spriteIndex];

        _firing = false;

        // Faces the cannon along fireDir: left gives 180, up 90, down -90; firing right keeps the
        // placed rotation.
        Vector3 r = transform.eulerAngles;
        if (fireDir.x < 0)
        {
            r.z = 180;
        }
        else if (fireDir.y > 0)
        {
            r.z = 90;
        }
        else if (fireDir.y < 0)
        {
            r.z = -90;
        }
        transform.eulerAngles = r;
    }

    void Start()
    {
        Vector3 p2 = transform.position;
        // Shifts the cannon 8 units right and 8 down from its placed position, once at Start.
        p2.x += 8;
        p2.y -= 8;
        transform.position = p2;

        ad = GetComponent<AppearDisappear>();
    }

    void FixedUpdate()
    {
        if (ad != null)
        {
            // Hidden while AppearDisappear reports invisible; while visible, the renderer is
            // enabled and set to the first frame on every fixed step.
            if (!ad.isVisible())
            {
                _sr.enabled = false;
                return;
            }
            else
            {
                _sr.sprite = cannonSprites[0];
                _sr.enabled = true;
            }
        }
    }

    // for animation
    void Update()
    {
        // Losing the player, or the player's death, cancels a firing animation back to frame 0
        // without firing.
        if (Player.instance == null || Player.instance.dying)
        {
            if (_firing)
            {
                _ft = _fGap;
                _spriteIndex = 0;
                _sr.sprite = cannonSprites[_spriteIndex];
                _firing = false;
            }
            return;
        }

        if (!_firing)
        {
            // The cooldown counts down before the range check: 3 s after enabling and again after
            // each shot.
            if (_t > 0)
            {
                _t -= Time.deltaTime;
                return;
            }

            if (_canFire)
            {
                Vector3 pos = transform.position;
                pos.x += fireDir.x * 40;
                pos.y += fireDir.y * 40;
                float dist = Vector3.Distance(Player.instance.gameObject.transform.position, pos);

                if (dist < _detectionRange)
                {
                    startFireManager();
                }
            }
        }
        else
        {
            animateCannon();
        }
    }

    private void startFireManager()
    {
        if (!_firing)
        {
            _firing = true;
            addFireAnim();
        }
    }

    private void animateCannon()
    {
        bool update = false;
        _ft -= Time.deltaTime;
        // Catches up on elapsed animation frames, so in a long frame the index can advance by more
        // than one.
        while (_ft < 0)
        {
            _ft += _fGap;
            _spriteIndex++;
            update = true;
        }
        if (update)
        {
            // Past the last frame: reset to frame 0, block firing, then spawn the missile.
            if (_spriteIndex >= cannonSprites.Length)
            {
                _spriteIndex = 0;

                _firing = false;
                _canFire = false;
                fire();
            }
            _sr.sprite = cannonSprites[_spriteIndex];
        }
    }

    /// <summary>
    /// Spawns the muzzle effect 28 units along fireDir, rotated by the same rules as the cannon
    /// itself.
    /// </summary>
    private void addFireAnim()
    {
        GameObject go = Instantiate(fireAnimPF);
        Vector3 pos = transform.position;
        pos.x += fireDir.x * 28;
        pos.y += fireDir.y * 28;
        go.transform.position = pos;

        Vector3 r = go.transform.eulerAngles;
        if (fireDir.x < 0)
        {
            r.z = 180;
        }
        else if (fireDir.y > 0)
        {
            r.z = 90;
        }
        else if (fireDir.y < 0)
        {
            r.z = -90;
        }
       
        go.transform.eulerAngles = r;

        AnimatedElement anim = go.GetComponent<AnimatedElement>();

        anim.start();
    }

    private void fire()
    {
        // Restarting the cooldown here also delays the next range check by 3 s after the missile
        // returns.
        _t = _coolDown;
        GameObject go = Instantiate(HomingMissilePF);
        go.transform.position = transform.position;
        // setUp moves the missile 25 units out from the cannon along fireDir.
        go.GetComponent<HomingMissile>().setUp(this, fireDir);
        SoundManager.instance.playSound("fire_skull", 0.8f, false, 1.0f);
    }

    /// <summary>
    /// Takes the oldest cached missile and reactivates it, or instantiates a new one when the cache
    /// is empty.
    /// </summary>
    private GameObject createMissile()
    {
        GameObject go = null;
        if (_missileCache.Count > 0)
        {
            go = _missileCache[0];
            _missileCache.RemoveAt(0);
            go.SetActive(true);
        }
        else
        {
            go = Instantiate(HomingMissilePF);
        }
        return go;
    }

    /// <summary>
    /// Called by a missile on removal: the missile is deactivated and cached, and firing is
    /// re-enabled.
    /// </summary>
    public void removeMissile(GameObject go)
    {
        go.SetActive(false);
        _missileCache.Add(go);
        if (_oneShot)
        {
            _canFire = true;
        }
    }
}
