/*
 * A breakable block that registers with Level on Start. When a player contact meets the normal
 * test, it hides its own sprite and collider, throws two physics pieces apart with a puff, and
 * stops the pieces once they fall far enough. Enabling the object restores the whole block.
 */
using UnityEngine;

public class BreakBlock : MonoBehaviour
{
    public SpriteRenderer sRenderer;
    public BoxCollider2D col;
    public GameObject leftPart;
    public GameObject rightPart;
    public float xOffset = 8.0f;
	public AnimatedElement puff;
    void OnEnable()
    {
        Reset();
    }

    void Start()
    {        
        Level.instance.AddBreakBlock(this);
    }

    // Update is called once per frame
    void Update()
    {
        // Once either piece's local y drops below -500, ActivatePieces(false) moves both back,
        // freezes them and hides them.
        if(leftPart.transform.localPosition.y < -500 || rightPart.transform.localPosition.y < -500)
        {
            ActivatePieces(false);
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        bool hitValid = false;

        if(collision.gameObject.tag.Contains("Player"))
        {
            foreach(var contact in collision.contacts)
            {
                // A contact counts only if its normal has an upward component above 0.25, which is
                // within about 75 degrees of straight up. One such contact is enough.
                if(Vector3.Dot(contact.normal, Vector2.up) > 0.25f)
                {
                    hitValid = true;
                    break;
                }
            }

            if(hitValid)
            {
                SoundManager.instance.playSound("break_block", 0.8f, false, 1.0f);

                SetMainBlockActive(false);
                ActivatePieces(true);
            }
        }
    }

    public void SetMainBlockActive(bool active)
    {
        sRenderer.enabled = active;
        col.enabled = active;
    }

    public void ActivatePieces(bool active)
    {
        // On every call, activating or not, both pieces are first placed at the block position
        // shifted xOffset units on x.
        ResetPieces();

        leftPart.GetComponent<Rigidbody2D>().isKinematic = !active;
        rightPart.GetComponent<Rigidbody2D>().isKinematic = !active;

        leftPart.GetComponent<SpriteRenderer>().enabled = active;
        rightPart.GetComponent<SpriteRenderer>().enabled = active;

        if(active)
        {
            // The left piece gets an x speed between -100 and -50 and the right piece between 50
            // and 100. Both get an upward speed of 100 to 200, so they fly apart.
            leftPart.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(-50.0f, -100.0f), UnityEngine.Random.Range(100.0f, 200.0f));
            rightPart.GetComponent<Rigidbody2D>().velocity = new Vector2(UnityEngine.Random.Range(50.0f, 100.0f), UnityEngine.Random.Range(100.0f, 200.0f));
			leftPart.GetComponent<AnimatedElement>().start();
			rightPart.GetComponent<AnimatedElement>().start();
			puff.start();
		}
        else
        {
            // Zeroing velocity along with setting isKinematic keeps frozen pieces from carrying
            // motion into the next break.
            leftPart.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            rightPart.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
    }

    public void Reset()
    {
        SetMainBlockActive(true);
        ActivatePieces(false);
    }

    private void ResetPieces()
    {
        Vector3 offset = new Vector3(xOffset, 0);
        leftPart.transform.position = transform.position + offset;
        rightPart.transform.position = transform.position + offset;
    }
}
