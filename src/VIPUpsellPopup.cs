/*
 * Drives a VIP subscription upsell popup. Show blocks regular buttons, may recolour the popup from
 * a random palette, then fades a cover image in, activates the popup and fades the cover out.
 * Button handlers log each click through the analytics wrapper before passing purchases, info and
 * links on to other services. Close only reports to GameServices, while Hide fades fadeImage to
 * opaque, deactivates the popup, may notify GameServices, and resets state for the next showing.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class VIPUpsellPopup : MonoBehaviour {

    public GameObject parentGO;

    public VIPUpsellAds.Type upsellType;

    public VIPUpsellAssets vipUpsellAssets;

    [Header("Fade Effect")]
    public Image parentFadeImage;
    public Image fadeImage;

    private const float SHOW_FADE_IN_TIME = 0.1f;
    private const float SHOW_FADE_OUT_TIME = 0.1f;
    private const float HIDE_FADE_TIME = 0.2f;
    /// <summary>
    /// Stays true from the first close press until Reset, so repeated presses report the close only
    /// once.
    /// </summary>
    private bool isClosing = false;
    /// <summary>
    /// Set by Hide, read once the hide fade finishes, then cleared by Reset.
    /// </summary>
    private bool shouldCloseIntermission = false;

    [Header("Palette")]
    public bool shouldReloadPalette = true;
    public Image bgImage;
    public Image[] buttonImages;
    public Text[] texts;


    [System.Serializable]
    public struct Palette {
        public Color bgColor;
        public Color buttonColor;
        public Color textColor;
    }


    public void OnCloseButtonPress() {
        if(CanClose()) {
            Close();
        }
    }

    public void OnInfoButtonPress() {
        UnityAnalyticsWrapper.CacheClickInfoUpsell(upsellType);
        GameServices.OpenVIPUpsellInfo();
    }

    public void OnFreeTrialButtonPress() {
        UnityAnalyticsWrapper.CacheClickSubscriptionUpsell(upsellType, PremiumSubscription.Type.FREE_TRIAL);
        GameServices.RemoveAdsWithSubscription(PremiumSubscription.Type.FREE_TRIAL);
    }

    public void OnMontlyButtonPress() {
        UnityAnalyticsWrapper.CacheClickSubscriptionUpsell(upsellType, PremiumSubscription.Type.MONTHLY);
        GameServices.RemoveAdsWithSubscription(PremiumSubscription.Type.MONTHLY);
    }

    public void OnYearlyButtonPress() {
        UnityAnalyticsWrapper.CacheClickSubscriptionUpsell(upsellType, PremiumSubscription.Type.YEARLY);
        GameServices.RemoveAdsWithSubscription(PremiumSubscription.Type.YEARLY);
    }

    public void OnPrivacyPolicyPress() {
        BrowserManager.OpenPrivacyPolicy();
    }

    public void OnTermsConditionsPress() {
        BrowserManager.OpenTermsConditions();
    }

    private bool CanClose() {
        return !isClosing;
    }

    private void Close() {
        // The popup stays visible here; Close only releases regular buttons and reports to
        // GameServices.
        Globals.ignoreRegularButtons = false;
        isClosing = true;
        
        GameServices.OnVIPUpsellClose();
    }


    /// <summary>
    /// Leaves both the popup and its parent inactive until Show or ShowImmediate.
    /// </summary>
    public void Init() {
        gameObject.SetActive(false);
        parentGO.SetActive(false);
    }

    public void Show() {
        Globals.ignoreRegularButtons = true;

        ReloadPalette();

        Sequence showSequence = DOTween.Sequence();

        // Activation runs between the two fades, while parentFadeImage is fully opaque, and the
        // whole show takes 0.2 s.
        showSequence.Append(parentFadeImage.DOFade(1f, SHOW_FADE_IN_TIME));
        showSequence.AppendCallback(() => {
            gameObject.SetActive(true);
            parentGO.SetActive(true);
        });
        showSequence.Append(parentFadeImage.DOFade(0f, SHOW_FADE_OUT_TIME));
        showSequence.OnComplete(OnShowComplete);
       
        // Logged as soon as Show is called, not when the fade ends.
        UnityAnalyticsWrapper.CacheShowUpsell(upsellType);
    }

    void OnShowComplete() {
    }

    public void ShowImmediate() {
        gameObject.SetActive(true);
        parentGO.SetActive(true);
        // Shows the popup at once without tweening and sets fadeImage's alpha to zero.
        fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, 0f);
    }

    public void Hide(bool _shouldCloseIntermission = true) {
        shouldCloseIntermission = _shouldCloseIntermission;
        // fadeImage fades to opaque over 0.2 s before anything is deactivated.
        fadeImage.DOFade(1f, HIDE_FADE_TIME).OnComplete(OnHideComplete);

    }

    private void OnHideComplete() {
        gameObject.SetActive(false);
        parentGO.SetActive(false);

        if (shouldCloseIntermission) {
            GameServices.OnVIPUpsellHide();
        }

        // Returns both fade images to transparent and clears the flags, so a later Show or Hide
        // starts fresh.
        Reset();
    }

    private void Reset() {
        isClosing = false;
        shouldCloseIntermission = false;
        parentFadeImage.color = new Color(parentFadeImage.color.r, parentFadeImage.color.g, parentFadeImage.color.b, 0f);
        fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, 0f);
    }

    //Palettes

    void ReloadPalette() {
        if(!ShouldReloadPalette())
            return;

        // A new palette is drawn on every Show, so successive showings may differ in colour.
        Palette palette = vipUpsellAssets.GetRandomPalette();

        bgImage.color = palette.bgColor;

        for(int i = 0; i < buttonImages.Length; i++) {
            buttonImages[i].color = palette.buttonColor;
        }

        for(int i = 0; i < texts.Length; i++) {
            texts[i].color = palette.textColor;
        }
    }

    bool ShouldReloadPalette() {
        return shouldReloadPalette;
    }

}
