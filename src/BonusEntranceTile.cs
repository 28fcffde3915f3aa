/*
 * Shows a replacement sprite on this object's SpriteRenderer whenever OpenForDoor is called.
 */
using UnityEngine;

public class BonusEntranceTile : BonusEntranceBase
{
    public Sprite replaceSprite;

    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        // A SpriteRenderer must be on this same GameObject, or OpenForDoor fails.
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public override void OpenForDoor()
    {
        spriteRenderer.sprite = replaceSprite;
    }
}
