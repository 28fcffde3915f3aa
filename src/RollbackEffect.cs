/*
 * Serializable struct that eases a time value from a start to a target over totalDuration seconds,
 * shaped by animationCurve. Callers Start it, poll GetCurrentTime while ShouldUpdate holds, then
 * End it. Being a struct, its progress lives only in the copy whose methods are called.
 */
using System;
using UnityEngine;

[Serializable]
public struct RollbackEffect{
    public float totalDuration;

    public AnimationCurve animationCurve;

    private bool isActive;
    private float initialDuration;
    private float initialTime;
    private float targetTime;

    public void Start(float _initialTime, float _targetTime)
    {
        isActive = true;
        initialDuration = 0;
        initialTime = _initialTime;
        targetTime = _targetTime;
    }

    public void End()
    {
        isActive = false;
    }

    public bool IsActive()
    {
        return isActive;
    }

    public bool ShouldUpdate()
    {
        return initialDuration < totalDuration;
    }

    /// <summary>
    /// Adds the frame delta to the elapsed time and clamps it to totalDuration. For example, with
    /// totalDuration 2 and 1 second elapsed, it lerps at the curve's value for 0.5.
    /// </summary>
    public float GetCurrentTime()
    {
        initialDuration += Time.deltaTime;

        initialDuration = initialDuration > totalDuration ? totalDuration : initialDuration;

        return Mathf.Lerp(initialTime, targetTime, animationCurve.Evaluate(initialDuration / totalDuration));
    }

}
