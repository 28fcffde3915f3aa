/*
 * Implements a block that wakes when the player is near, picks the axis toward them, slides until
 * a wall stops it, pauses, and repeats. A State machine dispatches per-frame work from Update and
 * FixedUpdate and runs entry actions through ChangeState. Timed transitions are scheduled with
 * DOVirtual.DelayedCall, and each callback first checks that the state is still the one that
 * scheduled it. DirectionData entries raycast against moveWallLayer to decide whether a direction
 * is free and where the block should stop. HomingBlockArrow shows the choice, the Animator and
 * SoundManager give feedback, and Player.onRespawnEvent returns the block to its start.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class HomingBlock : MonoBehaviour
{
    /// <summary>
    /// Static, so every block shares it. Start and ResetPosition both enter this state.
    /// </summary>
    private static State initialState = State.SLEEP;

    public Transform parentTransform;
    public HomingBlockArrow arrow;
    public int sizeNumberTiles;
    /// <summary>
    /// Half the block's width in world units, with 8 units per half tile. For example, 2 tiles give
    /// 16.
    /// </summary>
    private float GetBlockHalfSize() {
        return sizeNumberTiles * TILE_HALF_SIZE;
    }

    [Header("Sleep State")]
    public float detectPlayerArea;

    [Header("Detect State")]
    public float minDetectTime;
    public LayerMask moveWallLayer;
    public Transform debugTarget;

    [Header("Chosen State")]
    public float chosenTime;

    [Header("Move State")]
    public float initialSpeed;
    public float maxSpeed;
    public float totalAccTime;
    public AnimationCurve moveCurve;

    [Header("Collide State")]
    public float collideTime;
    public GameObject puffObject;

    [Header("Dizzy State")]
    public float dizzyTime;

    /// <summary>
    /// This starts at the enum default NONE, so the first ChangeState(SLEEP) in Start is not
    /// skipped as a repeat, and NONE has no exit action.
    /// </summary>
    State currentState;
    DirectionData targetDirection;
    float currentAccTimer;
    Vector3 originPosition;

    /// <summary>
    /// The NONE entry must stay at index 0, because DetectStateEnter takes directions[0] as the "no
    /// target" value.
    /// </summary>
    DirectionData[] directions = {
        new DirectionData(Directions.Direction.NONE, Vector2.zero),
        new DirectionData(Directions.Direction.UP, Vector2.up),
        new DirectionData(Directions.Direction.RIGHT, Vector2.right),
        new DirectionData(Directions.Direction.DOWN, Vector2.down),
        new DirectionData(Directions.Direction.LEFT, Vector2.left),
    };

    private static float TILE_HALF_SIZE = 8;
    /// <summary>
    /// DirectionData is a struct, so this returns a copy. Later RefreshAvailability or
    /// ResetAvailability calls on targetDirection do not touch the array entry.
    /// </summary>
    DirectionData GetDataFromDirection(Directions.Direction targetDirection) {
        return Array.Find<DirectionData>(directions, d => d.direction.Equals(targetDirection)); 
    }

    Rigidbody2D rb2d;
    Animator anim;

    /// <summary>
    /// Pairing the subscription with OnDisable keeps ResetPosition from being called through the
    /// static event while this block is disabled.
    /// </summary>
    void OnEnable() {
        Player.onRespawnEvent += ResetPosition;
    }

    void OnDisable() {
        Player.onRespawnEvent -= ResetPosition;
    }

    void Awake() {
        rb2d = GetComponentInChildren<Rigidbody2D>();
        anim = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// The start position is read from parentTransform, the same transform that movement and
    /// ResetPosition use.
    /// </summary>
    void Start() {
        originPosition = GetBlockPos();
        ChangeState(initialState);
    }

    void Update() {
        UpdateState();
    }

    void FixedUpdate() {
        FixedUpdateState();
    }

    void UpdateState() {
        switch (currentState) {
            case State.SLEEP: SleepStateUpdate(); break;
            case State.DETECT: DetectStateUpdate(); break;
            case State.MOVE: MoveStateUpdate(); break;
        }
    }

    void FixedUpdateState() {
        switch (currentState) {
            case State.DETECT: DetectStateFixedUpdate(); break;
            case State.DIZZY: DizzyStateFixedUpdate(); break;
        }
    }

    void SleepStateUpdate() {
        if (IsPlayerCloseEnough()) {
            ChangeState(State.DETECT);
        }
    }

    /// <summary>
    /// There is no return after dropping to SLEEP, so CheckNextMove still runs once in the same
    /// frame.
    /// </summary>
    void DetectStateUpdate() {
        if (!IsPlayerCloseEnough()) {
            ChangeState(State.SLEEP);
        }
        CheckNextMove();
    }

    void MoveStateUpdate() {
        ExecuteMove();
    }

    void DetectStateFixedUpdate() {
        WheelSpin();
    }

    void DizzyStateFixedUpdate() {
        WheelSpin();
    }

    /// <summary>
    /// Same-state requests are ignored, so entry actions and delayed calls are not scheduled twice.
    /// SLEEP is the only state with an exit action.
    /// </summary>
    void ChangeState(State newState) {
        if (currentState.Equals(newState)) {
            return;
        }

        ExitState(currentState);
        currentState = newState;
        EnterState(currentState);
    }

    void EnterState(State state) {
        switch (state) {
            case State.SLEEP: SleepStateEnter(); break;
            case State.DETECT: DetectStateEnter(); break;
            case State.CHOSEN: ChosenStateEnter(); break;
            case State.MOVE: MoveStateEnter(); break;
            case State.COLLIDE: CollideStateEnter(); break;
            case State.DIZZY: DizzyStateEnter(); break;
        }
    }

    void SleepStateEnter() {
        anim.SetBool("Flick", false);
        anim.SetBool("Spin", false);

        arrow.ToggleActive(false);
    }

    /// <summary>
    /// The NONE entry is never free, so ShouldCheckNextMove becomes true and CheckNextMove starts
    /// searching on the next DETECT update.
    /// </summary>
    void DetectStateEnter() {
        targetDirection = directions[0];
        arrow.Choosing();
    }

    void ChosenStateEnter() {
        arrow.Chosen(targetDirection.direction);

        // The callback switches only if the state is still CHOSEN, so a respawn reset during the
        // delay is not overridden.
        DOVirtual.DelayedCall(chosenTime, delegate {
            if (currentState.Equals(State.CHOSEN)) {
                ChangeState(State.MOVE);
            }
        });
    }

    void MoveStateEnter() {
        anim.SetBool("Spin", false);
        anim.SetBool("Flick", true);

        SoundManager.instance.playSound("casino_block_slide", 1.0f, false);
    }

    /// <summary>
    /// The acceleration timer restarts for the next slide. Clearing availability leaves
    /// targetDirection not free, which makes the next DETECT search again.
    /// </summary>
    void CollideStateEnter() {
        currentAccTimer = 0;

        ResetDirectionsAvailability();

        SoundManager.instance.playSound("impact_small", 0.8f, false);     

        DOVirtual.DelayedCall(collideTime, delegate {
            if (currentState.Equals(State.COLLIDE)) {
                ChangeState(State.DIZZY);
            }
        });
    }

    void DizzyStateEnter() {
        anim.SetBool("Flick", false);
        anim.SetBool("Spin", false);

        // After dizzyTime the block returns to DETECT if the player is still in range, and to
        // SLEEP otherwise.
        DOVirtual.DelayedCall(dizzyTime, delegate {
            if (currentState.Equals(State.DIZZY)) {
                ChangeState(IsPlayerCloseEnough() ? State.DETECT : State.SLEEP);
            }
        });
    }

    void ExitState(State state) {
        switch (state) {
            case State.SLEEP: SleepStateExit(); break;
        }
    }

    void SleepStateExit() {
        arrow.ToggleActive(true);
    }

    void RefreshDirectionsAvailability() {
        for (int i = 0; i < directions.Length; i++) {
            directions[i].RefreshAvailability(GetBlockPos(), moveWallLayer, GetBlockHalfSize());
        }
    }

    /// <summary>
    /// Runs every DETECT frame until a free direction is found. From then on ShouldCheckNextMove is
    /// false, so only one delayed CHOSEN transition is scheduled per detection.
    /// </summary>
    void CheckNextMove() {
        if (!ShouldCheckNextMove()) {
            return;
        }

        RefreshDirectionsAvailability();
        targetDirection = GetPlayerClosestDirection();

        if (targetDirection.IsFree()) {
            anim.SetBool("Spin", true);
            // The Animator receives the unit vector of the choice, for example (1, 0) for RIGHT.
            anim.SetFloat("xPos", targetDirection.dirVector.x);
            anim.SetFloat("yPos", targetDirection.dirVector.y);

            DOVirtual.DelayedCall(minDetectTime, delegate {
                if (currentState.Equals(State.DETECT)) {
                    ChangeState(State.CHOSEN);
                }
            });
        }
    }

    bool ShouldCheckNextMove() {
        return !targetDirection.IsFree();
    }

    /// <summary>
    /// The block moves first, then snaps exactly onto the stop point once it is within the
    /// threshold, so small overshoots are corrected before COLLIDE.
    /// </summary>
    void ExecuteMove() {
        rb2d.MovePosition(GetMovementPosition());

        if (HaveReachMovementTarget()) {
            rb2d.MovePosition(targetDirection.GetTargetPos());
            ChangeState(State.COLLIDE);
        }
    }

    /// <summary>
    /// Each call adds deltaTime to the timer until it is clamped at totalAccTime; the curve value
    /// at timer/totalAccTime then blends initialSpeed toward maxSpeed. ExecuteMove reaches this
    /// twice per frame, through GetMovementPosition and GetMinimumDistanceToTarget. Example: speeds
    /// 50 and 150 with a linear curve at half time give 100.
    /// </summary>
    float GetMovementSpeed() {
        currentAccTimer = currentAccTimer < totalAccTime ? currentAccTimer + Time.deltaTime : totalAccTime;
        float movementSpeed = Mathf.Lerp(initialSpeed, maxSpeed, moveCurve.Evaluate(currentAccTimer / totalAccTime));
        return movementSpeed;
    }

    Vector2 GetMovementPosition() {
        return GetBlockPos() + targetDirection.dirVector * (GetMovementSpeed() * Time.deltaTime);
    }

    bool HaveReachMovementTarget() {
        float distanceToTarget = Vector2.Distance(GetBlockPos(), targetDirection.GetTargetPos());
        return distanceToTarget < GetMinimumDistanceToTarget();
    }

    /// <summary>
    /// The snap threshold scales with speed. For example, 100 units/s gives 2 units.
    /// </summary>
    float GetMinimumDistanceToTarget() {
        return GetMovementSpeed() / 50;
    }

    /// <summary>
    /// Only vertical distance is compared with detectPlayerArea, and a dying player always counts
    /// as out of range.
    /// </summary>
    bool IsPlayerCloseEnough() {
        if (Player.instance != null && Player.instance.dying) {
            return false;
        }
        return GetPlayerVerticalDistance() < detectPlayerArea;
    }

    float GetTargetDistance() {
        return Vector2.Distance(GetBlockPos(), targetDirection.GetTargetPos());
    }

    float GetTimeToTarget() {
        return GetTargetDistance() / initialSpeed;
    }

    /// <summary>
    /// targetDirection is a separate copy, so it has to be reset on its own in addition to the
    /// array.
    /// </summary>
    void ResetDirectionsAvailability() {
        for (int i = 0; i < directions.Length; i++) {
            directions[i].ResetAvailability();
        }
        
        targetDirection.ResetAvailability();
    }

    /// <summary>
    /// The axis with the larger distance wins, and ties go to vertical. If that side is blocked,
    /// NONE is returned instead of trying the other axis. Example: dx=30 and dy=10 pick LEFT or
    /// RIGHT.
    /// </summary>
    DirectionData GetPlayerClosestDirection() {
        DirectionData playerHorizontalDir = GetPlayerHorizontalDirection();
        DirectionData playerVerticalDir = GetPlayerVerticalDirection();

        float playerHorizontalDistance = GetPlayerHorizontalDistance();
        float playerVerticalDistance = GetPlayerVerticalDistance();
        
        DirectionData closestDirection = playerHorizontalDistance > playerVerticalDistance ? playerHorizontalDir : playerVerticalDir;
        if (closestDirection.IsFree()) {
            return closestDirection;
        }
        return GetDataFromDirection(Directions.Direction.NONE);
    }

    DirectionData GetPlayerVerticalDirection() {
        return GetPlayerPos().y > GetBlockPos().y ? GetDataFromDirection(Directions.Direction.UP) : GetDataFromDirection(Directions.Direction.DOWN);
    }

    DirectionData GetPlayerHorizontalDirection() {
        return GetPlayerPos().x > GetBlockPos().x ? GetDataFromDirection(Directions.Direction.RIGHT) : GetDataFromDirection(Directions.Direction.LEFT);
    }

    float GetPlayerHorizontalDistance() {
        return Mathf.Abs(GetPlayerPos().x - GetBlockPos().x);
    }

    float GetPlayerVerticalDistance() {
        return Mathf.Abs(GetPlayerPos().y - GetBlockPos().y);
    }

    /// <summary>
    /// Falls back to debugTarget. With neither set, it returns infinite coordinates, so the
    /// distance comparison against detectPlayerArea fails.
    /// </summary>
    Vector2 GetPlayerPos() {
        if (Player.instance == null) {
            if (debugTarget == null) {
                Debug.Log("ERROR! Missing Player instance & fallback debugTarget!");
                return (new Vector2(Mathf.Infinity, Mathf.Infinity));
            }
            return debugTarget.transform.position;
        }

        return Player.instance.transform.position;
    }

    Vector2 GetBlockPos() {
        return parentTransform.position;
    }
    
    /// <summary>
    /// Moves the parent back to the Start position and re-enters initialState. If the block is
    /// already in that state, ChangeState does nothing.
    /// </summary>
    void ResetPosition()
    {
        parentTransform.position = originPosition;
        ChangeState(initialState);
    }

    /// <summary>
    /// A new spin sound starts only when none is playing, so calling this every FixedUpdate does
    /// not stack sounds.
    /// </summary>
    void WheelSpin() {
        if (!SoundManager.instance.isSFXPlaying("casino_block_spin")) {
            SoundManager.instance.playSound("casino_block_spin", 0.2f, false);
        }
    }

    /// <summary>
    /// Per-direction data: a unit vector, whether a move that way is possible, and the position
    /// where the block would stop.
    /// </summary>
    [Serializable]
    public struct DirectionData
    {
        private static float RAYCAST_OFFSET = 0.25f;
        private static float MINIMUM_MOVEMENT_DISTANCE = 2f;
        
        public Directions.Direction direction;
        public Vector2 dirVector;

        bool isFree;
        Vector2 nextPos;

        public DirectionData (Directions.Direction _direction, Vector2 _vector)
        {
            this.direction = _direction;
            this.dirVector = _vector;
            isFree = false;
            nextPos = Vector2.zero;
        }

        /// <summary>
        /// Casts three rays from just past the leading face (halfSize + 0.25): one from the middle
        /// and two from the corners pulled in by 1 unit. The nearest hit decides. Example: block at
        /// (0,0), halfSize 8, RIGHT, wall hit at x=40 gives nextPos (32,0).
        /// </summary>
        public void RefreshAvailability (Vector2 blockPos, LayerMask layerMask, float halfSize) {
            // NONE is never refreshed, so it stays not free and can serve as the "no move" value.
            if (direction.Equals(Directions.Direction.NONE)) {
                return;
            }

            Vector2 forwardLeftCorner = blockPos + Vector2.Perpendicular(dirVector) * (halfSize - 1f) + dirVector * (halfSize + RAYCAST_OFFSET);
            Vector2 forwardMiddlePoint = blockPos + dirVector * (halfSize + RAYCAST_OFFSET);
            Vector2 forwardRightCorner = blockPos + (-Vector2.Perpendicular(dirVector)) * (halfSize - 1f) + dirVector * (halfSize + RAYCAST_OFFSET);

            RaycastHit2D hitLeftCorner = Physics2D.Raycast(forwardLeftCorner, dirVector, Mathf.Infinity, layerMask);
            RaycastHit2D hitMiddle = Physics2D.Raycast(forwardMiddlePoint, dirVector, Mathf.Infinity, layerMask);
            RaycastHit2D hitRightCorner = Physics2D.Raycast(forwardRightCorner, dirVector, Mathf.Infinity, layerMask);
            RaycastHit2D finalHit = GetClosestTargetHit(hitLeftCorner, hitMiddle, hitRightCorner);

            // A direction counts as free only if the nearest wall is more than 2 units ahead.
            // Otherwise nextPos keeps its previous value.
            isFree = finalHit.distance > MINIMUM_MOVEMENT_DISTANCE; 
            if (isFree) {
                nextPos = GetClosestPointOnCenter(blockPos, finalHit.point) - dirVector * halfSize;
            }
        }

        /// <summary>
        /// Keeps the hit's coordinate along the move axis and the block's coordinate on the other
        /// axis, so the block slides straight.
        /// </summary>
        Vector2 GetClosestPointOnCenter(Vector2 blockPos, Vector2 currentClosestPoint) {
            if (Directions.IsHorizontal(direction)) { 
                return new Vector2(currentClosestPoint.x, blockPos.y);
            }
            if (Directions.IsVertical(direction)) { 
                return new Vector2(blockPos.x, currentClosestPoint.y);
            }
            return currentClosestPoint;          
        }

        /// <summary>
        /// Keeps the first hit with the strictly smallest distance, so ties go to the earlier
        /// argument. With no hits, it returns a default RaycastHit2D.
        /// </summary>
        RaycastHit2D GetClosestTargetHit(params RaycastHit2D[] hits) {
            RaycastHit2D closestHit = new RaycastHit2D();
            float closestDistance = Mathf.Infinity;

            
            for (int i = 0; i < hits.Length; i++) {
                if (hits[i].distance < closestDistance) {
                    closestHit = hits[i];
                    closestDistance = hits[i].distance;
                }
            }

            return closestHit;
        }
        
        public void ResetAvailability () {
            isFree = false;
            nextPos = Vector2.zero;
        }

        public bool IsFree () {
            return isFree;
        }

        public Vector2 GetTargetPos () {
            return nextPos;
        }
    }

    public enum State 
    {
        NONE,
        SLEEP,
        DETECT,
        CHOSEN,
        MOVE,
        COLLIDE,
        DIZZY
    }
}
