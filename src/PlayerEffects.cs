using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;

/// <summary>
/// Drives rainbow, blinking, after-image and golden effects from Update; each effect has its own
/// active flag and Start/End pair, and the Start methods return early if already active.
/// </summary>
public class PlayerEffects : MonoBehaviour
{
    [Header("Rainbow Effect")]
    public Material rainbowMaterial; // rainbow material for full rainbow effect

    public bool rainbowOnPlayerSprite; // determines wether changing colors or not,
                                       // if false, uses sprite, if true, uses material (rainbowMaterial) for full rainbow effect
    public ParticleSystem sparklingParticles; // particle for rainbow effect
    public Renderer[] extraRenderers;

    [Header("Changing Hue Modes")]
    public HueMode currentHueMode;

    public enum HueMode
    {
        TWEEN,
        LIST
    }

    public float hueEffectSpeed = 3f; // the player will faster transition between colors
    public Color[] hueEffectColors; // list of target colors to change

    [Header("Shadow Trail Modes")]
    public InstantiateMode currentInstantiateMode;

    public enum InstantiateMode
    {
        TIME,
        DISTANCE
    }

    public float shadowSpawnTime = 0.05f; // this time determines how long it takes to spawn a new shadow trail
    public float shadowSpawnDistance = 2.0f; // this distance determines the distance between one shadow and another
    /// <summary>
    /// Reset to minSortingOrder on each StartRainbow, then incremented per shadow, so later shadows
    /// draw above earlier ones and all stay far below the player.
    /// </summary>
    private int initialSortingOrder = minSortingOrder; // sorting order of the next shadow, increases for each shadow

    [Header("Blinking Effect")]
    public Material blinkingMaterial; // blinking material for full blink effect

    [Header("After Image Effect")]
    public bool afterImageEnabled; // determines if afterimage effect is available

    [ShowIf("afterImageEnabled", true)]
    public ParticleSystem afterImageParticle; // particle for after image effect

    [ShowIf("afterImageEnabled", true)]
    public bool copySpriteEnabled; // better performance but limited after image

    [ShowIf("IsCopySpriteEnabled", true)]
    public Material targetCopySpriteMaterial;

    [ShowIf("IsCopySpriteEnabled", true)]
    public SpriteRenderer sourceCopySpriteRenderer;

    public bool IsCopySpriteEnabled() => afterImageEnabled && copySpriteEnabled;

    [Header("Golden Effect")]
    public ParticleSystem goldenParticles; // particle for golden effect

    private bool rainbowEffectActive; // determines the state of rainbow effect
    private bool blinkingEffectActive; // determines the state of blinking effect
    private bool afterImageEffectActive; // determines the state of afterimage efffect
    private float timerHue; // timer driving the hue transition

    private Color currentColorMain; // is the current hue color
    private Color tweeningHueColor; // is the target color used in tween mode

    private const string parameterHSLAA = "_HSVAAdjust"; // material parameter for hue changing

    private int currentColorIndex;

    private float timerShadow; // the last shadow spawn timer
    public float blinkingEffectNormalTime = 0.2f; // time between the normal and effect mode
    public float blinkingEffectBlinkTime = 0.05f; // time between the effect and normal mode

    private const int minSortingOrder = -1000; // is the initial minimum sorting order (first shadow), this shadow will appear below the player
    private Vector2 positionShadow; // last shadow spawn position

    private Material cachedMaterial; // the material to back to after rainbow/blinking effect
    private bool isBlinkingMaterialActive; // if is blinking material then changes to cached material
    private float blinkingTimer; // timer
    private float blinkingEffectTime; // real time in game that interval will affect (normal time or effect time)

    private bool goldenEffectActive; // determines the state of golden effect

    private SpriteRenderer spriteRenderer;
    private Renderer rend;
    private ObjectPool objectPool;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        rend = GetComponent<Renderer>();
        objectPool = GetComponent<ObjectPool>();
    }

    private void OnEnable()
    {
        Player.onDeathEvent += OnPlayerDeath;
        Player.onRespawnEvent += OnRespawnPlayer;
    }

    private void OnDisable()
    {
        Player.onDeathEvent -= OnPlayerDeath;
        Player.onRespawnEvent -= OnRespawnPlayer;
    }

    private void Update()
    {
        if (IsRainbowEffectActive())
        {
            HueEffect();
            ShadowTrailEffect();
        }

        if (IsBlinkingEffectActive())
        {
            BlinkingEffect();
        }

        if (IsAfterImageEffectActive())
        {
            AfterImageEffect();
        }
    }

    /// <summary>
    /// Runs every frame while rainbow is active. The hue colour is only pushed to materials when
    /// rainbowOnPlayerSprite is true; otherwise the timer still advances for the shadows.
    /// </summary>
    private void HueEffect()
    {
        timerHue += Time.deltaTime;
        tweeningHueColor = TweeningHueMode();

        if (rainbowOnPlayerSprite)
        {
            // GetCurrentColorHue is called once per renderer, so in LIST mode each renderer gets
            // the next colour in the list and the index advances several steps per frame.
            rend.material.SetColor(parameterHSLAA, GetCurrentColorHue());

            for (int i = 0; i < extraRenderers.Length; i++)
            {
                extraRenderers[i].material.SetColor(parameterHSLAA, GetCurrentColorHue());
            }
        }
    }

    private Color GetCurrentColorHue()
    {
        switch (currentHueMode)
        {
            case HueMode.TWEEN:
            default:
                return tweeningHueColor;
            case HueMode.LIST:
                return IncrementalHueMode();
        }
    }

    /// <summary>
    /// Packs the hue into the red channel only, bouncing 0 to 1 to 0. With hueEffectSpeed 3, one
    /// full 0 to 1 sweep takes about 0.33 s.
    /// </summary>
    private Color TweeningHueMode() =>
        new Vector4(Mathf.PingPong(timerHue * hueEffectSpeed, 1f), 0, 0, 0);

    /// <summary>
    /// Advances before reading, so the first colour returned is index 1, wrapping to 0 after the
    /// last. An empty hueEffectColors array throws here.
    /// </summary>
    private Color IncrementalHueMode()
    {
        currentColorIndex = currentColorIndex + 1 >= hueEffectColors.Length ? 0 : currentColorIndex + 1;
        return hueEffectColors[currentColorIndex];
    }

    private void ShadowTrailEffect()
    {
        if (CanInstantiateShadow())
        {
            InstantiateShadowTrail();
        }
    }

    private bool CanInstantiateShadow()
    {
        switch (currentInstantiateMode)
        {
            case InstantiateMode.TIME:
            default:
                return TimeBasedInstantiateMode();
            case InstantiateMode.DISTANCE:
                return DistanceBasedInstantiateMode();
        }
    }

    /// <summary>
    /// Accumulates time until it exceeds shadowSpawnTime; ResetShadowParams clears it after each
    /// spawn, so at 0.05 s roughly 20 shadows spawn per second.
    /// </summary>
    private bool TimeBasedInstantiateMode()
    {
        timerShadow += Time.deltaTime;
        return timerShadow > shadowSpawnTime;
    }

    /// <summary>
    /// Measured from the last spawn position to the player, not to this object; ResetShadowParams
    /// updates that position after each spawn.
    /// </summary>
    private bool DistanceBasedInstantiateMode()
    {
        float shadowDistance = Vector2.Distance(positionShadow, Player.instance.transform.position);
        return shadowDistance > shadowSpawnDistance;
    }

    private void InstantiateShadowTrail()
    {
        var shadow = objectPool.GetObject();
        // Shadow is placed at this object's position, while distance checks use Player.instance.
        shadow.transform.position = transform.position;

        var shadowContainer = shadow.GetComponent<ShadowEffectContainer>();
        // Passes the current sprite and colour so the shadow freezes the player's look at spawn
        // time; the post-increment gives the next shadow a higher order.
        shadowContainer.Load(spriteRenderer.sprite, initialSortingOrder++, objectPool, currentHueMode, GetCurrentColorHue());

        ResetShadowParams();
    }

    private void ResetShadowParams()
    {
        timerShadow = 0f;
        positionShadow = Player.instance.transform.position;
    }

    private bool IsRainbowEffectActive() => rainbowEffectActive;

    /// <summary>
    /// Caches the renderer's material before swapping so EndRainbow can restore it. Resets hue
    /// timer and shadow spawn state so the trail starts fresh.
    /// </summary>
    public void StartRainbow()
    {
        if (IsRainbowEffectActive())
        {
            Debug.Log("RainbowEffect already active");
            return;
        }

        if (rainbowOnPlayerSprite)
        {
            // Blinking also writes cachedMaterial, so running rainbow and blinking together makes
            // the later Start overwrite the material the earlier effect will restore.
            cachedMaterial = rend.material;

            rend.material = rainbowMaterial;

            for (int i = 0; i < extraRenderers.Length; i++)
            {
                extraRenderers[i].material = rainbowMaterial;
            }
        }

        rainbowEffectActive = true;
        initialSortingOrder = minSortingOrder;

        timerHue = 0f;
        ResetShadowParams();

        if (sparklingParticles)
        {
            sparklingParticles.Play();
        }
    }

    public void EndRainbow()
    {
        if (!IsRainbowEffectActive())
        {
            Debug.Log("RainbowEffect already inactive");
            return;
        }

        rainbowEffectActive = false;

        if (rainbowOnPlayerSprite)
        {
            // Extra renderers receive the main renderer's cached material, not their own
            // originals.
            rend.material = cachedMaterial;

            for (int i = 0; i < extraRenderers.Length; i++)
            {
                extraRenderers[i].material = cachedMaterial;
            }
        }

        if (sparklingParticles)
        {
            sparklingParticles.Stop();
        }
    }

    private bool IsBlinkingEffectActive() => blinkingEffectActive;

    /// <summary>
    /// Toggles between cached and blinking material whenever the current interval elapses, then
    /// picks the next interval for the new state.
    /// </summary>
    private void BlinkingEffect()
    {
        blinkingTimer += Time.deltaTime;

        if (blinkingTimer > blinkingEffectTime)
        {
            rend.material = isBlinkingMaterialActive ? cachedMaterial : blinkingMaterial;
            blinkingTimer = 0f;
            isBlinkingMaterialActive = !isBlinkingMaterialActive;

            UpdateBlinkingTime();
        }
    }

    private void UpdateBlinkingTime()
    {
        // While the blink material shows, the short blink time applies; otherwise the normal time.
        // Defaults give 0.2 s normal, 0.05 s blink.
        blinkingEffectTime = isBlinkingMaterialActive
            ? blinkingEffectBlinkTime
            : blinkingEffectNormalTime;
    }

    public void StartBlinking()
    {
        if (IsBlinkingEffectActive())
        {
            return;
        }

        // Captures the material to restore on EndBlinking; isBlinkingMaterialActive is not reset,
        // so a restart resumes the toggle phase left by the last run.
        cachedMaterial = rend.material;
        blinkingEffectActive = true;

        blinkingTimer = 0f;
        UpdateBlinkingTime();
    }

    public void EndBlinking()
    {
        if (!IsBlinkingEffectActive())
        {
            return;
        }

        blinkingEffectActive = false;
        rend.material = cachedMaterial;
    }

    private bool IsAfterImageEffectActive() => afterImageEffectActive;

    /// <summary>
    /// Each frame copies the source sprite's texture into the target material so the after-image
    /// follows sprite sheet changes.
    /// </summary>
    private void AfterImageEffect()
    {
        if (copySpriteEnabled)
        {
            targetCopySpriteMaterial.mainTexture = sourceCopySpriteRenderer.sprite.texture;
        }
    }

    /// <summary>
    /// The particle object is activated before Play, since Play on an inactive object has no
    /// visible effect.
    /// </summary>
    public void ActivateAfterImage()
    {
        afterImageParticle.gameObject.SetActive(true);
        afterImageEffectActive = true;
        afterImageParticle.Play();
    }

    public void DeactivateAfterImage()
    {
        afterImageEffectActive = false;
        afterImageParticle.Stop();
    }

    private bool IsGoldenEffectActive() => goldenEffectActive;

    public void StartGolden()
    {
        if (IsGoldenEffectActive())
        {
            Debug.Log("GoldenEffect already active");
            return;
        }

        goldenEffectActive = true;

        if (goldenParticles)
        {
            goldenParticles.Play();
        }
    }

    public void EndGolden()
    {
        if (!IsGoldenEffectActive())
        {
            Debug.Log("GoldenEffect already inactive");
            return;
        }

        goldenEffectActive = false;

        if (goldenParticles)
        {
            goldenParticles.Stop();
        }
    }

    /// <summary>
    /// Death only pauses the golden particles; goldenEffectActive stays true so respawn can resume
    /// them.
    /// </summary>
    private void OnPlayerDeath()
    {
        if (IsGoldenEffectActive())
        {
            if (goldenParticles)
            {
                goldenParticles.Stop();
            }
        }
    }

    /// <summary>
    /// Resumes the particles only if the golden effect was still active when the player respawned.
    /// </summary>
    private void OnRespawnPlayer()
    {
        if (IsGoldenEffectActive())
        {
            if (goldenParticles)
            {
                goldenParticles.Play();
            }
        }
    }
}
