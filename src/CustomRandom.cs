/*
 * Keeps one shared static generator state that SetSeed resets and GetRandomNumber advances with
 * shifts and XORs. Equal seeds replay the same sequence.
 */
using UnityEngine;

public class CustomRandom
{
    protected static int x = 123456789;
    protected static int y = 362436069;
    protected static int z = 521288629;
    protected static int w = 88675123;

    public static void SetSeed(int value)
    {
        x = 123456789;
        y = 362436069;
        z = 521288629;
        w = 88675123 + value;
    }

    public static int GetRandomNumber()
    {
        int t = x ^ (x << 11);
        x = y; y = z; z = w;
        return w = w ^ (w >> 19) ^ (t ^ (t >> 8));
    }

    public static int Range(int min, int max)
    {
        int mod = max - min;
        // `%` keeps the sign of a negative random value, so the checks below shift it by `mod`
        // back into [min, max).
        int realValue = min + (GetRandomNumber() % (max - min));
        if (realValue < min)
            realValue += mod;
        if (realValue >= max)
            realValue -= mod;
        return realValue;
    }
}
