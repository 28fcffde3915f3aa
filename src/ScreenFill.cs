/*
 * On Start, stretches the sprite non-uniformly so its rendered bounds cover the main camera's
 * view.
 */
using UnityEngine;

public class ScreenFill : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        getScreenEdges();

        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        float imgW = GetComponent<SpriteRenderer>().bounds.size.x;
        float imgH = GetComponent<SpriteRenderer>().bounds.size.y;

        float screenW = edgeRight - edgeLeft;
        float screenH = edgeTop - edgeBtm;

        // The ratios use world-space bounds, which already include the current scale, so they are
        // exact when the scale starts at 1; for example, a 2x1 sprite on a 16x9 view gets scale
        // (8, 9).
        float scaleW = screenW / imgW;
        float scaleH = screenH / imgH;

        sr.transform.localScale = new Vector3(scaleW, scaleH, 1);

    }

    void getScreenEdges()
    {
        Vector3 tr = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));
        edgeRight = tr.x;
        edgeTop = tr.y;

        Vector3 bl = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
        edgeLeft = bl.x;
        edgeBtm = bl.y;
    }

    float edgeRight;
    float edgeLeft;
    float edgeTop;
    float edgeBtm;
}
