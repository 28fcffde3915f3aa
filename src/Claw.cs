/*
 * Runs a claw-machine sequence as a state machine stepped once per frame in Update. The claw
 * sweeps sideways until a click snaps it to the nearest half-ball-width slot. It then pauses and
 * moves down. A second click during the descent collects the balls in its column, so the next one
 * it touches is grabbed. Horizontal and vertical snaps share a damped oscillation that settles
 * once snapIndex reaches 5. The grabbed ball's Rigidbody2D is then driven up and across to
 * finalPosition with the claw copying its position, after which the main camera scrolls up. Layout
 * constants and the static balls list come from ClawSceneManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class Claw : MonoBehaviour
{
    /// <summary>
    /// Update advances most transitions; buttonClicked starts the sweep, starts the horizontal snap
    /// and arms the grab during the descent.
    /// </summary>
    public enum STATE
    {
        WAITING_FOR_TOUCH,
        MOVING_HORIZONTALY,
        MOVING_VERTICALY,
        PREPARE_SNAP,
        PAUSE_BEFORE_GO_DOWN,
        SNAP_VERTICALY,
        PAUSE_BEFORE_PULL_OUT,
        PULLING_UP,
        PULLING_HORIZONTALY,
        NEXT_SCREEN,
        FINAL
    };

    protected enum DIRECTION {
        LEFT,
        RIGHT,
        DOWN,
        UP,
        NONE
    };

    public Sprite[] clawSprites;

    /// <summary>
    /// Assigned only when a ball is grabbed; while it is null the pull states move the claw's own
    /// transform instead of a ball.
    /// </summary>
    protected Rigidbody2D rb;
    protected SpriteRenderer spriteRenderer;
    protected FrameAnimation clawClosingAnimation = new FrameAnimation();

    public STATE state;
    /// <summary>
    /// X of the slot the claw is heading for; slots are spaced half a ball width apart.
    /// </summary>
    protected float currentTargetX;
    protected float currentTargetY;
    /// <summary>
    /// Counts the sign changes of snapVelocity during a snap; reaching 5 ends the snap.
    /// </summary>
    public float snapIndex = 1.0f;
    public float maxSnaps = 3;
    public float snapLength = 10;
    public float snapVelocity = 2;

    /// <summary>
    /// When true, reaching currentTargetX starts the descent instead of stepping the target onward.
    /// </summary>
    protected bool goDown;
    /// <summary>
    /// Set by findClosestBall; from then on MOVING_VERTICALY checks sameColumnBalls each frame.
    /// </summary>
    protected bool grabNextBall;
    protected DIRECTION horizontalDir = DIRECTION.RIGHT;
    protected DIRECTION verticalDir = DIRECTION.DOWN;
    protected List<GameObject> sameColumnBalls = new List<GameObject>();
    /// <summary>
    /// Time.time when a pause state began; both pause states wait more than 1 second from it.
    /// </summary>
    protected float pauseStart;
    /// <summary>
    /// Gates the closing-claw animation in updateGraphics; set when the vertical snap settles.
    /// </summary>
    public bool closeClaw;
    public Transform finalPosition;

    public float leftmostX;
    public float rightmostX;

    public float snapInitialPositionX;
    public float snapProgress;

    public float pullUpX;

    private Camera cachedCamera;

    // Start is called before the first frame update
    void Start()
    {
        closeClaw = false;
        spriteRenderer = GetComponent<SpriteRenderer>();
        clawClosingAnimation.Init(clawSprites, 10, false);

        // With maxBallsInRow 5 and ballWidth 34.5, integer division gives 2, so leftmostX = -69
        // and rightmostX = 69, the x of the outer balls in the five-ball rows.
        leftmostX = -Mathf.Floor(ClawSceneManager.maxBallsInRow / 2) * ClawSceneManager.ballWidth + 0 * ClawSceneManager.ballWidth / 2; // SCENE MANAGER DEPENDENT
        rightmostX = -leftmostX;

        transform.position = new Vector3(0, 50, 0);
        // First target -69 + 17.25 = -51.75. Because the claw starts at x 0, moving right passes
        // this target at once. The target then ratchets forward by 17.25 each frame (-34.5,
        // -17.25, 0, 17.25) until it is ahead of the claw.
        currentTargetX = leftmostX + ClawSceneManager.ballWidth / 2;

        cachedCamera = Camera.main;

        
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Claw frames advance on the physics tick, and only after closeClaw is set.
        updateGraphics();

        
    }

    /// <summary>
    /// Distances in this method are per frame, with no Time.deltaTime scaling.
    /// </summary>
    void Update()
    {
        if (state == STATE.MOVING_HORIZONTALY)
        {
            if (horizontalDir == DIRECTION.RIGHT)
            {
                Vector3 pos = transform.position;
                pos.x += 2;
                if (pos.x >= currentTargetX)
                {
                    // On reaching the target the claw either starts down or picks the next slot.
                    if (goDown)
                    {
                        state = STATE.MOVING_VERTICALY;
                        verticalDir = DIRECTION.DOWN;
                    }
                    else
                    {
                        // At the right edge the direction flips and the target becomes 69 - 17.25
                        // = 51.75; otherwise it steps 17.25 further right.
                        if (pos.x >= rightmostX)
                        {
                            horizontalDir = DIRECTION.LEFT;
                            currentTargetX = rightmostX - ClawSceneManager.ballWidth / 2;
                        }
                        else
                        {
                            currentTargetX += ClawSceneManager.ballWidth / 2;
                        }
                    }
                }
                transform.position = pos;
            }
            else if (horizontalDir == DIRECTION.LEFT)
            {
                Vector3 pos = transform.position;
                pos.x -= 2;

                if (pos.x <= currentTargetX)
                {
                    if (goDown)
                    {
                        state = STATE.MOVING_VERTICALY;
                        verticalDir = DIRECTION.DOWN;
                    }
                    else
                    {
                        if (pos.x <= leftmostX)
                        {
                            horizontalDir = DIRECTION.RIGHT;
                            currentTargetX = leftmostX + ClawSceneManager.ballWidth / 2;
                        }
                        else
                        {
                            currentTargetX -= ClawSceneManager.ballWidth / 2;
                        }
                    }
                }
                transform.position = pos;
            }
        }
        else if (state == STATE.MOVING_VERTICALY)
        {
            Vector3 pos = transform.position;
            // The claw moves 1 unit per frame vertically, so the 3-unit window below is reached
            // for any listed ball at the same x. The first match in list order wins.
            if (grabNextBall)
            {
                for (int i = 0; i < sameColumnBalls.Count; i++)
                {
                    float dist = Vector3.Distance(transform.position, sameColumnBalls[i].transform.position);
                    if (dist < 3)
                    {
                        rb = sameColumnBalls[i].GetComponent<Rigidbody2D>();
                        currentTargetY = sameColumnBalls[i].transform.position.y;
                        state = STATE.SNAP_VERTICALY;

                        if (verticalDir == DIRECTION.DOWN)
                        {
                            // The starting velocity keeps the current vertical direction, so the
                            // snap overshoots the ball and oscillates back. snapIndex resets so
                            // the speed cap starts at 2.
                            snapVelocity = -2;
                        }
                        else
                        {
                            snapVelocity = 2;
                        }

                        snapIndex = 1;
                        // Skips this frame's vertical step.
                        return;
                    }
                }
            }

            if (verticalDir == DIRECTION.DOWN)
            {
                pos.y--;
                // The bottom is initialYPosition, the y of row 0.
                if (pos.y <= ClawSceneManager.initialYPosition)
                {
                    verticalDir = DIRECTION.UP;
                }
            }
            else if (verticalDir == DIRECTION.UP)
            {
                pos.y++;
                // The top is -115 + 4 * 30.5 = 7; reaching it with nothing grabbed goes straight
                // to PULLING_UP without a snap.
                if (pos.y >= ClawSceneManager.initialYPosition + ClawSceneManager.numberOfRows * ClawSceneManager.rowHeight)
                {
                    state = STATE.PULLING_UP;
                    pullUpX = pos.x;
                }
            }
            transform.position = pos;
        }
        else if (state == STATE.PREPARE_SNAP)
        {
            Vector3 pos = transform.position;

            // Position moves by the old velocity first; the velocity is then pushed 0.3 toward the
            // target and clamped.
            pos.x += snapVelocity;

            float previousVelocity = snapVelocity;
            float acceleration = 0.3f;
            // The cap falls with each counted swing: 2 at snapIndex 1, then 1.6, 1.2 and 0.8 at 4.
            float maxVelocity = 2 * (6 - snapIndex) / 5;

            if (pos.x > currentTargetX)
            {
                snapVelocity = Mathf.Max(snapVelocity - acceleration, -maxVelocity);
            }

            if (pos.x < currentTargetX)
            {
                snapVelocity = Mathf.Min(snapVelocity + acceleration, maxVelocity);
            }

            // A swing counts when the velocity changes sign or was exactly 0 last frame. The
            // fourth count ends the snap.
            if (previousVelocity == 0 || snapVelocity * previousVelocity < 0)
            {
                snapIndex++;
                if (snapIndex >= 5)
                {
                    // Forcing x onto the slot means findClosestBall's 5-unit column test is
                    // measured from the exact slot x.
                    pos.x = currentTargetX;
                    state = STATE.PAUSE_BEFORE_GO_DOWN;
                    pauseStart = Time.time;
                }
            }

            transform.position = pos;
        }
        else if(state == STATE.PAUSE_BEFORE_GO_DOWN)
        {
            // After more than 1 second the claw moves in verticalDir as it was last left.
            if(Time.time - pauseStart > 1)
            {
                state = STATE.MOVING_VERTICALY;
            }
        }
        else if (state == STATE.SNAP_VERTICALY)
        {
            Vector3 pos = transform.position;

            // Same damped oscillation as PREPARE_SNAP, applied to y around the grabbed ball's
            // height.
            pos.y += snapVelocity;

            float previousVelocity = snapVelocity;
            float acceleration = 0.3f;
            float maxVelocity = 2 * (6 - snapIndex) / 5;

            if (pos.y > currentTargetY)
            {
                snapVelocity = Mathf.Max(snapVelocity - acceleration, -maxVelocity);
            }

            if (pos.y < currentTargetY)
            {
                snapVelocity = Mathf.Min(snapVelocity + acceleration, maxVelocity);
            }

            if (previousVelocity == 0 || snapVelocity * previousVelocity < 0)
            {
                snapIndex++;
                if (snapIndex >= 5)
                {
                    pos.y = currentTargetY;
                    pauseStart = Time.time;
                    state = STATE.PAUSE_BEFORE_PULL_OUT;
                    // Reset restarts the closing animation's clock so it plays from its first
                    // frame.
                    closeClaw = true;
                    clawClosingAnimation.Reset();
                }
            }

            transform.position = pos;
        }
        else if(state == STATE.PAUSE_BEFORE_PULL_OUT)
        {
            // Halves the remaining offset each frame, for example 8, 4, 2, 1. The target's z is 0.
            Vector3 normalized = new Vector3(currentTargetX, currentTargetY) - transform.position;
            normalized = normalized / 2;

            transform.position += normalized;

            if (Time.time - pauseStart > 1)
            {
                state = STATE.PULLING_UP;
                pullUpX = transform.position.x;
            }
        }
        else if(state == STATE.PULLING_UP)
        {
            // Normalising gives (0,1,0). An empty claw rises 1 unit per frame. A grabbed ball gets
            // velocity 90 upward, and the claw copies the ball's position.
            Vector3 velocity = new Vector3(0, 50, 0);

            if (rb == null)
            {
                velocity = velocity.normalized * 1.0f;
                transform.position = transform.position + velocity;
            }
            else
            {
                velocity = velocity.normalized * 90;
                rb.velocity = velocity;
                transform.position = rb.gameObject.transform.position;
            }
            
            // With gravity at 0, the stopped ball stays at this height during the horizontal
            // carry.
            if(transform.position.y > finalPosition.position.y)
            {
                state = STATE.PULLING_HORIZONTALY;
                if (rb != null)
                {
                    rb.velocity = Vector3.zero;
                    rb.gravityScale = 0;

                    
                }
            }
        }
        else if(state == STATE.PULLING_HORIZONTALY)
        {
            Vector3 direction = finalPosition.position - transform.position;

            float distance = direction.magnitude;

            Debug.Log(distance);

            // Within 10 units the direction is zeroed. Vector3.zero.normalized is zero, so the
            // ball's velocity becomes 0 on this same frame.
            if (distance <= 10.0f)
            {
                state = STATE.NEXT_SCREEN;
                direction = Vector3.zero;
            }

            if (rb != null)
            {
                // A carried ball is driven at 30 units per second toward finalPosition; an empty
                // claw moves 2 units per frame.
                rb.velocity = 30.0f * direction.normalized;
                transform.position = rb.gameObject.transform.position;
            }
            else
            {
                transform.position += direction.normalized * 2;
            }


        }
        else if(state == STATE.NEXT_SCREEN)
        {
            Vector3 newCameraPosition = cachedCamera.transform.position;

            
            // Raises cachedCamera 5 units per frame until its y reaches 400.
            if(newCameraPosition.y >= 400)
            {
                state = STATE.FINAL;
                return;
            }

            newCameraPosition.y += 5;

            cachedCamera.transform.position = newCameraPosition;
        }
        else if(state == STATE.FINAL)
        {
        }
    }

    /// <summary>
    /// What a click does depends on state; clicks in other states are ignored.
    /// </summary>
    public void buttonClicked()
    {
        Debug.Log("Clicked");

        if (state == STATE.WAITING_FOR_TOUCH)
        {
            state = STATE.MOVING_HORIZONTALY;
        }
        else if (state == STATE.MOVING_HORIZONTALY)
        {
            float differenceFromPreviousTarget = Mathf.Abs(currentTargetX - transform.position.x);

            // The threshold is 0.5 * 17.25 = 8.625. Example: moving right with target 17.25 and x
            // 4, the gap is 13.25, so the target drops back to 0, the slot just passed. A gap of
            // 8.625 or less keeps the target ahead.
            if (differenceFromPreviousTarget > 0.5f * ClawSceneManager.ballWidth / 2)
            {
                if (horizontalDir == DIRECTION.LEFT)
                {
                    currentTargetX += ClawSceneManager.ballWidth/2;
                }
                else if(horizontalDir == DIRECTION.RIGHT)
                {
                    currentTargetX -= ClawSceneManager.ballWidth/2;
                }
                snapInitialPositionX = transform.position.x;
                state = STATE.PREPARE_SNAP;
            }
            else
            {
                snapInitialPositionX = transform.position.x;
                state = STATE.PREPARE_SNAP;
            }


        }
        else if(state == STATE.MOVING_VERTICALY)
        {
            // A click while descending or rising arms the grab.
            findClosestBall();
        }
    }

    /// <summary>
    /// Collects balls within 5 units of the claw in x. Rows alternate between offsets 0 and 17.25
    /// on a 34.5 grid. At spawn positions, a claw at x 0 therefore matches only the middle balls of
    /// rows 0 and 2; balls in rows 1 and 3 sit 17.25 away.
    /// </summary>
    public void findClosestBall()
    {
        // Rebuilt on every click from the balls' current positions.
        sameColumnBalls.Clear();
        for (int i = 0; i < ClawSceneManager.balls.Count; i++)
        {
            float ballPosX = ClawSceneManager.balls[i].transform.position.x;
            if (Mathf.Abs(transform.position.x - ballPosX) < 5)
            {
                sameColumnBalls.Add(ClawSceneManager.balls[i]);
            }

        }

        Debug.Log("found " + sameColumnBalls.Count + " balls");
        grabNextBall = true;
    }

    public void updateGraphics()
    {
        if (closeClaw)
        {
            clawClosingAnimation.UpdateAnimation(spriteRenderer);
        }
    }
}
