/*
 * Passes player collisions on one bumper piece to its parent bumper, along with this piece's side.
 */
using UnityEngine;
using DG.Tweening;

public class BumperPart : MonoBehaviour
{
    public enum Side { none, btm, left, right,top_right, top_left, top }

    public BaseBumper parentBumper;

    public Side side;

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (IsValidCollision(other.gameObject))
        {
            parentBumper.StartBounce(other.collider, side);
        }
    }

    private bool IsValidCollision(GameObject collisionObject)
    {
        // Null or destroyed objects and untagged ones are ignored.
        return collisionObject && collisionObject.CompareTag("Player");
    }
}
