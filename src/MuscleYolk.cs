/*
 * Static lookup tables give each attack its duration, freeze-frame start time and sound name, and
 * give each big or small transformation state its duration. Extension methods read a table by
 * casting the enum value to an int index. GetRandomAttack draws from a separate list, so NONE is
 * never chosen. Every table must keep one entry per enum value, in enum order, so adding a value
 * means extending each matching array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MuscleYolk
{
    /// <summary>
    /// Length is not an attack; it sizes the attack arrays, so new attacks must go before it.
    /// </summary>
    public enum Attack
    {
        NONE = 0,

        DROPKICK = 1,
        PUNCH = 2,
        PILEDRIVER = 3,

        Length
    }
    public enum TransformationState
	{
        NONE = 0,

        BIG = 1,

        SMALL = 2
    }

    public enum BigState
	{
        NONE = 0,

        START = 1,

        FALLING = 2,

        GROUNDED = 3
    }

    public enum SmallState
	{
        NONE = 0,

        HIT = 1,
        
        FALLING = 2,
        
        GROUNDED = 3
    }

    static private float[] attackTime = new float[(int)Attack.Length] { 0f,
                                                                        1.04f,
                                                                        0.64f,
                                                                        0.74f, };

    static private float[] freezeFrameStartingTime = new float[(int) Attack.Length] { 0f,
                                                                                      0.26f,
                                                                                      0.26f,
                                                                                      0.26f };

    static private string[] attackSFXs = new string[(int) Attack.Length] { string.Empty,
                                                                            "muscle_kickpunch",
                                                                            "muscle_kickpunch",
                                                                            "muscle_kickpunch" };

    /// <summary>
    /// Only these entries can come out of GetRandomAttack; an attack missing from this list is
    /// never drawn at random.
    /// </summary>
    private static List<Attack> possibleAttacks = new List<Attack>() { Attack.DROPKICK, Attack.PUNCH, Attack.PILEDRIVER };

    /// <summary>
    /// The size is GROUNDED + 1, so index 3 (GROUNDED) is the last valid slot; a new state after
    /// GROUNDED needs both a larger size and a value here.
    /// </summary>
    static private float[] smallStateTime = new float[(int)SmallState.GROUNDED + 1] { 0f, // NONE
                                                                                      0.56f, // HIT
                                                                                      0.12f, // FALLING
                                                                                      0.8f  // GROUNDED
    };

    static private float[] bigStateTime = new float[(int)BigState.GROUNDED + 1] { 0f, // NONE
                                                                                  0.64f, // START
                                                                                  0.12f, // FALLING
                                                                                  0.32f  // GROUNDED
    };

    static public Attack GetRandomAttack()
    {
        // Range with int arguments excludes the upper bound, so with three entries it picks index
        // 0, 1 or 2.
        return possibleAttacks[UnityEngine.Random.Range(0, possibleAttacks.Count)];
    }

    /// <summary>
    /// The cast value is the index, so PUNCH (2) reads 0.64. Passing Length, or any value outside
    /// the array, throws IndexOutOfRangeException, and the other getters behave the same way.
    /// </summary>
    static public float GetAttackTime(this Attack attack)
    {
        return attackTime[(int) attack];
    }
    static public float GetFreezeFrameStartingTime(this Attack attack)
    {
        return freezeFrameStartingTime[(int) attack];
    }
    static public string GetSFXName(this Attack attack)
    {
        return attackSFXs[(int)attack];
    }

    static public float GetSmallStateTime(this SmallState smallState)
    {
        return smallStateTime[(int) smallState];
    }

    static public float GetBigStateTime(this BigState bigState)
    {
        return bigStateTime[(int) bigState];
    }
}
