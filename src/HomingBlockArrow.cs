/*
 * Shows an arrow that spins while HomingBlock is choosing a direction, then turns to face the
 * chosen direction and rests. HomingBlock drives it through Choosing, Chosen and ToggleActive.
 */
using UnityEngine;
using DG.Tweening;

public class HomingBlockArrow : MonoBehaviour
{
    private static State initialState = State.STILL;

    public float rotateSpeed;

    public float chosenRotationTime;
    public AnimationCurve chosenRotationCurve;

    State currentState;
    Directions.Direction currentDirection;

    /// <summary>
    /// Indexed by the Direction value's integer, so the entry order has to follow that enum's
    /// values. Each entry is a z rotation in degrees.
    /// </summary>
    Vector3[] directionRotations = {
        Vector3.zero,
        new Vector3(0, 0, 90),
        new Vector3(0, 0, 0),
        new Vector3(0, 0, -90),
        new Vector3(0, 0, 180)
    };

    Vector3 GetDirectionRotation(Directions.Direction direction) {
        return directionRotations[(int)direction];
    }

    void Update() {
        UpdateState();
    }

    void UpdateState() {
        switch (currentState) {
            case State.CHOOSING: ChoosingStateUpdate(); break;
        }
    }

    void ChoosingStateUpdate() {
        transform.Rotate(Vector3.forward * (rotateSpeed * Time.deltaTime));
    }

    /// <summary>
    /// Same-state requests are ignored, so calling Chosen while already CHOSEN starts no new tween.
    /// Only CHOSEN has entry work.
    /// </summary>
    void ChangeState(State newState) {
        if (currentState.Equals(newState)) {
            return;
        }

        currentState = newState;
        EnterState(currentState);
    }

    void EnterState(State state) {
        switch (state) {
            case State.CHOSEN: ChosenStateEnter(); break;
        }
    }

    void ChosenStateEnter() {
        // When the tween completes, the arrow moves to STILL, so a later Choosing call is a real
        // state change.
        transform.DORotate(GetDirectionRotation(currentDirection), chosenRotationTime).SetEase(chosenRotationCurve).OnComplete(Still);
    }

    void Still() {
        ChangeState(State.STILL);
    }

    public void Choosing() {
        ChangeState(State.CHOOSING);
    }

    public void Chosen(Directions.Direction direction) {
        currentDirection = direction;
        ChangeState(State.CHOSEN);
    }

    public void ToggleActive(bool value) {
        gameObject.SetActive(value);
    }

    public enum State
    {
        NONE,
        STILL,
        CHOOSING,
        CHOSEN
    }
}
