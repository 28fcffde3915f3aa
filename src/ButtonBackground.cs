/*
 * Slides the left and right objects apart and back along x, driven by a progress value between 0
 * and 10. clicked flips direction and resets progress. Update moves progress toward the goal for
 * the current direction and places both objects at mirrored offsets from their recorded rest x.
 * shrink only clears the expanding flag.
 */
using UnityEngine;

public class ButtonBackground : MonoBehaviour {
    public GameObject left;
    public GameObject right;

    /// <summary>
    /// Rest positions are captured in both Awake and Start, but only their x is reused, so the
    /// objects' y and z are left as they are.
    /// </summary>
    public Vector3 leftPos;
    public Vector3 rightPos;
    public float currentProgress; // progress is 0-10
    public bool expanding;

    void Awake()
    {
        leftPos = left.transform.position;
        rightPos = right.transform.position;
    }

	// Use this for initialization
	void Start () {
        leftPos = left.transform.position;
        rightPos = right.transform.position;
        expanding = false;
        currentProgress = 0;
    }
	
	// Update is called once per frame
	void Update () {
        float DAMPING = 35f;
        float gap = .05f;
        float dOut = 10f - currentProgress;
        float F = 1.95f;
        float DECAY = -.85f;

        Vector3 v3l = left.transform.position;
        v3l.x = leftPos.x;
        if (expanding)
        {
            // Opening eases out on a quarter sine: progress 0 gives offset 0, and progress 10
            // gives the full 35 units.
            left.transform.position = v3l - new Vector3(DAMPING * Mathf.Sin(currentProgress / 10f * Mathf.PI / 2f), 0, 0);
        }
        else
        {
            // Closing is a decaying bounce with dOut = 10 - progress. At progress 10, the value
            // clicked sets, dOut is 0 and the offset is the full 35. As progress falls, the
            // exponential shrinks the offset toward about 0.007 at progress 0, while the cosine
            // makes it dip and rise, and Abs keeps it outward.
            left.transform.position = v3l - new Vector3(Mathf.Abs(DAMPING * Mathf.Exp(DECAY * dOut) * Mathf.Cos(F * dOut * Mathf.PI)), 0, 0);
        }

        Vector3 v3r = right.transform.position;
        v3r.x = rightPos.x;
        if (expanding)
        {
            right.transform.position = v3r + new Vector3(DAMPING * Mathf.Sin(currentProgress / 10f * Mathf.PI / 2f), 0, 0);
        }
        else
        {
            right.transform.position = v3r + new Vector3(Mathf.Abs(DAMPING * Mathf.Exp(DECAY * dOut) * Mathf.Cos(F * dOut * Mathf.PI)), 0, 0);
        }

        float goal = 0f;
        if (expanding)
            goal = 10f;

        // Progress falls by 0.05 per frame when closing and rises by 0.5 when opening, so closing
        // takes 200 frames and opening 20, and it is clamped at the goal.
        if (currentProgress > goal)
        {
            currentProgress -= gap;
            if (currentProgress <= goal)
            {
                currentProgress = goal;
            }
        }
        else if (currentProgress < goal)
        {
            currentProgress += gap *10f;
            if (currentProgress >= goal)
            {
                currentProgress = goal;
            }
        }
    }

    public void clicked()
    {
        if (expanding)
        {
            expanding = false;
            currentProgress = 10f;
            Debug.Log("expanding");
        }
        else
        {
            expanding = true;
            currentProgress = 0f;
            Debug.Log("!expanding");
        }
    }

    public void shrink()
    {
        expanding = false;
    }
}
