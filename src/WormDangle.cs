/*
 * Adds dangling and dropping to a ceiling-crawling walker by watching EnemyWalking's state from
 * frame to frame. Entering IDLE makes it fall with a separate collider, and entering WALKING
 * reverses it and lets it crawl walls again. While it is upside down, it watches for the player
 * below and starts a turn that ends in IDLE. Landing while IDLE plays a recovery turn that ends in
 * WALKING.
 */
using System.Collections;
using UnityEngine;

public class WormDangle : MonoBehaviour {
	public Sprite[] recoverFrames;                                  // Fake spinning frames

	public BoxCollider2D mainBox;                                   // Main collider
	public BoxCollider2D fallingBox;                                // Falling collider

	Sprite[] originalTurn;                                          // Original turning sprites

	EnemyAnimWalking anim;
	EnemyWalking walkLogic;

	/// <summary>
	/// Compared in each Update so that the setup blocks run once per change of state.
	/// </summary>
	EnemyBase.STATE deltaState;                                     // Previous Frame Worm State

	// Use this for initialization
	void Start () {
		anim = GetComponent<EnemyAnimWalking>();
		walkLogic = GetComponent<EnemyWalking>();
		deltaState = walkLogic.state;
		originalTurn = anim.turningSprites;
	}
	
	// Update is called once per frame
	void Update () {
		if(walkLogic.state == EnemyBase.STATE.IDLE && deltaState != EnemyBase.STATE.IDLE) {
			GetComponent<Rigidbody2D>().gravityScale = 100;
			walkLogic.crawlingCeiling = false;
			walkLogic.autoRotate = false;
			mainBox.enabled = false;
			fallingBox.enabled = true;
		} else if(walkLogic.state == EnemyBase.STATE.WALKING && deltaState != EnemyBase.STATE.WALKING) {
			walkLogic.goingRight = !walkLogic.goingRight;
			walkLogic.shouldCrawlWalls = true;
			walkLogic.ResetAutoRotate();
			walkLogic.autoRotate = true;
		} else {
			// Roughly upside down: a z rotation between 175 and 185 degrees.
			if(transform.rotation.eulerAngles.z >= 175) {
				if(transform.eulerAngles.z <= 185) {
					// Casts 800 units down against the death layer; only a hit on a collider
					// tagged Player starts the drop.
					RaycastHit2D deathCheck = Physics2D.Raycast(transform.position, Vector2.down, 800, LayerMask.GetMask("death"));
					if(deathCheck.collider != null && deathCheck.collider.tag == "Player" && GetComponent<EnemyWalking>().state != EnemyBase.STATE.TURNING) {
						walkLogic.state = EnemyBase.STATE.TURNING;
						anim.nextState = EnemyBase.STATE.IDLE;
						walkLogic.shouldCrawlWalls = false;
						anim.SwapTurnSprites(originalTurn, 10);
						anim.setTurningAnimation();
					}
				}
			}
		}
		deltaState = walkLogic.state;
	}

	void OnCollisionEnter2D(Collision2D coll) {
		if(coll.gameObject.layer == LayerMask.NameToLayer("CloudPlatform") || coll.gameObject.layer == LayerMask.NameToLayer("scenery")) {
			if(walkLogic.state == EnemyBase.STATE.IDLE) {
				walkLogic.state = EnemyBase.STATE.TURNING;
				anim.SwapTurnSprites(recoverFrames, 10);
				anim.nextState = EnemyBase.STATE.WALKING;
				anim.setTurningAnimation();
				StartCoroutine(StaggeredRecovery());
			}
		}
	}

	IEnumerator StaggeredRecovery() {
		// Yielding any value waits one frame. The worm is then set upright and lowered by the
		// falling box's height, and the main collider returns one frame later.
		yield return 0;
		Vector3 newPos = transform.position;
		transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		newPos.y -= fallingBox.size.y;
		transform.position = newPos;
		yield return 1;
		mainBox.enabled = true;
		fallingBox.enabled = false;
	}
}
