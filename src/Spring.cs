/*
 * Launches the player when its collider enters the trigger. The velocity is picked from whichever
 * axis direction lies along. A cooldown coroutine blocks repeat launches for cooldown seconds. The
 * jump count is refilled, and a sound and animation play on each launch.
 */
using UnityEngine;
using System.Collections;

public class Spring : MonoBehaviour {

	public Vector2 direction;

	private float horizontalMomentum = 120;
	private Vector2 springPowerUP = new Vector2 (0, 495);
	private Vector2 springPowerLEFT = new Vector2 (-160, 300);
	private Vector2 springPowerRIGHT = new Vector2 (160, 300);
	private Vector2 springPowerDOWN = new Vector2 (0, -100);
    private bool springable = true;
	public float cooldown = 0.5f;

	public AnimatedElement animator;

    void OnEnable()
    {
        // Reactivating the object stops its coroutines, which would leave springable stuck at
        // false, so it is set back to true here.
        springable = true;
    }

	void OnTriggerEnter2D(Collider2D collider) {
        if (collider.gameObject.tag.Contains("Player") && springable)
        {
            springable = false;
            StartCoroutine(StartCooldown());
			SoundManager.instance.playSound("spring", 0.8f, false, 1.0f);
            // The Player and Rigidbody2D are taken from the root of the touching collider's
            // hierarchy.
            GameObject player = collider.transform.root.gameObject;
			player.GetComponent <Player> ().ReplenishJumpCount ();


			// A dot product above 0.9 means direction lies within about 25° of that axis. Anything
			// that matches none of the axes falls through to the downward push.
			if (Vector2.Dot(direction, Vector2.up) > 0.9f)
			{
				// The sign of the player's x scale keeps the horizontal speed matched to the way
				// the player is facing. With a scale of -1, x is -120.
				float horizontal = player.transform.localScale.x * horizontalMomentum;
				player.GetComponent<Rigidbody2D>().velocity = new Vector2(horizontal, springPowerUP.y);
			}
			else if (Vector2.Dot(direction, Vector2.right) > 0.9f)
			{
				player.GetComponent<Rigidbody2D>().velocity = springPowerRIGHT;
			}
			else if (Vector2.Dot(direction, Vector2.left) > 0.9f)
			{
				player.GetComponent<Rigidbody2D>().velocity = springPowerLEFT;

			}
			else
			{
				player.GetComponent<Rigidbody2D>().velocity = springPowerDOWN;
			}
			animator.start ();
		}
	}

	IEnumerator StartCooldown(){
		yield return new WaitForSeconds (cooldown);
        springable = true;
	}

	public void SetDirection(float angle)
	{
		// ensure a vector aligned to a major axis
		direction = RalnozoUtils.RotateVec2(direction, 90f);
		direction.x = Mathf.Round (direction.x);
		direction.y = Mathf.Round (direction.y);
	}
}
