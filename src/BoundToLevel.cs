/*
 * Keeps a rising body below the top of the level's terrain. While the Rigidbody2D moves upward,
 * each frame finds the topmost active chunk and compares its top edge with the top of this
 * object's box collider. If the collider pokes above, it makes the EnemyFlying on the same object
 * bounce downward.
 */
using UnityEngine;

public class BoundToLevel : MonoBehaviour {
	private BoxCollider2D coll;
	private Rigidbody2D rb;

	// Use this for initialization
	void Start () {
		coll = GetComponent<BoxCollider2D> ();
		rb = GetComponent<Rigidbody2D> ();
    }

	// Update is called once per frame
	void Update () {
		// Only rising bodies are checked, so a body already falling back is never bounced again
		// here.
		if (rb.velocity.y > 0)
		{
            // Stays 0 if no chunk is active, so then any collider top above y = 0 triggers a
            // bounce.
            float landscape_top_pos = 0.0f;

            // Scans from the end of the list, so the last active chunk in list order sets the
            // ceiling.
            for ( int i = Level.instance.chunks.Count - 1; i >= 0; i-- )
            {
                if( Level.instance.chunks[i].gameObject.activeInHierarchy )
                {
                    float landscape_height = Level.instance.chunks[i].getHeight();

                    float landscape_y = Level.instance.chunks[i].transform.position.y;

                    landscape_top_pos = landscape_y + landscape_height;

                    break;
                }
            }


            // Uses half the collider size above the transform position; the collider offset and
            // the object's scale are not taken into account.
            float collidor_top_pos = this.transform.position.y + coll.size.y / 2;

            if (collidor_top_pos > landscape_top_pos)
            {
                // A normal of Vector2.down flips only the y part of the direction, e.g. (0.6, 0.8)
                // becomes (0.6, -0.8).
                GetComponent<EnemyFlying>().Bounce(rb.velocity.normalized, Vector2.down);
            }
        }
	}
}
