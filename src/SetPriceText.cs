/*
 * Shows Globals.removeAdsPrice on the attached text component. When the price reads "..." and a
 * sign is assigned, it tints the text, greys the sign, stops the backlight animation and swaps in
 * unlit backlight and roof sprites.
 */
using UnityEngine;

public class SetPriceText : MonoBehaviour {

    public SpriteRenderer sign;
    public GameObject backLightOffTarget;
    public Sprite backLightSprite;
    public SpriteRenderer[] roofTiles;
    public Sprite unlitRoofTile;

    public Color c;

	// Use this for initialization
	void Start () {
		GetComponent<TextComponentImage>().SetText( Globals.removeAdsPrice);

        if(sign != null && Globals.removeAdsPrice == "...") {
            GetComponent<TextComponentImage>().setColor(c);
            sign.color = new Color(0.5f, 0.5f, 0.5f, 1f);

            backLightOffTarget.GetComponent<AnimatedElement>().enabled = false;
            backLightOffTarget.GetComponent<SpriteRenderer>().sprite = backLightSprite;
                                             
            for(int i = 0; i < roofTiles.Length; i++) {
                roofTiles[i].sprite = unlitRoofTile;
            }
        }
	}
}
