/*
 * Shares its OnPath path with a left and a right LaserGun and starts both when the player comes
 * within range.
 */
using UnityEngine;

public class LaserGunController : MonoBehaviour
{
    public GameObject leftGun;
    public GameObject rightGun;

    // Use this for initialization
    void Start ()
    {
        OnPath onPath = GetComponent<OnPath>();

        leftGun.GetComponent<OnPath>().path = onPath.path;
        rightGun.GetComponent<OnPath>().path = onPath.path;

        // Each gun's localOffset is the negative of this object's local position, which cancels it
        // out of the placement LaserGun computes.
        Vector2 offset = transform.localPosition;

        leftGun.GetComponent<LaserGun>().localOffset = -offset;
        rightGun.GetComponent<LaserGun>().localOffset = -offset;
    }

    private void FixedUpdate()
    {
        // If the player is near, will appear lasers
       float dist = Player.instance.transform.position.y - (transform.position.y - 16);
        // Fires when the player is between 16 units below and 84 units above this object and left
        // of x = 224.
        if(dist > 0.0f && dist < 100.0f)
        {
            if (Player.instance.transform.position.x < (7 * 32))
            {
                leftGun.GetComponent<LaserGun>().appear();
                rightGun.GetComponent<LaserGun>().appear();
            }
        }
    }
}
