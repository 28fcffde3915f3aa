/*
 * Passes player contacts on to a parent Flipper. Its box colliders stay off except while the
 * flipper is flipping, and a Player-tagged entry asks the flipper for a forced impulse.
 */
using UnityEngine;

public class FlipperTrigger : MonoBehaviour
{
    private Flipper parentFlipper;
    private BoxCollider2D[] colliders;

    void Awake()
    {
        // Collects every BoxCollider2D on this object and disables them, so no contact counts
        // until Activate.
        colliders = GetComponents<BoxCollider2D>();
        Deactivate();
    }

    public void Init(Flipper _parentFlipper)
    {
        parentFlipper = _parentFlipper;
    }

    public void Activate()
    {
        for (int i = 0; i < colliders.Length; i++)
            colliders[i].enabled = true;
    }

    public void Deactivate()
    {
        for (int i = 0; i < colliders.Length; i++)
            colliders[i].enabled = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (IsValidCollision(collision.gameObject))
        {
            // Passes true because entering this trigger already counts as touching the player.
            parentFlipper.AttemptImpulse(true);
        }
    }

    private bool IsValidCollision(GameObject go)
    {
        if (!go)
            return false;

        if (!go.CompareTag("Player"))
            return false;

        return true;
    }
}
