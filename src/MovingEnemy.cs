/*
 * Places the object each frame at the position reported by path while the path's speed is
 * non-zero, and mirrors its x scale to face the direction of horizontal travel.
 */
using UnityEngine;

public class MovingEnemy : MonoBehaviour
{
    public RalnozoPath path;
    protected Vector3 oldPosition;

    void Start()
    {
    }

    protected virtual void Update()
    {
        if(path != null && path.speed != 0)
        {
            Vector3 newPosition = new Vector3(path.getPosition().x, path.getPosition().y, 0);
            transform.localPosition = newPosition;
            // Scale x is 1 when the new x exceeds the old one and -1 otherwise, including when
            // there is no horizontal change.
            this.transform.localScale = new Vector3(oldPosition.x - newPosition.x < 0 ? 1 : -1, 1, 1);
            oldPosition = newPosition;
        }
    }
}
