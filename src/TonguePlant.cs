/*
 * Moves a plant up and down between scenery and, when the player is in front, shoots a tongue
 * sideways to the nearest scenery on that side. The shot runs as a chain of timed and tween
 * callbacks. shoot extends the tongue and spike, stuck shakes them, and wait and readyToPull set
 * canPull. Once the player leaves the front, pulledOut retracts, closeMouth closes and hides the
 * tongue, and keepMoving clears attacking so patrolling resumes. While attacking, the plant
 * neither moves nor starts another shot.
 */
using UnityEngine;
using DG.Tweening;

public class TonguePlant : MonoBehaviour {

	// Use this for initialization
	void Start () {
        ad = GetComponent<AppearDisappear>();
        sr = GetComponent<SpriteRenderer>();
        ae = GetComponent<AnimatedElement>();
        eph = GetComponent<EnemyPlayerHelper>();
    }

    private NewEnemyBase neb;
    private AppearDisappear ad;
    private SpriteRenderer sr;
    private AnimatedElement ae;

    public GameObject tongueObject, spikeObject;

    public bool facingRight;
    public float movementSpeed;

    private bool goingUp;

    public Sprite[] idleSprites, shootingSprites, closingSprites, struggleSprites;

    private bool attacking;

    private Vector3 delta;

    private EnemyPlayerHelper eph;

    private bool canPull = false;
    private bool wiggling;

    public bool printing;
	
	void FixedUpdate () {
		if (ad != null)
        {
            if (ad.isVisible())
            {
                // Runs every fixed step while visible, restarting a 0.1-second fade to full
                // opacity each time.
                tongueObject.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);
                spikeObject.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);
            }

            // Clearing the sprite makes this branch run once per hide instead of every step.
            if (!ad.isVisible() && sr.sprite != null)
            {
                sr.sprite = null;

                tongueObject.GetComponent<SpriteRenderer>().DOFade(0, 0.1f);
                spikeObject.GetComponent<SpriteRenderer>().DOFade(0, 0.1f);
            }

            updateMovement();
        }
	}

    private void updateMovement()
    {
        RaycastHit2D rayHit = Physics2D.Raycast(transform.position, goingUp ? Vector2.up : Vector2.down, 30, LayerMask.GetMask("scenery", "CloudPlatform"));
        // Turns around when scenery lies within 30 units ahead, ignoring an object named tongue;
        // this runs even while attacking, so the direction may flip before patrolling resumes.
        if (rayHit.collider != null && rayHit.collider.gameObject.name != "tongue")
        {
            goingUp = !goingUp;
        }

        if (attacking)
        {
            // Pulling out needs canPull, which is set only after the hit shake plus a further
            // half-second delay, and the player to have left the front.
            if (canPull && eph != null && !eph.isPlayerInFront(facingRight))
            {
                pulledOut();
                canPull = false;
            }

            if (printing) print(ae.isFinished());

            // Once wiggle has set wiggling, the struggle animation replays with a spike shake each
            // time ae.isFinished() reports true.
            if (ae.isFinished() && wiggling)
            {
                spikeObject.transform.DOShakeScale(0.15f, new Vector3(-0.6f, 0, 0), 10, 10, true);
                ae.init(struggleSprites, 10, false);
            }
        }
        else if (eph != null && eph.isPlayerInFront(facingRight))
        {
            if (!attacking)
            {
                Vector2 start = transform.position;
                RaycastHit2D rayUp = Physics2D.Raycast(start, facingRight ? Vector2.right : Vector2.left, 1000f, LayerMask.GetMask("scenery"));

                Debug.DrawRay(start, facingRight ? 1000f * Vector2.right : 1000f * Vector2.left, Color.blue);

                if (rayUp.collider != null)
                {
                    ae.init(shootingSprites, 15, false);
                    attacking = true;
                    Vector3 hitPoint = rayUp.point;
                    // Offset from the tongue to the wall hit; shoot uses delta.x for the tongue's
                    // length and the spike's travel.
                    delta = hitPoint - tongueObject.transform.position;
                    Invoke(nameof(shoot), 0.3f);
                }
                else Debug.Log("no hit");
            }
        }
        else if (goingUp)
        {
            transform.position = transform.position + new Vector3(0f, movementSpeed, 0f);
        }
        else
        {
            transform.position = transform.position + new Vector3(0f, -movementSpeed, 0f);
        }
    }

    private void shoot()
    {
        tongueObject.GetComponent<SpriteRenderer>().enabled = true;
        spikeObject.GetComponent<SpriteRenderer>().enabled = true;

        tongueObject.GetComponent<BoxCollider2D>().enabled = true;

        foreach (BoxCollider2D box in spikeObject.GetComponents<BoxCollider2D>()) box.enabled = true;
            
        SoundManager.instance.playSoundInRange("sticky1", transform.position, 0.8f, false, 1f, true);

        spikeObject.transform.localScale = new Vector2(1, spikeObject.transform.localScale.y);

        // Tongue x scale becomes one eighth of the horizontal distance. The duration 0.4 ×
        // |delta.x| / 185 keeps the speed constant: a wall 185 units away takes 0.4 seconds, and
        // one 370 away takes 0.8.
        tongueObject.transform.DOScaleX(facingRight ? -delta.x / 8 : delta.x / 8, 0.4f * Mathf.Abs(delta.x) / 185).SetEase(Ease.Linear).OnComplete(stuck);
        spikeObject.transform.DOLocalMoveX(facingRight ? -delta.x - 12 : delta.x - 12, 0.4f * Mathf.Abs(delta.x) / 185).SetEase(Ease.Linear);
    }

    private void stuck()
    {
        SoundManager.instance.playSoundInRange("snowball_big", transform.position, 0.8f, false, 1f, true);

        Shake.Instance.DoShakeRotation(0.2f, 1.5f, 100);

        spikeObject.transform.DOShakeScale(0.75f, new Vector3(1.2f, 0, 0), 10, 90, true).OnComplete(wait);

        ae.init(struggleSprites, 10, false);
        ae.cb = wiggle;
    }

    private void wiggle()
    {
        if (attacking)
        {
            ae.init(struggleSprites, 10, false);
            wiggling = true;
        }
    }

    private void wait()
    {
        DOVirtual.DelayedCall(0.5f, readyToPull);
    }

    private void readyToPull()
    {
        canPull = true;
    }

    private void pulledOut()
    {
        SoundManager.instance.playSoundInRange("sticky2", transform.position, 0.8f, false, 1f, true);

        wiggling = false;

        // Both branches give -2, so the retracted scale does not depend on facing; the spike
        // returns to 32 units from the plant on its facing side.
        tongueObject.transform.DOScaleX(facingRight ? -2 : -2, 0.4f).OnComplete(closeMouth);
        spikeObject.transform.DOMoveX(transform.position.x - 32 * (facingRight ? -1 : 1), 0.4f);
    }

    private void closeMouth()
    {
        ae.init(closingSprites, 15, false);
        ae.cb = keepMoving;

        // Hides the tongue and spike and disables their colliders 0.15 seconds into the closing
        // animation.
        Invoke(nameof(hideTongue), 0.15f);
    }

    private void hideTongue()
    {
        tongueObject.GetComponent<SpriteRenderer>().enabled = false;
        spikeObject.GetComponent<SpriteRenderer>().enabled = false;

        tongueObject.GetComponent<BoxCollider2D>().enabled = false;

        foreach (BoxCollider2D box in spikeObject.GetComponents<BoxCollider2D>()) box.enabled = false;
    }

    private void keepMoving()
    {
        // Clearing attacking lets updateMovement patrol again and detect the player for another
        // shot.
        attacking = false;
        ae.init(idleSprites, 15, true);
    }

    private void OnEnable()
    {
        tongueObject.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);
        spikeObject.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);
    }
}
