/*
 * Moves a sprite at a constant velocity, makes it leap once in a physics-driven arc with splash
 * particles, then hides it and lets it keep drifting. Update moves the sprite and triggers the
 * jump, and the jumping flag hands motion to the Rigidbody2D while JumpAnim runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fish : MonoBehaviour
{
    public bool shouldJump = false;
	public Sprite jumpSprite1;
    public Sprite jumpSprite2;
    public Sprite hiddenSprite;
    public Vector3 speed;
    public float jumpX;
    public float jumpY;
    public float jumpHeight = 0;
    public float killHeight;
    public Particles splash;

    SpriteRenderer sr;
    /// <summary>
    /// Sets the jump's horizontal sign: true gives +jumpX, false gives -jumpX.
    /// </summary>
    bool left = false;
    public bool Left {
        get {
            return left;
        } 
        set {
            left = value;
        }
    }

    /// <summary>
    /// Set when the jump starts and never cleared, so each fish jumps only once.
    /// </summary>
    bool mid = false;
    bool shouldDie = false;
    bool jumping = false;

    void Start() {
        sr = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        Vector3 pos = transform.localPosition;
        if (!jumping) {
            // Scripted drift in local space, for example speed (0,2,0) over a 0.5 second frame
            // adds 1 to y.
            pos = pos + speed * Time.deltaTime;
            transform.localPosition = pos;
        }

        if (pos.y > Player.instance.transform.position.y + killHeight && !shouldDie) {
            Destroy(gameObject);
        }

        if (shouldJump && pos.y > jumpHeight && !mid) {
            mid = true;
            StartCoroutine(JumpAnim(false));
        }
    }

    IEnumerator JumpAnim(bool die = false) {
        jumping = true;
        GetComponent<Rigidbody2D>().velocity = new Vector2(jumpX * (left ? 1 : -1), jumpY);
        // Non-kinematic lets gravity and the velocity set above carry the arc.
        GetComponent<Rigidbody2D>().isKinematic = false;

        EmitParticle(splash, 6, new Vector2(-2,2), new Vector2(0,2), new Vector2(-40,40), new Vector2(20,40), 1, 1);

        sr.sortingOrder = -3;
        sr.sprite = jumpSprite1;
        yield return new WaitForSeconds(0.3f);
        sr.sprite = jumpSprite2;
        yield return new WaitForSeconds(0.3f);

        EmitParticle(splash, 6, new Vector2(-2,2), new Vector2(-16,-10), new Vector2(-40,40), new Vector2(20,40), 1, 1);

        if (die) {
            Destroy(gameObject);
        } else {
            // The body becomes kinematic again, and clearing jumping below lets Update resume the
            // drift.
            sr.sprite = hiddenSprite;
            sr.sortingOrder = -4;
            GetComponent<Rigidbody2D>().isKinematic = true;
        }

        jumping = false;
    }

    public void EmitParticle(Particles p, int count, Vector2 x_range, Vector2 y_range, Vector2 x_vel_range, Vector2 y_vel_range, float scale, float lifetime) {
        for (int i = 0; i < count; i++) {
            // Each particle starts at a random offset from the fish, one unit further in z, with a
            // random velocity.
            p.Add(transform.position + new Vector3(Random.Range(x_range.x, x_range.y), Random.Range(y_range.x, y_range.y), 1), new Vector3(Random.Range(x_vel_range.x, x_vel_range.y), Random.Range(y_vel_range.x, y_vel_range.y), 0), 1, scale, 1, lifetime, 0);
        }
    }
}
