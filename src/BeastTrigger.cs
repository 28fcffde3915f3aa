/*
 * Holds a walking enemy idle until a ray in its facing direction finds something on the death
 * layer. It then faces that thing, shows a wind-up idle animation for 0.4 seconds, and switches
 * the enemy to walking. Start records the original idle frames so they can be restored, and the
 * triggered flag makes the whole sequence run once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeastTrigger : MonoBehaviour
{
    public Sprite[] windingUpSprites;
    bool triggered = false;
    Sprite[] origIdleSprites;
    int origIdleFPS;

    // Use this for initialization
    void Start()
    {
        // The original idle frames and rate are read here so SwapToRoll can put them back after
        // the wind-up.
        origIdleSprites = GetComponent<EnemyAnimWalking>().idleSprites;
        origIdleFPS = GetComponent<EnemyAnimWalking>().idleFPS;
        if (transform.position.x > 112)
        {
            GetComponent<EnemyWalking>().setDirection(false);
        } else
        {
            GetComponent<EnemyWalking>().setDirection(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!triggered)
        {
            // Casts up to 500 units in the facing direction, checking only the death layer, every
            // frame until the first hit.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, GetComponent<EnemyWalking>().goingRight ? Vector2.right : Vector2.left, 500.0f, LayerMask.GetMask(new string[] { "death" }));
            if (hit.collider != null)
            {
                GetComponent<EnemyAnimWalking>().SwapIdleSprites(windingUpSprites, 15);
                GetComponent<EnemyWalking>().setDirection(hit.point.x > transform.position.x ? true : false);
                StartCoroutine(SwapToRoll());
                // Set in the same frame as the hit, so the sound, sprite swap and coroutine start
                // only once.
                triggered = true;
                SoundManager.instance.playSoundInRange("beast_trigger", transform.position, 0.8f, false, 1f, true);
            }
        }
    }

    IEnumerator SwapToRoll()
    {
        yield return new WaitForSeconds(0.4f);
        GetComponent<EnemyAnimWalking>().SwapIdleSprites(origIdleSprites, origIdleFPS);
        // The state changes only after the delay, so the enemy stays in place during the wind-up
        // animation.
        GetComponent<EnemyWalking>().state = EnemyBase.STATE.WALKING;
    }
}
