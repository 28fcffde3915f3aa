/*
 * Runs a path-walking enemy that lurks under a patch of mud tiles and surfaces to chase a player.
 * It collects tiles with an overlap circle around itself, and each added tile searches around its
 * own position in turn, so the set spreads across neighbouring tiles. When a tile reports a
 * player, the path is aimed at the player's position and the monster emerges. Once surfaced it
 * follows the path and drops bubbles and mud balls, and reaching the path target sends it back
 * under. Everything ticks in FixedUpdate, where a timer also makes a random tile bubble.
 */
using System.Collections.Generic;
using UnityEngine;

public class MudMonsterOnPath : WalkerOnPath
{
    #region public variables
    [Header("Tiles")]
    public float checkTilesRadius = 6f;

    [Header("Mud Monster Params")]
    public SpriteRenderer enemySprite;
    public float emergeAnimationTime;
    public float unemergeAnimationTime;

    [Header("Bubble Particles")]
    public ObjectPool bubblesPool;
    public PlayerEffects.InstantiateMode bubbleInstantiateMode;
    public float bubbleSpawnRatio;
    public float bubbleSpawnDistance;
    public Transform bubbleOffsetPoint;
    public ParticleInstantiation bubbleInstantiation;

    [Header("Mud Ball Particles")]
    public ObjectPool mudBallPool;
    public BallParticle.Data mudBallDataOnRandom;
    public BallParticle.Data[] mudBallDataOnUnemerge;
    public ParticleInstantiation mudBallInstantiation;

    [Header("Path Params")]
    public MudMonster.StateData initialStateData;
    public MudMonster.StateData activeStateData;
    public LayerMask tilesLayer;

    [Header("Tiles Bubbles")]
    public float tileBubblesPlayTime;

    [Header("Debug")]
    public bool isDebugActive;
    public KeyCode debugKeyCode;
    public KeyCode reverseKeyCode;
    #endregion public variables

    #region private variables
    private List<MudMonsterTile> tiles = new List<MudMonsterTile>();

    /// <summary>
    /// Starts at NONE, the enum default, so the first ChangeState(INITIAL) from Init is not dropped
    /// as a repeat.
    /// </summary>
    private MudMonster.State mudMonsterState;
    /// <summary>
    /// Seconds spent in the current state. ChangeState zeroes it on every real change, and only
    /// EMERGE and UNEMERGE read it.
    /// </summary>
    private float animationTimer;

    private float bubbleSpawnTimer;
    private Vector2 lastBubbleSpawnPos;

    private float tileBubblesTimer;

    private bool debugKeyDown;
    private bool reverseKeyDown;

    private Animator anim;
    #endregion private variables

    #region main functions
    private void Init()
    {
        ChangeState(MudMonster.State.INITIAL);
        TurnInvisible();
    }

    private bool HaveTiles()
    {
        return (tiles.Count > 0);
    }

    /// <summary>
    /// Each added tile calls back into this method from its own position, so the search spreads
    /// across tiles lying within checkTilesRadius of one another until no new ones turn up.
    /// </summary>
    public void SearchForTiles(Vector2 pos)
    {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(pos, checkTilesRadius, tilesLayer);

        for (int i = 0; i < colliders.Length; i++)
        {
            TileValid(colliders[i]);
        }
    }

    private void TileValid(Collider2D coll)
    {
        if (!coll)
        {
            return;
        }

        MudMonsterTile mudMonsterTile = coll.GetComponent<MudMonsterTile>();

        // The Contains check ends the recursion, because a tile already in the list is neither
        // added nor initialised again. Colliders without a MudMonsterTile are ignored.
        if (!mudMonsterTile || tiles.Contains(mudMonsterTile))
        {
            return;
        }

        AddTile(mudMonsterTile);
    }

    private void AddTile(MudMonsterTile newTile)
    {
        // The tile is added before Init, so the search that runs inside its Init already treats it
        // as known.
        tiles.Add(newTile);
        newTile.Init(this);
    }

    /// <summary>
    /// Hides the sprite, clears each tile's link back to this monster and resets the path. The
    /// tiles list itself is kept.
    /// </summary>
    override public void reset()
    {
        base.reset();
        TurnInvisible();

        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].EndParenting();
        }

        onPath.path.Reset();
    }

    public override void Awake()
    {
        base.Awake();

        anim = GetComponent<Animator>(); 
    }

    override protected void Start()
    {
        base.Start();

        if(onPath)
        {
            // Reaching the path target ends a chase by sending the monster under. OnDestroy
            // removes this handler again.
            onPath.path.reachTargetEvent += ReachPathTarget;
            onPath.path.Reset();
        }

        Init();
    }

    /// <summary>
    /// Time.deltaTime inside FixedUpdate returns the fixed step, so every timer here advances per
    /// physics step. A dead monster skips everything, the tile search included.
    /// </summary>
    override protected void FixedUpdate()
    {
        if(dead)
        {
            return;
        }

        base.FixedUpdate();
        UpdateStates();
        CheckVisible();
        ManageTileBubbles();

        // Searches from the monster's own position on every step until at least one tile is found.
        if (!HaveTiles())
        {
            SearchForTiles(transform.position);
        }
    }

    private void OnDestroy()
    {
        if(onPath)
        {
            onPath.path.reachTargetEvent -= ReachPathTarget;
        }
    }

    #region states handlers
    /// <summary>
    /// A request for the current state returns early, so the timer is not reset and the start
    /// handler does not run again. NONE has no start handler.
    /// </summary>
    private void ChangeState(MudMonster.State newMudMonsterState)
    {
        if (mudMonsterState.Equals(newMudMonsterState))
        {
            return;
        }
        else
        {
            mudMonsterState = newMudMonsterState;
            animationTimer = 0;
        }

        switch (mudMonsterState)
        {
            case MudMonster.State.INITIAL:
                StartInitialState();
                break;
            case MudMonster.State.DOWN:
                StartDownState();
                break;
            case MudMonster.State.EMERGE:
                StartEmergeState();
                break;
            case MudMonster.State.ACTIVE:
                StartActiveState();
                break;
            case MudMonster.State.UNEMERGE:
                StartUnemergeState();
                break;
        }
    }

    private void StartInitialState()
    {
        // Both the path speed and the rotation speed come from activeStateData.
        ChangeStateSpeed(activeStateData);
        PathOrientation();
        newUpdateRotation();
    }

    private void StartDownState()
    {
        AnimBool("Active", false);
    }

    private void StartEmergeState()
    {
        AnimBool("Emerge", true);
    }

    private void StartActiveState()
    {
        AnimBool("Active", true);
        // The path is stopped on entering DOWN and on UNEMERGE, and resumes only after the emerge
        // animation time has passed.
        onPath.Resume();
    }

    private void StartUnemergeState()
    {
        SoundManager.instance.playSound("mud_monster", 0.8f);
        AnimBool("Emerge", false);

        // Stopping the path keeps the monster still while the unemerge animation plays.
        onPath.Stop();
    }

    private void UpdateStates()
    {
        switch (mudMonsterState)
        {
            case MudMonster.State.INITIAL:
                UpdateInitialState();
                break;
            case MudMonster.State.DOWN:
                UpdateDownState();
                break;
            case MudMonster.State.EMERGE:
                UpdateEmergeState();
                break;
            case MudMonster.State.ACTIVE:
                UpdateActiveState();
                break;
            case MudMonster.State.UNEMERGE:
                UpdateUnemergeState();
                break;
        }
    }

    private void UpdateInitialState()
    {
        // Runs on the first fixed step after Init. The monster drops to DOWN and its path stops,
        // so it waits until a tile reports a player.
        if(mudMonsterState.Equals(MudMonster.State.INITIAL))
        {
            ChangeState(MudMonster.State.DOWN);
            onPath.Stop();
        }
    }

    private void UpdateDownState()
    {

    }

    private void UpdateEmergeState()
    {
        // Example: with emergeAnimationTime 0.5 and a 0.02 s fixed step, ACTIVE begins on the step
        // where the timer first exceeds 0.5, after roughly 26 steps.
        animationTimer += Time.deltaTime;

        if (animationTimer > emergeAnimationTime)
        {
            ChangeState(MudMonster.State.ACTIVE);
        }
    }

    private void UpdateActiveState()
    {
        // Bubbles and mud balls spawn only while the monster is surfaced.
        CheckParticlesInstantiation();
    }

    private void UpdateUnemergeState()
    {
        animationTimer += Time.deltaTime;

        if (animationTimer > unemergeAnimationTime)
        {
            ChangeState(MudMonster.State.DOWN);
        }
    }

    private void ChangeStateSpeed(MudMonster.StateData stateData)
    {
        onPath.path.ChangeSpeed(stateData.moveSpeed);
        rotationSpeed = stateData.rotationSpeed;
    }

    #endregion states handlers

    #region chnage visibility
    private void CheckVisible()
    {
        // Visibility follows the appear effect's state. The sprite shows while appearing visible
        // or finished, and hides while disappearing or appearing not visible. Any other state
        // leaves the sprite as it is.
        if (animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.APPEARING_VISIBLE) || animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.FINISHED))
        {
            TurnVisible();
        }

        if(animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.DISAPPEATING_NOT_VISIBLE) || animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE))
        {
            TurnInvisible();
        }
    }

    private void TurnVisible()
    {
        enemySprite.enabled = true; 
    }

    private void TurnInvisible()
    {
        enemySprite.enabled = false; 
    }
    #endregion change visibility

    #region tile region
    /// <summary>
    /// Called by tiles. The path is re-aimed even when the state change is then ignored. From
    /// ACTIVE, this sends the monster back to EMERGE, which restarts the emerge timer and pauses
    /// particle spawning until ACTIVE returns.
    /// </summary>
    public void PlayerDetected(Vector2 playerPos)
    {
        if (!CanGoForPlayer())
        {
            return;
        }

        onPath.path.AimTo(playerPos);
        ChangeState(MudMonster.State.EMERGE);
    }

    private bool CanGoForPlayer()
    {
        // Only a sinking monster ignores the player. Every other state, DOWN included, lets a
        // report through.
        return !mudMonsterState.Equals(MudMonster.State.UNEMERGE);
    }
    #endregion tile region

    private void ReachPathTarget()
    {
        ChangeState(MudMonster.State.UNEMERGE);
    }

    #region particles instantiation
    private void CheckParticlesInstantiation()
    {
        if (CanInstantiateParticle(bubbleInstantiation))
        { 
            SpawnBubble();
        }

        if (CanInstantiateParticle(mudBallInstantiation))
        {
            SpawnMudBallOnRandom();
        }
    }

    /// <summary>
    /// TIME mode counts time, and DISTANCE or any unlisted mode measures the distance from lastPos.
    /// After a positive check, each spawn method calls Reset with the current position.
    /// </summary>
    private bool CanInstantiateParticle(ParticleInstantiation particle)
    {
        switch (particle.mode)
        {
            case PlayerEffects.InstantiateMode.TIME:
                return TimeBasedInstantiateMode(particle);
            case PlayerEffects.InstantiateMode.DISTANCE:
            default:
                return DistanceBasedInstantiateMode(particle);
        }
    }

    private bool TimeBasedInstantiateMode(ParticleInstantiation particle)
    {
        particle.timer += Time.deltaTime;
        return particle.timer > particle.spawnTime;
    }

    private bool DistanceBasedInstantiateMode(ParticleInstantiation particle)
    {
        // Example: with spawnDistance 1 and lastPos (0,0), a spawn happens once the monster is
        // more than 1 unit away from the origin.
        float traveledDistance = Vector2.Distance(particle.lastPos, transform.position);
        return traveledDistance > particle.spawnDistance;
    }

    private void SpawnBubble()
    {
        bubbleInstantiation.Reset(transform.position);

        GameObject bubbleGO = bubblesPool.GetObject();
        // Bubbles and mud balls both appear at bubbleOffsetPoint, taking its position and its
        // local rotation.
        bubbleGO.transform.position = bubbleOffsetPoint.position;
        bubbleGO.transform.localRotation = bubbleOffsetPoint.localRotation;

        BubblesMud bubble = bubbleGO.GetComponent<BubblesMud>();
        bubble.Load(bubblesPool, bubbleOffsetPoint);
    }

    private void SpawnMudBallOnRandom()
    {
        mudBallInstantiation.Reset(transform.position);

        GameObject mudBallGO = mudBallPool.GetObject();
        mudBallGO.transform.position = bubbleOffsetPoint.position;
        mudBallGO.transform.localRotation = bubbleOffsetPoint.localRotation;

        BallParticle mudBall = mudBallGO.GetComponent<BallParticle>();
        mudBall.Spawn(mudBallDataOnRandom, mudBallPool);
    }

    /// <summary>
    /// Spawns every entry at once, with no delay, all from the same point.
    /// </summary>
    private void SpawnMudBallOnUnemerge()
    {
        for (int i = 0; i < mudBallDataOnUnemerge.Length; i++)
        {
            GameObject mudBallGO = mudBallPool.GetObject();
            mudBallGO.transform.position = bubbleOffsetPoint.position;
            mudBallGO.transform.localRotation = bubbleOffsetPoint.localRotation;

            BallParticle mudBall = mudBallGO.GetComponent<BallParticle>();
            mudBall.Spawn(mudBallDataOnUnemerge[i], mudBallPool);
        }
    }
    #endregion particle instantiation

    #region tile bubbles
    private void ManageTileBubbles()
    {
        if (!CanPlayBubbles())
        {
            return;
        }

        tileBubblesTimer += Time.deltaTime;

        // Example: with tileBubblesPlayTime 2, a random tile bubbles once the timer passes 2 s.
        // The timer then drops to 0, discarding any overshoot.
        if (tileBubblesTimer > tileBubblesPlayTime)
        {
            tileBubblesTimer = 0f;
            GetRandomTileForBubble().PlayBubbleAnimation();
        }
    }

    private bool CanPlayBubbles()
    {
        return tiles.Count > 0;
    }

    private MudMonsterTile GetRandomTileForBubble()
    {
        // Random.Range with ints excludes the upper bound, giving 0 to Count - 1. CanPlayBubbles
        // ensures Count is above 0.
        int rnd = Random.Range(0, tiles.Count);
        return tiles[rnd];
    }
    #endregion tile bubbles

    #region anim functions
    private void AnimBool(string animString, bool animValue)
    {
        if (!CanAnimate())
        {
            return;
        }

        anim.SetBool(animString, animValue);
    }

    /// <summary>
    /// SetBool is skipped when Awake found no Animator or when the object is inactive.
    /// </summary>
    private bool CanAnimate()
    {
        if (!anim)
        {
            return false;
        }

        if (!gameObject.activeSelf)
        {
            return false;
        }

        return true;
    }
    #endregion anim functions
    #endregion main functions
}
