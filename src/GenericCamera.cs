/*
 * Sizes the orthographic camera for the screen's aspect ratio at startup, can lift it so the
 * view's bottom starts at its placed y, and holds a y ceiling for subclasses.
 */
using DG.Tweening;
using UnityEngine;

public class GenericCamera : MonoBehaviour
{
    public static GenericCamera instance = null;

    public bool pinToBottom;

    public float extraScaling = 1.0f;

    protected bool applyYLimit = false;
    protected float yLimit = Mathf.Infinity;

    private void Start()
    {
        float originalRatio = 1.5f;
        float currentRatio = (float)Screen.height / (float)Screen.width;
        float ratio = currentRatio / originalRatio;

        const float originalSize = 160f;
        float size = originalSize;
        // Size is 160 at height/width 1.5; a 1080×1920 screen gives 1.78/1.5 ≈ 1.19, so about 190.
        size *= ratio;
        size *= extraScaling;
        GetComponent<Camera>().orthographicSize = size;

        if (pinToBottom)
            transform.position = new Vector3(transform.position.x, transform.position.y + size, transform.position.z);

        DOTween.defaultTimeScaleIndependent = true;

        instance = this;
    }

    public void ApplyYLimit(float _yLimit)
    {
        applyYLimit = true;
        yLimit = _yLimit;
    }
}
