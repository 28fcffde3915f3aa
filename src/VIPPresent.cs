/*
 * Runs a present that the player opens once per checkpoint to win a random power-up. Init picks
 * CLOSE_READY or OPENED from the saved VIPRoomData flag; Open moves a ready present to OPENING,
 * which saves the flag and plays a punch tween whose end bursts the present and spawns a power-up
 * prize. A DOTween sequence carries the prize to the EmptySlot, which receives it, and the present
 * then switches to OPENED and destroys itself.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D), typeof(Animator))]
public class VIPPresent : MonoBehaviour
{
    public BoxCollider2D hitboxCollider;
    public Transform imageTransform;

    [Header("Base Parts")]
    public GameObject labelPart;
    public GameObject ropePart;

    [Header("Power Up")]
    public GameObject powerUpPrefab;
    public Transform powerUpInitialPoint;
    public float powerUpPreDelay;
    
    [Header("Power Up - Punch Scale")]
    public Vector2 powerUpScaleUp;
    public float powerUpScaleUpTime;
    public float powerUpScaleWaitTime;
    public float powerUpScaleDownTime;
    public AnimationCurve powerUpScaleUpCurve;
    public AnimationCurve powerUpScaleDownCurve;

    [Header("Power Up - Mid Point")]
    public Transform powerUpMidPoint;
    public float powerUpMidTime;
    public float powerUpMidWaitTime;

    [Header("Power Up - Final Point")]
    public float powerUpFinalTime;

    [Header("Headbump Movement")]
    public Vector2 punchMove;
    public float punchDuration;
    public int punchVibrato = 10;
    public float punchElasticity = 1;
    public AnimationCurve punchCurve;

    [Header("Rope Movement")]
    public Vector3 ropePunchMove;
    public float ropePunchDuration;
    public int ropePunchVibrato = 10;
    public float ropePunchElasticity = 1;
    public AnimationCurve ropePunchCurve;

    [Header("Present Explosion Parts")]
    public GameObject explosionParent;
    public PresentExplosionPart[] explosionParts;

    private float powerUpMoveTime = 0.7f;
    private float powerUpMoveDelay = 1f;
    private float emptySlotDelay = 2.5f;

    /// <summary>
    /// Defaults to START, the enum's first value, so the first ChangePresentState from Init never
    /// hits the same-state early return.
    /// </summary>
    private PresentState currentPresentState;
    private EmptySlot.PowerUp currentPowerUp;

    private int checkpointNumber;

    private BoxCollider2D boxCollider2D;
    private Animator anim;

    #region UNITY_METHODS
    private void Awake()
    {
        boxCollider2D = GetComponent<BoxCollider2D>();
        anim = GetComponent<Animator>();
    }
    #endregion UNITY_METHODS

    #region INITIALIZATION
    public void Init(int _checkpointNumber)
    {
        checkpointNumber = _checkpointNumber;

        // A checkpoint whose room was already used goes straight to OPENED, which destroys the
        // present.
        PresentState presentState = VIPRoomData.GetVIPRoomIsUsed(checkpointNumber) ? PresentState.OPENED : PresentState.CLOSE_READY;
        ChangePresentState(presentState);
    }
    #endregion INITIALIZATION


    #region STATE_MACHINE
    private void ChangePresentState(PresentState newPresentState)
    {
        if (currentPresentState.Equals(newPresentState))
        {
            return;
        }

        currentPresentState = newPresentState;

        switch (currentPresentState)
        {
            case PresentState.CLOSE_READY:
                StateCloseReady();
                break;
            case PresentState.OPENING:
                StateOpening();
                break;
            case PresentState.OPENED:
                StateOpened();
                break;
        }

    }

    private void StateCloseReady()
    {
        SelectRandomPowerUp();
    }

    private void StateOpening()
    {
        // Disable interactions
        boxCollider2D.enabled = false;

        // Set data to opened
        VIPRoomData.SetVIPRoomIsUsed(checkpointNumber, true);

        // EndPunchMovement runs only when the punch completes; VIPRoomData is marked used before
        // it starts, so a later Init treats this checkpoint as used even if the rest never runs.
        imageTransform.DOPunchPosition(punchMove, punchDuration, punchVibrato, punchElasticity).SetEase(punchCurve).OnComplete(EndPunchMovement);
    }

    private void StateOpened()
    {
        anim.SetBool("Finished", true);
        Destroy(gameObject);
    }
    #endregion STATE_MACHINE


    #region POWER_UP
    private void SelectRandomPowerUp()
    {
        // Keeps a power-up chosen earlier if CLOSE_READY is entered again, so a new one is drawn
        // only while the value is NONE.
        if (IsPowerUpAlreadySelected())
        {
            return;
        }

        currentPowerUp = EmptySlot.GetRandomPowerUp();
    }

    private bool IsPowerUpAlreadySelected()
    {
        return !currentPowerUp.Equals(EmptySlot.PowerUp.NONE);
    }
    #endregion POWER_UP



    #region PRESENT_MOVEMENT
    private void EndPunchMovement()
    {
        // hitboxCollider is a separate field from the BoxCollider2D switched off in StateOpening,
        // so both are off after the burst.
        hitboxCollider.enabled = false;
        labelPart.SetActive(false);
        ropePart.SetActive(false);

        anim.SetBool("Open", true);

        ExplosionEffect();

        GrantPowerUp();

        SoundManager.instance.playSound("gift_burst", 0.8f);
    }

    private void ExplosionEffect()
    {
        explosionParent.SetActive(true);

        for (int i = 0; i < explosionParts.Length; i++)
        {
            explosionParts[i].Explode();
        }
    }

    private void GrantPowerUp()
    {
        GameObject powerUpGO = Instantiate(powerUpPrefab, powerUpInitialPoint.position, Quaternion.identity);
        FruitMachinePowerUpPrize powerUp = powerUpGO.GetComponent<FruitMachinePowerUpPrize>();

        powerUp.init(currentPowerUp);

        List<Vector3> vector3s = new List<Vector3>();

        // PrependInterval pushes the whole sequence back by powerUpPreDelay. Join runs the move to
        // the mid point alongside the scale-down, so that step lasts the longer of the two. With
        // delay 0.2, scale up 0.3, wait 0.1, scale down 0.3, mid move 0.5, mid wait 0.4 and final
        // 0.6, the sequence ends at 0.2+0.3+0.1+0.5+0.4+0.6 = 2.1 seconds.
        Sequence powerUpMovementSequence = DOTween.Sequence();
            powerUpMovementSequence.Append(powerUp.transform.DOScale(powerUpScaleUp, powerUpScaleUpTime).SetEase(powerUpScaleUpCurve));
            powerUpMovementSequence.AppendInterval(powerUpScaleWaitTime); 
            powerUpMovementSequence.Append(powerUp.transform.DOScale(Vector2.one, powerUpScaleDownTime).SetEase(powerUpScaleDownCurve));
            powerUpMovementSequence.Join(powerUp.transform.DOMove(powerUpMidPoint.position, powerUpMidTime).SetEase(Ease.InOutCirc));
            powerUpMovementSequence.AppendInterval(powerUpMidWaitTime);
            // The final move is a separate tween started by this callback; the interval of the
            // same length after it makes OnComplete fire about when that move ends.
            powerUpMovementSequence.AppendCallback(() => CheckFinalPos(powerUp.transform));
            powerUpMovementSequence.AppendInterval(powerUpFinalTime);
            powerUpMovementSequence.OnComplete(() => FinishPowerUpMove(powerUpGO));
            powerUpMovementSequence.PrependInterval(powerUpPreDelay);
    }

    private void CheckFinalPos(Transform powerUpTransform)
    {
        // The target is read when the callback runs: one unit below the EmptySlot's position, with
        // z set to 0.
        Vector3 finalPos = EmptySlot.instance.transform.position - Vector3.up * 1f;
        finalPos.z = 0f;

        powerUpTransform.DOMove(finalPos, powerUpFinalTime).SetEase(Ease.InOutCirc);
    }

    private void FinishPowerUpMove(GameObject go)
    {
        // Hands the power-up to the slot and removes the prize object; OPENED then sets the
        // animator's Finished flag and destroys the present.
        EmptySlot.instance.addPowerUp(currentPowerUp);
        Destroy(go);

        ChangePresentState(PresentState.OPENED);
    }
    #endregion PRESENT_MOVEMENT


    #region INPUT
    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Small)]
    public void Open()
    {
        if (!CanOpenPresent())
        {
            return;
        }

        ChangePresentState(PresentState.OPENING);
    }

    public bool CanOpenPresent()
    {
        // Only CLOSE_READY can be opened, so calls during OPENING, after opening or before Init do
        // nothing.
        return currentPresentState.Equals(PresentState.CLOSE_READY);
    }
    #endregion INPUT


    public enum PresentState
    {
        START,
        CLOSE_READY,
        OPENING,
        OPENED
    }
}
