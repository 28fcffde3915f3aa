/*
 * Holds the player fast on contact. A collision with an object carrying the player's tag, while
 * the block is stickable and nobody is stuck, calls StickPlayer. StickPlayer records the offset
 * from block to player, shows a child blob, spawns particles, and turns off input and velocity.
 * Each Update then pins the player at that offset and waits for a fresh mouse press outside the
 * screen's top band. That press launches a jump, and coroutines give back input after 0.05 s and
 * stickability after m_Cooldown. When the player is dying, release is forced.
 */
using UnityEngine;
using System.Collections;

public class StickyBlock : MonoBehaviour
{
    public GameObject m_StuckBlob; 
    public GameObject m_StickyParticle;
    public BoxCollider2D m_StickyTrigger;
    public float m_ReleaseForce = 200f;
    public bool m_SetCharRot = false;
    /// <summary>
    /// Upper bound for Random.Range(2, n), which excludes n for ints, so the default 4 spawns 2 or
    /// 3 particles.
    /// </summary>
    public int m_ParticlesToSpawn = 4;

    private Player m_PlayerInstance;
    /// <summary>
    /// Player position minus block position at the moment of sticking; each stuck Update adds it
    /// back to the block position.
    /// </summary>
    private Vector2 m_RelativeContactPoint;
    private bool m_Stuck = false;
    /// <summary>
    /// Button state from the last jumpDetect call, so only a press that has just begun releases the
    /// player.
    /// </summary>
    private bool m_OldMouseButton = false;
    private bool m_PlayerFound = false;
    private Vector2 m_BlobContact;
    private GameObject m_BlobInstance;
    private bool m_StuckToBottom = false;
    /// <summary>
    /// False from sticking until StickableCooldown finishes after a launch; collisions in that
    /// window are ignored.
    /// </summary>
    private bool m_Stickable = true;
    /// <summary>
    /// Set 0.06 s after sticking by ReleaseCooldown and cleared by each releasePlayer, so no
    /// release can happen sooner.
    /// </summary>
    private bool m_Releasable = false;
    private float m_Cooldown = 0.5f;

    void OnEnable()
    {
        m_Stuck = false;
        m_Stickable = true;
    }

    void Awake()
    {
        m_BlobInstance = (GameObject)GameObject.Instantiate(m_StuckBlob, transform.position, UnityEngine.Quaternion.identity);
        m_BlobInstance.transform.parent = transform;
        m_BlobInstance.SetActive(false);
    }

    void Update()
    {
        // Player.instance is read once here and cached. Until then m_PlayerInstance is null, which
        // OnCollisionEnter2D checks before sticking.
        if (!m_PlayerFound)
        {
            m_PlayerFound = true;
            m_PlayerInstance = Player.instance;
        }

        if (m_PlayerInstance.dying)
        {
            m_Releasable = true;
            releasePlayer();
        }
        else if (m_Stuck && m_PlayerInstance.Stuck)
        {
            m_PlayerInstance.transform.position = RalnozoUtils.Vector2to3(RalnozoUtils.Vector3to2(transform.position) + m_RelativeContactPoint);
            
            // Puts the blob 15 units from the player, toward the block: block at (0,0) and player
            // at (0,-30) give direction (0,1), so the blob sits at (0,-15).
            Vector2 normDist = (transform.position - m_PlayerInstance.transform.position).normalized;
            normDist *= 15f;
            normDist += RalnozoUtils.Vector3to2(m_PlayerInstance.transform.position);
            
            m_BlobInstance.transform.position = normDist;

            jumpDetect();
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (m_Stickable && m_PlayerInstance != null && coll.gameObject.tag == m_PlayerInstance.tag && !m_Stuck && !m_PlayerInstance.Stuck)
        {
            StickPlayer();
        }
    }

    void LateUpdate()
    {
        // Zeroing velocity every frame while stuck stops physics from carrying the player away
        // from the pinned spot between Updates.
        if (m_Stuck)
        {
            m_PlayerInstance.GetComponent<Rigidbody2D>().velocity = UnityEngine.Vector2.zero;
        }
    }
    
    public void StickPlayer()
    {
        if (m_PlayerInstance.dying) {
            return;
        }

        m_PlayerInstance.SetAnimatorStickySlime();

        m_Stickable = false;

        BoxCollider2D thisBox = GetComponent<BoxCollider2D>();
        float playerX = m_PlayerInstance.transform.position.x;
        // m_StuckToBottom becomes true only when the player's x lies strictly inside the
        // collider's horizontal bounds and the player is below the block's pivot. It then stops
        // the facing change further down.
        if (playerX < thisBox.bounds.center.x + thisBox.bounds.extents.x)
        {
            if (playerX > thisBox.bounds.center.x - thisBox.bounds.extents.x)
            {
                if (m_PlayerInstance.transform.position.y < transform.position.y)
                {
                    m_StuckToBottom = true;
                }
            }
        }

        m_RelativeContactPoint = m_PlayerInstance.transform.position - transform.position;

        SoundManager.instance.playSound("sticky1", 0.8f, false, 1f);

        m_BlobInstance.SetActive(true);

        AnimatedElement[] animElements = m_BlobInstance.GetComponentsInChildren<AnimatedElement>();
        for (int i = 0; i < animElements.Length; i++)
        {
            animElements[i].start(0f);
        }

        m_Stuck = true;
        m_PlayerInstance.Stuck = true;
        m_PlayerInstance.PlayRollingAnimation = false;

        m_PlayerInstance.leftColliding = false;
        m_PlayerInstance.rightColliding = false;
        m_PlayerInstance.AllowInput = false;
        m_PlayerInstance.periodicFootDust.Play(false);
        m_PlayerInstance.GetComponent<Rigidbody2D>().velocity = UnityEngine.Vector2.zero;

        if (m_SetCharRot && !m_StuckToBottom)
        {
            // The player faces left (scale x -1) when the block is to their right.
            bool right = transform.position.x > m_PlayerInstance.transform.position.x;
            m_PlayerInstance.transform.localScale = new UnityEngine.Vector3(right ? -1 : 1, 1, 1);
        }

        int numSpawn = UnityEngine.Random.Range(2, m_ParticlesToSpawn);

        for (int i = 0; i < numSpawn; i++)
        {
            GameObject p = (GameObject)Instantiate(m_StickyParticle, transform.position, UnityEngine.Quaternion.identity);
            p.transform.position = RalnozoUtils.Vector2to3(RalnozoUtils.Vector3to2(transform.position) + m_RelativeContactPoint);
            // x velocity is i times a random 10–20, minus m_ParticlesToSpawn×5, which spreads the
            // particles sideways. With 4, i=0 gives -20 and i=2 gives 0 to 20. y is a random
            // 100–300.
            Vector2 v = new Vector2((float)i * UnityEngine.Random.Range(10f, 20f) - ((float)m_ParticlesToSpawn * 10f * 0.5f), UnityEngine.Random.Range(100f, 300f));
            p.GetComponent<Rigidbody2D>().velocity = v;
        }

        StartCoroutine(ReleaseCooldown());

    }

    void OnTriggerEnter2D(Collider2D coll)
    {
    }

    void jumpDetect()
    {
        bool mouseButton = UnityEngine.Input.GetMouseButton(0);

        // Mouse y counts from the bottom of the screen, so presses above 77.5% of the height are
        // ignored. The early return also skips recording m_OldMouseButton.
        if (UnityEngine.Input.mousePosition.y > ((float)UnityEngine.Screen.height) * 0.775f) {
			return;
		}
        
        if (mouseButton && !m_OldMouseButton)
        {
            releasePlayer();
        }
        m_OldMouseButton = mouseButton;
    }

    void busted()
    {
        // This was for when the player retreated too fast, not used anymore
    }

    void releasePlayer()
    {
        if (m_Releasable)
        { 
            if (m_Stuck)
            {
                // Only a stuck player is launched. The dying path reaches here too, so the blob is
                // still hidden and input still restored.
                LaunchPlayer();
            }

            m_BlobInstance.SetActive(false);
            m_StuckToBottom = false;
            m_Stuck = false;
            
            // Player.Stuck and the disabled input last another 0.05 s after the block itself lets
            // go.
            StartCoroutine(UnstickPlayer());
            
            m_Releasable = false;
        }
    }

    private IEnumerator ReleaseCooldown()
    {
        yield return new WaitForSeconds(0.06f);
        m_Releasable = true;
    }

    private IEnumerator UnstickPlayer()
    {
        yield return new WaitForSeconds(0.05f);
        m_PlayerInstance.AllowInput = true;
        m_PlayerInstance.Stuck = false;
    }

    private IEnumerator StickableCooldown()
    {
        yield return new WaitForSeconds(m_Cooldown);
        m_Stickable = true;
    }

    private void LaunchPlayer()
    {
        // Collisions cannot re-stick the player until m_Cooldown (0.5 s by default) has passed
        // after the launch.
        StartCoroutine(StickableCooldown());
        m_PlayerInstance.JumpAllowance = 1;
        m_PlayerInstance.doJump(false); // bounce jump no sound
    }
}
