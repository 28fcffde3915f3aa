/*
 * Pooled object that, on Load, tweens from its current position by an offset given in its parent's
 * local space and then hands itself back to its pool.
 */
using DG.Tweening;
using UnityEngine;

public class BubblesMud : MonoBehaviour
{
    [Header("Movement")]
    public Vector2 movePoint;
    public float moveTime;

	private Vector2 targetPoint;

    private ObjectPool myPool;

    // INITIALITATION

    public void Load(ObjectPool pool, Transform parentTransform)
    {
        // Only the first pool passed in is kept; later loads reuse it.
        if (this.myPool == null)
        {
            this.myPool = pool;
        }

        Move(parentTransform);
    }

    private void Move(Transform parentTransform)
    {
        // TransformVector applies the parent's rotation and scale but not its position, so
        // movePoint acts as a relative offset.
        this.targetPoint = transform.position + parentTransform.TransformVector(this.movePoint);

        transform.DOMove(this.targetPoint, this.moveTime).OnComplete(this.End);
    }

    private void End()
    {
        if (this.myPool != null)
        {
            this.myPool.AddObject(this.gameObject);
        }
    }
}
