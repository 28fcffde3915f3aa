/*
 * Steers a fly that curves once it gets near playerPos and removes itself one second after the
 * player starts dying.
 */
using UnityEngine;

public class Fly : MonoBehaviour
{
    public Vector2 playerPos;
    Vector2 initialVelocity;
    Rigidbody2D rb;
    bool curving = false;
    bool dead = false;

    public Sprite[] flashSprites = null;
	public Sprite[] flySprites = null;
    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        initialVelocity = rb.velocity;
    }
	
    void FixedUpdate()
    {
		//remove tag when it is offscreen
        if (transform.position.x > 222 || transform.position.x < 0) 
        {
            // Outside x 0 to 222 the "Default" tag replaces the fly's tag.
            gameObject.tag = "Default";
        }

        if (Player.instance.dying && !dead)
        {
            dead = true;
            // Setting dead stops Die from being scheduled again on later steps.
            Invoke("Die", 1f);
        }

        // The check compares rounded values against a strict ±5 window. With playerPos (100, 50)
        // and the fly at (104.6, 52), x rounds to 105, 105 < 105 is false, and curving stays off.
        // Once curving is set it is never cleared.
        if (Mathf.Round(transform.position.x) > Mathf.Round(playerPos.x) - 5)
            if (Mathf.Round(transform.position.x) < Mathf.Round(playerPos.x) + 5)
                if (Mathf.Round(transform.position.y) > Mathf.Round(playerPos.y) - 5)
                    if (Mathf.Round(transform.position.y) < Mathf.Round(playerPos.y) + 5)
                        curving = true;

        if (curving)
        {
            // A fly launched mostly sideways loses horizontal speed by dividing by 1.02 each step,
            // and any other fly gains it by multiplying. Both gain 20 upward per step, capped at
            // 300.
            if (Mathf.Abs(initialVelocity.x) > Mathf.Abs(initialVelocity.y))
                rb.velocity = new Vector2(rb.velocity.x / 1.02f, rb.velocity.y + 20);
            else
                rb.velocity = new Vector2(rb.velocity.x * 1.02f, rb.velocity.y + 20);

            if (rb.velocity.y > 300)
                rb.velocity = new Vector2(rb.velocity.x, 300);
        }
    }
    void Die()
    {
        Destroy(gameObject);
    }
}
