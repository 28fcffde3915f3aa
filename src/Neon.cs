/*
 * Restarts the target AnimatedElement at random moments: first 3 seconds after Start, then at
 * intervals of 1 to 4 seconds, each drawn anew after a reset.
 */
using UnityEngine;
using DG.Tweening;

public class Neon : MonoBehaviour
{
    protected float nextReset;
    public AnimatedElement target;

    void Start ()
    {
        nextReset = Time.time + 3f;
    }

    void Update ()
    {
        if (Time.time > nextReset)
        {
            nextReset = Time.time + Random.Range (1f, 4f);
            target.reset ();
        }
    }

}
