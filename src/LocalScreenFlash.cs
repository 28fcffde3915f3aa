/*
 * Flashes an inspector-assigned sprite: flashScreen or the X key sets progress to 0, and each
 * Update raises it by 0.1, mapping it to an alpha that peaks at 0.7 halfway before the flash
 * returns to idle.
 */
using UnityEngine;

public class LocalScreenFlash : MonoBehaviour
{
    /// <summary>
    /// No Start fetches this, so it must be assigned in the inspector; Update uses it every frame.
    /// </summary>
    public SpriteRenderer sr;

    float progress = -1f;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.X))
        {
            Debug.Log("Flash");

            flashScreen();
        }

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
