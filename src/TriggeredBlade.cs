/*
 * Each physics step box-casts from the object's position plus an offset along a direction, and
 * invokes m_Event when the nearest hit comes to be on the named target layer. OnDrawGizmos draws
 * the cast's start box and a sphere at the cast's end point.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggeredBlade : MonoBehaviour
{
    public LayerMask m_CastMask;
    public string m_TargetLayer;
    public Vector2 m_CastDirection;
    public float m_CastDistance;
    public float m_CastWidth;
    public Vector2 m_CastOffset;
    public UnityEvent m_Event;

    private bool m_DeltaColliding;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(transform.position + RalnozoUtils.Vector2to3(m_CastOffset), new Vector3(m_CastWidth, m_CastWidth));
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(RalnozoUtils.Vector3to2(transform.position) + m_CastOffset + m_CastDirection * m_CastDistance, 2f);
    }

    
    private void FixedUpdate()
    {
        Vector2 size = new Vector2(m_CastWidth, m_CastWidth);
        // The box is square with side m_CastWidth and unrotated, only layers in m_CastMask can be
        // hit, and only the closest hit is returned.
        RaycastHit2D r = Physics2D.BoxCast(RalnozoUtils.Vector3to2(transform.position) + m_CastOffset, size, 0f, m_CastDirection, m_CastDistance, (int)m_CastMask);
        if (r.collider != null)
        {
            // NameToLayer returns -1 for an unknown name, which matches no object's layer, so an
            // unrecognised m_TargetLayer never fires.
            int targetLayer = LayerMask.NameToLayer(m_TargetLayer);
            // Fires once per entry of the target layer; the flag clears when the nearest hit
            // is some other layer or when nothing is hit.
            if (r.collider.gameObject.layer == targetLayer)
            {
                if (!m_DeltaColliding)
                {
                    m_Event.Invoke();
                    m_DeltaColliding = true;
                }
            }
            else
                m_DeltaColliding = false;
        }
        else
            m_DeltaColliding = false;
    }

}
