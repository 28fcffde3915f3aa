/*
 * Shatters an egg shell on landing. When it touches CloudPlatform or scenery, or the player, it
 * hides its own sprite and collider and scatters physics fragments. One second later it shrinks
 * the fragments, then destroys itself half a second after that.
 */
using UnityEngine;
using DG.Tweening;

public class ShellFragments : MonoBehaviour {

	public GameObject[] fragments;

	public void Explode () {
		for (int i = 0; i < fragments.Length; i ++)
		{
			fragments [i].GetComponent<Rigidbody2D> ().isKinematic = false;
			// The int overload of Random.Range is used, so the speeds are whole numbers.
			fragments [i].GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-100, 100), Random.Range(200, 100));
			fragments [i].GetComponent<BoxCollider2D> ().enabled = true;
			fragments [i].GetComponent<SpriteRenderer> ().enabled = true;
		}
	}

	public void OnCollisionEnter2D(Collision2D coll)
    {
		if (coll.gameObject.layer == LayerMask.NameToLayer("CloudPlatform") || (coll.gameObject.layer == LayerMask.NameToLayer("scenery")))
        {
			Explode ();
			// Timeline: the fragments shrink from 1.0 s to 1.2 s, and the object is destroyed at
			// 1.5 s after impact.
			Invoke("DelayedLayerSwap", 1f);
            GetComponent<SpriteRenderer>().enabled = false;
            // Turning off the collider and freezing the body stops further collisions from setting
            // off a second explosion.
            GetComponent<Collider2D>().enabled = false;
            GetComponent<Rigidbody2D>().isKinematic = true;

			SoundManager.instance.playSoundInRange ("egg_break", transform.position, 0.8f, false, 1.0f, true);
		}

		if (coll.gameObject.tag == "Player")
		{
			Player player = Player.instance;
			if (player)
			{
				Explode ();
				Invoke("DelayedLayerSwap", 1f);
				GetComponent<SpriteRenderer>().enabled = false;
				GetComponent<Collider2D>().enabled = false;
				GetComponent<Rigidbody2D>().isKinematic = true;

				SoundManager.instance.playSoundInRange ("egg_break", transform.position, 0.8f, false, 1.0f, true);
				// Hitting the player also shatters the shell, and it kills the player.
				player.StartDeath(false);
			}
		}
    }

	private void DelayedDestroy()
	{
		Destroy (this.gameObject);
	}

	private void DelayedLayerSwap()
	{
		for (int i = 0; i < fragments.Length; i++)
		{
			fragments [i].transform.DOScale (0.001f, 0.2f);
		}
		Invoke ("DelayedDestroy", 0.5f);
	}
}
