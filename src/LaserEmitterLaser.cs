/*
 * One 16-unit segment of a LaserEmitter beam. The emitter instantiates it, hands it a detection
 * point, calls setUp and deactivates it, then calls activate when firing starts. While active,
 * each physics step advances a looping 10 fps animation and polls the emitter's isFiring flag.
 * Once that flag is false, the segment spawns a matching dissolve effect if it is near the
 * camera's vertical range, then disables itself.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class LaserEmitterLaser : MonoBehaviour {

    public GameObject AnimDissolveMid;
    public GameObject AnimDissolveEnd;
    public GameObject AnimDissolveStart;
    public GameObject AnimDissolveEdge;

    public Sprite[] startEdgeSprites;
    public Sprite[] midEdgeSprites;
    public Sprite[] endEdgeSprites;
    public Sprite[] middleSprites;

    public enum laserType
    {
        edgeStart,
        edgeMid,
        edgeEnd,
        mid
    };

    private Sprite[] _sprites;
    private SpriteRenderer _sr;
    private int _fps = 10;
    private float _fGap;
    private float _t;
    private int _index;
    public LayerMask playerMask;
    private Vector3 _target;
    private laserType _laserType;
    private LaserEmitter _le;

    private Camera cachedCamera;
    // Use this for initialization
    void Start () {

        cachedCamera = Camera.main;

        _sr = this.GetComponent<SpriteRenderer>();
        _index = 0;

        _fGap = 1.0f / _fps;
        _t = 0;
    }
	
    public void setDetectionPoint(Vector3 dp)
    {
        // Moves the point half a 16-unit tile right and down from the position the emitter passes
        // in.
        dp.x += 8;
        dp.y -= 8;
        _target = dp;
    }

    /// <summary>
    /// Must run before the first FixedUpdate, which reads both the sprite set chosen here and the
    /// emitter stored in _le.
    /// </summary>
    public void setUp(laserType type, LaserEmitter le)
    {
        _le = le;
        _laserType = type;

        if(_laserType == laserType.mid)
        {
            _sprites = middleSprites;
        }
        else if (_laserType == laserType.edgeStart)
        {
            _sprites = startEdgeSprites;
        }
        else if (_laserType == laserType.edgeEnd)
        {
            _sprites = endEdgeSprites;
        }
        else if (_laserType == laserType.edgeMid)
        {
            _sprites = midEdgeSprites;
        }
    }

    public void activate()
    {
        this.gameObject.SetActive(true);
        // With _index at 0 and _t at 0, the very next step advances straight to frame 1.
        _index = 0;
        _t = 0;
    }

    void FixedUpdate () {

        animateSprites();

        if (!_le.isFiring)
        {
            if (isOnScreen())
            {
                addDissolveAnim();
            }
            deactivate();
        }
    }

    public void deactivate()
    {
        this.gameObject.SetActive(false);
    }

    //Handle animations
    private void animateSprites()
    {
        bool changeSprite = false;

        _t -= Time.fixedDeltaTime;

        // Adds whole frame gaps until the timer is non-negative: with a 0.02 s fixed step and a
        // 0.1 s gap, the frame changes every fifth step, and a step longer than the gap skips
        // frames.
        while (_t < 0)
        {
            _t += _fGap;
            _index++;
            changeSprite = true;
        }

        if (_index >= _sprites.Length)
        {
            _index = 0;
        }

        if (changeSprite)
        {
            _sr.sprite = _sprites[_index];
        }
    }

    private void playerDetect()
    {
        Collider2D collider = Physics2D.OverlapCircle(new Vector2(_target.x, _target.y), 8, playerMask);
        if (collider != null)
        {
            Player.instance.StartDeath(false);
        }
    }

    private void addDissolveAnim()
    {
        GameObject go;

        if (_laserType == laserType.edgeEnd)
        {
            go = Instantiate(AnimDissolveEnd);
        }
        else if (_laserType == laserType.edgeMid)
        {
            go = Instantiate(AnimDissolveEdge);
        }
        else if (_laserType == laserType.edgeStart)
        {
            go = Instantiate(AnimDissolveStart);
        }
        else
        {
            go = Instantiate(AnimDissolveMid);
        }
        Vector3 pos = this.transform.position;
        Vector3 s = this.transform.localScale;
        Vector3 e = this.transform.eulerAngles;

        // Copying scale and rotation carries over the flips and 90-degree turns the emitter
        // applied to this segment.
        go.transform.position = pos;
        go.transform.localScale = s;
        go.transform.eulerAngles = e;
    }

    private bool isOnScreen()
    {
        Vector3 pos = this.transform.position;

        Vector3 worldMin = cachedCamera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
        Vector3 worldMax = cachedCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));

        // Only the vertical axis is tested, with a 128-unit margin below and above the view.
        if (pos.y + 128f < worldMin.y)
        {
            return false;
        }

        if (pos.y - 128f > worldMax.y)
        {
            return false;
        }

        return true;

    }
}
