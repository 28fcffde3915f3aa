using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Fires m_Event every physics step while a box cast finds a collider on the target layer, so
/// listeners may run many times in a row.
/// </summary>
public class PlayerTrigger : MonoBehaviour {

	// layers the cast can hit
	public LayerMask m_CastMask;

	// the layer to check against
	public string m_TargetLayer;

	public Vector2 m_CastDirection;

	// distance to cast the ray in world units
	public float m_CastDistance;

	public float m_CastWidth;

	// where to cast the ray from as a vector added to the current position
	public Vector2 m_CastOffset;

	// public event
	public UnityEvent m_Event;

	void OnDrawGizmos() {
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube (transform.position + RalnozoUtils.Vector2to3(m_CastOffset), new Vector3 (m_CastWidth, m_CastWidth));

		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(RalnozoUtils.Vector3to2 (transform.position) + m_CastOffset + m_CastDirection * m_CastDistance, 2.0f);
	}

	void FixedUpdate() {

		Vector2 size = new Vector2(m_CastWidth, m_CastWidth);

		RaycastHit2D hit = Physics2D.BoxCast(RalnozoUtils.Vector3to2(transform.position) + m_CastOffset, size, 0.0f, m_CastDirection, m_CastDistance, (int)m_CastMask);

		// Only the first hit counts, so a non-target collider nearer along the cast hides a target
		// behind it.
		if (hit.collider != null &&
			hit.collider.gameObject.layer == LayerMask.NameToLayer (m_TargetLayer))
		{
			m_Event.Invoke ();
		}
	}

}
