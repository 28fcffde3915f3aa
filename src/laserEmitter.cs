/*
 * A wall laser emitter. Start reads the beam direction and the edge or middle role from the
 * GameObject name, raycasts against mask to measure the beam's reach, and builds that many
 * disabled LaserEmitterLaser segments as children. A 15 fps frame loop drives firing: reaching
 * frame 52 turns on all segments and starts a 2.5 s timer, and frames 54 to the end repeat until
 * the timer runs out. While firing, each physics step tests a box covering the beam against
 * playerMask, and the segments dissolve once isFiring goes false.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class LaserEmitter : MonoBehaviour {

    public Sprite[] sprites;
    private SpriteRenderer _sr;
    private int _fps = 15;
    private float _fGap;
    private float _t;
    private int _index;

    public GameObject LaserPF;

    public LayerMask mask;
    public LayerMask playerMask;
    public bool isFiring;

    /// <summary>
    /// Beam length in 16-unit tiles, set by createLaserTiles and also used to size the detection
    /// box.
    /// </summary>
    private int _numTiles;
    private emitterType _type;
    /// <summary>
    /// Unit step along the beam; the axis not set from the name stays zero.
    /// </summary>
    private Vector2 dir = new Vector2(0, 0);
    private float _laserLifeTime = 2.5f;
    private float _laserTime;

    public List<GameObject> _laserTiles = new List<GameObject>();
    private Camera cachedCamera;

    public enum emitterType
    {
        leftEdge,
        rightEdge,
        mid
    };

    // Use this for initialization
    void Start () {

        cachedCamera = Camera.main;

        _sr = this.GetComponent<SpriteRenderer>();
        _index = 0;

        _fGap = 1.0f / _fps;
        _t = 0;
        isFiring = false;

        string name = this.gameObject.name;

        // The two-digit names are tested first because "laser_emitter_1" is also a substring of
        // "laser_emitter_10" to "laser_emitter_12". Numbers 10 to 12 point up, 1 to 3 right, 4 to
        // 6 down and 7 to 9 left.
        if(name.Contains("laser_emitter_10"))
        {
            dir.y = 1;
            _type = emitterType.leftEdge;
        }
        else if(name.Contains("laser_emitter_11"))
        {
            dir.y = 1;
            _type = emitterType.mid;
        }
        else if (name.Contains("laser_emitter_12"))
        {
            dir.y = 1;
            _type = emitterType.rightEdge;
        }
        else if (name.Contains("laser_emitter_1"))
        {
            dir.x = 1;
            _type = emitterType.leftEdge;
        }
        else if (name.Contains("laser_emitter_2"))
        {
            dir.x = 1;
            _type = emitterType.mid;
        }
        else if (name.Contains("laser_emitter_3"))
        {
            dir.x = 1;
            _type = emitterType.rightEdge;
        }
        else if (name.Contains("laser_emitter_4"))
        {
            dir.y = -1;
            _type = emitterType.rightEdge;
        }
        else if (name.Contains("laser_emitter_5"))
        {
            dir.y = -1;
            _type = emitterType.mid;
        }
        else if (name.Contains("laser_emitter_6"))
        {
            dir.y = -1;
            _type = emitterType.leftEdge;
        }
        else if (name.Contains("laser_emitter_7"))
        {
            dir.x = -1;
            _type = emitterType.rightEdge;
        }
        else if (name.Contains("laser_emitter_8"))
        {
            dir.x = -1;
            _type = emitterType.mid;
        }
        else if (name.Contains("laser_emitter_9"))
        {
            dir.x = -1;
            _type = emitterType.leftEdge;
        }

        createLaserTiles();
    }

    void FixedUpdate()
    {
        animateSprites();

        if (isFiring)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the lifetime counts
            // down in simulated seconds.
            _laserTime -= Time.deltaTime;
            playerDetect();
        }

    }

    /// <summary>
    /// Corners of the most recent detection box.
    /// </summary>
    private Vector3 tpa;
    private Vector3 tpb;

    private void playerDetect()
    {
        tpa = this.transform.position;
        tpb = this.transform.position;

        // Example: an emitter at (0,0) pointing right with 3 tiles. tpa becomes (16,0), then
        // (16,-1); tpb becomes (48,0), then (48,-14), then (64,-14). The box therefore spans x 16
        // to 64 and y -14 to -1.
        if(dir.x > 0)
        {
            tpa.x += 16;
        }
        if(dir.y < 0)
        {
            tpa.y -= 16;
        }

        tpb.x += dir.x * _numTiles * 16;
        tpb.y += dir.y * _numTiles * 16;

        if(dir.x == 0)
        {
            tpa.x += 1;
            tpb.x += 14;
        }
        else
        {
            tpa.y -= 1;
            tpb.y -= 14;
        }

        if(dir.x == 1)
        {
            tpb.x += 16;
        }

        // Any collider on playerMask that overlaps the box starts the player's death.
        Collider2D collider = Physics2D.OverlapArea(new Vector2(tpa.x, tpa.y), new Vector2(tpb.x, tpb.y), playerMask);
        if (collider != null)
        {
            Player.instance.StartDeath(false);
        }
    }

    //Handles sprite animations
    private void animateSprites()
    {
        bool changeSprite = false;

        _t -= Time.fixedDeltaTime;

        // Every increment is checked, so frame 52 still triggers firing when a single step
        // advances several frames.
        while (_t < 0)
        {
            _t += _fGap;
            _index++;
            changeSprite = true;

            if(_index == 52)
            {
                fireLaser();
            }

        }

        // Past the last frame, an expired timer restarts the cycle at 0 and clears isFiring;
        // otherwise playback jumps back to 54 so the firing frames loop. The timer is checked only
        // here, so firing lasts until the first wrap after 2.5 s.
        if (_index >= sprites.Length)
        {

            if (_laserTime <= 0)
            {
                _index = 0;
                isFiring = false;
            }
            else
            {
                _index = 54;
            }
        }

        if (changeSprite)
        {
            _sr.sprite = sprites[_index];
        }
    }

    private void createLaserTiles()
    {
        // The ray starts 8 right and 8 down from the emitter's position, then one tile further
        // along dir, so it begins outside the emitter's own tile.
        Vector3 _startPoint = this.gameObject.transform.position;
        _startPoint.x += 8;
        _startPoint.y -= 8;

        _startPoint.x += dir.x * 16;
        _startPoint.y += dir.y * 16;

        // Only colliders on mask within 400 units stop the ray; with no hit, no segments are
        // created and _numTiles stays 0.
        RaycastHit2D hit = Physics2D.Raycast(_startPoint, dir, 400, mask);

        if (hit.collider != null)
        {
            // Partial tiles round up: a hit at distance 40 gives 3 segments.
            _numTiles = Mathf.CeilToInt(hit.distance / 16.0f);

            for (int j = 1; j <= _numTiles; j++)
            {
                GameObject laser = Instantiate(LaserPF);
                Vector3 p = this.transform.position;

                //Detection point
                p.x += dir.x * j * 16;
                // p is the grid position of segment j. It goes to setDetectionPoint before the
                // branches below shift it.
                p.y += dir.y * j * 16;

                Vector3 s = laser.transform.localScale;
                Vector3 e = laser.transform.eulerAngles;

                laser.GetComponent<LaserEmitterLaser>().setDetectionPoint(p);

                // Edge segments are flipped or rotated by 90 degrees according to direction, and p
                // is shifted by 16 along the affected axes.
                if (_type == emitterType.leftEdge)
                {

                    if (dir.x > 0)
                    {
                        s.y = -1;
                        laser.transform.localScale = s;
                        p.y -= 16;
                    }
                    else if (dir.x < 0)
                    {
                        s.x = -1;
                        laser.transform.localScale = s;
                        p.x += 16;
                    }
                    else if (dir.y < 0)
                    {
                        e.z += 90;
                        laser.transform.eulerAngles = e;
                        s.x = -1;
                        laser.transform.localScale = s;
                    }
                    else if (dir.y > 0)
                    {
                        e.z -= 90;
                        laser.transform.eulerAngles = e;
                        s.x = -1;
                        laser.transform.localScale = s;
                        p.x += 16;
                        p.y -= 16;
                    }

                    // The first segment gets start art, the last gets end art and the rest get
                    // middle art; with a single segment, start wins.
                    if (j == 1)
                    {
                        laser.GetComponent<LaserEmitterLaser>().setUp(LaserEmitterLaser.laserType.edgeStart, this);
                    }
                    else if (j == _numTiles)
                    {
                        laser.GetComponent<LaserEmitterLaser>().setUp(LaserEmitterLaser.laserType.edgeEnd, this);
                    }
                    else
                    {
                        laser.GetComponent<LaserEmitterLaser>().setUp(LaserEmitterLaser.laserType.edgeMid, this);
                    }
                }
                else if (_type == emitterType.mid)
                {

                    // A middle emitter uses the mid sprite set for every segment.
                    if (j == 1)
                    {
                        laser.GetComponent<LaserEmitterLaser>().setUp(LaserEmitterLaser.laserType.mid, this);
                    }
                    else if (j == _numTiles)
                    {
                        laser.GetComponent<LaserEmitterLaser>().setUp(LaserEmitterLaser.laserType.mid, this);
                    }
                    else
                    {
                        laser.GetComponent<LaserEmitterLaser>().setUp(LaserEmitterLaser.laserType.mid, this);
                    }

                }
                else
                {
                    if (dir.x < 0)
                    {
                        s.x = -1;
                        s.y = -1;
                        laser.transform.localScale = s;
                        p.x += 16;
                        p.y -= 16;
                    }
                    else if (dir.y < 0)
                    {
                        e.z -= 90;
                        laser.transform.eulerAngles = e;
                        s.x = -1;
                        s.y = -1;
                        p.x += 16;
                    }
                    else if (dir.y > 0)
                    {
                        e.z += 90;
                        laser.transform.eulerAngles = e;
                        p.y -= 16;
                    }

                    if (j == 1)
                    {
                        laser.GetComponent<LaserEmitterLaser>().setUp(LaserEmitterLaser.laserType.edgeStart, this);
                    }
                    else if (j == _numTiles)
                    {
                        laser.GetComponent<LaserEmitterLaser>().setUp(LaserEmitterLaser.laserType.edgeEnd, this);
                    }
                    else
                    {
                        laser.GetComponent<LaserEmitterLaser>().setUp(LaserEmitterLaser.laserType.edgeMid, this);
                    }
                }


                // Each segment gets its world position before being parented to the emitter, then
                // stays disabled until fireLaser.
                laser.transform.position = p;
                laser.transform.parent = this.transform;

                laser.GetComponent<LaserEmitterLaser>().deactivate();
                _laserTiles.Add(laser);
            }
        }
    }

    //Start firing laser
    private void fireLaser()
    {
        // Repeat calls during a shot return at once. Otherwise this plays the sound, resets the
        // timer to the full lifetime and activates every segment.
        if (isFiring) { return; }
        SoundManager.instance.playSoundInRange("laserwall", transform.position, 0.8f, false, 1f, true);

        isFiring = true;
        _laserTime = _laserLifeTime;

        for (int i = 0; i < _laserTiles.Count; i++)
        {
            GameObject laser = _laserTiles[i];
            laser.GetComponent<LaserEmitterLaser>().activate();
        }
    }

    private bool isOnScreen()
    {
        Vector3 pos = this.transform.position;

        Vector3 worldMin = cachedCamera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
        Vector3 worldMax = cachedCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));

        // Only the vertical axis is tested here, with a 512-unit margin beyond the view.
        if (pos.y + 512f < worldMin.y)
        {
            return false;
        }

        if (pos.y - 512f > worldMax.y)
        {
            return false;
        }

        return true;

    }
}
