/*
 * Chains two animations and then calls a callback. startSequence plays the overlay, then the cup,
 * then the callback. startDisappearSequence plays only the cup before the callback.
 */
using UnityEngine;

public class TinyCupAnim : MonoBehaviour
{
    public delegate void finishedCallback();

    public AnimatedElement animatedOverlay;
    public AnimatedElement animatedCup;

    finishedCallback cb;

    void Start ()
    {
        // The cup animation is set to reset when it finishes, so it can be started again.
        animatedCup.resetAtEnd=true;
	}

    public void startSequence(finishedCallback f)
    {
        cb = f;
        animatedOverlay.cb = finishedOverlay;
        animatedOverlay.start();
    }

    public void finishedOverlay()
    {
        animatedCup.cb = finishedCup;
        animatedCup.start();
    }

    public void startDisappearSequence(finishedCallback f)
    {
        // This path stores a callback; finishedCup runs it once, then clears it.
        cb = f;
        animatedCup.cb = finishedCup;
        animatedCup.start();
    }

    public void finishedCup()
    {
        // Clearing cb after the call keeps a later cup finish from running it again.
        if (cb != null)
        {
            cb();
            cb = null;
        }
    }
}
