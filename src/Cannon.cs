/*
 * Fires projectiles on a repeating timer and can ride a path. While m_Firing is set, Update adds
 * up frame time. Once the total passes m_Frequency, it restarts the clock, plays m_Anim and starts
 * CreateProjectile. That coroutine spawns and launches m_Prefab after a short delay, then chains
 * EffectDelay for the sound and smoke. FixedUpdate separately copies the position of an attached
 * OnPath's moving path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cannon : MonoBehaviour
{
	public GameObject m_Prefab;
	public float m_Frequency;
	public Vector2 m_Offset;
	public float m_Speed;
	public Vector2 m_Direction;
	public bool m_FlipInDirection;

    public AnimatedElement m_Anim;
    public GameObject m_SmokePuff;
    public float m_ProjectileCreationDelay = 0.15f;
    public float m_SmokePuffDelay = 0.25f;

	private float m_Clock;
	private Vector2 m_RotatedOffset;
	private Vector2 m_StartingDir;
    private bool m_Firing = true;

	void OnEnable()
	{
		// A re-enabled cannon waits a full m_Frequency before its next shot.
		m_Clock = 0f;
	}

	void Start()
	{
		m_RotatedOffset = m_Offset;
		m_StartingDir = m_Direction;

    }

	void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(transform.position + RalnozoUtils.Vector2to3(m_RotatedOffset), 10f);
	}

	void Update()
	{
        if (m_Firing)
        {
            m_Clock += Time.deltaTime;
            // With m_Frequency 2, the shot triggers just past 2s. The projectile appears 0.15s
            // later, and the sound and puff come 0.25s after that.
            if (m_Clock > m_Frequency)
            {
                m_Clock = 0f;
                if(m_Anim != null) m_Anim.start(0);
                StartCoroutine(CreateProjectile());
            }
        }
	}

    IEnumerator CreateProjectile()
    {
        yield return new WaitForSeconds(m_ProjectileCreationDelay);
        GameObject projectile = (GameObject)Instantiate(m_Prefab, transform.position + RalnozoUtils.Vector2to3(m_RotatedOffset), Quaternion.identity);
        projectile.SendMessage("SetLaunchDir", m_Direction * m_Speed, SendMessageOptions.DontRequireReceiver);
        if (m_FlipInDirection)
        {
            bool isNetHorizontal = Mathf.Abs(m_Direction.x) > 0f;
            // An axis is mirrored only when the direction has a component on it: direction (-1,0)
            // on a (1,1) prefab gives (-1,1). An axis with no component becomes 1, and z becomes
            // 0.
            float xScale = isNetHorizontal ? projectile.transform.localScale.x * Mathf.Sign(m_Direction.x) : 1f;
            bool isNetVertical = Mathf.Abs(m_Direction.y) > 0f;
            float yScale = isNetVertical ? projectile.transform.localScale.y * Mathf.Sign(m_Direction.y) : 1f;
            projectile.transform.localScale = new Vector3(xScale, yScale);
        }

        projectile.GetComponent<Rigidbody2D>().velocity = m_Direction.normalized * m_Speed;

        StartCoroutine(EffectDelay());
    }

    IEnumerator EffectDelay()
    {
        yield return new WaitForSeconds(m_SmokePuffDelay);
        SoundManager.instance.playSoundInRange("cannon_fire", transform.position, 0.8f, false, 1, true);
        if (m_SmokePuff != null)
        {
            m_SmokePuff.GetComponent<AnimatedElement>().start(0);
        }
    }

    void FixedUpdate()
	{
        OnPath onPath = GetComponent<OnPath>();
        if (onPath != null && onPath.path != null && onPath.path.speed != 0)
        {
            Vector3 newPos = new Vector3(onPath.path.getPosition().x, onPath.path.getPosition().y, 0.0f);

            // NaN is the only float unequal to itself, so NaN coordinates from the path are
            // replaced before they reach the transform.
            if (newPos.x != newPos.x)
                newPos.x = -1000;
            if (newPos.y != newPos.y)
                newPos.y = 0;

            transform.localPosition = newPos;
        }
	}

	public void SetDirection(float angle)   
	{
		// Each call turns both vectors a further 90 degrees, so four calls restore them.
		m_Direction = RalnozoUtils.RotateVec2(m_Direction, 90f);
		m_RotatedOffset = RalnozoUtils.RotateVec2(m_RotatedOffset, 90f);
	}

	public void ResetShotClock()
	{
		m_Clock = 0f;
	}

	public void ToggleFiring(bool firing_on)
	{
		m_Firing = firing_on;
	}

}
