/*
 * Base behaviour for a companion that trails the player and, when a nearby object passes a
 * subclass's checks, moves onto it and carries out an action. Each FixedUpdate runs Movement and
 * then CheckDead. Movement first checks whether the player has pulled too far ahead, then scans
 * for targets and acts on the first one in reach, then picks the state from whether any targets
 * remain, and then smooths the pet toward either that target or the player. Subclasses supply the
 * enter and exit hooks for both states, the target rules and the action itself. When the player is
 * dying, the pet spawns a death effect and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Pet : MonoBehaviour
{
    /// <summary>
    /// NONE is the default value of _state, so the first SetState call exits a state that matches
    /// no case and so runs no exit hook.
    /// </summary>
    public enum State
    {
        NONE,
        FOLLOW_PLAYER,
        EXECUTE_ACTION
    }

    [Header("Player")]

    public float followPlayerDelay = 0.3f;
    public Transform spriteTransform;

    public Vector2 followPlayerOffset;
    public float maxPlayerRadius;
    /// <summary>
    /// Measured on y only; with the default of 100, a pet at y 0 starts returning once the player
    /// rises above y 100.
    /// </summary>
    public float maxPlayerDistanceAhead = 100f;

    [Header("Bob Effect")]

    public bool enableBreathe = true;
    public Vector3 targetVectorBreathe;
    public Function functionBreathe;
    /// <summary>
    /// Breathing runs only while the pet's y is within this distance of the player's follow point
    /// on either side.
    /// </summary>
    public float yDeltaMax;

    [Header("Target")]

    public LayerMask targetDetectMask;
    public float targetDetectRadius;
    public float followTargetDelay = 0.3f;
    public Vector2 targetOffset;
    public float minDistanceToAction;
    public float actionAnimationTime;

    [Header("Death")]

    public GameObject deathEffect;
    public Vector2 deathEffectOffset;

    /// <summary>
    /// Queue of pending targets; index 0 is the one the pet moves to and acts on, in the order the
    /// overlap scan found them.
    /// </summary>
    protected List<GameObject> currentTargets = new List<GameObject>();
    /// <summary>
    /// SmoothDamp keeps its running velocity in these fields between frames; the player and the
    /// target each have their own field, so switching goal does not carry speed from one to the
    /// other.
    /// </summary>
    protected Vector2 _currentPlayerVelocity;
    protected Vector2 _currentTargetVelocity;

    protected Player _player;
    /// <summary>
    /// While set, the pet ignores targets and follows the player until it is above the player
    /// again.
    /// </summary>
    protected bool movementReturnToPlayer;

    private float actionTimer;
    private State _state;

    private Breathe breathe;
    protected Animator anim;

    abstract protected void StartStateFollowPlayer();
    abstract protected void StartStateExecuteAction();
    abstract protected void ExitStateFollowPlayer();
    abstract protected void ExitStateExecuteAction();

    abstract protected bool CanCheckForTargets();
    abstract protected bool IsValidTarget(GameObject possibleTarget);
    abstract protected void ActionTarget();

    private void Awake()
    {
        anim = GetComponent<Animator>();
        // Reads the Player singleton once, so a Player must already be assigned when this pet
        // wakes.
        _player = Player.instance;
    }

    private void Start()
    {
        Setup();
    }

    private void FixedUpdate()
    {
        Movement();
        CheckDead();
    }

    protected virtual void Setup()
    {
        // The Breathe helper is built here, after the state change, so nothing may call
        // BreatheMovement before Start has run.
        SetState(State.FOLLOW_PLAYER);
        breathe = new Breathe(spriteTransform);
    }

    /// <summary>
    /// Repeated requests for the current state are ignored, so the enter and exit hooks run only on
    /// real changes, with the old state's exit hook always running before the new state's enter
    /// hook.
    /// </summary>
    protected void SetState(State newState)
    {
        if (_state == newState)
            return;

        ExitState(_state);

        _state = newState;

        StartState(_state);
    }

    private void StartState(State startingState)
    {
        switch (startingState)
        {
            case State.FOLLOW_PLAYER:
                StartStateFollowPlayer();
                break;
            case State.EXECUTE_ACTION:
                StartStateExecuteAction();
                break;
        }
    }

    private void ExitState(State exitingState)
    {
        switch (exitingState)
        {
            case State.FOLLOW_PLAYER:
                ExitStateFollowPlayer();
                break;
            case State.EXECUTE_ACTION:
                ExitStateExecuteAction();
                break;
        }
    }

    /// <summary>
    /// The order matters: targets are cleared before scanning, ActionTarget may empty the queue
    /// before CheckState reads it, and the position is chosen only after the state is settled.
    /// </summary>
    protected virtual void Movement()
    {
        CheckPlayerPosition();

        CheckForPossibleTargets();
        CheckDistanceToTarget();

        CheckState();

        transform.position = PetPosition();

        CheckMovementDirection();
    }

    private void CheckPlayerPosition()
    {
        // Dropping every queued target here makes CanHaveTargetPosition false, so the pet heads
        // back to the player.
        if (IsPlayerTooFarAhead())
        {
            movementReturnToPlayer = true;
            currentTargets.Clear();
        }

        // The flag is cleared only once the pet has climbed above the player's y position.
        if (movementReturnToPlayer && HasPetReturntoPlayer())
            movementReturnToPlayer = false;
    }

    protected virtual bool IsPlayerTooFarAhead()
    {
        return _player.transform.position.y > transform.position.y + maxPlayerDistanceAhead;
    }

    protected virtual bool HasPetReturntoPlayer()
    {
        return transform.position.y > _player.transform.position.y;
    }

    private void CheckForPossibleTargets()
    {
        if (!CanCheckForTargets())
            return;

        // Every collider on the mask inside the radius is offered to IsValidTarget; avoiding
        // duplicates across frames is left to the subclass.
        Collider2D[] possibleTargets = Physics2D.OverlapCircleAll(transform.position, targetDetectRadius, targetDetectMask.value);

        if (possibleTargets != null && possibleTargets.Length > 0)
        {
            foreach (Collider2D possibleTargetCollider in possibleTargets)
            {
                GameObject possibleTarget = possibleTargetCollider.gameObject;

                if (IsValidTarget(possibleTarget))
                    AddNewTarget(possibleTarget);
            }
        }
    }

    private void AddNewTarget(GameObject newTarget)
    {
        currentTargets.Add(newTarget);
    }

    private void CheckDistanceToTarget()
    {
        if (!IsTargetAvailable())
            return;

        // The distance is measured to the target's position plus targetOffset, not to its pivot.
        // ActionTarget is called on every frame the pet is in range, so the subclass must take the
        // target out of the queue.
        float distanceToTarget = Vector2.Distance(transform.position, CurrentTargetPosition());

        if (distanceToTarget < minDistanceToAction)
            ActionTarget();
    }

    protected virtual bool IsTargetAvailable()
    {
        return currentTargets.Count > 0;
    }

    protected virtual GameObject CurrentTarget()
    {
        // Throws on an empty queue; callers check IsTargetAvailable first.
        return currentTargets[0];
    }

    protected virtual Vector2 CurrentTargetPosition()
    {
        return (Vector2)CurrentTarget().transform.position + targetOffset;
    }

    protected bool IntoAction()
    {
        return _state.Equals(State.EXECUTE_ACTION);
    }

    private void CheckState()
    {
        // The state follows the queue on every frame: EXECUTE_ACTION lasts exactly as long as any
        // target is queued.
        if (!IsTargetAvailable())
            SetState(State.FOLLOW_PLAYER);
        else
            SetState(State.EXECUTE_ACTION);
    }

    private void CheckActionTime()
    {
        if (!IntoAction())
            return;

        actionTimer += Time.deltaTime;

        if (actionTimer >= actionAnimationTime)
            EndAction();
    }

    private void EndAction()
    {
        actionTimer = 0f;
        SetState(State.FOLLOW_PLAYER);
    }

    private Vector3 PetPosition()
    {
        return CanHaveTargetPosition() ? PositionWithTarget() : PositionWithoutTarget();
    }

    protected virtual bool CanHaveTargetPosition()
    {
        // Return mode takes priority over any queued target.
        return IsTargetAvailable() && !movementReturnToPlayer;
    }

    protected virtual Vector3 PositionWithTarget()
    {
        return GotoTarget();
    }

    private Vector2 GotoTarget()
    {
        // Called from FixedUpdate, where Unity's Time.deltaTime gives the fixed step; the maximum
        // speed is unlimited, so followTargetDelay alone sets how quickly the pet arrives.
        return Vector2.SmoothDamp(transform.position, CurrentTargetPosition(), ref _currentTargetVelocity,
            followTargetDelay, Mathf.Infinity, Time.deltaTime);
    }

    protected virtual Vector3 PositionWithoutTarget()
    {
        // Breathing runs only along the follow path, before the new position is worked out, never
        // while chasing a target.
        BreatheMovement();

        return FollowPlayer();
    }

    protected virtual Vector2 FollowPlayer()
    {
        return Vector2.SmoothDamp(transform.position, PlayerPosition(), ref _currentPlayerVelocity,
            followPlayerDelay, Mathf.Infinity, Time.deltaTime);
    }

    protected virtual Vector2 PlayerPosition()
    {
        return (Vector2)_player.transform.position + followPlayerOffset;
    }

    private bool CanBreathe()
    {
        return enableBreathe && MatchPlayerY();
    }

    private void BreatheMovement()
    {
        if (!CanBreathe())
            return;

        breathe.Move(targetVectorBreathe, functionBreathe);
    }

    private bool MatchPlayerY()
    {
        // Example: follow point y 10, pet y 7, yDeltaMax 5 gives |3| < 5, so the pet breathes.
        float y = PlayerPosition().y - transform.position.y;
        return Mathf.Abs(y) < yDeltaMax;
    }

    /// <summary>
    /// Empty hook, called last in Movement after the position is written, so subclasses can read
    /// the position for this frame.
    /// </summary>
    protected virtual void CheckMovementDirection()
    {
    }

    protected virtual void CheckDead()
    {
        if (_player.dying)
            Death();
    }

    protected virtual void Death()
    {
        // The effect is spawned before Destroy. Destroy takes effect at the end of the frame, and
        // CheckDead keeps calling this on every step while the player is dying.
        GameObject effect = Instantiate(deathEffect, DeathEffectPosition(), Quaternion.identity);
        Destroy(gameObject);
    }

    protected virtual Vector2 DeathEffectPosition()
    {
        return (Vector2)gameObject.transform.position + deathEffectOffset;
    }
}
