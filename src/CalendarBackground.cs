/*
 * Fades a sprite in from transparent to the colour it was authored with, and after makeDisappear
 * fades it back out and destroys its object.
 */
using UnityEngine;

public class CalendarBackground : MonoBehaviour {

    Color original;
    Color target;

    SpriteRenderer sr;

    bool disappearing;

	// Use this for initialization
	void Start () {

        sr = GetComponent<SpriteRenderer>();
        target = original = sr.color;
        sr.color = new Color(original.r, original.g, original.b, 0f);

    }
	
	// Update is called once per frame
	void Update () {

        Color c = sr.color;

        if (!disappearing)
        {
            // Each frame closes 10% of the remaining alpha gap. Fading from 0 toward 1 gives 0.1,
            // then 0.19, then 0.271.
            c.a += 0.1f * (target.a - c.a);
            sr.color = c;
        }
        else
        {
            c.a += 0.1f*(target.a-c.a);
            sr.color = c;

            // The easing only approaches 0, so the object is removed once alpha drops below 0.01.
            if (c.a < 0.01f)
            {
                Destroy(gameObject);
            }
        }
	}

    public void makeDisappear()
    {
        disappearing = true;
        target = new Color(original.r, original.g, original.b, 0f);
    }
}
