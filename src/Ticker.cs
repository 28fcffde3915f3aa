/*
 * Scrolls the object along local x, or y if vertical, at speed units per second. It uses unscaled
 * time, so it keeps moving while the game is paused. After passing maxPos it jumps to resetPos and
 * keeps the overshoot.
 */
using UnityEngine;

public class Ticker : MonoBehaviour {

    public float maxPos;
    public float resetPos;
    public float speed;
    public bool vertical;
    public bool right;
	
	// Update is called once per frame
	void Update () {
        Vector3 posn = transform.localPosition;

        float val = vertical ? posn.y : posn.x;
        float diff = 0;

        if (val < maxPos && !right) {
            // Example: maxPos -10, resetPos 10, val -10.5 gives diff -0.5, so the object lands at
            // 9.5 minus this frame's step.
            diff = val - maxPos;
            val = resetPos;
        } else if (right && val > maxPos) {
            diff = val - maxPos;
            val = resetPos;
        }

        if (right) {
            val += speed * Time.unscaledDeltaTime;
        } else {
            val -= speed * Time.unscaledDeltaTime;
        }

        if (vertical) {
            posn.y = val;
            transform.localPosition = posn + new Vector3(0, diff);

        } else {
            posn.x = val;
            transform.localPosition = posn + new Vector3(diff, 0);
        }
	}
}
