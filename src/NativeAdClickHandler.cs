/*
 * Takes pointer-down events through IPointerDownHandler but does nothing with them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class NativeAdClickHandler : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
