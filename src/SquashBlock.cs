/*
 * Moves a block along its OnPath path, either following the path position directly or, when
 * acceleratedBlock is set, one segment at a time. An accelerated block waits delay seconds at each
 * segment end, then moves with growing speed. On arrival, updateShaking plays the impact, sound,
 * camera shake and puff, and only after that does the block pick its next segment or reverse. A
 * retracting block goes back and forth and switches its face animation shortly before moving.
 * Nothing moves until started is set by playOnAwake or StartMovement.
 */
using UnityEngine;

public class SquashBlock : MonoBehaviour
{
    // Inspector.
    public bool acceleratedBlock;
    public bool retractingBlock;
    public string soundName = "stomp";

    public Vector2 offset = Vector2.zero;

    public GameObject puffObject;
    public Vector3 puffHorizontalOffset = new Vector3(0, -24, 0);
    public Vector3 puffVerticalOffset = new Vector3(0, -24, 0);

    public float delay = 2.0f;
    public bool looping = true;
    public bool playOnAwake = true;
    float startTime;

    float progress;
    float delta;
    bool goingForward;

    int currentSegment;

    bool shaking;
    float shakingProgress;

    // Anim
    protected FrameAnimation angryNormalVertical = new FrameAnimation();
    public Sprite[] angryNormalVerticalSprites;
    public int angryNormalVerticalFPS;

    protected FrameAnimation normalAngryVertical = new FrameAnimation();
    public Sprite[] normalAngryVerticalSprites;
    public int normalAngryVerticalFPS;

    protected FrameAnimation normalAngryHorizontal = new FrameAnimation();
    public Sprite[] normalAngryHorizontalSprites;
    public int normalAngryHorizontalFPS;

    protected FrameAnimation angryNormalHorizontal = new FrameAnimation();
    public Sprite[] angryNormalHorizontalSprites;
    public int angryNormalHorizontalFPS;

    bool animatingFace;
    public SpriteRenderer sr;

    Vector3 initialLocalPosition;

    bool started;
    Camera cachedCamera;

	void Start ()
    {
        if (playOnAwake)
            started = true;

        cachedCamera = Camera.main;

        initialLocalPosition = this.transform.localPosition;

        if (sr == null)
            sr = GetComponent<SpriteRenderer>();

        animatingFace = false;

        startTime = Time.time;
        progress = delta = shakingProgress = 0;
        currentSegment = 0;
        // Starting with shaking true makes the first forward arrival run the impact shake before a
        // segment is chosen.
        shaking = true;
        goingForward = true;

        if (retractingBlock)
        {
            angryNormalVertical.Init(angryNormalVerticalSprites, angryNormalVerticalFPS, false);
            normalAngryVertical.Init(normalAngryVerticalSprites, normalAngryVerticalFPS, false);
            normalAngryHorizontal.Init(normalAngryHorizontalSprites, normalAngryHorizontalFPS, false);
            angryNormalHorizontal.Init(angryNormalHorizontalSprites, angryNormalHorizontalFPS, false);
        }
	}

    public void StartMovement()
    {
        started = true;
    }

	void FixedUpdate ()
    {
        if (!started)
            return;
        
        OnPath op = GetComponent<OnPath>();

        if (op != null && op.path != null && op.path.speed != 0)
        {
            if (!acceleratedBlock)
            {
                Vector3 next = new Vector3(op.path.getPosition().x + offset.x,
                                           op.path.getPosition().y + offset.y, 0);

                // Path positions are relative to the parent, so the parent's world position is
                // added before MovePosition.
                Vector3 realPos = this.transform.parent.transform.position + next;

                // A float differs from itself only when it is NaN, so a NaN x becomes -1000 and a
                // NaN y becomes 0.
                if (realPos.x != realPos.x) { realPos.x = -1000; }
                if (realPos.y != realPos.y) { realPos.y = 0; }

                GetComponent<Rigidbody2D>().MovePosition(realPos);
            }
            else
            {
                Vector3 next = new Vector3(op.path.getPositionOnSegment(progress, currentSegment, goingForward).x + offset.x,
                                           op.path.getPositionOnSegment(progress, currentSegment, goingForward).y + offset.y, 0);

                Vector3 realPos = this.transform.parent.transform.position + next;

                if (realPos.x != realPos.x) { realPos.x = -1000; }
                if (realPos.y != realPos.y) { realPos.y = 0; }

                GetComponent<Rigidbody2D>().MovePosition(realPos);

                // Change segment???
                if (op.path.isPositionOnSegmentFinished(progress, currentSegment, goingForward))
                {
                    if (goingForward)
                    {
                        if (shaking)
                        {
                            // Update shaking.
                            updateShaking(next);
                            return;
                        }

                        shaking = true;
                        progress = delta = 0;
                        startTime = Time.time;

                        animatingFace = false;

                        // A looping retracting block reverses on the same segment with shaking
                        // cleared, so its return has no shake. Other blocks advance a segment,
                        // wrap to 0 on a looped path, or reverse at the last segment.
                        if (retractingBlock && looping)
                        {
                            goingForward = !goingForward;
                            shaking = false;
                        }
                        else
                        {
                            if (currentSegment < op.path.getNumberOfSegments() - 1)
                                currentSegment++;

                            else if (op.path.isLooped())
                                currentSegment = 0;

                            else
                                goingForward = !goingForward;
                        }
                    }

                    else // going backward: block is rejoining.
                    {
                        // Backward arrivals shake only when looping. A retracting block then turns
                        // forward, and if it does not loop it stops until StartMovement is called.
                        if (shaking && looping)
                        {
                            // Update shaking.
                            updateShaking(next);
                            return;
                        }

                        shaking = true;
                        progress = delta = 0;
                        startTime = Time.time;

                        animatingFace = false;

                        if (retractingBlock)
                        {
                            if (!looping)
                                started = false;

                            goingForward = !goingForward;
                        }
                        else
                        {
                            // Non-retracting blocks walk segments in reverse, wrapping to the last
                            // one on a looped path or turning forward again at segment 0.
                            if (currentSegment > 0)
                                currentSegment--;


                            else if (op.path.isLooped())
                                currentSegment = op.path.getNumberOfSegments() - 1;

                            else
                                goingForward = !goingForward;
                        }
                    }
                }


                // Update face anim.
                if (retractingBlock && (Time.time - startTime > delay - 0.75f))
                {

                    if (!animatingFace)
                    {
                        if (!goingForward)
                        {
                            if (op.path.isSegmentHorizontal(currentSegment))
                                angryNormalHorizontal.Reset();
                            else
                                angryNormalVertical.Reset();
                        }
                        else
                        {
                            if (op.path.isSegmentHorizontal(currentSegment))
                                normalAngryHorizontal.Reset();
                            else
                                normalAngryVertical.Reset();
                        }

                        animatingFace = true;
                    }
                    else
                    {
                        if (!goingForward)
                        {
                            if (op.path.isSegmentHorizontal(currentSegment))
                                angryNormalHorizontal.UpdateAnimation(sr, -1);
                            else
                                angryNormalVertical.UpdateAnimation(sr, -1);
                        }
                        else
                        {
                            if (op.path.isSegmentHorizontal(currentSegment))
                                normalAngryHorizontal.UpdateAnimation(sr, -1);
                            else
                                normalAngryVertical.UpdateAnimation(sr, -1);
                        }
                    }
                }

                // After the delay, progress grows by delta and delta grows by 0.3 each step,
                // giving progress 0, 0.3, 0.9, 1.8, 3.0. A retracting block going back uses a
                // fixed delta of 1 after its first step.
                if (Time.time - startTime > delay)
                {
                    progress += delta;

                    if (retractingBlock && !goingForward)
                    {
                        delta = 1;
                    }
                    else
                        delta += 0.3f;
                }
            }
        }
        else
        {
            // MoveSpeed == 0
            Vector3 off = new Vector3(offset.x, offset.y, 0);
            // Without a moving path the block holds its starting local position plus offset.
            transform.localPosition = initialLocalPosition + off;
        }
	}

    public void updateShaking(Vector3 p)
    {
        OnPath op = GetComponent<OnPath>();
        // The segment direction in the current travel sense sets both the recoil and the puff
        // orientation.
        Vector3 dir = (Vector3)op.path.getNormalizedDirectionOfSegment(currentSegment, goingForward);

        if (!retractingBlock)
        {
            // Only non-retracting blocks recoil: sin(progress*pi) rises from 0 to 1 and back,
            // pushing the block up to 3 units against its travel direction.
            transform.localPosition = p - (3 * Mathf.Sin(shakingProgress * Mathf.PI) * dir);
        }

        // Sound, camera shake and puff fire once, on the first shaking step.
        if (shakingProgress == 0)
        {
            // Check camera distance!!!
            float offset = cachedCamera.orthographicSize;
            Vector2 puffPosOffset = Vector2.zero;
            // They play only when the block is less than the orthographic size plus 64 units above
            // the camera centre; any block below it qualifies.
            if (this.transform.position.y - cachedCamera.transform.position.y < offset + 64)
            {
                SoundManager.instance.playSound(soundName, 0.8f, false);
                Shake.Instance.DoShakeRotation(0.2f, 3.0f, 100);
            }

            if (puffObject != null)
                puffObject.GetComponent<AnimatedElement>().start();

            float r = 0;
            // Dot products above 0.95 with the four axes pick the puff rotation: up gives 180,
            // down 0, right 90 and left -90. Any other direction keeps 0 and a zero offset.
            if (Vector3.Dot(dir, new Vector3(0, 1)) > 0.95f)
            {
                r = 180;
                puffPosOffset = puffVerticalOffset;
            }
            else if (Vector3.Dot(dir, new Vector3(0, -1)) > 0.95f)
            {
                r = 0;
                puffPosOffset = puffVerticalOffset;
            }
            else if (Vector3.Dot(dir, new Vector3(1, 0)) > 0.95f)
            {
                r = 90;
                puffPosOffset = puffHorizontalOffset;
            }
            else if (Vector3.Dot(dir, new Vector3(-1, 0)) > 0.95f)
            {
                r = -90;
                puffPosOffset = puffHorizontalOffset;
            }

            if (puffObject != null)
            {
                puffObject.transform.localPosition = Vector3.zero;
                puffObject.transform.localEulerAngles = new Vector3(0, 0, r);
                // The puff is reset to the block's origin, rotated, then moved in its own rotated
                // space, so the offset turns with it.
                puffObject.transform.Translate(puffPosOffset, Space.Self);
            }
        }

        // At 0.2 per step the shake takes about five steps, after which shaking clears and
        // FixedUpdate may choose the next segment.
        shakingProgress += 0.2f;
        if (shakingProgress > 1)
        {
            shakingProgress = 0;
            shaking = false;
        }
    }
}
