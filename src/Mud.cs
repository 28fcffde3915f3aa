using UnityEngine;

public class Mud : MonoBehaviour
{
  private BoxCollider2D bc; // adjustable collider

  void Start ()
  {

  }

  // Update is called once per frame
  void Update ()
  {

  }

  // set up custom collider for mud segments
  public void initAndResizeCollider ()
  {
    // Only the first path segment is used to size the collider. With no path or no segments, the
    // collider is left as it is.
    OnPath path = GetComponent<OnPath> ();
    if (path != null && path.path.segments.Count > 0)
    {
      RalnozoPath.Segment pathSegment = path.path.segments[0];
      Vector2 diff = pathSegment.b - pathSegment.a;

      if (bc == null)
      {
        bc = gameObject.AddComponent<BoxCollider2D> ();
      }

      bc.isTrigger = true;
      bc.enabled = true;

      // Centres the box on the segment's midpoint, then shifts it by 8 in x and -8 in y. Example:
      // a segment of (100, 0) gives an offset of (58, -8) and a size of (116, 16).
      bc.offset = new Vector2 (diff.x / 2.0f + 8.0f, diff.y / 2.0f - 8.0f);
      bc.size = new Vector2 (Mathf.Abs (diff.x) + 16.0f, Mathf.Abs (diff.y) + 16.0f);
    }
  }
}
