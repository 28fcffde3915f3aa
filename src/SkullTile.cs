/*
 * Animates one lock tile through INACTIVE, APPEARING, ONSCREEN and DISAPPEARING. show() starts the
 * appear animation only from INACTIVE, and hide() starts the disappear animation only from
 * ONSCREEN or APPEARING. FixedUpdate moves on when each animation ends, and the controller paces
 * its pairs with the two finished checks.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkullTile : MonoBehaviour
{
	// Inspector.
	public STATE state;

    public List<Sprite> appearSprites;
    public int appearFPS;

    public List<Sprite> disappearSprites;
    public int disappearFPS;

    // Cache.
    SpriteRenderer sr;

    protected FrameAnimation appear = new FrameAnimation();
    protected FrameAnimation disappear = new FrameAnimation();

    public enum STATE
    {
        INACTIVE, APPEARING, ONSCREEN, DISAPPEARING,
    }

    void Awake()
    {
        // Set in Awake so a tile is INACTIVE as soon as it is instantiated, whatever the inspector
        // holds; show() called right after Instantiate therefore takes effect.
        state = STATE.INACTIVE;
    }

	void Start ()
    {
        sr = GetComponent<SpriteRenderer>();

        appear.Init(appearSprites.ToArray(), appearFPS, false);
        disappear.Init(disappearSprites.ToArray(), disappearFPS, false);
    }

	void FixedUpdate ()
    {
        if (state == STATE.APPEARING)
        {
            appear.UpdateAnimation(sr, -1);

            if (appear.IsFinished())
                state = STATE.ONSCREEN;
        }

        else if (state == STATE.DISAPPEARING)
        {
            disappear.UpdateAnimation(sr, -1);

            if (disappear.IsFinished())
                state = STATE.INACTIVE;
        }
	}

    public void show()
    {
        if (state == STATE.INACTIVE)
        {
            Debug.Log("SKULL TILE SHOW");
            appear.Reset();
            state = STATE.APPEARING;
        }
    }

    public void hide()
    {
        if (state == STATE.ONSCREEN || state == STATE.APPEARING)
        {
            disappear.Reset();
            state = STATE.DISAPPEARING;
        }
    }

    /// <summary>
    /// True in every state but DISAPPEARING, so a tile that was never hidden also counts as
    /// finished.
    /// </summary>
    public bool hasFinishedDisappearing()
    {
        return (state != STATE.DISAPPEARING);
    }

    public bool hasFinishedAppearing()
    {
        // Likewise true for an INACTIVE tile that was never shown.
        return (state != STATE.APPEARING);
    }
}
