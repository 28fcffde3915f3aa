/*
 * Runs a stomp cycle through EnemyFlying.CurrentDirection. StartMovement freezes the body for one
 * second, then Stomp sends it downward. StartAscent freezes it again for one second, then Ascend
 * sends it upward. FixedUpdate keeps it climbing until it is back at the height recorded in Start,
 * then points it horizontally toward the player. The stomping and Ascending flags gate each step,
 * so each entry point acts only in its own phase.
 */
using UnityEngine;

public class Stomper : MonoBehaviour {

    public Sprite[] stompingSprites;
    public int stompingFPS;


    protected FrameAnimation stompingDown = new FrameAnimation();

    public BoxCollider2D groundCollider;

    public bool printing;

    public bool stomping;
    private bool Ascending = false;

    private float startY;

    // Use this for initialization
    void Start () {
        // Height the ascent returns to; FixedUpdate compares against it every step.
        startY = transform.position.y;
    }

    public void StartMovement()
    {
        if (!Ascending && !stomping)
        {
            GetComponent<EnemyAnimWalking>().enabled = false;
            // Holds the enemy still horizontally, with its walking animation off, during the
            // one-second wind-up before Stomp.
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
            Invoke("Stomp", 1f);
        }
    }

    void Stomp()
    {
        if (!Ascending)
        {
            GetComponent<EnemyAnimWalking>().enabled = true;


            // None | FreezeRotation equals FreezeRotation, so this releases the X freeze set
            // during the wind-up.
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None | RigidbodyConstraints2D.FreezeRotation;
            GetComponent<EnemyFlying>().CurrentDirection = new Vector2(0, -1);
            stomping = true;
        }
    }

    public void StartAscent()
    {
        if (stomping && !Ascending)
        {
            stomping = false;
            GetComponent<EnemyAnimWalking>().enabled = false;
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
            Invoke("Ascend", 1f);
            if (printing) print("ascending");
        }
    }

    void Ascend()
    {
        GetComponent<EnemyAnimWalking>().enabled = true;
        GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;
        GetComponent<EnemyFlying>().CurrentDirection = new Vector2(0, 1);
        Ascending = true;
    }

    void FixedUpdate () {
	
        if (!GetComponent<EnemyFlying>().dead)
        {
            if (stomping)
            {
                
                if (printing) print(GetComponent<Rigidbody2D>().velocity.y);
            }
            else if (Ascending)
            {
                if (printing) print("not stomping");
                // While below the start height, the upward direction and X freeze are set again
                // each step so the climb stays vertical.
                if (transform.position.y < startY)
                {
                    GetComponent<EnemyFlying>().CurrentDirection = new Vector2(0, 1);
                    GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
                }
                else
                {
                    Ascending = false;
                    GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
                    // Faces the player horizontally; if the player is at the same x, normalizing
                    // the zero vector gives a zero direction.
                    GetComponent<EnemyFlying>().CurrentDirection = new Vector2(Player.instance.transform.position.x - transform.position.x, 0).normalized;
                }
            }
        }
	}
}
