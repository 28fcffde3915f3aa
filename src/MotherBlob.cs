/*
 * Drives a large blob enemy through BaseBlob's spawn, alive and dying states and its jump cycle,
 * and turns its death into child blobs and pooled blob balls. At Init it builds one hidden
 * SmallBlob per entry in smallBlobSpawnData and keeps them in childs. On reaching DEAD, a
 * coroutine releases them one by one, each with its matching data entry. Pooled balls are sprayed
 * on every landing, offset from a fixed point, and once while dying, scattered inside a circle.
 * The dying ball spray and the switch to DEAD are both timed by the shared enemyStatesTimer.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MotherBlob: BaseBlob
{
    #region Public Variables
    [Header("Mother Blob Timers")]
    public float startSpawningBallsTime;

    [Header("Spawn Small Blops")]
    public Transform smallBlobSpawnOrigin;
    public GameObject smallBlopPrefab;
    /// <summary>
    /// One entry per child. InitializeChildBlobSpawn builds one SmallBlob per entry, and
    /// SpawnWaitChildBlobs hands entry i to child i.
    /// </summary>
    public SmallBlob.Data[] smallBlobSpawnData;
    public float smallBlobWaitSpawn;

    [Header("Spawn Blob Balls")]
    public ObjectPool blobBallsPool;
    /// <summary>
    /// Radius of the circle around ballSpawnOriginOnDeath inside which each death ball is placed at
    /// random.
    /// </summary>
    public float blobBallCircleOrigin;

    [Header("Spawn Blob Balls - Death")]
    public BallParticle.Data[] blobBallDataOnDeath;
    public Transform ballSpawnOriginOnDeath;
    public float ballWaitOnDeath;

    [Header("Spawn Blob Balls - Jump")]
    public BallParticle.Data[] blobBallDataOnJump;
    public Transform ballSpawnOriginOnJump;
    public float ballWaitOnJump;

    [Header("Debug")]
    public bool isDebugActive;
    public KeyCode killKeyCode;
    #endregion Public Variables

    #region Private Variables
    private bool killKeyDown;
    /// <summary>
    /// Set as soon as the death ball coroutine starts. UpdateDyingState checks it every frame, so
    /// the coroutine is started only once.
    /// </summary>
    private bool deathSpawnBlobBalls;

    /// <summary>
    /// Children built hidden at Init and released on death. The index of each child matches its
    /// entry in smallBlobSpawnData.
    /// </summary>
    private List<SmallBlob> childs = new List<SmallBlob>();
    #endregion Private Variables

    /// <summary>
    /// Building the children here means they already exist, hidden and kinematic through PreSpawn,
    /// before the mother can die.
    /// </summary>
    protected override void Init()
    {
        ChangeEnemyState(EnemyState.SPAWN);
        InitializeChildBlobSpawn();
    }

    public override void reset()
    {
        base.reset();
        // Death hides appearSprite, so a reset turns it back on.
        appearSprite.enabled = true;
    }

    /// <summary>
    /// Overrides the base Update without calling it, so nothing in the base Update body runs for
    /// this blob.
    /// </summary>
    public override void Update()
    {

    }

    /// <summary>
    /// The mother has no timed spawn phase: it hides and moves to ALIVE at once.
    /// </summary>
    protected override void StartSpawnState()
    {
        TurnInvisible();
        ChangeEnemyState(EnemyState.ALIVE);
    }

    protected override void StartAliveState()
    {
    }

    /// <summary>
    /// A kinematic body with its colliders off stays where it is while the DOTween shake plays for
    /// dyingAnimationTime (strength 2, vibrato 50, randomness 90, fading out).
    /// </summary>
    protected override void StartDyingState()
    {
        rb.bodyType = RigidbodyType2D.Kinematic;
        DisableColliders();
        animBase.setStompAnimation();
        anim.SetBool("BlowUp", true);

        enemySprite.transform.DOShakePosition(dyingAnimationTime, 2, 50, 90, false, true);
    }

    protected override void StartDeadState()
    {
        Death();
    }

    protected override void UpdateSpawnState()
    {
    }

    protected override void UpdateAliveState()
    {
        UpdateJumpState();
        StopHorizontalDrag();
    }

    protected override void UpdateDyingState()
    {
        // The ball check comes before the DEAD check, so in a frame where the timer passes both
        // limits the balls still start first. Example: with startSpawningBallsTime 0.5 and
        // dyingAnimationTime 2, the balls start once the timer passes 0.5 s and DEAD follows once
        // it passes 2 s.
        enemyStatesTimer += Time.deltaTime;

        if (CanSpawnBalls() && enemyStatesTimer > startSpawningBallsTime)
        {
            BeginSpawningBalls();
        }

        if (enemyStatesTimer > dyingAnimationTime)
        {
            ChangeEnemyState(EnemyState.DEAD);
        }
    }

    protected override void UpdateDeadState()
    {
    }

    /// <summary>
    /// Jump cycle: this wind-up animation, then after startJumpAnimationTime the jump itself, then
    /// landing once grounded, then landJumpAnimationTime later a return to NONE.
    /// </summary>
    protected override void StartReadyJumpState()
    {
        anim.SetBool("JumpStart", true);
    }

    protected override void StartJumpingJumpState()
    {
        anim.SetBool("Jump", true);
        anim.SetBool("JumpStart", false);
        ExecuteJump();
    }

    protected override void StartLandJumpState()
    {
        anim.SetBool("Jump", false);
        anim.SetBool("JumpLand", true);
        // Every landing sprays one round of pooled balls.
        BlobBallsOnJump();
    }

    protected override void StartFinishJumpState()
    {
        anim.SetBool("JumpLand", false);
        ChangeJumpState(JumpState.NONE);
    }

    protected override void UpdateNoneJumpState()
    {
        CheckJump();
        CollisionCheckSide();
    }

    protected override void UpdateStartJumpState()
    {
        jumpStatesTimer += Time.deltaTime;

        if (jumpStatesTimer > startJumpAnimationTime)
        {
            ChangeJumpState(JumpState.JUMPING);
        }
    }

    protected override void UpdateJumpingJumpState()
    {
        // Mathf.Sign gives 1 while rising or at zero vertical speed and -1 while falling, and this
        // value goes to the animator.
        anim.SetFloat("JumpDirection", Mathf.Sign(rb.velocity.y));

        if (IsGrounded())
        {
            ChangeJumpState(JumpState.LAND);
        }
        else
        {
            JumpApexWait();
        }
    }

    protected override void UpdateLandJumpState()
    {
        jumpStatesTimer += Time.deltaTime;

        if (jumpStatesTimer > landJumpAnimationTime)
        {
            ChangeJumpState(JumpState.FINISH);
        }
    }

    protected override void Death()
    {
        appearSprite.enabled = false;
        // Children come out of childs over time. With three children and smallBlobWaitSpawn 0.5,
        // they appear at 0.5, 1.0 and 1.5 s.
        StartCoroutine( SpawnWaitChildBlobs());
    }

    /// <summary>
    /// Instantiates and launches a new SmallBlob for every data entry at once, parenting each under
    /// spawnedEnemies when that is set.
    /// </summary>
    private void SpawnChildBlobs()
    {
        for (int i = 0; i < smallBlobSpawnData.Length; i++)
        {
            GameObject smallBlobGO = Instantiate(smallBlopPrefab, smallBlobSpawnOrigin.position, Quaternion.identity) as GameObject;

            SmallBlob smallBlob = smallBlobGO.GetComponent<SmallBlob>();
            smallBlob.Spawn(smallBlobSpawnData[i]);

            if (spawnedEnemies)
            {
                smallBlobGO.transform.SetParent(spawnedEnemies.transform);
            }
        }
    }

    private IEnumerator SpawnWaitChildBlobs()
    {
        // The wait comes before each release, so even the first child appears only after
        // smallBlobWaitSpawn. Index i is valid in smallBlobSpawnData because childs was filled
        // with one child per entry.
        for (int i = 0; i < childs.Count; i++)
        {
            yield return new WaitForSeconds(smallBlobWaitSpawn);

            // Each child is moved to the spawn origin at release time, because the mother may have
            // moved since Init.
            childs[i].transform.position = smallBlobSpawnOrigin.position;
            childs[i].Spawn(smallBlobSpawnData[i]);
        }
    }

    private void InitializeChildBlobSpawn()
    {
        for (int i = 0; i < smallBlobSpawnData.Length; i++)
        {
            GameObject smallBlobGO = Instantiate(smallBlopPrefab, smallBlobSpawnOrigin.position, Quaternion.identity) as GameObject;
            SmallBlob smallBlob = smallBlobGO.GetComponent<SmallBlob>();
            // PreSpawn flags the child so that its own Init skips the SPAWN state. The child stays
            // hidden and kinematic until Spawn is called.
            smallBlob.PreSpawn();
            childs.Add(smallBlob);
            if (spawnedEnemies)
            {
                smallBlobGO.transform.SetParent(spawnedEnemies.transform);
            }
        }
    }

    private void BeginSpawningBalls()
    {
        deathSpawnBlobBalls = true;

        StartCoroutine(SpawnBlobBallsOnDeath());
    }

    private bool CanSpawnBalls()
    {
        return !deathSpawnBlobBalls;
    }

    private Vector3 GetRandomPositionForBlobBallOnDeath()
    {
        // The Vector2 cast drops z, so death balls sit at z 0. insideUnitCircle scaled by
        // blobBallCircleOrigin gives a point up to that radius from the origin.
        return (Vector2)ballSpawnOriginOnDeath.position + Random.insideUnitCircle * blobBallCircleOrigin;
    }

    private Vector3 GetPositionForBlobBallOnJump()
    {
        return (Vector2)ballSpawnOriginOnJump.position;
    }

    private void BlobBallsOnJump()
    {
        StartCoroutine(SpawnBlobBallsOnJump());
    }

    private IEnumerator SpawnBlobBallsOnJump()
    {
        for (int i = 0; i < blobBallDataOnJump.Length; i++)
        {
            yield return new WaitForSeconds(ballWaitOnJump);

            GameObject blobBallsGO = blobBallsPool.GetObject();
            // Position is the jump origin plus this entry's offset, so the landing balls form a
            // fixed pattern. One ball appears every ballWaitOnJump.
            blobBallsGO.transform.position = (Vector2)GetPositionForBlobBallOnJump() + blobBallDataOnJump[i].offset;
            blobBallsGO.transform.localRotation = Quaternion.identity;

            BlobBall blobBall = blobBallsGO.GetComponent<BlobBall>();
            // The ball is handed the pool it was taken from.
            blobBall.Spawn(blobBallDataOnJump[i], blobBallsPool);
        }
    }

    private IEnumerator SpawnBlobBallsOnDeath()
    {
        for (int i = 0; i < blobBallDataOnDeath.Length; i++)
        {
            yield return new WaitForSeconds(ballWaitOnDeath);

            GameObject blobBallsGO = blobBallsPool.GetObject();
            blobBallsGO.transform.position = GetRandomPositionForBlobBallOnDeath();
            blobBallsGO.transform.localRotation = Quaternion.identity;

            BlobBall blobBall = blobBallsGO.GetComponent<BlobBall>();
            blobBall.Spawn(blobBallDataOnDeath[i], blobBallsPool);
        }
    }

    private void DebugKill()
    {
        // Input.GetKeyDown is true only in the frame the key goes down, so one press triggers at
        // most once, and only for an ALIVE blob.
        killKeyDown = Input.GetKeyDown(killKeyCode);

        if (CanDebugKill())
        {
            ChangeEnemyState(EnemyState.DYING);
        }
    }

    private bool CanDebugKill()
    {
        return killKeyDown && enemyState.Equals(EnemyState.ALIVE);
    }
}
