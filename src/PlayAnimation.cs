/*
 * Holds a named Animator bool true for timeAnim seconds via a DOTween delayed call, then clears it
 * and hands this object back to the pool given to Init.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(Animator))]
public class PlayAnimation : MonoBehaviour
{
    public string paramAnim;
    public float timeAnim;

    private ObjectPool objectPool;

    private Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }
    public void Init(ObjectPool _objectPool = null)
    {
        objectPool = _objectPool;
    }

    public void Play()
    {
        anim.SetBool(paramAnim, true);
        DOVirtual.DelayedCall(timeAnim, End);
    }

    private void End()
    {
        anim.SetBool(paramAnim, false);
        // If Init was never called or got null, End only resets the parameter.
        if (objectPool)
            objectPool.AddObject(gameObject);
    }
}
