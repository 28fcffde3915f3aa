/*
 * Linear congruential generator whose state lives in last and is set by initSeed. Range and
 * getSeededRange pass raw results to RalnozoUtils.wrapIntToRange.
 */
using UnityEngine;

public class CustomRNG
{
    private int last;


    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < 1; i++)
        {
            initSeed(100 + i * 63);
        }
    }

    public void initSeed(int s)
    {
        last = s;
    }

    public int getRandomInt()
    {
        // The int multiply wraps on overflow. Masking to 31 bits keeps last non-negative, and
        // dividing by 65536 returns 0 to 32767.
        last = (1103515245 * last + 12345) & 0x7FFFFFFF;
        return last / 65536;
    }

    public int getSeededRandom(int seed)
    {
        // The same step without touching last, so equal seeds always give equal results.
        int tmp = (1103515245 * seed + 12345) & 0x7FFFFFFF;

        return tmp / 65536;
    }

    public int getSeededRange(int seed, int min, int max)
    {
        int tmp = getSeededRandom(seed);
        return RalnozoUtils.wrapIntToRange(tmp, min, max);
    }

    public int Range(int min, int max)
    {
        int tmp = getRandomInt();
        return RalnozoUtils.wrapIntToRange(tmp, min, max);
    }
}
