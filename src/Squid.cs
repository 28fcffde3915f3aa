using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Squid : MonoBehaviour {

    public Vector2 jumpForce;                       // Squid jump force

    public Sprite[] recoverSprites;                 // Sprites that play when the squid has finished jumping

    public LayerMask mask;                          // Layermask for the scenery

	public bool bluesquid;							// is this the bluesquid?

    public bool startOnCeiling;                     // does this squid start on the ceiling and spawn down?

    private Player player;                          // Reference to the player
    private EnemyFlying ew;                         // EnemyFlying component
    private EnemyAnimWalking anim;                  // EnemyAnimWalking component
    private EnemyBase.STATE deltaState;             // Delta state (moving, turning, idle...)

    private Sprite[] originalTurn;                  // Turning sprites array

    private bool initialised;                       // Is the squid initialised?

    private float facingUpright = 1;                // Facing upright multiplier (to adjust sprite heights and flip

    private bool onCloudPlatform;                   // is the squid on a cloudplatform?
    private float cloudPlatformFudge = 6;			// offset upward when landing from a CloudPlatform

    void Awake () {
        player = GameObject.FindGameObjectWithTag("Player").transform.root.GetComponent<Player>();
        ew = GetComponent<EnemyFlying>();
        anim = GetComponent<EnemyAnimWalking>();
        deltaState = ew.state;

        originalTurn = anim.turningSprites;
    }   

    void Start () {
        initialised = false;
    }
	
	void FixedUpdate () {

        if (!initialised) {
            if (!startOnCeiling) {
                StickToFloor();
                initialised = true;
            }
            else {
                DoJump();
                initialised = true;
            }

        }

        // Exact comparison is safe here because rotation is only ever set to 0 or 180 degrees; any
        // other angle would count as upside down.
        facingUpright = transform.rotation.eulerAngles.z == 0 ? 1 : -1;

        // IDLE is the airborne phase after a jump; velocity is reapplied each physics step, so
        // jumpForce is flipped to push toward the ceiling when upright and toward the floor when
        // upside down.
        if (ew.state == EnemyBase.STATE.IDLE) {
            Rigidbody2D rb = GetComponent<Rigidbody2D>();
            rb.velocity = jumpForce * facingUpright;
        }

        else if (ew.state == EnemyBase.STATE.WALKING && deltaState == EnemyBase.STATE.TURNING) {
            ew.leftBumper.enabled = true;
            StartCoroutine(DelayedRotation());
        }

        else if (ew.state == EnemyBase.STATE.WALKING) {

            rotationDone = true;
            ew.leftBumper.enabled = false;

            bool doJump = true;
            
            // Vertical Jump check - jump when the player is in the air, or in the same column if the squid is bluesquid
  
			if (player.JumpAllowance < player.MaxJumpAllowance && !bluesquid && !ew.IsBouncing()) {
				DoJump();
				doJump = false;
			}

            else if (bluesquid) {
                // Player is not among the mask layers, so the hit only counts if a collider tagged
                // Player sits on one of these layers.
                RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up * facingUpright, 1000f,
                    LayerMask.GetMask("scenery", "CloudPlatform", "death"));

                if (hit.collider != null && hit.collider.gameObject.tag.Contains("Player")) {
                    DoJump();
                    doJump = false;
                }
            }
			
            // Skips the ledge check on the same step a jump starts, and while a rotation is still
            // pending.
            if (doJump && rotationDone) {
                // Don't let squids fall off ledges - bounce them against the wall instead

                BoxCollider2D col = GetComponent<BoxCollider2D>();
				// Probes 0.75 of the collider width to each side, 14 units toward the surface the
				// squid walks on; with no hit on the side it is heading to, it bounces back
				// instead of walking off.
				RaycastHit2D leftHit = Physics2D.Raycast(new Vector2(transform.position.x - col.size.x * 0.75f, transform.position.y), Vector2.down * facingUpright, 14, mask);
                RaycastHit2D rightHit = Physics2D.Raycast(new Vector2(transform.position.x + col.size.x * 0.75f, transform.position.y), Vector2.down * facingUpright, 14, mask);

                if (leftHit.collider == null) {
                    if (ew.CurrentDirection.x < 0) {
                        ew.Bounce(ew.CurrentDirection, Vector2.right);
                    }
                }

                if (rightHit.collider == null) {
                    if (ew.CurrentDirection.x > 0) {
                        ew.Bounce(ew.CurrentDirection, Vector2.left);
                    }
                }


            }
        }

        deltaState = ew.state;
    }

    /// <summary>
    /// Casts toward dir but currently changes nothing, whatever the hit.
    /// </summary>
    void StickToDirection(Vector2 dir) {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, dir, 1000f, mask);

        if (hit.collider != null) {
            
        }
    }

    /// <summary>
    /// Snaps the squid down onto the first scenery below it, within 500 units. If nothing is hit it
    /// stays where it is.
    /// </summary>
    void StickToFloor() { 

        RaycastHit2D rayDown = Physics2D.Raycast(transform.position, Vector2.down, 500, mask);
        

        if (rayDown.collider != null) {
            Vector3 pos = transform.position;
            pos.y = rayDown.point.y;
            transform.position = pos;
        }
    }

    // Rotattes the squid 180 degrees and flips the squid, so it can go down to the floor again. This method also scales the bounding box
    // of the squid, so it can angle and walk on curved surfaces

    IEnumerator DelayedRotation() {
        // Waits one frame so the state change from TURNING to MOVING settles before the transform
        // flips.
        yield return 0;
        
        Vector3 pos = transform.position;
        if (facingUpright > 0) {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
            // Shifts by 0.75 of the collider height so the flipped sprite ends up on the surface
            // instead of inside it; the reverse flip takes the same amount off.
            float height = GetComponent<BoxCollider2D>().size.y * 0.75f;
            pos.y += height;

        }
        else {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            pos.y -= GetComponent<BoxCollider2D>().size.y * 0.75f;

        }
        transform.position = pos;
		
		Vector3 scale = transform.localScale;
		// Mirroring x keeps the walking direction visually right once the squid is turned 180
		// degrees.
		scale.x *= -1;
		transform.localScale = scale;
        
        rotationDone = true;        // the rotation is done!
    }  

    // Reactivates the jump of the squid and gives the squid a delta state of turning to let the squid rotate
    public void DoJump() {
        // Only jumps if there is scenery or a cloud platform above to land on; otherwise the call
        // does nothing.
        if (Physics2D.Raycast(transform.position, Vector2.up, 1000f, LayerMask.GetMask("scenery", "CloudPlatform")).collider != null) {

            if (facingUpright > 0) {
                SoundManager.instance.playSoundInRange("squid_up", transform.position, 0.8f, false, 1f, true);
            }
            else {
                SoundManager.instance.playSoundInRange("squid_down", transform.position, 0.8f, false, 1f, true);
            }

            ew.state = EnemyBase.STATE.TURNING;
            anim.SwapTurnSprites(originalTurn, anim.turningFPS);
            anim.setTurningAnimation();
            // After the turning animation the squid goes IDLE, which FixedUpdate reads as airborne
            // and launches it.
            anim.nextState = EnemyBase.STATE.IDLE;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            StickToDirection(Vector2.up);
            rotationDone = false;
        }
    }
    private bool rotationDone;

    // Check if the squid hit the scenery and change the state accordingly
    void OnCollisionEnter2D(Collision2D coll) {

        // Any collision outside the CloudPlatform layer clears the flag, so it only reflects the
        // latest contact.
        if (coll.gameObject.layer == LayerMask.NameToLayer("CloudPlatform")) {
            onCloudPlatform = true;
        }
        else { onCloudPlatform = false; }

        // A landing counts only while IDLE (in flight) and only against the scenery mask; it plays
        // the recover sprites and then returns to walking.
        if (RalnozoUtils.IsLayerInMask(mask, coll.gameObject.layer) && ew.state == EnemyBase.STATE.IDLE) {

            // Landing upright from below a cloud platform pulls the squid down by
            // cloudPlatformFudge.
            if (onCloudPlatform && facingUpright > 0) {
                transform.position -= new Vector3(0, cloudPlatformFudge);
            }

            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            anim.SwapTurnSprites(recoverSprites, anim.turningFPS);

            ew.state = EnemyBase.STATE.TURNING;
            anim.setTurningAnimation();
            anim.nextState = EnemyBase.STATE.WALKING;
        }
    }

}
