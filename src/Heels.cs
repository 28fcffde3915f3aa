/*
 * Handles contacts for one heel. While the heel rests on a cloud, it asks that cloud to fall. On
 * levels that have flippers, it reports touching or leaving a horizontal flipper to the player,
 * tagged with this heel's side.
 */
using UnityEngine;

public class Heels : MonoBehaviour
{
    public Side side;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        MovingCloud cloud = collision.gameObject.GetComponent<MovingCloud>();
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        MovingCloud cloud = collision.gameObject.GetComponent<MovingCloud>();
        if (cloud != null)
        {
            // Only a contact with zero vertical relative velocity triggers it; makePlatformFall
            // ignores repeat calls while the cloud is already pre-falling or falling.
            if (collision.relativeVelocity.y == 0) cloud.makePlatformFall();
        }

        if (Player.instance && Player.instance.AreFlipperOnThisLevel())
        {
            CheckEnterFlipper(collision.gameObject);
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (Player.instance && Player.instance.AreFlipperOnThisLevel())
        {
            CheckExitFlipper(collision.gameObject);
        }
    }

    private void CheckEnterFlipper(GameObject go)
    {
        // The search climbs through parents, so touching any child collider of a horizontal
        // flipper counts as touching the flipper.
        Flipper flipper = go.GetComponentInParent<HorizontalFlipper>();
        if (flipper)
        {
            Player.instance.EnterTouchFlipper(side, flipper);
        }
    }

    private void CheckExitFlipper(GameObject go)
    {
        Flipper flipper = go.GetComponentInParent<HorizontalFlipper>();
        if (flipper)
        {
            Player.instance.ExitTouchFlipper(side);
        }
    }
}
