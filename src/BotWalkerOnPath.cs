/*
 * Adds on/off switching to a path walker, driven by the player's solid-jump event. Each event
 * flips a stable state (ON_WALKING or OFF_IDLE) into a timed transition (TURNING_OFF or
 * TURNING_ON); FixedUpdate advances that transition's timer, toggles the colliders partway through
 * and settles into the opposite stable state. Entering a stable state starts a 0.2 s cooldown, and
 * events during a cooldown or a transition are ignored. Blue bots start walking and all other
 * colours start off.
 */
using UnityEngine;

// Bot: is a walker with the ability to turn ON/OFF
public abstract class BotWalkerOnPath : WalkerOnPath
{
  [Header("Bot Params")]
  public EnemyBot.Animation turnOffAnimation;
  public EnemyBot.Animation turnOnAnimation;
  public SpriteRenderer botSprite;

  /// <summary>
  /// Set for bots that start off, so the first OFF_IDLE entry stops the path once; TurnOff stops
  /// the path itself only when this flag is clear.
  /// </summary>
  private bool shouldTurnOffAtStart = true;

  private bool cooldownActive;
  private float cooldownTimer;
  /// <summary>
  /// Timer accumulates Time.deltaTime inside FixedUpdate, so with a 0.02 s physics step the
  /// cooldown ends after roughly ten steps.
  /// </summary>
  private const float COOLDOWN_TOTAL_TIME = 0.2f;

  private EnemyBot.State botState;
  private bool isBotActive;

  private Animator anim;
  private float animationTimer;
  private Collider2D[] allColliders;

  protected abstract EnemyBot.Color GetBotColor();

  #region Unity Default Functions

  public override void Awake()
  {
    base.Awake();
    anim = GetComponent<Animator>();
    allColliders = GetComponents<Collider2D>();
  }

  protected override void Start()
  {
    base.Start();
    Init();
  }

  /// <summary>
  /// A dead bot skips the base walker update as well as its own, so it no longer moves along the
  /// path or changes state.
  /// </summary>
  protected override void FixedUpdate()
  {
    if(dead) return;
    base.FixedUpdate();
    CheckCooldown();
    UpdateStates();
    CheckVisible();
  }

  /// <summary>
  /// Unsubscribing keeps the player's event from calling into this bot after it is destroyed.
  /// </summary>
  private void OnDestroy()
  {
    if (Player.instance)
    {
      Player.instance.playerJumpSolidEvent -= OnPlayerJumpSolid;
    }
  }

  #endregion

  /// <summary>
  /// Hidden on reset; CheckVisible shows the sprite again once the appear effect reports a visible
  /// or finished state.
  /// </summary>
  public override void reset()
  {
    base.reset();
    TurnInvisible();
  }

  #region Init

  private void Init()
  {
    // Colour decides the starting state: BLUE starts ON_WALKING, every other colour starts
    // OFF_IDLE.
    isBotActive = GetBotColor().Equals(EnemyBot.Color.BLUE);
    shouldTurnOffAtStart = !isBotActive;
    var initialState = isBotActive ? EnemyBot.State.ON_WALKING : EnemyBot.State.OFF_IDLE;
    ChangeBotState(initialState);

    if (Player.instance)
    {
      Player.instance.playerJumpSolidEvent += OnPlayerJumpSolid;
    }
    TurnInvisible();
  }
  #endregion

  #region Cooldown
  private void CheckCooldown()
  {
    if (!IsCooldownActive()) return;

    cooldownTimer += Time.deltaTime; 
    if (cooldownTimer > COOLDOWN_TOTAL_TIME)
    {
      EndCooldown();
    }
  }

  private void StartCooldown()
  {
    cooldownActive = true;
    cooldownTimer = 0.0f;
  }

  private void EndCooldown()
  {
    cooldownActive = false;
  }

  private bool IsCooldownActive()
  {
    return cooldownActive;
  }
  #endregion

  #region Visibility
  private void CheckVisible()
  {
    if (animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.APPEARING_VISIBLE)
      || animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.FINISHED))
    {
      TurnVisible();
    }
    if (animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.DISAPPEATING_NOT_VISIBLE)
      || animBase.playingAppear.Equals(EnemyAnimBase.EFFECT_STATE.APPEARING_NOT_VISIBLE))
    {
      TurnInvisible();
    }
  }

  private void TurnVisible()
  {
    botSprite.enabled = true;
  }

  private void TurnInvisible()
  {
    botSprite.enabled = false;
  }
  #endregion

  #region State Update
  private void UpdateStates()
  {
    switch (botState)
    {
      case EnemyBot.State.ON_WALKING:
        OnWalkingUpdate();
        break;
      case EnemyBot.State.TURNING_OFF:
        TurningOffUpdate();
        break;
      case EnemyBot.State.OFF_IDLE:
        OffIdleUpdate();
        break;
      case EnemyBot.State.TURNING_ON:
        TurningOnUpdate();
        break;
    }
  }

  private void OnWalkingUpdate()
  {
  }

  private void TurningOffUpdate()
  {
    animationTimer += Time.deltaTime;

    // Colliders switch once partway through the animation; clearing canToggleColliders stops them
    // being toggled again on later steps.
    if (turnOffAnimation.ShouldToggleColliders(animationTimer))
    {
      ToggleColliders(false);
      turnOffAnimation.canToggleColliders = false;
    }

    // Once the animation's time is up the timer is reset for the next transition and the bot
    // settles into OFF_IDLE.
    if (turnOffAnimation.IsFinish(animationTimer))
    {
      animationTimer = 0.0f;
      ChangeBotState(EnemyBot.State.OFF_IDLE);
    }
  }

  private void OffIdleUpdate()
  {
  }

  private void TurningOnUpdate()
  {
    animationTimer += Time.deltaTime;

    if (turnOnAnimation.ShouldToggleColliders(animationTimer))
    {
      ToggleColliders(true);
      turnOnAnimation.canToggleColliders = false;
    }

    if (turnOnAnimation.IsFinish(animationTimer))
    {
      animationTimer = 0.0f;
      ChangeBotState(EnemyBot.State.ON_WALKING);
    }
  }
  #endregion

  #region State Change
  /// <summary>
  /// Re-entering the current state is a no-op, so each entry action runs only on a real change.
  /// </summary>
  private void ChangeBotState(EnemyBot.State newBotState)
  {
    if (botState.Equals(newBotState)) return;
    botState = newBotState;
    switch (botState)
    {
      case EnemyBot.State.ON_WALKING:
        StartOnWalking();
        break;
      case EnemyBot.State.TURNING_OFF:
        TurnOff();
        break;
      case EnemyBot.State.OFF_IDLE:
        StartOffIdle();
        break;
      case EnemyBot.State.TURNING_ON:
        TurnOn();
        break;
    }
  }

  private void StartOnWalking()
  {
    onPath.Resume();
    AnimBool("TurnOn", false);
    AnimBool("On", true);
    StartCooldown();
  }

  private void TurnOff()
  {
    AnimBool("TurnOff", true);
    isBotActive = false;
    // Bots that started off stop their path in StartOffIdle instead, while the flag is still set.
    if (!shouldTurnOffAtStart)
    {
      onPath.Stop();
    }
    turnOffAnimation.Init();
  }

  private void StartOffIdle()
  {
    AnimBool("TurnOff", false);
    AnimBool("On", false);
    if (shouldTurnOffAtStart)
    {
      shouldTurnOffAtStart = false;
      onPath.Stop();
    }
    StartCooldown();
  }

  private void TurnOn()
  {
    AnimBool("TurnOn", true);
    isBotActive = true;
    turnOnAnimation.Init();
  }
  #endregion

  private void ToggleColliders(bool activate)
  {
    for (int i = 0; i < allColliders.Length; i++)
    {
      allColliders[i].enabled = activate;
    }
  }

  /// <summary>
  /// The event's argument is not used: any solid jump toggles a bot that is in a stable state and
  /// out of cooldown.
  /// </summary>
  private void OnPlayerJumpSolid(bool _isABSolid)
  {
    if (!CanChangeState()) return;

    switch (botState)
    {
      case EnemyBot.State.ON_WALKING:
        ChangeBotState(EnemyBot.State.TURNING_OFF);
        break;
      case EnemyBot.State.OFF_IDLE:
        ChangeBotState(EnemyBot.State.TURNING_ON);
        break;
    }
  }

  private bool CanChangeState()
  {
    return !cooldownActive;
  }

  /// <summary>
  /// Skips the Animator call when there is no Animator or the GameObject is inactive; the state
  /// change itself still happens.
  /// </summary>
  private void AnimBool(string animString, bool animValue)
  {
    if (!CanAnimate()) return;
    anim.SetBool(animString, animValue);
  }

  private bool CanAnimate()
  {
    if (!anim) return false;
    if (!this.gameObject.activeSelf) return false;
    return true;
  }
  
}
