/*
 * Drives a snake-like ghost fired by a HomingGhostCauldron. setup builds a chain of body-part
 * objects and a history of head poses. Then, on each fixed step in the norm state, the head flies
 * straight along its start direction for half a second and then steers toward the player, while
 * the body parts replay older entries of that history so they trail along the head's path.
 * Touching an object whose name contains "enemyblocker", or the player dying, swaps the body for
 * skeleton pieces; Update pops these one by one before asking the cauldron to remove the ghost.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HomingGhost : MonoBehaviour
{
    public enum HomingGhostState { norm, hit, waiting, none, }

    /// <summary>
    /// Seconds of straight flight along _startDir before homing begins; setup overwrites it with
    /// 0.5.
    /// </summary>
    private float _straightTime = 1.0f;
    /// <summary>
    /// Speed limits in units per fixed step. moveManager clamps the velocity magnitude into this
    /// range, so the ghost never drops below 0.9 while moving.
    /// </summary>
    private float minSpeed = 0.9f;
    private float maxSpeed = 1.0f;
    /// <summary>
    /// Velocity added per fixed step, along the unit direction toward the current target.
    /// </summary>
    private float accel = 0.050f;
    private float _friction = 0.99f;
    private float _detectionRadius = 8.0f;

    private HomingGhostCauldron _cauldron;
    /// <summary>
    /// Distance to the player at which a waiting ghost switches to norm.
    /// </summary>
    private float _activationRadius = 320.0f;
    private Vector3 _eu;
    private float _rot;
    private Vector2 _vels;
    private Vector3 _curPos;
    private float _maxLifetime = 25.0f;
    private Vector2 _startDir;

    public GameObject PopAnimPF;

    private float _lifeTime;

    private SpriteRenderer _sr;
    public Sprite[] normSprites;
    public Sprite[] hitSprites;
    public Sprite deadSprite;
    private bool dead;

    private int fps = 15;
    private int _spriteIndex;
    private float _fGap;
    private float _ft;

    /// <summary>
    /// History of recent head poses, with x and y position and the z rotation stored in the z slot.
    /// Its length stays fixed at body-part count times _bodyGapSize, so moveParts can index back
    /// into it.
    /// </summary>
    private List<Vector3> _posList = new List<Vector3>();

    public GameObject SpineTopPF;
    public GameObject SpinePF;
    public GameObject SpineBtmPF;
    public GameObject TailPF;
    public GameObject SkeletonHeadPF;
    public GameObject SkeletonBodyPF;
    public GameObject SkeletonTailPF;

    private List<GameObject> _skeletonParts = new List<GameObject>();
    private List<GameObject> _bodyParts = new List<GameObject>();
    private int numVertebrae = 3;
    /// <summary>
    /// Number of history samples between consecutive body parts, before moveParts shrinks the gap
    /// for the trailing parts.
    /// </summary>
    private int _bodyGapSize = 18;
    /// <summary>
    /// Frame countdown for the skeleton pop sequence: 15 frames before the first pop, then 2
    /// between pops.
    /// </summary>
    private int _counter = 15;
    private GameObject _spine;
    private GameObject _tail;
    /// <summary>
    /// True from sequenceDeath until the last skeleton piece is popped; it blocks movement in
    /// FixedUpdate and any second entry into sequenceDeath.
    /// </summary>
    private bool _dying;


    private HomingGhostState _state;
    private NewEnemyBase neb;
    private Rigidbody2D rb;



    void Start()
    {
        neb = GetComponent<NewEnemyBase>();
        rb = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Must run before the first norm FixedUpdate, because it creates the body parts and fills the
    /// pose history that moveParts reads. The chain is a spine top, numVert spine pieces, a spine
    /// bottom and a tail, so numVert 1 gives 4 parts and 72 history entries, and numVert 7 gives 10
    /// parts and 180 entries.
    /// </summary>
    public void setup(HomingGhostCauldron cauldron, Vector2 dir, int numVert)
    {
        numVertebrae = numVert;
        _cauldron = cauldron;
        _startDir = dir;
        _vels = Vector2.zero;
        _straightTime = 0.5f;

        _curPos = transform.position;

        // Atan2 measures from the +x axis; subtracting 90 turns the object so its local up axis
        // points along dir. For example, dir (1,0) gives z = -90.
        float rot = degrees(dir) - 90;

        _eu = transform.eulerAngles;
        _eu.z = rot;
        transform.eulerAngles = _eu;

        _fGap = 1.0f / fps;
        _ft = _fGap;
        _spriteIndex = 0;

        _dying = false;

        _sr = gameObject.GetComponent<SpriteRenderer>();
        _sr.sprite = normSprites[_spriteIndex];
        _state = HomingGhostState.norm;

        _sr.enabled = true;

        GameObject bodyPart1 = Instantiate(SpineTopPF);
        _bodyParts.Add(bodyPart1);

        for (int i = 0; i < numVertebrae; i++)
        {
            GameObject bodyPart = Instantiate(SpinePF);
            _bodyParts.Add(bodyPart);
        }

        GameObject bodyPart11 = Instantiate(SpineBtmPF);
        _bodyParts.Add(bodyPart11);

        GameObject bodyPart2 = Instantiate(TailPF);
        _bodyParts.Add(bodyPart2);


        _lifeTime = _maxLifetime;

        _posList.Clear();
        // Every history slot starts at the spawn pose, so all body parts begin stacked on the head
        // and spread out as real positions are pushed in.
        Vector3 startPosition = new Vector3(transform.position.x,
            transform.position.y, transform.eulerAngles.z);

        int totalCount = _bodyParts.Count * _bodyGapSize;
        for (int i = 0; i < totalCount; i++)
        {
            _posList.Add(startPosition);
        }
    }



    void OnEnable()
    {
    }

    void FixedUpdate()
    {

        if (Player.instance == null)
        {
            return;
        }

        // Player death triggers the skeleton sequence once; the _dying check keeps later steps
        // from building a second skeleton.
        if (Player.instance.dying && !_dying)
        {
            sequenceDeath();
            return;
        }

        // A waiting ghost stays still until the player comes within _activationRadius; setup
        // itself leaves the state at norm.
        if (_state == HomingGhostState.waiting)
        {
            float dist = Vector3.Distance(transform.position, Player.instance.transform.position);
            if (dist <= _activationRadius)
            {
                _state = HomingGhostState.norm;
            }
        }

        if (_state == HomingGhostState.norm && !_dying)
        {
            moveManager();

            // Dropping the oldest entry and appending the newest keeps the history length
            // constant, so the indices in moveParts stay valid.
            _posList.RemoveAt(0);
            _posList.Add(new Vector3(transform.position.x, transform.position.y, transform.eulerAngles.z));
            moveParts();
        }
    }

    /// <summary>
    /// Runs the pop-out of the skeleton built by sequenceDeath, counted in rendered frames rather
    /// than seconds.
    /// </summary>
    void Update()
    {
        if (_dying)
        {
            _counter--;
            if (_counter <= 0)
            {
                _counter = 2;
                Vector3 pos = _skeletonParts[0].transform.position;
                GameObject go = Instantiate(PopAnimPF);
                go.transform.position = pos;
                // Pitch rises as pieces disappear: with 4 pieces, the first pop plays at 0.6 and
                // the last at 0.9.
                float pitch = 1.0f - _skeletonParts.Count * 0.1f;
                SoundManager.instance.playPitchedSoundInRange("fruit_collect", transform.position,
                    pitch, 0.8f, false, 1.0f, true);
                Destroy(_skeletonParts[0]);
                _skeletonParts.RemoveAt(0);
                if (_skeletonParts.Count <= 0)
                {
                    _dying = false;
                    // With no pieces left, the cauldron destroys this ghost and may fire again.
                    _cauldron.removeGhost();
                }
            }
        }
    }

    /// <summary>
    /// Adds accel toward a target direction, clamps the velocity length to the range minSpeed to
    /// maxSpeed, and moves the transform by it directly, so speed is in units per fixed step. For
    /// example, from rest one step adds 0.05 along the direction; that magnitude is below 0.9, so
    /// it is rescaled to 0.9.
    /// </summary>
    private void moveManager()
    {
        _curPos = transform.position;
        Vector2 acc;

        if (_straightTime > 0)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step length, so this counts
            // down in seconds of simulation.
            _straightTime -= Time.deltaTime;
            // The factor 64 is cancelled by the normalization below; only the direction of
            // _startDir matters.
            acc = new Vector2(_startDir.x * 64, _startDir.y * 64);
        }
        else
        {
            Vector3 p = Player.instance.gameObject.transform.position;
            acc = new Vector2(p.x - _curPos.x, p.y - _curPos.y);
        }
        acc = acc.normalized;


        acc *= accel;
        _vels.x += acc.x;
        _vels.y += acc.y;
        float v = _vels.magnitude;
        if (v > maxSpeed)
        {
            _vels = _vels.normalized;
            _vels *= maxSpeed;
        }
        else if (v < minSpeed)
        {
            _vels = _vels.normalized;
            _vels *= minSpeed;
        }
        _curPos.x += _vels.x;
        _curPos.y += _vels.y;

        transform.position = _curPos;

        float rot = degrees(new Vector2(_vels.x, _vels.y)) - 90;

        _eu = transform.eulerAngles;
        float p2 = _eu.z;
        // Turns only 10% of the way to the heading each step, with LerpAngle taking the short way
        // round across ±180.
        _eu.z = Mathf.LerpAngle(p2, rot, 0.1f);
        transform.eulerAngles = _eu;
    }

    /// <summary>
    /// Places each body part on a past head pose, walking back from near the newest entry by
    /// _bodyGapSize samples per part. Parts beyond index numVertebrae, which are the spine bottom
    /// and the tail, use gaps shrunk by 3 each. With numVertebrae 1 and 72 entries, the indices
    /// used are 51, 33, 18 and 6.
    /// </summary>
    private void moveParts()
    {
        int id = _posList.Count - 3;
        int _bodyGap = _bodyGapSize;

        for (int i = 0; i < _bodyParts.Count; i++)
        {
            if (i > numVertebrae)
            {
                _bodyGap -= 3;
            }
            id -= _bodyGap;
            // The clamp keeps the index in range if the gaps ever add up to more than the start
            // offset.
            if (id < 0)
            {
                id = 0;
            }
            Transform tr = _bodyParts[i].transform;
            Vector3 pos = tr.position;
            Vector3 ea = tr.eulerAngles;
            pos.x = _posList[id].x;
            pos.y = _posList[id].y;
            tr.position = pos;
            ea.z = _posList[id].z;
            tr.eulerAngles = ea;
        }
    }

    /// <summary>
    /// Switches the animation set and restarts it at frame 0; a repeated state is ignored, so the
    /// running animation is not restarted.
    /// </summary>
    private void updateState(HomingGhostState newState)
    {
        if (newState == _state)
        {
            return;
        }
        _state = newState;
        if (_state == HomingGhostState.hit)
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

    /// <summary>
    /// Final cleanup after a muscle-yolk kill: destroys the living body parts, then the cauldron
    /// destroys the ghost itself and re-arms. The hit sound is skipped while the player is dying.
    /// </summary>
    private void removeMe()
    {
        if (Player.instance != null && !Player.instance.dying)
        {
            SoundManager.instance.playDelayedSound("enemy_hit3", 0.1f, 0.8f, false, 1.0f);
        }
        for (int i = _bodyParts.Count - 1; i >= 0; i--)
        {
            Destroy(_bodyParts[i]);
        }
        _bodyParts.Clear();
        _cauldron.removeGhost();
    }


    void OnTriggerEnter2D(Collider2D other)
    {
        // Only objects whose name contains "enemyblocker", in any letter case, end the ghost here.
        if (other.gameObject.name.ToLower().Contains("enemyblocker"))
        {
            if (_dying)
            {
                return;
            }
            sequenceDeath();
            SoundManager.instance.playSoundInRange("enemy_hit3", transform.position,
                0.8f, false, 1.0f, true);
        }
    }

    /// <summary>
    /// Replaces the live body with skeleton pieces at the same poses: a head at the ghost, a body
    /// piece on each part except the last two, and a tail at the last part, so there are as many
    /// pieces as body parts. The live parts are destroyed and every renderer on this object and its
    /// children is hidden. Update then pops the skeleton, starting from the head.
    /// </summary>
    private void sequenceDeath()
    {
        _dying = true;
        _counter = 15;

        gameObject.tag = "Default";

        GameObject part0 = Instantiate(SkeletonHeadPF);
        part0.transform.position = transform.position;
        part0.transform.eulerAngles = transform.eulerAngles;
        _skeletonParts.Add(part0);
        for (int i = 0; i < _bodyParts.Count - 2; i++)
        {
            GameObject part = Instantiate(SkeletonBodyPF);
            part.transform.position = _bodyParts[i].transform.position;
            part.transform.eulerAngles = _bodyParts[i].transform.eulerAngles;
            _skeletonParts.Add(part);
        }
        GameObject part2 = Instantiate(SkeletonTailPF);
        part2.transform.position = _bodyParts[_bodyParts.Count - 1].transform.position;
        part2.transform.eulerAngles = _bodyParts[_bodyParts.Count - 1].transform.eulerAngles;
        _skeletonParts.Add(part2);

        _sr.enabled = false;

        SpriteRenderer[] spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer childRenderer in spriteRenderers)
        {
            childRenderer.enabled = false;
        }

        for (int i = _bodyParts.Count - 1; i >= 0; i--)
        {
            Destroy(_bodyParts[i]);
        }
        _bodyParts.Clear();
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
    /// Hit sound, camera shake and screen flash for a kill, plus a switch to the passableEnemy
    /// layer.
    /// </summary>
    private void DeathEffects()
    {
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1.0f);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
        ScreenFlash.instance.flashScreen();
    }

    /// <summary>
    /// Turns the ghost into a falling corpse. State none stops FixedUpdate from steering it, and
    /// the body parts are parented so they ride along. The rigidbody becomes non-kinematic with
    /// gravity scale 100 and an upward velocity of 200 before it drops, and every collider on this
    /// object and its children is disabled so it no longer collides.
    /// </summary>
    private void Die()
    {
        GroupParts();
        _state = HomingGhostState.none;

        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        neb.dead = true;
        rb.gravityScale = 100;
        rb.isKinematic = false;
        rb.velocity = new Vector3(0, 200, 0);
        _sr.sprite = deadSprite;
        Collider2D[] boxColliders = GetComponentsInChildren<Collider2D>();

        foreach (Collider2D col in boxColliders)
        {
            col.enabled = false;
        }

    }

    /// <summary>
    /// Kill path for robot fruit contact; it does not set the flag that IsDead returns.
    /// </summary>
    public void RobotFruitContact()
    {
        DeathEffects();
        Die();
    }

    /// <summary>
    /// Freezes the ghost in place: the rigidbody is fully locked, the parts are parented to the
    /// head, and state none ends movement and body-part tracking in FixedUpdate.
    /// </summary>
    public void MuscleYolkStop()
    {
        StopMovementCompletely();
        GroupParts();
        _state = HomingGhostState.none;
    }

    private void StopMovementCompletely()
    {
        // Adds a Rigidbody2D if Start found none, so the freeze always has a body to lock.
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody2D>();
        }

        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        rb.mass = 1;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
    }

    private void GroupParts()
    {
        // set the parent of the parts so they will follow the homing missile
        for (int i = 0; i < _bodyParts.Count; i++)
        {
            _bodyParts[i].transform.SetParent(transform);
        }
    }

    /// <summary>
    /// Plays the same effects as DeathEffects, then knocks the ghost away along hitVector.
    /// </summary>
    public void MuscleYolkContact(Vector2 hitVector)
    {
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1.0f);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
        ScreenFlash.instance.flashScreen();

        DieByMuscleYolkAttack(hitVector);
    }

    /// <summary>
    /// Launches the corpse with a hitVector impulse on a dynamic body with no gravity, then calls
    /// removeMe after 3 seconds through a DOTween delayed call. This is the only path that sets the
    /// flag IsDead returns.
    /// </summary>
    private void DieByMuscleYolkAttack(Vector2 hitVector)
    {
        neb.dead = true;
        dead = true;
        Collider2D[] boxColliders = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D col in boxColliders)
        {
            col.enabled = false;
        }
        rb.Sleep();
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.mass = 1;
        rb.gravityScale = 0;
        // Clearing the velocity first means the knock-back comes from the impulse alone.
        rb.velocity = Vector3.zero;
        rb.AddForce(hitVector, ForceMode2D.Impulse);
        _sr.sprite = deadSprite;
        DOVirtual.DelayedCall(3, removeMe);
    }

    public bool IsDead()
    {
        return dead;
    }
}
