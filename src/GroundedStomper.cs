/*
 * Contact with anything on other layers is ignored.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

/// <summary>
/// Invokes an UnityEvent when Collider2D enters trigger
/// </summary>
public class GroundedStomper : MonoBehaviour
{
    public UnityEvent m_Event;

    public GroundedStomper() { }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // Both masks are rebuilt from layer names on every trigger contact, and either one is
        // enough to invoke the event.
        LayerMask groundLayer = LayerMask.GetMask(new string[] { "scenery" });
        LayerMask cloudLayer = LayerMask.GetMask(new string[] { "CloudPlatform" });
        if (RalnozoUtils.IsLayerInMask(groundLayer, coll.gameObject.layer) || RalnozoUtils.IsLayerInMask(cloudLayer, coll.gameObject.layer))
        {
            m_Event.Invoke();
        }
    }
}
