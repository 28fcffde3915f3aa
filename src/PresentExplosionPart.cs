/*
 * Explosion fragment: Explode shows the sprite, pushes the body once, and deactivates the object
 * after deactivateTime seconds through a DOTween delayed call.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D), typeof(SpriteRenderer))]
public class PresentExplosionPart : MonoBehaviour
{
    public Vector2 explosionForce;

    Rigidbody2D rb2d;
    SpriteRenderer spriteRenderer;
    float deactivateTime = 5f;

    void Awake()
    {
        rb2d = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Explode()
    {
        spriteRenderer.enabled = true;

        // The force is read in the body's local axes, so rotating the part turns the direction it
        // flies.
        rb2d.AddRelativeForce(explosionForce);

        DOVirtual.DelayedCall(deactivateTime, Deactivate);
    }

    void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
