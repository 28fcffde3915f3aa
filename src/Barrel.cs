/*
 * A barrel that waits briefly after spawning, then rolls sideways at a fixed speed once it touches
 * scenery or a cloud platform, turning around when a wall is ahead and breaking apart on spikes.
 * Start takes the roll direction from the horizontal scale and starts a quarter-second timer.
 * Either that timer or leaving scenery arms bouncing, the LayerSwap timer and the deadly trigger.
 * Update drives the velocity only after a landing has set ReadyToRoll. ExplodeAndDestroy spawns
 * the effect and pieces only when the barrel is in view, clears the smoke and destroys the barrel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Barrel : MonoBehaviour
{
    public SpriteRenderer SpriteRen;
    public GameObject ExplodeEffect;
    public ConstantParticles Smoke;
    
    [Header("Broken pieces")]
    public GameObject Left;
    public GameObject Middle;
    public GameObject Right;

    public float RollSpeed;
    public Collider2D DeadlyTrigger;

    private bool ReadyToBounce = false;
    private bool ReadyToRoll;
    private Camera cachedCamera;
    // Start is called before the first frame update
    void Start()
    {
        cachedCamera = Camera.main;
        // Gives RollSpeed the sign of localScale.x, so RollSpeed 40 with a scale x of -1 becomes
        // -40 and the barrel rolls left.
        RollSpeed = Mathf.Abs(RollSpeed) * Mathf.Sign(transform.localScale.x);

        StartCoroutine(ReadyClock());
    }

    IEnumerator ReadyClock()
    {
        yield return new WaitForSeconds(0.25f);
        ReadyToBounce = true;
        GetComponent<LayerSwap>().StartTimer();
        DeadlyTrigger.enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(ReadyToRoll)
        {
            // Only the x velocity is replaced each frame, so gravity still acts on y.
            GetComponent<Rigidbody2D>().velocity = new Vector2(RollSpeed, GetComponent<Rigidbody2D>().velocity.y);

            float dist = 14f;

            // Casts 14 units ahead in the direction of travel against scenery only; any hit
            // reverses the speed and mirrors the sprite.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, new Vector2(Mathf.Sign(RollSpeed), 0), dist, LayerMask.GetMask("scenery"));

            if(hit.collider != null)
            {
                RollSpeed = RollSpeed * -1;
                transform.localScale = new Vector3(Mathf.Sign(RollSpeed), 1);

                GetComponent<Rigidbody2D>().velocity = new Vector2(RollSpeed, GetComponent<Rigidbody2D>().velocity.y);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if(ReadyToBounce)
        {
            if (coll.gameObject.layer == LayerMask.NameToLayer("scenery") || coll.gameObject.layer == LayerMask.NameToLayer("CloudPlatform"))
            {
                if (!ReadyToRoll)
                {
                    ReadyToRoll = true;
                }
            }
        }

        if (coll.gameObject.CompareTag("Spike"))
        {
            ExplodeAndDestroy();
        }
    }

    /// <summary>
    /// Leaving scenery arms the barrel in the same way as ReadyClock, which can happen before the
    /// 0.25 second timer ends.
    /// </summary>
    private void OnTriggerExit2D(Collider2D coll)
    {
        if(coll.gameObject.layer == LayerMask.NameToLayer("scenery"))
        {
            ReadyToBounce = true;
            GetComponent<LayerSwap>().StartTimer();
            DeadlyTrigger.enabled = true;
        }
    }

    private void Explode()
    {
        // The effect and pieces spawn only while the barrel is below camera y plus
        // orthographicSize, the top edge of the view; the smoke is cleared either way.
        if(transform.position.y - cachedCamera.transform.position.y < cachedCamera.orthographicSize)
        {
            //Instantiate particle effects
            Instantiate(ExplodeEffect, transform.position, Quaternion.identity);

            // The three pieces spawn 10 units to the left, 15 up and 10 to the right, and are
            // thrown outward and upward at a vertical speed of 150.
            GameObject LeftExpPiece = Instantiate(Left, transform.position + Vector3.left * 10, Quaternion.identity);
            LeftExpPiece.GetComponent<Rigidbody2D>().velocity = new Vector2(-100, 150);

            GameObject MidExpPiece = Instantiate(Middle, transform.position + Vector3.up * 15, Quaternion.identity);
            MidExpPiece.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 150);

            GameObject RightExpPiece = Instantiate(Right, transform.position + Vector3.right * 10, Quaternion.identity);
            RightExpPiece.GetComponent<Rigidbody2D>().velocity = new Vector2(100, 150);

            
        }
        Smoke.HardClear();
    }

    public void ExplodeAndDestroy()
    {
        Explode();
        Destroy(gameObject);
    }
}
