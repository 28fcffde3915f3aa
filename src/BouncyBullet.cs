/*
 * A projectile that breaks into two pieces when it touches scenery, platforms, deadly objects or
 * the player, but only after it is armed, and that the player can stomp to bounce. ReadyToDie
 * becomes true after bulletDieTime seconds or when the bullet leaves scenery; until then, contact
 * with those layers is ignored. SetLaunchDir sets the facing and may swap the piece prefabs that
 * KillBullet later spawns. KillBullet clears the smoke, spawns the effect, pieces and sound only
 * near the visible area, then destroys the bullet. Other colliders can also reach it through
 * SendMessage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BouncyBullet : MonoBehaviour
{
    public GameObject LeftPiece;
    public GameObject RightPiece;
    public ConstantParticles Smoke;
    public GameObject ExplodeEffect;
    bool m_FacingRight;

    bool ReadyToDie = false;

    public float bulletDieTime = .5f;
    private Camera cachedCamera;

    public bool FacingRight
    {
        get
        {
            return m_FacingRight;
        }
        set
        {
            m_FacingRight = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        cachedCamera = Camera.main;
        StartCoroutine(ReadyClock());
    }

    IEnumerator ReadyClock()
    {
        yield return new WaitForSeconds(bulletDieTime);
        ReadyToDie = true;
        
    }

    private void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.gameObject.layer == LayerMask.NameToLayer("scenery"))
        {
            ReadyToDie = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        int layer = coll.gameObject.layer;

        if (coll.transform.parent != null)
        {
            // A collider whose parent is tagged Bullet gets that parent's KillBullet called
            // whether or not this bullet is armed. DontRequireReceiver keeps this from erroring
            // when the parent has no such method.
            if (coll.transform.parent.tag == "Bullet")
            {
                coll.transform.parent.SendMessage("KillBullet", SendMessageOptions.DontRequireReceiver);
            }
            
        }

        if (layer == LayerMask.NameToLayer("scenery") || layer == LayerMask.NameToLayer("CloudPlatform") || layer == LayerMask.NameToLayer("deadly") || layer == LayerMask.NameToLayer("player"))
        {

            if (ReadyToDie)
            {
                KillBullet();
            }

        }
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        bool killed = false;
        // The tag is matched by substring, so any tag containing "Player" counts.
        if (collision.gameObject.tag.Contains("Player"))
        {
            foreach (ContactPoint2D contact in collision.contacts)
            {
                // A contact counts when its normal has a non-negative dot with (0,-1), so sideways
                // normals pass too, and the player's DeltaVelocity direction is more than 0.2
                // downward. For example, (1,-1) normalised gives about 0.71.
                if (Vector3.Dot(contact.normal, new Vector3(0, -1)) >= 0f)
                {
                    if (Vector2.Dot(Player.instance.DeltaVelocity.normalized, Vector2.down) > 0.2f)
                    {
                        killed = true;
                        break;
                    }
                }
            }

            if (killed)
            {

                Vector3 vel = collision.collider.gameObject.GetComponentInParent<Rigidbody2D>().velocity;

                // The player is launched up at 300 and sideways at 100 in the sign of
                // CurrentHorizontalVel; Mathf.Sign returns 1 for zero, so a player with no
                // horizontal speed goes right.
                vel.y = 300;
                vel.x = Mathf.Sign(vel.x) * 100f;
                vel.x = Mathf.Sign(collision.collider.gameObject.GetComponentInParent<Player>().CurrentHorizontalVel) * 100f;
                collision.collider.gameObject.GetComponentInParent<Rigidbody2D>().velocity = vel;

                // A stomp refills the player's jumps before the bullet is removed.
                Player.instance.ReplenishJumpCount();
                KillBullet();
            }
        }
    }

    public void SetLaunchDir(Vector2 dir)
    {
        // For a unit dir, only directions within about 26 degrees of straight left (dot above 0.9)
        // count as facing left. Swapping the prefabs works with the mirroring in KillBullet.
        if (Vector2.Dot(dir, Vector2.left) > .9f)
        {
            m_FacingRight = false;
            var temp = LeftPiece;
            LeftPiece = RightPiece;
            RightPiece = temp;
        }
        else 
        {
            m_FacingRight = true;
        }

        

    }


	//SENDMESSAGE CALLED BY OTHER COLLIDERS
	public void KillBullet()
	{
		Smoke.HardClear();

		// The extra 64 units let the explosion show slightly above the top edge of the view.
		if(transform.position.y - cachedCamera.transform.position.y < cachedCamera.orthographicSize + 64)
		{
			//Instantiate particle effects
			Instantiate(ExplodeEffect, transform.position, Quaternion.identity);

			GameObject LeftExpPiece = Instantiate(LeftPiece, transform.position + Vector3.left * 10, Quaternion.identity);
			LeftExpPiece.GetComponent<Rigidbody2D>().velocity = new Vector2(-50, 50);

			GameObject RightExpPiece = Instantiate(RightPiece, transform.position + Vector3.right * 10, Quaternion.identity);
			RightExpPiece.GetComponent<Rigidbody2D>().velocity = new Vector2(50, 50);

            // For a left-facing bullet both pieces are flipped horizontally, and their y scale is
            // set to 1.
            if(!m_FacingRight)
            {
                LeftExpPiece.transform.localScale = new Vector3(LeftExpPiece.transform.localScale.x * -1, 1);
                RightExpPiece.transform.localScale = new Vector3(RightExpPiece.transform.localScale.x * -1, 1);
            }

            SoundManager.instance.playSoundInRange("enemy_hit3", transform.position, .8f, false, 1.0f, true);
        }

        Destroy(gameObject);
	}
}
