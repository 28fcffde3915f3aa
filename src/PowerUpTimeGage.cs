/*
 * A power-up timer gauge, reachable through a static instance set in Awake, that starts hidden.
 * showGage and hideGage toggle the sprite renderers of the direct children. showTime scales the x
 * of timeVisual by curTime over totalTime.
 */
using UnityEngine;

public class PowerUpTimeGage : MonoBehaviour
{
    public static PowerUpTimeGage instance;

    private SpriteRenderer _sr;

    public GameObject timeVisual;

    // Use this for initialization
    void Awake()
    {
        instance = this;

        _sr = this.gameObject.GetComponent<SpriteRenderer>();

        hideGage();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void showGage()
    {
        // Resets the bar to full width each time the gauge is shown again.
        timeVisual.transform.localScale = new Vector3(1, 1, 1);

        int num = this.transform.childCount;
        for (int i = 0; i < num; i++)
        {
            Transform child = this.transform.GetChild(i);
            SpriteRenderer sr = child.gameObject.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.enabled = true;
            }
        }
    }

    public void hideGage()
    {
        int num = this.transform.childCount;
        for (int i = 0; i < num; i++)
        {
            Transform child = this.transform.GetChild(i);
            SpriteRenderer sr = child.gameObject.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.enabled = false;
            }
        }
    }

    public void showTime(float curTime, float totalTime)
    {
        // For example, 3 of 12 seconds gives an x-scale of 0.25, while the y and z scales stay 1.
        float sclRatio = (curTime) / (totalTime);
        Vector3 sc = new Vector3(sclRatio, 1, 1);
        timeVisual.transform.localScale = sc;

    }
}
