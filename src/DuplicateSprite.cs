/*
 * Mirrors another renderer's sprite onto this object's renderer and shows it only while the player
 * is stuck in mud, using the previous frame's mud flag as a delay.
 */
using UnityEngine;

public class DuplicateSprite : MonoBehaviour
{
    private SpriteRenderer sr;

    public SpriteRenderer srToCopyFrom;

    private bool lastMudStuck;

    // Use this for initialization
    private void Start()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (sr != null)
        {
            // Both toggles need the mud flag to agree across two frames, so a one-frame change
            // does nothing; hiding also waits while the player is dying.
            if (!sr.enabled && Player.instance.mudStuck && lastMudStuck) sr.enabled = true;
            else if (sr.enabled && !Player.instance.mudStuck && !lastMudStuck && !Player.instance.dying) sr.enabled = false;

            if (sr.enabled && srToCopyFrom.sprite != sr.sprite) sr.sprite = srToCopyFrom.sprite;
            lastMudStuck = Player.instance.mudStuck;
        }
    }
}
