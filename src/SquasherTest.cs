/*
 * Kills the player with StartDeath(true) when this object's collider hits anything not on the
 * CloudPlatform layer and lacking an IgnoreSquashedDeath component.
 */
using UnityEngine;
using UnityEngine.UI;

public class SquasherTest : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer != LayerMask.NameToLayer("CloudPlatform")
            && collision.gameObject.GetComponent<IgnoreSquashedDeath>() == null)
        {
            Player.instance.StartDeath(true);
        }
    }
}
