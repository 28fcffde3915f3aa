/*
 * Supplies trophy scoring values under either default or premium rules. ShouldBeActive chooses the
 * rules on every call from the enable flag and the stored subscription state. Each trophy maps to
 * the point values that count as correct for it, and the first of these is its starting point. The
 * same choice sets the animation maximum and the multiplier. Default rules give one value per
 * trophy up to 4. Premium rules give two values per trophy up to 8 and double the multiplier.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public static class ScoringSystem
{
    // #### DEBUG FLAG
    private static bool IS_ENABLED = true;
    
    // #### ANIMATION VALUES
    private static int POINTS_ANIMATION_MAX_DEFAULT = 4;
    private static int POINTS_ANIMATION_MAX_PREMIUM = 8;    
    private static List<int> POINTS_ANIMATION_BRONZE_DEFAULT = new List<int> { 1 };
    private static List<int> POINTS_ANIMATION_SILVER_DEFAULT = new List<int> { 2 };
    private static List<int> POINTS_ANIMATION_GOLD_DEFAULT = new List<int> { 3 };
    private static List<int> POINTS_ANIMATION_FRUIT_DEFAULT = new List<int> { 4 };
    private static List<int> POINTS_ANIMATION_BRONZE_PREMIUM = new List<int> { 1, 2 };
    private static List<int> POINTS_ANIMATION_SILVER_PREMIUM = new List<int> { 3, 4 };
    private static List<int> POINTS_ANIMATION_GOLD_PREMIUM = new List<int> { 5, 6 };
    private static List<int> POINTS_ANIMATION_FRUIT_PREMIUM = new List<int> { 7, 8 };
    /// <summary>
    /// All four TrophyCup values have an entry here and in the premium map, so the lookups below
    /// cannot miss a key.
    /// </summary>
    private static Dictionary<TrophyCup, List<int>> TROPHY_POINTS_ANIMATION_DEFAULT = new Dictionary<TrophyCup, List<int>> {
        { TrophyCup.BRONZE, POINTS_ANIMATION_BRONZE_DEFAULT },
        { TrophyCup.SILVER, POINTS_ANIMATION_SILVER_DEFAULT },
        { TrophyCup.GOLD, POINTS_ANIMATION_GOLD_DEFAULT },
        { TrophyCup.FRUIT, POINTS_ANIMATION_FRUIT_DEFAULT }
    };
    private static Dictionary<TrophyCup, List<int>> TROPHY_POINTS_ANIMATION_PREMIUM = new Dictionary<TrophyCup, List<int>> {
        { TrophyCup.BRONZE, POINTS_ANIMATION_BRONZE_PREMIUM },
        { TrophyCup.SILVER, POINTS_ANIMATION_SILVER_PREMIUM },
        { TrophyCup.GOLD, POINTS_ANIMATION_GOLD_PREMIUM },
        { TrophyCup.FRUIT, POINTS_ANIMATION_FRUIT_PREMIUM }
    };
    /// <summary>
    /// Built from element zero of each list, so the starting point is always the lowest value that
    /// counts as correct for that trophy.
    /// </summary>
    private static Dictionary<TrophyCup, int> TROPHY_POINT_STARTING_DEFAULT = new Dictionary<TrophyCup, int> {
        { TrophyCup.BRONZE, POINTS_ANIMATION_BRONZE_DEFAULT[0] },
        { TrophyCup.SILVER, POINTS_ANIMATION_SILVER_DEFAULT[0] },
        { TrophyCup.GOLD, POINTS_ANIMATION_GOLD_DEFAULT[0] },
        { TrophyCup.FRUIT, POINTS_ANIMATION_FRUIT_DEFAULT[0] }
    };
    private static Dictionary<TrophyCup, int> TROPHY_POINT_STARTING_PREMIUM = new Dictionary<TrophyCup, int> {
        { TrophyCup.BRONZE, POINTS_ANIMATION_BRONZE_PREMIUM[0] },
        { TrophyCup.SILVER, POINTS_ANIMATION_SILVER_PREMIUM[0] },
        { TrophyCup.GOLD, POINTS_ANIMATION_GOLD_PREMIUM[0] },
        { TrophyCup.FRUIT, POINTS_ANIMATION_FRUIT_PREMIUM[0] }
    };
    private static int TROPHY_MULTIPLIER_DEFAULT = 1;
    private static int TROPHY_MULTIPLIER_PREMIUM = 2;
    public static bool DEBUG_ACTIVE_FLAG = false;


    public enum TrophyCup { BRONZE, SILVER, GOLD, FRUIT };

    // #### USE FUNCTIONS ####
    public static bool ShouldBeActive()
    {
        return IS_ENABLED && PremiumSubscription.IsPrefsSubscriptionActive();
    }

    public static int GetPointAnimationMax()
    {
        return ShouldBeActive() ? POINTS_ANIMATION_MAX_PREMIUM : POINTS_ANIMATION_MAX_DEFAULT;
    }

    /// <summary>
    /// Checks membership in the trophy's list for the active rules. For example, 4 points is
    /// correct for SILVER under premium rules, but under default rules only 2 is.
    /// </summary>
    public static bool ArePointsCorrectForTrophy(TrophyCup trophyCup, int numPoints)
    {
        if (ShouldBeActive())
        {
            return TROPHY_POINTS_ANIMATION_PREMIUM[trophyCup].Contains(numPoints);
        }
        return TROPHY_POINTS_ANIMATION_DEFAULT[trophyCup].Contains(numPoints);
    }

    /// <summary>
    /// For example, GOLD starts at 5 under premium rules and at 3 under default rules.
    /// </summary>
    public static int GetStartingTrophyPoint(TrophyCup trophyCup)
    {
        if (ShouldBeActive())
        {
            return TROPHY_POINT_STARTING_PREMIUM[trophyCup];
        }
        return TROPHY_POINT_STARTING_DEFAULT[trophyCup];
    }

    public static int GetTrophyMultiplier()
    {
        return ShouldBeActive() ? TROPHY_MULTIPLIER_PREMIUM : TROPHY_MULTIPLIER_DEFAULT;
    }
}
