/*
 * Runs the same flash as BackgroundFlash for a calendar screen: flashScreen starts it, and each
 * Update raises progress by 0.1 and maps it to an alpha that rises to 0.7 at the midpoint and
 * falls back to zero.
 */
using UnityEngine;

public class CalendarScreenFlash : MonoBehaviour
{
    public static CalendarScreenFlash instance;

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
        // The X key also starts a flash, even while one is running, restarting it from 0.
        if (Input.GetKeyDown(KeyCode.X))
        {
            Debug.Log("Flash");

            flashScreen();
        }

        // The renderer is disabled on every idle frame, not only while it is still on.
        if (progress < 0)
        {
            sr.enabled = false;

            return;
        }

        float alpha = Mathf.Sin(progress * Mathf.PI);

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

    public void flashScreen()
    {
        progress = 0;

        sr.enabled = true;
    }
}
