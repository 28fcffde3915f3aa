/*
 * Launches one homing ghost at a time when the player comes near. A 15 fps firing animation plays,
 * its last frame spawns the ghost, and firing then stays disabled until the ghost calls
 * removeGhost. The object's name selects a long ghost with 7 vertebrae or a short one with 1, and
 * an optional AppearDisappear component hides the cauldron.
 */
using UnityEngine;

public class HomingGhostCauldron : MonoBehaviour
{
    private float _t;
    public Vector2 fireDir;
    private GameObject _homingGhost;
    public GameObject HomingGhostPF;

    private bool _canFire;
    private float _detectionRange = 96.0f;

    public Sprite[] cauldronSprites;

    public GameObject fireAnimPF;

    private int fps = 15;
    private int _spriteIndex;
    private float _fGap;
    private float _ft;

    private SpriteRenderer _sr;
    private AppearDisappear ad;

    private bool _firing;

    private int _numGhostVertibrae = 1;

  
    void OnEnable()
    {
        _canFire = true;
        _fGap = 1.0f / fps;
        _ft = _fGap;
        _spriteIndex = 0;

        _sr = gameObject.GetComponent<SpriteRenderer>();
        _sr.sprite = cauldronSprites[_spriteIndex];
        _firing = false;

        // Names containing "big", in any case, get 7 vertebrae; the count is passed to
        // HomingGhost.setup on every fire.
        if (gameObject.name.ToLower().Contains("big"))
        {
            _numGhostVertibrae = 7;
        }
        else
        {
            _numGhostVertibrae = 1;
        }
    }

    void Start()
    {
        // Faces the cauldron along fireDir: left gives 90, right -90, up 0; a downward fireDir
        // keeps the placed rotation.
        Vector3 r = transform.eulerAngles;
        if (fireDir.x < 0)
        {
            r.z = 90;
        }
        else if (fireDir.x > 0)
        {
            r.z = -90;
        }
        else if (fireDir.y > 0)
        {
            r.z = 0;
        }
        transform.eulerAngles = r;

        // Net shift from the placed position: (8, -16) by default, (-16, 8) when firing right and
        // (32, 8) when firing left.
        Vector3 p2 = transform.position;
        p2.x += 8;
        p2.y -= 16;

        if (fireDir.x > 0)
        {
            p2.x -= 24;
            p2.y += 24;
        }
        else if (fireDir.x < 0)
        {
            p2.x += 24;
            p2.y += 24;
        }

        transform.position = p2;

        ad = GetComponent<AppearDisappear>();
    }

    void FixedUpdate()
    {
        if (ad != null)
        {
            if (!ad.isVisible())
            {
                _sr.enabled = false;
                return;
            }
            else
            {
                // On becoming visible again, the cauldron shows its first frame.
                if (!_sr.enabled)
                {
                    _sr.sprite = cauldronSprites[0];
                    _sr.enabled = true;
                }
            }
        }
    }

    void Update()
    {
        // While the player is missing or dying, any firing animation is cancelled before it spawns
        // a ghost; _canFire is left unchanged.
        if (Player.instance == null || Player.instance.dying)
        {
            if (_firing)
            {
                _ft = _fGap;
                _spriteIndex = 0;
                _sr.sprite = cauldronSprites[_spriteIndex];
                _firing = false;
            }
            return;
        }

        if (!_firing)
        {
            if (_canFire)
            {
                // The trigger point sits 64 units ahead horizontally and 40 units vertically along
                // fireDir; the player must be within 96 units of it.
                Vector3 pos = transform.position;
                pos.x += fireDir.x * 64;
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
        // Catches up on every animation frame that has elapsed, so a long frame can skip sprites:
        // with _ft at 0.0667 and a 0.15 s frame, the index advances by 2.
        while (_ft < 0)
        {
            _ft += _fGap;
            _spriteIndex++;
            update = true;
        }
        if (update)
        {
            // Running past the last frame fires the ghost and blocks further firing until
            // removeGhost.
            if (_spriteIndex >= cauldronSprites.Length)
            {
                _spriteIndex = 0;

                _firing = false;
                _canFire = false;
                fire();
            }
            _sr.sprite = cauldronSprites[_spriteIndex];
        }
    }

    private void addFireAnim()
    {
    }

    private void fire()
    {
        // Unity treats a destroyed object as null, so after removeGhost the next fire instantiates
        // a new ghost.
        if (_homingGhost == null)
        {
            _homingGhost = Instantiate(HomingGhostPF);
        }
        else
        {
            _homingGhost.SetActive(true);
        }
        Vector3 pos = transform.position;
        pos.y += fireDir.y * 40;
        pos.x += fireDir.x * 40;
        _homingGhost.transform.position = pos;

        _homingGhost.GetComponent<HomingGhost>().setup(this, fireDir, _numGhostVertibrae);
        SoundManager.instance.playSound("fire_skull", 0.8f, false, 1.0f);
    }

    /// <summary>
    /// Called by the ghost when it is finished; destroys it and re-arms the cauldron.
    /// </summary>
    public void removeGhost()
    {
        Destroy(_homingGhost);
        _canFire = true;
    }
}
