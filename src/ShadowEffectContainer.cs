/*
 * Shows one fading copy of a sprite. Load sets the sprite, the sorting order and the player's
 * current scale, chooses the shader color parameter and alpha range for the hue mode, and starts
 * the fade. Update then lowers the alpha along fadeCurve each frame until fadeTotalTime has
 * passed. At that point End clears the state and returns the object to its pool. Load is ignored
 * while a fade is still running.
 */
using UnityEngine;

public class ShadowEffectContainer : MonoBehaviour
{
    // Constants 
    private const string parameterColor = "_Color";
    private const string parameterHSLAA = "_HSVAAdjust";

    // Public
    public float fadeTotalTime;
    public AnimationCurve fadeCurve;
    [Range(0f, -1f)]
    public float initialFadeValue;

    // Private
    private bool fadeActive = false;
    /// <summary>
    /// Taken from the first Load that passes a pool and kept after that. Pools passed to later
    /// Loads are ignored.
    /// </summary>
    private ObjectPool myPool;
    private float currentFadeTime;
    private float minFadeValue;
    private string param;
    private Color currentColor;

    private SpriteRenderer spriteRenderer;
    private Renderer rend;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        rend = GetComponent<Renderer>();
    }

    void Update()
    {
        if (IsActive())
        {
            Fade();
        }
    }

    private void Fade()
    {
        currentFadeTime += Time.deltaTime;

        // The fade runs from the mode's starting alpha down to the mode's minimum and writes to the
        // parameter Load chose. Example: in tween mode with initialFadeValue -0.5 and a curve value
        // of 0.5, alpha is -0.75.
        currentColor.a = Mathf.Lerp(initialFadeValue + minFadeValue + 1f, minFadeValue, fadeCurve.Evaluate(currentFadeTime / fadeTotalTime));
        rend.material.SetColor(param, currentColor);

        // The last frame can overshoot, so the curve may be sampled past 1 once before End runs.
        if (currentFadeTime >= fadeTotalTime)
        {
            End();
        }
    }

    private void End()
    {
        currentFadeTime = 0f;
        fadeActive = false;

        // Without a pool, the object is only marked inactive and stays where it is.
        if (myPool)
        {
            myPool.AddObject(gameObject);
        }
    }

    private bool IsActive()
    {
        return fadeActive;
    }

    // PUBLIC.
    // Load this shadow effect with a new content to be displayed and animated.
    public void Load(Sprite sprite, int sortingOrder, ObjectPool pool, PlayerEffects.HueMode hueMode, Color hueColor)
    {
        // A second Load during a running fade is dropped, so the current fade is never restarted
        // midway.
        if (fadeActive) return;

        fadeActive = true;
        this.transform.localScale = Player.instance.transform.localScale;
        spriteRenderer.sprite = sprite;
        spriteRenderer.sortingOrder = sortingOrder;

        if (!myPool)
        {
            myPool = pool;
        }

        param = GetColorModeStringParam(hueMode);
        minFadeValue = GetColorModeMinAlphaValue(hueMode);

        // Apply color and alpha starting value.
        currentColor = hueColor;
        // Starts at the same value the Lerp in Fade begins from. For example, initialFadeValue
        // -0.5 gives 0.5 in list mode (range 0.5 down to 0) and -0.5 in tween mode (range -0.5
        // down to -1).
        currentColor.a = GetColorModeInitialAlphaValue(hueMode);
        rend.material.SetColor(param, currentColor);
    }

    private string GetColorModeStringParam(PlayerEffects.HueMode _mode)
    {
        switch (_mode)
        {
            default:
            case PlayerEffects.HueMode.TWEEN:
                return parameterHSLAA;
            case PlayerEffects.HueMode.LIST:
                return parameterColor;
        }
    }

    private float GetColorModeInitialAlphaValue(PlayerEffects.HueMode _mode)
    {
        switch (_mode)
        {
            default:
            case PlayerEffects.HueMode.TWEEN:
                return initialFadeValue;
            case PlayerEffects.HueMode.LIST:
                return initialFadeValue + 1f;
        }
    }

    private float GetColorModeMinAlphaValue(PlayerEffects.HueMode _mode)
    {
        switch (_mode)
        {
            default:
            case PlayerEffects.HueMode.TWEEN:
                return -1f;
            case PlayerEffects.HueMode.LIST:
                return 0f;
        }
    }
}
