/*
 * Drives a cloud platform that, each fixed step, either follows an attached moving path plus an
 * offset or sits at its start position plus that offset, while playing an appear animation. When
 * told to fall, it emits dust for one second, then drops faster each step, and after five seconds
 * it returns, resetting the path timer and the appear animation.
 */
using UnityEngine;

public class MovingCloud : MonoBehaviour
{
    public bool fallingPlatform;

    public GameObject appearElement;
    public Sprite[] appearingSprites;
    public int appearingFPS;

    private bool falling;
    private bool preFalling;

    private float speed;

    public Vector3 offset = Vector3.zero;

    protected FrameAnimation appearing = new FrameAnimation();

    private Vector3 initialLocalPositionWhenFalling = Vector3.zero;

    // Use this for initialization
    private void Start()
    {
        // The no-path branch rebuilds the position from this base every step, so after restore the
        // cloud reappears here rather than where it fell.
        initialLocalPositionWhenFalling = transform.localPosition;
        appearing.Init(appearingSprites, appearingFPS, false);
        preFalling = false;
        falling = false;
    }

    private void FixedUpdate()
    {
        OnPath onPath = GetComponent<OnPath>();

        if (preFalling)
            Player.instance.EmitParticleExt(Player.instance.dust, 1, new Vector2(-5, 5), new Vector2(-5, 5),
                new Vector2(-1, 1), new Vector2(-1, 1), 1, 1, transform.position + new Vector3(0, -5, 0), 0);

        if (falling)
        {
            Vector3 playerPosSub = transform.localPosition;
            playerPosSub.y -= speed;
            transform.localPosition = playerPosSub;

            // Speed starts at 0 in fall, so the drops per step are 0, 0.3, 0.6, 0.9 and so on,
            // which totals 1.8 units after four steps.
            speed = speed + 0.3f;
        }
        else
        {
            Vector3 playerPosSub = transform.localPosition;

            if (onPath != null && onPath.path != null && onPath.path.speed != 0)
                playerPosSub = new Vector3(onPath.path.getPosition().x + offset.x, onPath.path.getPosition().y + offset.y,
                    0);
            else
                playerPosSub = offset + initialLocalPositionWhenFalling;

            // A value that is not equal to itself is NaN; a NaN x moves the cloud off to -1000,
            // and a NaN y becomes 0.
            if (playerPosSub.x != playerPosSub.x) playerPosSub.x = -1000;
            if (playerPosSub.y != playerPosSub.y) playerPosSub.y = 0;

            transform.localPosition = playerPosSub;


            if (appearElement)
            {
                appearing.UpdateAnimation(appearElement.GetComponent<SpriteRenderer>(), -1);
                if (appearing.getIndex() == 2 && onPath != null && onPath.path != null && onPath.path.speed != 0)
                    onPath.path.resetStartTime();
            }
        }
    }

    public void makePlatformFall()
    {
        // Calls during the one-second dust phase or the fall itself are ignored, so repeated
        // contacts cannot stack Invoke timers.
        if (!fallingPlatform || falling || preFalling) return;

        preFalling = true;
        Invoke("fall", 1f);
    }

    public void fall()
    {
        falling = true;
        speed = 0;
        Invoke("restore", 5);
    }

    public void restore()
    {
        OnPath onPath = GetComponent<OnPath>();
        falling = false;
        preFalling = false;
        if (onPath != null && onPath.path != null) onPath.path.resetStartTime();

        if (fallingPlatform) appearing.Reset();
    }
}
