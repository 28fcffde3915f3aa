/*
 * Serializable spawn rule for particles: a PlayerEffects mode, time and distance thresholds, plus
 * a hidden runtime timer and last position.
 */
using System;
using UnityEngine;

[Serializable]
public class ParticleInstantiation
{
    public PlayerEffects.InstantiateMode mode;
    public float spawnTime;
    public float spawnDistance;

    [HideInInspector]
    public float timer;
    [HideInInspector]
    public Vector2 lastPos;

    /// <summary>
    /// Sets the timer to zero and records newPos as the new reference position.
    /// </summary>
    public void Reset(Vector2 newPos)
    {
        timer = 0f;
        lastPos = newPos;
    }
}
