/*
 * Invokes a UnityEvent either on demand through CallTarget or, if playOnEnable is set, once
 * duration seconds after Start using a DOTween delayed call.
 */
using UnityEngine;
using UnityEngine.Events;


using DG.Tweening;

public class TimedEvent: MonoBehaviour {
    public float duration;
    public UnityEvent targetEvent;
    public bool playOnEnable;

    // Use this for initialization
    void Start () {
         if(playOnEnable)
             DG.Tweening.DOVirtual.DelayedCall(duration, () => targetEvent.Invoke());
    }

    public void CallTarget() {
        targetEvent.Invoke();
    }
}
