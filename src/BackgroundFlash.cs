/*
 * Fades this object's sprite in and out once each time flashBackground is called, reached through
 * the static instance set in Start. Update raises progress by 0.1 per frame, turns it into a
 * triangular alpha, and hides the sprite again once progress passes 1.
 */
using UnityEngine;

public class BackgroundFlash : MonoBehaviour
{
    public static BackgroundFlash instance;

    SpriteRenderer sr;

    float progress = -1;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (progress < 0)
        {
            if (sr.enabled == true) //if it's still on, disable it
            {
                sr.enabled = false;
            }

            return;
        }

        float alpha = Mathf.Sin(progress * Mathf.PI);

        // Worked values: progress 0.2 gives alpha 0.4, 0.5 peaks at 1 (opacity 0.7), and 0.8 falls
        // back to 0.4.
        if (progress < 0.5f)
        {
            alpha = progress * 2;
        }
        else
        {
            alpha = 1 - ((progress - 0.5f) * 2);
        }

        Color tempColor = sr.color;
        tempColor.a = 0.7f * alpha;
        sr.color = tempColor;

        progress += 0.1f;

        if (progress > 1)
        {
            progress = -1;

            tempColor.a = 0;
            sr.color = tempColor;
        }
    }

    public void flashBackground()
    {
        progress = 0;

        sr.enabled = true;
    }
}
