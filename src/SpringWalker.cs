/*
 * Stops this body dead when a collider whose tag contains "Player" touches it with a contact whose
 * normal points almost straight down. It is virtual, so subclasses can extend the collision
 * response.
 */
using UnityEngine;

public class SpringWalker : MonoBehaviour
{
    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        bool collidedFromTop = false;

        if (collision.collider.gameObject.tag.Contains("Player"))
        {
            foreach (var contact in collision.contacts)
            {
                // A dot product above .95 means the normal is within about 18 degrees of straight
                // down; one such contact is enough.
                if (Vector3.Dot(contact.normal, Vector2.down) > .95f)
                {
                    collidedFromTop = true;
                    break;
                }
            }
        }

        if (collidedFromTop)
        {
            //collided with spring walker from top, stop spring walker from moving
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
    }
}
