using UnityEngine;

public class TemporaryChangeLayer : MonoBehaviour
{
    public string temporaryLayerName;
    public float duration = 1;
    float startTime;
    int originalLayer;
    bool active = false;

    // Start is called before the first frame update
    void Start()
    {
        SwapLayer();
    }

    // Update is called once per frame
    void Update()
    {
        if (active && Time.time - startTime > duration)
        {
            active = false;
            gameObject.layer = originalLayer;
        }
    }

    /// <summary>
    /// originalLayer is captured on every call. Calling again while already active saves the
    /// temporary layer as the original, and the restore then keeps the temporary layer.
    /// </summary>
    public void SwapLayer()
    {
        active = true;
        originalLayer = gameObject.layer;
        gameObject.layer = LayerMask.NameToLayer(temporaryLayerName);
        startTime = Time.time;
    }
}
