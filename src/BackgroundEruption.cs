using UnityEngine;

public class BackgroundEruption : MonoBehaviour
{
    Vector3 originalPos;
    float offsetY;
    float backgroundHeight;

    // Start is called before the first frame update
    void Start()
    {
        originalPos = transform.localPosition;

        backgroundHeight = GetComponent<SpriteRenderer>().bounds.size.y;
    }

    // Update is called once per frame
    void Update()
    {
        // Moves by a fixed 0.5 units per frame, so the scroll speed depends on frame rate.
        offsetY += 0.5f;

        // Wrapping at the sprite height makes the offset restart at 0 after one full height.
        offsetY = offsetY % backgroundHeight;

        transform.localPosition = originalPos + new Vector3(0, offsetY, 0);
    }
}
