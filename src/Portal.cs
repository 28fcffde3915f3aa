/*
 * Teleports the player when it touches the trigger, either to a linked partner portal or, when
 * unlinked, to one of two fixed x positions. Each portal computes a world-space warp point and an
 * exit normal in Start. A linked portal finds its partner through OnConnection, retrying every
 * frame in Update until one is found. On a linked warp, the player's velocity is turned along the
 * partner's exit normal and both flares play.
 */
using UnityEngine;

public class Portal : MonoBehaviour
{
  public Vector3 offset; // offset to move warping point within 3D space
  public GameObject warpAnim; // animated flare object
  [HideInInspector] public Vector3 warpNormal; // normalized exit angle
  public bool delayAnimStart = false; // wait player to enter front field of view before animation starts
  public bool connected = false; // flag for multi-portals shown in Level 6
  private OnConnection conn;
  private Vector3 warpPoint;
  private int currentAnimFrame = 0;

  void Start ()
  {
    if (connected && GetComponent<OnConnection> () != null)
    {
      conn = GetComponent<OnConnection> ().other;
    }
    // The offset is rotated by the portal's world rotation, so the warp point turns with the
    // portal.
    warpPoint = transform.position + (transform.rotation * offset);
    warpNormal = new Vector3 ();
    // The exit direction is the portal's local left axis. The partner's value decides the exit
    // velocity in OnTriggerEnter2D.
    warpNormal = transform.localRotation * Vector3.left;
  }

  // display warping point position within Editor (turn on gizmo for visibility)
  void OnDrawGizmos ()
  {
    Gizmos.color = Color.magenta;
    Gizmos.DrawWireSphere (transform.position + (transform.rotation * offset), 1.0f);
  }

  void Update ()
  {
    if (connected)
    {
      if (conn != null)
      {
        // This is recomputed every frame once linked, so a moving portal keeps its warp point
        // current for the partner to read.
        warpPoint = transform.position + (transform.rotation * offset);
        Debug.DrawLine (warpPoint, conn.gameObject.GetComponent<Portal> ().warpPoint, Color.green);
      }
      else if (GetComponent<OnConnection> () != null)
      {
        conn = GetComponent<OnConnection> ().other;
      }
    }
    Debug.DrawRay (warpPoint, warpNormal * 50.0f, Color.magenta);
  }

  public void PlayAnim ()
  {
    warpAnim.GetComponent<SpriteRenderer> ().enabled = true;
    warpAnim.GetComponent<AnimatedElement> ().start ();
  }

  // overlap detection
  void OnTriggerEnter2D (Collider2D collider)
  {
    if (collider.tag == "Player")
    {
      // The root object is moved so the whole player hierarchy warps together. Only x and y are
      // replaced, so z is kept.
      Vector3 pos = collider.transform.root.position;
      if (conn != null && connected)
      {
        SoundManager.instance.playSound ("portal", 1.5f, false, 1.0f);
        Portal otherPortal = conn.gameObject.GetComponent<Portal> ();
        pos.x = otherPortal.warpPoint.x;
        pos.y = otherPortal.warpPoint.y;

        Player player = Player.instance;
        Vector3 vel = player.GetComponentInChildren<Rigidbody2D>().velocity;

        // flip angle only if exit face is horizontal or vertical
        if (RalnozoUtils.withinRange(otherPortal.warpNormal.y, -0.001f, 0.001f))
        {
          // For example, an exit normal of (-1, 0) and a velocity of (120, -40) give a vel.x of
          // -120, and vel.y is kept.
          vel.x = Mathf.Abs (vel.x) * Mathf.Sign (otherPortal.warpNormal.x);
        } else
        {
          vel.y = Mathf.Abs (vel.y) * Mathf.Sign (otherPortal.warpNormal.y);
          // An upward-facing exit replaces the vertical speed with a fixed launch value.
          if (RalnozoUtils.withinRange(otherPortal.warpNormal.y, 0.99f, 1.1f))
          {
            vel.y = 300.0f;
          } 
        }

        // Horizontal speed is rebuilt from the player's tracked speed with the chosen sign. For
        // example, -120 with a tracked speed of 150 becomes -150.
        vel.x = Mathf.Abs (player.CurrentHorizontalVel) * Mathf.Sign (vel.x);
        player.GetComponentInChildren<Rigidbody2D>().velocity = vel;
        // Written back so the player's tracked speed matches the velocity just applied.
        player.CurrentHorizontalVel = player.GetComponentInChildren<Rigidbody2D>().velocity.x;

        PlayAnim ();
        otherPortal.PlayAnim ();
      }
      else
      {
        // Every portal under the same parent flashes, this one included.
        Portal[] portals = transform.parent.GetComponentsInChildren<Portal> ();
        if (portals.Length > 0)
        {
          for (int k = 0; k < portals.Length; ++k)
          {
            portals[k].PlayAnim ();
          }
        }
        // Checked first so repeated touches don't stack the sound.
        if (!SoundManager.instance.isSFXPlaying ("wrapper"))
        {
          SoundManager.instance.playSound ("wrapper", 1.0f, false, 1.0f);
        }
        if (transform.localPosition.x > 0.0f) // warping post on right of level 5
        {
          pos.x = 25.0f;
        } else // warping post on left of level 5
        {
          pos.x = 198.0f;
        }
      }
      collider.transform.root.position = pos;
    }
  }
}
