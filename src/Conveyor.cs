/*
 * While the heels layer touches this box, each physics step flags the player Quickened when moving
 * the belt's way and Slowed otherwise.
 */
using UnityEngine;

public class Conveyor : MonoBehaviour
{
    public bool right;

    private void Start()
    {

    }

    private void FixedUpdate()
    {
      BoxCollider2D r2d = GetComponent<BoxCollider2D> ();
      if (r2d.IsTouchingLayers (LayerMask.GetMask ("heels")))
      {
        bool playerRight = Player.instance.CurrentHorizontalVel > 0;
        // The XOR is false when the directions agree. Zero velocity counts as moving left, so on a
        // right belt a stopped player is Slowed.
        if (!(playerRight ^ right))
        {
          // These flag checks avoid rewriting both flags on every physics step.
          if (!Player.instance.Quickened)
          {
            Player.instance.Quickened = true;
            Player.instance.Slowed = false;
          }
        }
        else
        if (!Player.instance.Slowed)
        {
          Player.instance.Quickened = false;
          Player.instance.Slowed = true;
        }
      }
    }
}
