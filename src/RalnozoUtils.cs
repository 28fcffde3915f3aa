using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by many scripts: layer masks, vector conversions, angles, and the integer
/// wrap that turns every seeded draw of CustomRNG into its range.
/// </summary>
public static class RalnozoUtils
{
    /// <summary>
    /// True when the layer's bit is set in the mask. An int mask converts to a LayerMask.
    /// </summary>
    public static bool IsLayerInMask(LayerMask mask, int layer)
    {
        return (mask.value & (1 << layer)) != 0;
    }

    /// <summary>
    /// Component-wise product.
    /// </summary>
    public static Vector3 Mult(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    /// <summary>
    /// Rotates counter-clockwise by the given degrees, so (1,0) turned by 90 gives (0,1).
    /// </summary>
    public static Vector2 RotateVec2(Vector2 v, float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad);
        float sin = Mathf.Sin(rad);
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }

    public static Vector3 Vector2to3(this Vector2 v)
    {
        return new Vector3(v.x, v.y, 0f);
    }

    public static Vector2 Vector3to2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// Turns current towards target by at most speed degrees, the short way round. Once within
    /// speed of the target it returns the target itself.
    /// </summary>
    public static float slideAngleDegrees(float current, float target, float speed)
    {
        float delta = (target - current) % 360f;
        if (delta > 180f)
            delta -= 360f;
        else if (delta < -180f)
            delta += 360f;

        if (Mathf.Abs(delta) <= speed)
            return target;

        return current + Mathf.Sign(delta) * speed;
    }

    /// <summary>
    /// A vector at the angle in degrees (0 points right, 90 up), its x scaled by dx and its y by dy.
    /// </summary>
    public static Vector2 vectorFromAngle(float angle, float dx, float dy)
    {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad) * dx, Mathf.Sin(rad) * dy);
    }

    /// <summary>
    /// Both ends are inclusive.
    /// </summary>
    public static bool withinRange(float v, float min, float max)
    {
        return v >= min && v <= max;
    }

    /// <summary>
    /// Wraps v into [min, max), the upper bound excluded, as the random ranges expect: with min 0
    /// and max 5, 7 gives 2 and -1 gives 4. An empty range (max not above min) gives min.
    /// </summary>
    public static int wrapIntToRange(int v, int min, int max)
    {
        int range = max - min;
        if (range <= 0)
            return min;

        int r = (v - min) % range;
        if (r < 0)
            r += range;
        return min + r;
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates) with UnityEngine.Random, so it does not touch the
    /// seeded level and enemy generators.
    /// </summary>
    public static void shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }
}
