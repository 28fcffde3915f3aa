using UnityEngine;

public class CanvasMatchScale : MonoBehaviour
{
    public Transform targetMatcher;

    // Update is called once per frame
    void Update()
    {
        MatchScale();
    }

    void MatchScale () {
        // Throws every frame if targetMatcher is not assigned.
        transform.localScale = targetMatcher.localScale;
    }
}
