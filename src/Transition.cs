using UnityEngine;

/// <summary>
/// Full-screen sprite that covers the in-game UI: In fades it in, Out fades it away. It runs on
/// unscaled time, so it also finishes while the game is paused.
/// </summary>
public class Transition : MonoBehaviour
{
    public enum State { In, Out }

    public float duration = 0.5f;

    private SpriteRenderer sr;
    private State state = State.Out;
    private float progress = 1f;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    public void SetState(State newState)
    {
        state = newState;
        progress = 0f;
    }

    public bool IsFinished()
    {
        return progress >= 1f;
    }

    void Update()
    {
        if (IsFinished()) return;

        progress = Mathf.Min(1f, progress + Time.unscaledDeltaTime / duration);

        if (sr != null)
        {
            Color c = sr.color;
            c.a = state == State.In ? progress : 1f - progress;
            sr.color = c;
        }
    }
}
