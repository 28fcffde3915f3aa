/*
 * Marks the end section of a level. It registers itself with Level and, in speedrun mode, switches
 * two object lists on or off and caps the camera's Y. Every Update compares the player's world Y
 * with a band measured from this object's own Y. It raises static enter and exit events only on
 * transitions, so subscribers are notified once per crossing.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalChunk : MonoBehaviour
{
    [Header("Speedrun Objects")]
    public List<GameObject> enableObjectsSpeedrun;
    public List<GameObject> disableObjectsSpeedrun;

    /// <summary>
    /// Starts false, so a player who is already inside the band triggers the enter event on the
    /// first Update.
    /// </summary>
    bool currentPlayerInsideLimits = false;

    [Header("Limit Camera Y Position")]
    public bool limitCameraActive = true;
    public float trophyToLimitOffset = 96;

    [Header("Timer FadeOut Limits")]
    public float startTimerFadeout = -90;
    public float endTimerFadeout = -20;

    public delegate void OnPlayerEnterLimit();
    public delegate void OnPlayerExitLimit();

    /// <summary>
    /// The events are static and shared by every FinalChunk instance; any instance's CheckLimits
    /// can raise them.
    /// </summary>
    public static event OnPlayerEnterLimit onPlayerEnterLimitEvent;
    public static event OnPlayerExitLimit onPlayerExitLimitEvent;

    // Use this for initialization
    void Awake()
    {
        Level.instance.SetFinalChunk(this);
    }

    // Use this for initialization
    void Start()
    {
        if (Speedrun.IsEnabled())
        {
            if (Level.instance)
            {
                // Unlike Awake, this second registration first checks that Level.instance exists.
                Level.instance.SetFinalChunk(this);
            }
            ApplySpeedrunChanges();
        }
    }

    void Update()
    {
        CheckLimits();
    }

    void ApplySpeedrunChanges()
    {
        for (int index = 0; index < enableObjectsSpeedrun.Count; index++)
        {
            enableObjectsSpeedrun[index].SetActive(true);
        }
        for (int index = 0; index < disableObjectsSpeedrun.Count; index++)
        {
            disableObjectsSpeedrun[index].SetActive(false);
        }
        if (limitCameraActive)
        {
            GenericCamera.instance.ApplyYLimit(GetYLimit());
        }
    }

    float GetYLimit()
    {
        // Example: a chunk at y 1000 with the default offset gives a camera limit of 1096.
        return transform.position.y + trophyToLimitOffset;
    }

    public float GetLimitStartTimerFadeout()
    {
        return transform.position.y + startTimerFadeout;
    }

    public float GetLimitEndTimerFadeout()
    {
        return transform.position.y + endTimerFadeout;
    }

    void CheckLimits()
    {
        bool iPIL = IsPlayerInsideLimits();

        if (currentPlayerInsideLimits == false && iPIL == true && onPlayerEnterLimitEvent != null)
        {
            onPlayerEnterLimitEvent();
        }

        if (currentPlayerInsideLimits == true && iPIL == false && onPlayerExitLimitEvent != null)
        {
            onPlayerExitLimitEvent();
        }

        currentPlayerInsideLimits = iPIL;
    }

    public bool IsPlayerInsideLimits()
    {
        float yPosition = Player.instance.transform.position.y;

        // Both bounds are exclusive; with the defaults and y 1000, the band runs from 910 to 980.
        return yPosition > GetLimitStartTimerFadeout() && yPosition < GetLimitEndTimerFadeout();
    }
}
