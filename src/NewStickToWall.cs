/*
 * Keeps the object pressed against the nearest "scenery" surface on its left or right side. Stick
 * runs once when the appearing effect starts, then every 11 frames while the enemy is not dead.
 * Stick casts a 100-unit ray, offsets the hit point away from the wall, and falls back to the last
 * position when the hit point is zero.
 */
using UnityEngine;

public class NewStickToWall : MonoBehaviour
{
    public bool stickToLeft;
    
    private bool initialised = false;
    private int frameCounter = 0;

    public float leftOffsetX;
    public float rightOffsetX;
    private Vector2 lastOffset;

    public bool printing = false;

    private float height;

    void Start ()
    {
        height = GetComponent<SpriteRenderer>().bounds.size.y;
    }
	
	void Update ()
    {
        if(!initialised && GetComponent<AppearDisappear>().state == AppearDisappear.EFFECT_STATE.APPEARING_NOT_VISIBLE)
        {
            initialised = true;
            Stick();
        }

        // The counter reaches 11 before triggering, resets to 0 and is raised to 1, so after the
        // first call Stick repeats every 11 frames.
        if (frameCounter > 10)
        {
            if (!GetComponent<NewEnemyBase>().dead)
            {
                Stick();
            }
            frameCounter = 0;
        }
        frameCounter++;
    }

    public void Stick()
    {
        RaycastHit2D tempHit = Physics2D.Raycast(transform.position, stickToLeft ? Vector3.left : Vector3.right, 100, LayerMask.GetMask(new string[] { "scenery" }));

        Vector3 currentPosition = tempHit.point;
        if(printing)
            print(tempHit.point);

        // Both sides use leftOffsetX, subtracted for a wall on the right and added for one on the
        // left, so the object sits off the surface.
        if(!stickToLeft)
            currentPosition += new Vector3(-leftOffsetX, 0);
        else
            currentPosition += new Vector3(leftOffsetX, 0);


        // A hit point of exactly zero is treated as no surface, and the previous position is
        // reused. lastOffset starts at (0,0).
        if (tempHit.point == Vector2.zero)
        {
            currentPosition = lastOffset;
        }

        transform.position = currentPosition;

        lastOffset = currentPosition;
    }
}
