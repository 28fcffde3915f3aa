/*
 * A spiked block that tumbles through four faces. After idling for idleTime seconds, it plays the
 * next face's rotation sprites as a one-shot walk animation. When that animation finishes, it
 * snaps to a 16-unit grid, reverses if a wall is ahead or there is no floor, and idles with spikes
 * on the axis that alternates each turn. The idle clock runs only once the appear effect has
 * finished.
 */
using System;
using UnityEngine;

public class RotatingBlock : MonoBehaviour {
    [Serializable]
    public class Rotations
    {
        public Sprite[] rotationSprites;
        public Sprite[] idleSprites;
    }
    public Rotations[] rotations;
    /// <summary>
    /// part wraps modulo 4, so rotations needs at least four entries.
    /// </summary>
    public int part;
    public GameObject horizontalSpikes;
    public GameObject verticalSpikes;
    float idleClock = 0;
    public float idleTime = 1;
    /// <summary>
    /// Flips after each completed rotation and picks which spike set is enabled.
    /// </summary>
    bool horizontal = true;
    EnemyWalking walking;
    EnemyAnimWalking anim;

    void Start() {
        anim = GetComponent<EnemyAnimWalking>();
        walking = GetComponent<EnemyWalking>();
        verticalSpikes.SetActive(false);
    }
    void Update() {
        if (idleClock > idleTime) {
            idleClock = 0;
            horizontalSpikes.SetActive(false);
            verticalSpikes.SetActive(false);
            // Spikes are off for the whole rotation; the idle sprites are queued to follow it.
            anim.SwapWalkSprites(rotations[part].rotationSprites, anim.walkingFPS, false);
            walking.state = EnemyBase.STATE.WALKING;
            anim.SwapIdleSprites(rotations[part].idleSprites, 10, true);
            anim.nextState = EnemyBase.STATE.IDLE;
            // For example, part 3 wraps to 0.
            part = (part + 1) % 4;
            SoundManager.instance.playSoundInRange("block_face", transform.position, .8f, false, 1, true);
        } else if (anim.Walking.IsFinished() && walking.state == EnemyBase.STATE.WALKING) {
            horizontal = !horizontal;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            // For example, x 37 gives 2.3125, which rounds to 2, placing it at 32. x 40 gives 2.5,
            // which Mathf.Round sends to the even value 2, also giving 32.
            float newX = Mathf.Round(transform.position.x / 16) * 16;
            transform.position = new Vector3(newX, transform.position.y);

            // while rotating, check that there is no wall in front of the block and no hole under it
            float blockToBlockdistance = 5f;
            LayerMask mask = LayerMask.GetMask("scenery");
            // The probe point is 40 units ahead in the facing direction; a 5-unit forward ray
            // looks for a wall and a 10-unit downward ray for floor.
            Vector2 blockPos = new Vector2(transform.position.x + 40f * Mathf.Sign(transform.localScale.x), transform.position.y);
            Vector2 blockPosDirection = Vector2.right * Mathf.Sign(transform.localScale.x);
            RaycastHit2D hitPlatformIn45Degrees = Physics2D.Raycast(blockPos, blockPosDirection, blockToBlockdistance, mask);
            Debug.DrawLine(blockPos, RalnozoUtils.Vector2to3(blockPos) + RalnozoUtils.Vector2to3(blockPosDirection) * blockToBlockdistance, Color.green, 1);
            RaycastHit2D hitPlatformBelow = Physics2D.Raycast(blockPos, Vector2.down, 10f, LayerMask.GetMask("scenery", "CloudPlatform"));
            if (hitPlatformIn45Degrees.collider != null || hitPlatformBelow.collider == null)
            {
                GetComponent<EnemyWalking>().changeDirection();
            }

            walking.state = EnemyBase.STATE.IDLE;
            horizontalSpikes.SetActive(horizontal);
            verticalSpikes.SetActive(!horizontal);
        } else if (GetComponent<EnemyAnimBase>().playingAppear == EnemyAnimBase.EFFECT_STATE.FINISHED) {
            anim.nextState = EnemyBase.STATE.WALKING;
            idleClock += Time.deltaTime;
        }
        // SwapLayer is called every frame while disappearing, restarting its timer each time.
        if (GetComponent<EnemyAnimBase>().playingAppear == EnemyAnimBase.EFFECT_STATE.DISAPPEARING_VISIBLE) {
            GetComponent<TemporaryChangeLayer>().SwapLayer();
        }
    }
}
