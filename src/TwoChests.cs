/*
 * Controls a pair of checkpoint chests, one opened by a rewarded ad and one by fruit, together
 * with the room art around them. The enable and disable methods switch each chest's logic flag
 * through Chest.enable and Chest.disable. They also swap the roof tiles, neon light, chest sprite
 * and tints between lit and unlit looks. unlockCheckpoint runs after either chest pays out: it
 * raises the flags, hides the platform arrow, registers a checkpoint with Level 16 units below
 * this object, and marks the door and this pair as unlocked.
 */
using UnityEngine;

public class TwoChests : MonoBehaviour {
    public bool checkpointUnlocked;
    public bool premiumRoom;

    public Chest adChest;
    public SpriteRenderer adLight;
    public SpriteRenderer[] adRoofTiles;
    public SpriteRenderer adChestSign;
    public SpriteRenderer adChestNoAdsSign;
    public Chest fruitChest;
    public SpriteRenderer fruitLight;
    public SpriteRenderer[] fruitRoofTiles;
    public SpriteRenderer fruitChestSign;
    public SpriteRenderer fruitChestFruit;
    public FlagController flagController;

    public Sprite unlitRoofTile;
    public Sprite unlitNeon;
    public Sprite unlitChest;

    public Sprite litRoofTile;
    public Sprite litNeon;
    public Sprite litChest;

    public GameObject fruitPriceSign;

    /// <summary>
    /// Grey tint for disabled art; altDisabledColor is the same grey at half alpha and is used on
    /// the premium fruit light.
    /// </summary>
    private Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
    private Color altDisabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    private Color enabledColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public Door door;
    public Color textDisabledColor;

    void Start() {
    }

    public void disableAdChest() {
        adChest.disable();
        adChest.GetComponent<SpriteRenderer>().sprite = unlitChest;
        adLight.sprite = unlitNeon;
        adLight.GetComponent<AnimatedElement>().enabled = false;
        for(int ii = 0; ii < adRoofTiles.Length; ++ii) {
            adRoofTiles[ii].sprite = unlitRoofTile;
        }
        adChestSign.color = disabledColor;
    }

    /// <summary>
    /// Premium chests keep their sprites and are greyed by tint, while regular ones switch to the
    /// unlit sprites. In both cases the roof goes unlit, the signs turn grey and the price digits
    /// take textDisabledColor.
    /// </summary>
    public void disableFruitChest(bool isPremium = false) {
        fruitChest.disable();
        if (isPremium) {
            fruitChest.GetComponent<SpriteRenderer>().color = disabledColor;
            fruitLight.GetComponent<SpriteRenderer>().color = altDisabledColor;
        } else {
            fruitChest.GetComponent<SpriteRenderer>().sprite = unlitChest;
            fruitLight.sprite = unlitNeon;
        }
        fruitLight.GetComponent<AnimatedElement>().enabled = false;
        for (int ii = 0; ii < fruitRoofTiles.Length; ++ii) {
            fruitRoofTiles[ii].sprite = unlitRoofTile;
        }
        fruitChestSign.color = disabledColor;
        fruitChestFruit.color = disabledColor;

        NumberComponent nc = fruitPriceSign.GetComponent<NumberComponent>();
        for(int ii = 0; ii < nc.sprites.Count; ++ii) {
            SpriteRenderer sr = nc.sprites[ii].GetComponent<SpriteRenderer>();
            sr.color = textDisabledColor;
        }
    }

    public bool isFruitChestOpened()
    {
        return fruitChest.isOpened();
    }

    public bool isAdChestOpened()
    {
        return adChest.isOpened();
    }

    /// <summary>
    /// A missing chest reports as disabled rather than throwing.
    /// </summary>
    public bool isFruitChestDisabled()
    {
        if (fruitChest == null)
            return true;

        return fruitChest.Disabled;
    }

    public bool isAdChestDisabled()
    {
        if (adChest == null)
            return true;

        return adChest.Disabled;
    }

    /// <summary>
    /// Restores the lit light, roof tiles and white tints, and swaps back to litChest for a regular
    /// chest. fruitChestSign and the price digits keep whatever colour they already had.
    /// </summary>
    public void enableFruitChest(bool isPremium = false) {
        fruitChest.enable();
        if (isPremium) {
            fruitLight.GetComponent<SpriteRenderer>().color = enabledColor;
        } else {
            fruitChest.GetComponent<SpriteRenderer>().sprite = litChest;
        }
        fruitLight.sprite = litNeon;
        fruitLight.GetComponent<AnimatedElement>().enabled = true;
        for (int ii = 0; ii < fruitRoofTiles.Length; ++ii) {
            fruitRoofTiles[ii].sprite = litRoofTile;
        }
        fruitChest.GetComponent<SpriteRenderer>().color = enabledColor;
        fruitChestFruit.color = enabledColor;
    }

    /// <summary>
    /// Besides relighting the ad chest, it hides the no-ads sign.
    /// </summary>
    public void enableAdChest() {
        adChest.enable();
        adChest.GetComponent<SpriteRenderer>().sprite = litChest;
        adLight.sprite = litNeon;
        adLight.GetComponent<AnimatedElement>().enabled = true;
        for(int ii = 0; ii < adRoofTiles.Length; ++ii) {
            adRoofTiles[ii].sprite = litRoofTile;
        }
        adChest.GetComponent<SpriteRenderer>().color = enabledColor;
        adChestNoAdsSign.enabled = false;
    }

    /// <summary>
    /// Reads the colour stored on the price sign's FruitPrice component.
    /// </summary>
    public Color getFruitPriceNumbersColor() {
        return (fruitPriceSign.GetComponent<FruitPrice>()).color;
    }
    
    /// <summary>
    /// Called by Chest once fruit is paid or a premium chest opens, and by IcentivizedAdListener
    /// after an ad.
    /// </summary>
    public void unlockCheckpoint() {
        flagController.CanPlayEffect = true;
        flagController.showFlags();
        findAndDisableArrow();
        // The checkpoint sits 16 units below this object; setCheckpointFruits uses the same
        // offset, so both calls refer to the same checkpoint.
        Level.instance.unlockCheckpoint(transform.position.y-16.0f);

        door.checkpointUnlocked = true;
        checkpointUnlocked = true;
    }

    /// <summary>
    /// Records the player's fruitsPickedUp against this pair's checkpoint height.
    /// </summary>
    public void setCheckpointFruits() {
        Level.instance.setCheckpointFruits(transform.position.y-16.0f, Player.instance.fruitsPickedUp);
    }

    /// <summary>
    /// Needs a parent transform. It looks for a sibling named checkpoint_01(Clone) and hides the
    /// sprite of its chck_arr child, and it skips silently when either one is missing.
    /// </summary>
    public void findAndDisableArrow(){
        Transform platform = gameObject.transform.parent.Find("checkpoint_01(Clone)");
        if(platform){
            Transform arrow = platform.Find("chck_arr");
            if(arrow){
                arrow.GetComponent<SpriteRenderer>().enabled = false;
            }
        }
    }
}
