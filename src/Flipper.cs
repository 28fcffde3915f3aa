/*
 * Base class for flippers that launch the player; subclasses decide whether the player stands on
 * it and supply the horizontal and vertical launch speeds. A state machine moves from IDLE to FLIP
 * when the left mouse button is held while the player is near and can jump. A DOTween rotation
 * then leads to RESET, and a second tween returns to IDLE. An optional FlipperTrigger has its
 * colliders enabled only during FLIP, and the player can be launched once per cycle.
 */
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;

public abstract class Flipper : MonoBehaviour
{
    public Transform targetTransform;
    public Transform pivotPoint;
    public bool controlcheck = false;

    [Header("Flip Target Params")]
    public FlipData flipAction;
    public FlipData flipReset;

    public FlipperTrigger flipperTrigger;

    public enum State
    {
        NONE,
        IDLE,
        FLIP,
        RESET
    }

    /// <summary>
    /// Starts at NONE, the enum default, so the first ChangeState(State.IDLE) in Start is not
    /// skipped.
    /// </summary>
    protected State _state;
    protected Sequence _sequenceFlip;
    protected Sequence _sequenceReset;
    protected Rigidbody2D _playerRb2d;
    protected Rigidbody2D _rb2d;
    private Camera cachedCamera;

    public Vector2 flipForce = new Vector2(200, 200);

    /// <summary>
    /// Cleared by ImpulsePlayer and set again only on entering IDLE, which limits the player to one
    /// launch per flip cycle.
    /// </summary>
    protected bool _canImpulsePlayer = true;

    [System.Serializable]
    public struct FlipData
    {
        public Vector3 rotation;
        public float time;
    }

    private void Awake()
    {
        _rb2d = GetComponentInChildren<Rigidbody2D>();
    }

    private void Start()
    {
        _playerRb2d = Player.instance.GetComponent<Rigidbody2D>();
        cachedCamera = Camera.main;
        // Any flipper in the level turns the player's flipper physics flag on if it is off.
        if (!Player.instance.debugFlippers)
        {
            Debug.Log("Flipper detected on the level while the flipper physics functionality on the player is off");
            Debug.Log("Turning flipper physics on...");
            Player.instance.debugFlippers = true;
        }
        if (flipperTrigger)
            flipperTrigger.Init(this);

        ChangeState(State.IDLE);
    }

    // Update is called once per frame
    void Update()
    {
        CheckFlip();
    }

    private void CheckFlip()
    {
        if (CanFlip())
        {
            ChangeState(State.FLIP);
        }
    }

    protected virtual bool CanFlip()
    {
        // Only IDLE can start a flip, so holding the button during FLIP or RESET does nothing
        // until the reset tween finishes.
        return _state.Equals(State.IDLE) && IsPlayerInRange() && Player.instance.CanJump() && Input.GetMouseButton(0);

    }

    protected bool IsPlayerInRange()
    {
        // Compares against the orthographic size, which is half the camera's visible height in
        // world units. With size 5, a player 4.9 units away is in range and one 5 units away is
        // not.
        return Vector3.Distance(transform.position, Player.instance.transform.position) < cachedCamera.orthographicSize;
    }

    private void ChangeState(State newState)
    {
        // Re-entering the current state is ignored, so duplicate tweens are not built.
        if (_state == newState)
            return;

        _state = newState;

        switch (_state)
        {
            case State.IDLE:
                StartIdleState();
                break;
            case State.FLIP:
                StartFlipState();
                break;
            case State.RESET:
                StartResetState();
                break;
        }

    }

    private void StartIdleState()
    {
        _canImpulsePlayer = true;
    }

    private void StartFlipState()
    {
        _sequenceFlip = DOTween.Sequence();
        _sequenceFlip.Append(targetTransform.DORotate(flipAction.rotation, flipAction.time));
        // The end of the flip leads to RESET, and the end of the reset leads back to IDLE.
        _sequenceFlip.OnComplete(() =>
        {
            ChangeState(State.RESET);
        });

        if (flipperTrigger)
            flipperTrigger.Activate();
        
        // Launches a player who is already touching the flipper when the flip starts; a player who
        // touches later is caught by the trigger.
        AttemptImpulse();
    }

    private void StartResetState()
    {
        _sequenceReset = DOTween.Sequence();
        _sequenceReset.Append(targetTransform.DORotate(flipReset.rotation, flipReset.time).SetEase(Ease.OutQuart));
        _sequenceReset.OnComplete(() =>
        {
            ChangeState(State.IDLE);
        });
        if (flipperTrigger)
            flipperTrigger.Deactivate();
    }

    public void AttemptImpulse(bool forceTouch = false)
    {
        if (ShouldImpulsePlayer(forceTouch))
        {
            ImpulsePlayer();
        }
    }

    protected abstract bool IsPlayerOnFlipper();
    protected abstract float GetHorizontalFlipForce();
    protected abstract float GetVerticalFlipForce();

    protected virtual bool ShouldImpulsePlayer(bool forceTouch = false)
    {
        // forceTouch skips only the touch check; the once-per-cycle flag and IsPlayerOnFlipper
        // still apply.
        return (IsTouchingPlayer() || forceTouch) && _canImpulsePlayer && IsPlayerOnFlipper();
    }

    protected virtual bool IsTouchingPlayer()
    {
        return Player.instance.IsTouchingThisFlipper(this);
    }

    private void ImpulsePlayer()
    {

        if (controlcheck)
            Debug.LogWarning("ImpulsePlayer");

        // Cleared before the launch, so any further attempt in the same cycle is refused.
        _canImpulsePlayer = false;
        Player.instance.StartImpulseFlipper();

        if (controlcheck)
        {
            Debug.Log("!!!! BEFORE PLAYER VELOCITY " + _playerRb2d.velocity);
        }

        // Replaces the player's velocity outright rather than adding to it.
        _playerRb2d.velocity = GetPlayerVelocityAfterFlip();

        if (controlcheck)
        {
            Debug.Log("!!!! AFTER PLAYER VELOCITY " + _playerRb2d.velocity);
        }

    }

    protected abstract float GetTopPosition();

    private Vector2 GetPlayerVelocityAfterFlip()
    {
        float horizontalForce = GetHorizontalFlipForce();
        float verticalForce = GetVerticalFlipForce();

        return new Vector2(horizontalForce, verticalForce);
    }
}
