/*
 * Fire brick that, once the player touches it or enters an area around it, starts its own
 * animation. After a delay it shows the fire child for fire_duration seconds, then resets and
 * hides it. anim.started is checked first so that a running animation is not retriggered.
 */
using UnityEngine;
using System.Collections;

public class Fire : MonoBehaviour {
	public GameObject fire;
	public float fire_delay;
	public float fire_duration;

	private AnimatedElement anim;

	public LayerMask playerMask;
	// Use this for initialization
	void Awake () {
		anim = GetComponent<AnimatedElement> ();
	}

	// Update is called once per frame
	void Update () {
		maskDetection();
	}

	void OnCollisionEnter2D(Collision2D collision) {
		if (collision.gameObject.tag.Contains ("Player") && !anim.started) {
			// An unrotated brick fires only when the player is above it; any z rotation lets
			// contact from any side trigger it.
			if ((collision.transform.position.y > transform.position.y && this.transform.localRotation.eulerAngles.z == 0) ||
				this.transform.localRotation.eulerAngles.z != 0) {
				anim.start ();
				Player pc = collision.gameObject.GetComponent<Player> ();

				float delay = fire_delay;
				// A player pressed against a wall gets the fixed 0.35 s delay instead of
				// fire_delay.
				if (pc.leftColliding || pc.rightColliding) {
					delay = 0.35f;
				}

				StartCoroutine (PlayFire(delay));
			}
		}
	}

	IEnumerator PlayFire(float delay){

		yield return new WaitForSeconds(delay);
        SoundManager.instance.playSound("fire_brick_flame", 1f);
		fire.SetActive(true);
		fire.GetComponent<AnimatedElement> ().start ();
		yield return new WaitForSeconds(fire_duration);
		fire.GetComponent<AnimatedElement> ().reset ();
		fire.SetActive(false);

	}

	void maskDetection() {
		if (anim.started) {
			return;
		}
		BoxCollider2D box = this.gameObject.GetComponent<BoxCollider2D>();
		// The checked area is 1 unit wider on each side and 2 units shorter at top and bottom than
		// the box.
		Vector2 p0 = new Vector2(box.bounds.min.x - 1f, box.bounds.min.y + 2);
		Vector2 p1 = new Vector2(box.bounds.max.x + 1, box.bounds.max.y - 2);
		Collider2D col = Physics2D.OverlapArea(p0, p1, playerMask);
		if (col != null) {
			if ((col.gameObject.transform.position.y > transform.position.y && this.transform.localRotation.eulerAngles.z == 0) ||
				this.transform.localRotation.eulerAngles.z != 0) {
				anim.start ();
				float delay = fire_delay;

					delay = 0.35f;

				StartCoroutine (PlayFire(delay));
			}
		}
	}
}
