/*
 * Advances an attached RalnozoPath's timer every physics step while its speed is nonzero. Stop and
 * Resume toggle motion by zeroing or restoring that speed, and init sets the speed in the first
 * place.
 */
using UnityEngine;

public class OnPath : MonoBehaviour
{
    public RalnozoPath path;
    public bool canHaveTarget;
    [HideInInspector]
    public bool reversed;

    public int speed = 35;


    public void init()
    {
        if(canHaveTarget)
        {
            path.CalculateBetweenPoints();
        }
        path.speed = speed;
        // The cached copy lets RalnozoPath.AimTo measure progress with this speed even while Stop
        // has zeroed path.speed.
        path.CacheSpeed(speed);
    }

    void FixedUpdate()
    {
            if (IsPlaying())
                Play();
    }

    void Play()
    {
            path.UpdateTimer(reversed);
    }

    bool IsPlaying()
    {
        if (path == null)
            return false;

        return !path.speed.Equals(0);
    }

    public void Stop()
    {
        if (path == null)
            return;

        path.speed = 0;
    }

    public void Resume()
    {
        if (path == null)
            return;

        path.speed = speed;
    }
}
