/*
 * Collects analytics properties for levels and upsells as string-keyed dictionaries, and loops a
 * sprite blink. Callers bump a LevelEventData's play and restart counters, and GetEventData then
 * snapshots them. The upsell classes turn enum values into strings. Blink keeps one DOTween
 * sequence handle, so restarting or destroying the object stops the old loop.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using LeapDay;

using System;
using UnityEngine.SceneManagement;


public class LevelEventData
{
    public string levelDay;

    public bool haveLeaderboard;


    public int playNumber;
    public int restartNumber;

    public LevelEventData(string _levelDay, bool _haveLeaderboard)
    {
        levelDay = _levelDay;
        haveLeaderboard = _haveLeaderboard;

        playNumber = 0;
        restartNumber = 0;

    }

    public void AddPlay()
    {
        playNumber+=1;
    }

    public void AddRestart()
    {
        restartNumber+=1;
    }

    /// <summary>
    /// Builds a new dictionary on each call from the current counts. After two AddPlay calls and
    /// one AddRestart call it holds 2 plays and 1 restart.
    /// </summary>
    public Dictionary<string, object> GetEventData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("Level Day", levelDay);
        data.Add("Have Leaderboard", haveLeaderboard);

        data.Add("Number of plays", playNumber);
        data.Add("Number of restarts", restartNumber);

        return data;
    }
}

public class UpsellEventData
{
    public string eventName;

    public VIPUpsellAds.Type upsellType;


    public UpsellEventData(string _eventName, VIPUpsellAds.Type _upsellType)
    {
        eventName = _eventName;
        upsellType = _upsellType;
    }

    /// <summary>
    /// Only the upsell type is written, as its enum name. eventName stays on the object and is not
    /// put in the data.
    /// </summary>
    public virtual Dictionary<string, object> GetEventData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("Upsell Type", upsellType.ToString());

        return data;
    }
}

public class SubscriptionUpsellEventData : UpsellEventData
{
    public PremiumSubscription.Type subscriptionType;

    public SubscriptionUpsellEventData(string _eventName, VIPUpsellAds.Type _upsellType, PremiumSubscription.Type _subscriptionType) 
        : base(_eventName, _upsellType)
    {
        eventName = _eventName;
        upsellType = _upsellType;
        subscriptionType = _subscriptionType;
    }

    /// <summary>
    /// Builds its own dictionary rather than extending the base result, so the upsell type key is
    /// written again here next to the subscription type.
    /// </summary>
    public override Dictionary<string, object> GetEventData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("Upsell Type", upsellType.ToString());
        data.Add("Subscription Type", subscriptionType.ToString());

        return data;
    }
}

[RequireComponent(typeof(SpriteRenderer))]
public class Blink : MonoBehaviour
{
    public float onTime;
    public float offTime;

    public bool playOnStart=false;

    private Sequence blinkSequence;

    private void Start()
    {
        if(playOnStart)
            StartBlink();
    }

    private void OnDestroy()
    {
        if (blinkSequence != null)
            blinkSequence.Kill();
    }

    public void StartBlink()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        // Killing the previous loop first stops a repeated StartBlink call from leaving two
        // sequences that toggle the same renderer.
        if (blinkSequence != null)
            blinkSequence.Kill();
        Sequence sequence = DOTween.Sequence();
        blinkSequence = sequence;
        // One cycle hides the sprite, waits offTime, shows it, then waits onTime. With offTime 0.2
        // and onTime 0.8 the sprite is hidden 0.2 s of every 1 s. The renderer check skips the
        // toggle once the renderer is destroyed.
        sequence.AppendCallback(() =>
        {
            if (sr)
            {
                sr.enabled = false;
            }
        });

        sequence.AppendInterval(offTime);

        sequence.AppendCallback(() =>
        {
            if (sr)
            {
                sr.enabled = true;
            }
        });

        sequence.AppendInterval(onTime);

        // -1 makes the sequence loop forever; it is stored and killed on restart or destroy.
        sequence.SetLoops(-1);
    }
}
