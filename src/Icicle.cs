/*
 * Falling icicle run as a state machine: IDLE goes to FALLING on Fall, FALLING goes to RESPAWNING
 * on Explode, and it returns to IDLE after respawnTime plus 0.5 seconds. Fall and Explode do
 * nothing outside their starting state. While idle its y is frozen at startY; Explode hides it,
 * spawns three pieces and a hit effect, and moves it back to startY.
 */
using UnityEngine;

public class Icicle : MonoBehaviour {
	private enum STATE
	{
        IDLE,
        FALLING,
        RESPAWNING
	}

	public float terminalVelocity = 300f;
	public float respawnTime = 3.5f;
	private STATE state;
	private float startY;
	public bool printing;
	public GameObject IcicleParticle1;
	public GameObject IcicleParticle2;
	public GameObject IcicleParticle3;
	public GameObject HitEffect;
	// Use this for initialization
	void Start () {
		GetComponent<Rigidbody2D> ().constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
		startY = transform.position.y;
	}

	public void Fall() {
		if (this.state == STATE.IDLE) {
			this.state = STATE.FALLING;
			GetComponent<Rigidbody2D> ().constraints = RigidbodyConstraints2D.FreezeRotation;
		}
	}

	/// <summary>
	/// Shows and animates the icicle while the state is still RESPAWNING, so Fall is ignored for
	/// the 0.5 s before Respawn.
	/// </summary>
	private void RespawnWait() {
		GetComponent<SpriteRenderer> ().enabled = true;
		GetComponent<PolygonCollider2D> ().enabled = true;
		GetComponent<AnimatedElement> ().start ();
		GetComponent<AnimatedElement> ().setFrame (GetComponent<SpriteRenderer> (), 0);
		Invoke ("Respawn", 0.5f);
	}

	private void Respawn() {
		state = STATE.IDLE;
	}

	// Update is called once per frame
	void FixedUpdate () {
		if (state == STATE.FALLING) {
			// Vertical speed drops by 5 each physics step and x speed is zeroed. From rest, with
			// the default cap of 300 and nothing else acting, the cap is reached after 60 steps.
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y - 5);
			if (GetComponent<Rigidbody2D>().velocity.y < -terminalVelocity) {
				GetComponent<Rigidbody2D>().velocity = new Vector2(0, -terminalVelocity);
			}
		}
	}

	public void Explode() {
		if (state == STATE.FALLING) {
			// Y is frozen again so the hidden icicle stays where it is put back at startY.
			GetComponent<Rigidbody2D> ().constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
			state = STATE.RESPAWNING;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			GetComponent<SpriteRenderer> ().enabled = false;
			GetComponent<PolygonCollider2D> ().enabled = false;

            // Pitch varies randomly between -0.5 and 1.5.
            SoundManager.instance.playPitchedSoundInRangeWithoutCooldown("icicle_break", transform.position, UnityEngine.Random.Range(-0.5f, 1.5f), 0.8f);
			// Pieces spawn offset (4, 6), (0, 0) and (-4, -6) from the icicle. Each later piece
			// gets half the previous one's upward speed, e.g. 200, then 100, then 50.
			GameObject temp = Instantiate (IcicleParticle3, RalnozoUtils.Vector3to2 (this.transform.position) + new Vector2 (4, 6), Quaternion.identity) as GameObject;
			float randomX1 = Random.Range (0f, 100f);
			if (Random.Range (0, 1) == 0) {
				randomX1 *= -1;
			}
			Vector2 moveVector1 = new Vector2 (randomX1 + Random.Range (100f, 100f), Random.Range (100f, 300f));
			temp.GetComponent<Rigidbody2D> ().velocity = moveVector1;
			GameObject temp1 = Instantiate (IcicleParticle2, RalnozoUtils.Vector3to2 (this.transform.position), Quaternion.identity) as GameObject;
			randomX1 = Random.Range (0f, 100f);
			if (Random.Range (0, 1) == 0) {
				randomX1 *= -1;
			}
			Vector2 moveVector2 = new Vector2 (randomX1 + Random.Range (100f, -100f), moveVector1.y / 2);
			temp1.GetComponent<Rigidbody2D> ().velocity = moveVector2;
			GameObject temp2 = Instantiate (IcicleParticle1, RalnozoUtils.Vector3to2 (this.transform.position) + new Vector2 (-4, -6), Quaternion.identity) as GameObject;
			randomX1 = Random.Range (0f, 100f);
			if (Random.Range (0, 1) == 0) {
				randomX1 *= -1;
			}
			Vector2 moveVector3 = new Vector2 (Random.Range (100f, -100f), moveVector2.y / 2);
			temp2.GetComponent<Rigidbody2D> ().velocity = moveVector3;

			Instantiate (HitEffect, RalnozoUtils.Vector3to2 (this.transform.position) + new Vector2 (8, 9), Quaternion.identity);
			transform.position = new Vector2 (transform.position.x, startY);
			Invoke ("RespawnWait", respawnTime);
		}
	}
}
