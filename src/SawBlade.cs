/*
 * Moves a saw blade each physics step to its OnPath position plus a fixed offset and plays a sound
 * whenever the path's segment index changes. When edgeTile is set, Start also spawns a tile at the
 * blade's spot.
 */
using UnityEngine;

public class SawBlade : MonoBehaviour
{
    // Inspector.
    public bool edgeTile;
    public bool specialEdgeTile;

    public Vector2 offset = Vector2.zero;

    private int segmentIndex;

    void Start()
    {
        if (edgeTile)
        {
            string key = specialEdgeTile ? "generic_07" : "generic_06";
            GameObject go = (GameObject)Instantiate(Level.instance.getTilePrefab(key));
            // The spawned tile gets the blade's parent and local position; specialEdgeTile picks
            // which prefab key is used.
            go.transform.SetParent(this.gameObject.transform.parent);
            go.transform.localPosition = this.transform.localPosition;
        }
    }

    void FixedUpdate()
    {
        OnPath op = GetComponent<OnPath>();
        if (op != null)
        {
            if (op.path != null)
            {
                if (op.path.speed != 0)
                {
                    Vector3 next = new Vector3(op.path.getPosition().x + offset.x,
                                               op.path.getPosition().y + offset.y, 0);

                    // A float differs from itself only when it is NaN, so a NaN x becomes -1000
                    // and a NaN y becomes 0.
                    if (next.x != next.x) { next.x = -1000; }
                    if (next.y != next.y) { next.y = 0; }

                    this.transform.localPosition = next;

                    // segmentIndex starts at 0, so a blade that starts on segment 0 plays no sound
                    // until the path moves on.
                    if (segmentIndex != op.path.currentSegmentIndex)
                        SoundManager.instance.playSoundInRange("sawblade", this.transform.position, 0.8f, false);

                    segmentIndex = op.path.currentSegmentIndex;
                }
            }
        }
    }
}
