/*
 * Pooled particle that grows in from zero scale, pauses, then chases the player's suck target
 * point each frame for a fixed lifetime before returning itself to its pool. Init must run on
 * every reuse: it resets position and scale and starts the tween whose completion enables movement
 * and the Animator's "Play" flag and schedules the return.
 */
using UnityEngine;
using DG.Tweening;

public class SuckParticle : MonoBehaviour
{
    [Header("Spawn Scaling")]
    public float scaleTime;
    public AnimationCurve scaleCurve;
    public float targetScale = 1f;

    [Header("Movement")]
    public float delayTime;
    public float smoothMove;
    public float particleLifetime;

    private ObjectPool parentPool;
    /// <summary>
    /// Kept between frames by SmoothDamp and not reset in Init.
    /// </summary>
    private Vector3 currentVelocity;
    private bool canMove; 

    private Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void Update()
    {
        if(canMove)
        {
            UpdateMovement();
        }
    }

    public void Init(ObjectPool _parentPool, Vector3 initialPos)
    {
        parentPool = _parentPool;
        transform.position = initialPos;
        // Starting from zero makes the spawn tween grow the particle in on each reuse.
        transform.localScale = Vector3.zero;
        Show();
    }

    private void Show()
    {
        Sequence seq = DOTween.Sequence();
        seq.Join(transform.DOScale(Vector3.one * targetScale, scaleTime).SetEase(scaleCurve));
        seq.AppendInterval(delayTime);
        seq.OnComplete(StartMovement);
    }

    private void UpdateMovement()
    {
        // smoothMove is roughly the time SmoothDamp takes to reach the moving target.
        transform.position = Vector3.SmoothDamp(transform.position, Player.instance.suckParticleTargetPoint.position, ref currentVelocity, smoothMove);
    }

    private void StartMovement()
    {
        canMove = true;
        StartAnimation();
        // The true flag makes the lifetime count in unscaled time.
        DOVirtual.DelayedCall(particleLifetime, EndMovement, true);
    }

    private void EndMovement()
    {
        canMove = false;
        End();
    }

    private void StartAnimation()
    {
        anim.SetBool("Play", true);
    }

    private void EndAnimation()
    {
        anim.SetBool("Play", false);
    }

    private void End()
    {
        EndAnimation();
        parentPool.AddObject(gameObject);
    }
}
