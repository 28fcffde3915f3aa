/*
 * A pooled particle: Spawn picks its sprite and sorting order and pushes it with a force, Update
 * counts active time, and after disableTime End hands it back to the pool that spawned it, which
 * deactivates it. Spawn must run before End, because End uses the pool reference that Spawn
 * stores. Awake caches the Rigidbody2D on this object and the first SpriteRenderer in it or its
 * children.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class BallParticle : MonoBehaviour
{
    [Serializable]
    public struct Data
    {
        public ParticleSize size;
        public Vector2 offset;
        public Vector2 force;
        public bool goBehind;
    }

    public enum ParticleSize
    {
        BIG,
        MEDIUM,
        SMALL,
        MEGA_BIG
    }

    public float disableTime;
    public Sprite[] particleSizes;

    /// <summary>
    /// Foreground draws above order 12 and lower; background sits at -2, behind anything at a
    /// higher order.
    /// </summary>
    private const int SPRITE_ORDER_LAYER_FOREGROUND = 12;
    private const int SPRITE_ORDER_LAYER_BACKGROUND = -2;

    private ObjectPool parentPool;

    private bool isActive;
    private float activeTimer;

    // Components
    private Rigidbody2D rb2d;
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        rb2d = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    void Update()
    {
        if (isActive)
        {
            CheckEnd();
        }
    }

    void CheckEnd()
    {
        // End resets this to zero, so each reuse of the particle times from zero again.
        activeTimer += Time.deltaTime;
        if (activeTimer > disableTime)
        {
            End();
        }
    }

    public void Spawn(Data spawnData, ObjectPool _pool)
    {
        parentPool = _pool;

        isActive = true;
        spriteRenderer.sortingOrder = spawnData.goBehind ? SPRITE_ORDER_LAYER_BACKGROUND : SPRITE_ORDER_LAYER_FOREGROUND;
        spriteRenderer.sprite = GetParticleSize(spawnData.size);
        
        // The force vector is taken in the body's local space, not world space.
        rb2d.AddRelativeForce(spawnData.force);
    }

    void End()
    {
        activeTimer = 0;
        isActive = false;

        parentPool.AddObject(this.gameObject);
    }

    /// <summary>
    /// Maps the enum's position to an index in particleSizes, e.g. BIG 0, MEDIUM 1, SMALL 2,
    /// MEGA_BIG 3.
    /// </summary>
    Sprite GetParticleSize(ParticleSize particleSize)
    {
        var sizeIndex = (int) particleSize;

        // With no sprites assigned, the renderer keeps whatever sprite it already has.
        if (particleSizes.Length.Equals(0))
        {
            return spriteRenderer.sprite;
        }

        // Out-of-range sizes clamp to the last sprite, e.g. MEGA_BIG (3) with three sprites uses
        // index 2.
        if (sizeIndex >= particleSizes.Length)
        {
            sizeIndex = particleSizes.Length - 1; //last item on the list
        }

        return particleSizes[sizeIndex];
    }
}
