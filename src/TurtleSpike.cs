using UnityEngine;

/// <summary>
/// A spike shot by TurtleSnailOnPath. It flies straight from InitShot and goes back to the pool it
/// came from when it touches scenery or after lifeTime seconds.
/// </summary>
public class TurtleSpike : MonoBehaviour
{
    public float speed = 150f;
    public float lifeTime = 2f;

    private ObjectPool parentPool;
    private Vector2 shotDirection;
    private float activeTimer;
    private bool isActive;

    // Components
    private Rigidbody2D rb2d;
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        rb2d = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    /// <summary>
    /// The direction is expected normalized; the spike keeps the turtle's rotation and is mirrored
    /// by an x scale of -1 when flip is set.
    /// </summary>
    public void InitShot(Vector3 position, Vector2 direction, Quaternion rotation, Sprite sprite, bool flip, ObjectPool pool)
    {
        parentPool = pool;
        shotDirection = direction;
        activeTimer = 0;
        isActive = true;

        transform.position = position;
        transform.rotation = rotation;
        transform.localScale = new Vector3(flip ? -1 : 1, 1, 1);

        if (sprite != null && spriteRenderer != null)
        {
            spriteRenderer.sprite = sprite;
        }

        // With a body the physics moves the spike; without one FixedUpdate does.
        if (rb2d != null)
        {
            rb2d.velocity = shotDirection * speed;
        }
    }

    void FixedUpdate()
    {
        if (!isActive)
        {
            return;
        }

        if (rb2d == null)
        {
            transform.position += (Vector3)(shotDirection * speed * Time.fixedDeltaTime);
        }

        activeTimer += Time.fixedDeltaTime;
        // Strict comparison: it ends on the first step after lifeTime has passed.
        if (activeTimer > lifeTime)
        {
            End();
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (isActive && IsColliderWall(coll))
        {
            End();
        }
    }

    private bool IsColliderWall(Collider2D coll)
    {
        return coll.gameObject.layer == LayerMask.NameToLayer("scenery");
    }

    void End()
    {
        isActive = false;
        activeTimer = 0;

        if (rb2d != null)
        {
            rb2d.velocity = Vector2.zero;
        }

        // AddObject deactivates the spike until the next volley takes it again.
        parentPool.AddObject(gameObject);
    }
}
