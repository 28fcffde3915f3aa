/*
 * Forwards player collisions to its mud monster tile, along with a contact point computed once at
 * start in the grandparent's local space from this object's position plus an offset.
 */
using UnityEngine;

public class MudMonsterCollider : MonoBehaviour
{
    public MudMonsterTile mudMonsterTile;
    public Vector2 collisionOffset;

    private Vector2 colliderPos;

    private void Start()
    {
        Vector2 intendedPos = (Vector2)transform.position + collisionOffset;
        // Needs a parent and a grandparent transform; if either is missing, Start throws.
        colliderPos = gameObject.transform.parent.parent.InverseTransformPoint(intendedPos);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        PlayerDetected(collision);
    }

    private void PlayerDetected(Collision2D collision)
    {
        if (IsPlayer(collision.gameObject))
        {
            Player player = collision.gameObject.GetComponent<Player>();
            mudMonsterTile.PlayerDetected(player, colliderPos);
        }
    }

    private bool IsPlayer(GameObject possiblePlayer)
    {
        return possiblePlayer.CompareTag("Player");
    }

    private bool ShouldDetectPlayer(Player player)
    {
        return player && !player.dying;
    }
}
