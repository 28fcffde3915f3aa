using DG.Tweening;
using UnityEngine;

public class Shake : MonoBehaviour
{
    public static Shake Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Shake position of object
    /// </summary>
    /// <param name="duration">How long do you want the shake effect</param>
    /// <param name="strength">How strong is the shake</param>
    /// <param name="vibrato">How much will the shake vibrate</param>
    public void DoShakePosition(float duration, float strength, int vibrato)
    {
        // A shake already running on this transform blocks a new one, so repeated calls never
        // stack offsets.
        if(!DOTween.IsTweening(transform))
            transform.DOShakePosition(duration, strength, vibrato);
    }

    /// <summary>
    /// Shake rotation of object
    /// </summary>
    /// <param name="duration">How long do you want the shake effect</param>
    /// <param name="strength">How strong is the shake</param>
    /// <param name="damping">How much will the shake vibrate (the tween's vibrato)</param>
    public void DoShakeRotation(float duration = 0.2f, float strength = 3.0f, int damping = 100)
    {
        if(!DOTween.IsTweening(transform))
            transform.DOShakeRotation(duration, new Vector3(strength, strength, 0), vibrato: damping);
    }
}
