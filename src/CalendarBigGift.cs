/*
 * Runs a tappable gift that opens once. The first tap plays a burst sound and spawns a GAF movie
 * clip, and subscribes finished to the clip's stop event. When the clip stops, finished swaps the
 * current calendar popup's background, hides the clip and shows a reward. If LatestUnlocked is 0
 * the reward is a character reveal; otherwise it is the latest unlocked selfie. It then shows the
 * OK button, hides the gift and consumes one pending special character if any remain. OnDestroy
 * removes the subscription.
 */
using UnityEngine;
using GAF.Core;
using DG.Tweening;
using GAFInternal.Core;

public class CalendarBigGift : MonoBehaviour {

    public GameObject GAFPrefab;
    GAFMovieClip gmv;
    bool pressedAlready;

    public Sprite whitePopUpbackground;
    public SpriteRenderer name;

    //CHARACTER
    public SpriteRenderer selfiebackground;
    public SpriteRenderer selfiebackground2;
    public SpriteRenderer selfiebackgroundBackground;
    public SpriteRenderer titleRenderer;
    public Sprite characterBackground;
    public Sprite selfieNameSprite;

    public GameObject okButton;

	// Use this for initialization
	void Start () {

        pressedAlready = false;

    }

    private void OnMouseDown()
    {
        Debug.Log("GIFT TOUCHED");

        // pressedAlready keeps repeated taps from spawning more movie clips or replaying the
        // sounds.
        if (!pressedAlready)
        {
            SoundManager.instance.stopSound("gift_stretch",false);
            SoundManager.instance.playSound("gift_burst", 0.8f, false, 1f);

            pressedAlready = true;
            GameObject go = Instantiate(GAFPrefab) as GameObject;
            go.transform.position = new Vector3(transform.position.x - 112f+2.5f, transform.position.y + 186f+12, 0); // offset because prefab pos is broken
            gmv = go.GetComponent<GAFMovieClip>();
            gmv.on_stop_play += finished;
        }
    }

    private void OnDestroy()
    {
        if (gmv != null)
        {
            gmv.on_stop_play -= finished;
        }
    }

    /// <summary>
    /// Called by the GAF clip when it stops playing. It relies on
    /// CalendarController.instance.currentPopup being set, because it replaces that popup's sprite.
    /// </summary>
    private void finished(IGAFMovieClip _c)
    {
        Debug.Log("FINISHED");
        CalendarController.instance.currentPopup.GetComponent<SpriteRenderer>().sprite = whitePopUpbackground;
        gmv.gameObject.SetActive(false);

        // Read here, before the special-character count is lowered at the end of this method.
        var giftCharacter = GetGiftCharacter();

        if (CharacterManager.instance.LatestUnlocked == 0)
        {
            selfiebackground.sprite = characterBackground;
            selfiebackground.GetComponent<SpriteRenderer>().sortingOrder = 6;
            selfiebackground2.sprite = giftCharacter.portrait;
            selfiebackground2.DOFade(1, 1f);
            selfiebackground2.transform.DOScale(1f, 0.5f);
            selfiebackground.DOFade(1, 1f);
            // Rotating 40 degrees every 0.25 s with incremental loops gives an endless linear spin
            // of 160 degrees per second. The portrait below instead rocks to 5 degrees and back.
            selfiebackground.gameObject.transform.DOLocalRotate(new Vector3(0, 0, 40), 0.25f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
            selfiebackground2.transform.DOLocalRotate(new Vector3(0, 0, 5), 0.5f, RotateMode.Fast).SetLoops(-1,LoopType.Yoyo).SetEase(Ease.InOutSine);
            titleRenderer.sprite = giftCharacter.nameSprite;
            titleRenderer.gameObject.SetActive(true);
            if (giftCharacter.isGetAppCharacter)
            {
                titleRenderer.color = Color.white;
            }
            else
            {
                // The components are given on a 0–255 scale and divided by 255 to get Unity's 0–1
                // range.
                titleRenderer.color = new Color(209, 25, 25, 255) / 255;
            }
        }
        else
        {

            if (CharacterManager.instance.latestSelfie == 65)
            {
                selfiebackground2.sortingOrder = 9;
            }

            selfiebackground2.sprite = CharacterManager.instance.GetLatestSelfieUnlocked().image;
            selfiebackground2.transform.DOScale(1f, 0.25f);
            selfiebackground2.transform.localPosition = new Vector3(-14f, 22f, 0);
            selfiebackground2.DOFade(1, 0.5f);
            selfiebackground.DOFade(1, 0.5f);
            selfiebackgroundBackground.DOFade(1, 0.5f);
            titleRenderer.sprite = selfieNameSprite;
            titleRenderer.gameObject.SetActive(true);
            titleRenderer.color = Color.white;
        }

        okButton.SetActive(true);

        // The gift hides itself after the reward is shown, so it cannot be tapped again.
        gameObject.SetActive(false);

        if (SpecialCharactersPopup.AreSpecialCharactersRemaining())
        {
            SpecialCharactersPopup.RemoveSpecialCharacterRemaining();
        }
    }

    /// <summary>
    /// A pending special character takes priority over the most recently unlocked character.
    /// </summary>
    CharacterManager.CharacterPack GetGiftCharacter()
    {
        if (SpecialCharactersPopup.AreSpecialCharactersRemaining())
        {
            return SpecialCharactersPopup.GetNextSpecialCharacterRemaining();
        }
        return CharacterManager.instance.GetLatestCharacterUnlock();
    }
}
