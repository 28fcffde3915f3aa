/*
 * Scrolls this UI element upward every frame and snaps it back to a lower anchored Y once it
 * passes an upper limit, so the credits loop.
 */
using UnityEngine;

public class ScrollCredits : MonoBehaviour {
    public float scrollSpeed;
    public float scrollMinLimitY;
    public float scrollMaxLimitY;
    
    private RectTransform rectTransform;

    private void Awake() {
        rectTransform = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    private void Update() {
        Scroll();
        ResetPosition();
    }

    private void Scroll() {
        // Unscaled time keeps the credits moving even when Time.timeScale is zero.
        var movement = scrollSpeed * Time.unscaledDeltaTime;
        transform.Translate(Vector2.up * movement);
    }
    
    private void ResetPosition() {
        // Only the Y is reset; X is kept.
        if (rectTransform.anchoredPosition.y > scrollMaxLimitY) {
            rectTransform.anchoredPosition =
                new Vector2(rectTransform.anchoredPosition.x, scrollMinLimitY);
        }
    }
    
}
