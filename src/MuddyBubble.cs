/*
 * Plays a bubble animation for a fixed span: Play raises the Animator's Play flag, Update then
 * adds frame time, and once the total exceeds animationTime, End lowers the flag and zeroes the
 * timer.
 */
using UnityEngine;

public class MuddyBubble : MonoBehaviour
{
    public float animationTime;

    private bool isActive;
    private float timer;

    private Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void Update()
    {
        if (isActive)
        {
            CheckAnimation();
        }
    }

    private void CheckAnimation()
    {
        timer += Time.deltaTime;
        if (timer > animationTime) //Animation finished
        {
            End();
        }
    }

    public void Play()
    {
        // Calling Play again while active keeps the running timer rather than restarting it.
        isActive = true;
        anim.SetBool("Play", true);
    }

    private void End()
    {
        timer = 0;
        isActive = false;
        anim.SetBool("Play", false);
    }
}
