/*
 * Handles a tap on one of the two chests of a TwoChests pair. The advert chest pauses time and
 * asks GameServices for a rewarded ad. The fruit chest spends 20 fruits. The premium chest either
 * opens for free or charges 20 fruits. A successful open updates the Level counters, unlocks the
 * checkpoint through twoChestRef and plays screen effects. visualiseOpenChest sets opening, and
 * FixedUpdate then plays the open frame animation in place of the denied one; a disabled chest
 * only gives deny feedback (sound, denied animation, cross and usually a red fruit counter).
 */
using DG.Tweening;
using System;
using UnityEngine;

public class Chest : MonoBehaviour
{
    /// <summary>
    /// Selects the rewarded-ad branch of openChest, and also keeps a disabled chest from flashing
    /// the fruit counter red.
    /// </summary>
    public bool advertChest;
    public bool iapChest;
    /// <summary>
    /// Only read when twoChestRef is set and advertChest is false; sends openChest to
    /// ExecutePremiumChest, which returns before the regular fruit path runs.
    /// </summary>
    public bool premiumChest;

    /// <summary>
    /// Shown in the inspector only while premiumChest is ticked; when set, the premium chest costs
    /// 20 fruits instead of opening for free.
    /// </summary>
    [Sirenix.OdinInspector.ShowIf("premiumChest", true)]
    public bool premiumFruitChest;

    /// <summary>
    /// The pair this chest belongs to; when null, only the iapChest branch of openChest does
    /// anything.
    /// </summary>
    public TwoChests twoChestRef;

    public AnimatedElement checkpointUnlockedText;
    /// <summary>
    /// Set by visualiseOpenChest and never cleared in this class, so once true it blocks every
    /// later open or deny attempt.
    /// </summary>
    private bool opening;
    /// <summary>
    /// Toggled by disable and enable, which TwoChests calls; while true a tap plays the deny
    /// feedback instead of opening.
    /// </summary>
    private bool disabled;

    private bool opened;
    public bool Opneing { get { return opening; } }
    public bool Disabled { get { return disabled; } }

    // Animation
    public bool denying;

    public AnimatedElement denyCrossObject;
    /// <summary>
    /// Its size and offset are replaced by newSize and newOffset when the chest opens.
    /// </summary>
    public BoxCollider2D bc;
    public Vector2 newSize;
    public Vector2 newOffset;
    public AnimatedElement confettiTarget;

    public Sprite[] animationSprites;
    public int animationFPS;
    public Sprite[] deniedSprites;
    public int deniedFPS;

    /// <summary>
    /// Stepped each FixedUpdate while opening is true; denied is stepped only while opening is
    /// false and denying is true.
    /// </summary>
    protected FrameAnimation anim = new FrameAnimation();
    protected FrameAnimation denied = new FrameAnimation();
    protected SpriteRenderer spriteRenderer;
    public float wordWobbleHeight = -76f;
    public Color oc = Color.white;
    public GameObject fruitSignCost;
    public GameObject FruitCostAnimPF;
    public Transform customCenter;

    /// <summary>
    /// Builds both frame animations from the inspector sprite arrays and rates before FixedUpdate
    /// starts stepping them.
    /// </summary>
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        anim.Init(animationSprites, animationFPS);
        denied.Init(deniedSprites, deniedFPS);
    }

    /// <summary>
    /// opening wins over denying, so after a chest opens its deny animation is no longer drawn even
    /// if denying stays true.
    /// </summary>
    void FixedUpdate()
    {
        if (opening == true)
            anim.UpdateAnimation(spriteRenderer);
        else if (denying == true)
            denied.UpdateAnimation(spriteRenderer);
    }

    /// <summary>
    /// Reports opening, so it is true from the moment the open animation starts.
    /// </summary>
    public bool isOpened()
    {
        return opening;
    }

    /// <summary>
    /// Ignored while the chest is opening, disabled or opened; otherwise restarts the denied
    /// animation from its first frame.
    /// </summary>
    public void denyChest()
    {
        if (opening == true || disabled == true || opened == true)
            return;

        denying = true;
        denied.Reset();
    }

    public void openChest() {
        // A disabled chest that is not opening gives deny feedback here; the guard below then
        // returns, so nothing is spent.
        if (opening == false && disabled == true) {
            denying = true;
            denied.Reset();
            // Ad chests cost no fruit, so the counter is not flashed for them.
            if (!advertChest) {
                flashFruitCounterRed();
            }
            if (denyCrossObject != null) {
                denyCrossObject.start();
            }
            SoundManager.instance.playSound("cannot_open_chest", 0.8f);
        }

        if (opening || disabled) return;

        if (twoChestRef != null) {
            if (advertChest) {
                // Time stops whether or not an ad is ready; goBackFromAdvert and the
                // IcentivizedAdListener callbacks are what set timeScale back to 1.
                Time.timeScale = 0;
                if (GameServices.IsRewardedReady()) {
                    SoundManager.instance.tweenMusicVolume(0, 0.3f);
                    // The static listener keeps this pair and, once the ad reports back, opens the
                    // ad chest, disables the fruit chest and unlocks the checkpoint.
                    IcentivizedAdListener.targetChest = twoChestRef;
                    Player.instance.skipAdsForFewDeaths = 2;
                    GameServices.AttemptShowRewardedAd();
                    // The counters rise as soon as the ad is requested, before the listener
                    // reports how it ended.
                    Level.instance.numberOfCheckpointsUnlockedByAds++;
                    Level.instance.numberOfCheckpointsUnlocked++;
                }
                else if (Debug.isDebugBuild) {
                    Debug.Log("####### no video ad!!!");
                }
            }
            else {
                if (premiumChest) {
                    ExecutePremiumChest();
                    return;
                }
                // Fixed price of 20, the same threshold HaveEnoughFruits checks: with 25 fruits
                // the player is left with 5.
                if (HaveEnoughFruits()) {
                    Player.instance.FruitCount -= 20;
                    // After paying, the sibling ad chest is disabled, so tapping it afterwards
                    // only plays deny feedback.
                    twoChestRef.disableAdChest();
                    
                    SoundManager.instance.playSound("chest_open", 0.8f);
                    SoundManager.instance.playDelayedSound("spend", 0.2f, 0.1f);
                    SoundManager.instance.playDelayedSound("checkpoint_unlock", 0.5f, 0.8f);

                    Level.instance.numberOfCheckpointsUnlocked++;
                    Level.instance.numberOfCheckpointsUnlockedByFruits++;

                    visualiseOpenChest();
                    twoChestRef.unlockCheckpoint();
                    visualiseFruitCost();
                } else {
                    NotEnoughtFruits();
                    return;
                }
            }
        } else if (iapChest) {
            // A chest with no pair and iapChest set only plays the opening visuals; no purchase
            // logic runs here.
            Debug.Log("$$$$$$$$$ IAP $$$$$$$$$");
            visualiseOpenChest();
        }
    }

    /// <summary>
    /// True at 20 fruits or more; 19 fails.
    /// </summary>
    private bool HaveEnoughFruits() {
        return Player.instance.FruitCount >= 20;
    }

    /// <summary>
    /// A premium fruit chest charges 20 fruits or plays the not-enough feedback; a plain premium
    /// chest opens at once.
    /// </summary>
    private void ExecutePremiumChest() {
        
        if (premiumFruitChest) {
            if (HaveEnoughFruits()) {
                OpenPremiumFruitChest();
            } else {
                NotEnoughtFruits();
            }
        } else {
            OpenPremiumChest();
        }
    }

    /// <summary>
    /// Shared by both premium variants; it always counts the unlock under
    /// numberOfCheckpointsUnlockedByFruits, whether or not fruit was spent.
    /// </summary>
    private void OpenPremiumChest() {
        SoundManager.instance.playSound("chest_open", 0.8f);
        SoundManager.instance.playDelayedSound("checkpoint_unlock", 0.5f, 0.8f);
        Level.instance.numberOfCheckpointsUnlocked++;
        Level.instance.numberOfCheckpointsUnlockedByFruits++;
        visualiseOpenChest();
        twoChestRef.unlockCheckpoint();
    }

    /// <summary>
    /// Deducts and starts the fruit fly-out before opening; unlike the regular fruit path it does
    /// not disable the ad chest.
    /// </summary>
    private void OpenPremiumFruitChest() {
        Player.instance.FruitCount -= 20;
        SoundManager.instance.playDelayedSound("spend", 0.2f, 0.1f);
        NewVisualiseFruitCost();
        OpenPremiumChest();
    }

    /// <summary>
    /// Feedback only: flashes the counter and plays the refusal sound, with no change to fruit or
    /// chest state.
    /// </summary>
    private void NotEnoughtFruits() {
        flashFruitCounterRed();
        SoundManager.instance.playSound("cannot_open_chest", 0.8f);
    }

    /// <summary>
    /// Also called on the ad chest by IcentivizedAdListener after a watched video; restarts the
    /// open animation, sets opening so FixedUpdate plays it, reshapes the collider and fires the
    /// effects.
    /// </summary>
    public void visualiseOpenChest() {
        anim.Reset();
        opening = true;

        bc.size = newSize;
        bc.offset = newOffset;

        displayEffects();
    }

    /// <summary>
    /// Spawns 12 fruit sprites that tween with Ease.InBack from around a point 16 units right of
    /// and above the chest to the HUD fruit icon, each over 1 s with staggered starts.
    /// </summary>
    private void visualiseFruitCost()
    {
        int fruits = 12;
        float travelTime = 1.0f;
        float startTime = 0.0f;
        float deltaTime = 0.1f;

        Vector3 localPosition = transform.position;
        localPosition.x += 16.0f;
        localPosition.y += 16.0f;

        // Keeps the chest's z but takes x and y from the HUD fruit icon.
        Vector3 scorePosition = localPosition;
        scorePosition.x = IngameUI.instance.fruitIcon.transform.position.x;
        scorePosition.y = IngameUI.instance.fruitIcon.transform.position.y;

        for (int i = 0; i < fruits; i++)
        {
            GameObject anim = Instantiate(FruitCostAnimPF);

            Vector3 targetPosition = scorePosition;
            // Random.value lies in [0,1], so targets scatter by up to 4 units and sources by up to
            // 8 units each way.
            targetPosition.x += (UnityEngine.Random.value * 8) - 4;
            targetPosition.y += (UnityEngine.Random.value * 8) - 4;

            Vector3 sourcePosition = localPosition;
            sourcePosition.x += (UnityEngine.Random.value * 16) - 8;
            sourcePosition.y += (UnityEngine.Random.value * 16) - 8;

            int f = Mathf.FloorToInt(UnityEngine.Random.value * anim.GetComponent<CheckpointFruitCostAnim>().sprites.Length);
            anim.GetComponent<CheckpointFruitCostAnim>().initSingleTween(anim.GetComponent<CheckpointFruitCostAnim>().sprites[f], targetPosition, sourcePosition, startTime, travelTime, Ease.InBack);

            // Start delays grow by 0.1, 0.08, 0.06 and then 0.05 per fruit: 0, 0.1, 0.18, 0.24,
            // 0.29 … 0.64 for the twelfth, which lands about 1.64 s in.
            startTime += deltaTime;
            deltaTime -= 0.02f;
            if (deltaTime < 0.05f)
                deltaTime = 0.05f;

        }
    }

    /// <summary>
    /// Same fly-out and stagger as visualiseFruitCost, but centred on customCenter when it is
    /// assigned and without the 16-unit offset.
    /// </summary>
    private void NewVisualiseFruitCost() {
        int fruits = 12;
        float travelTime = 1.0f;
        float startTime = 0.0f;
        float deltaTime = 0.1f;

        Vector3 localPosition = customCenter ? customCenter.position : transform.position;

        Vector3 scorePosition = localPosition;
        scorePosition.x = IngameUI.instance.fruitIcon.transform.position.x;
        scorePosition.y = IngameUI.instance.fruitIcon.transform.position.y;

        for (int i = 0; i < fruits; i++) {
            GameObject anim = Instantiate(FruitCostAnimPF);

            Vector3 targetPosition = scorePosition;
            targetPosition.x += (UnityEngine.Random.value * 8) - 4;
            targetPosition.y += (UnityEngine.Random.value * 8) - 4;

            Vector3 sourcePosition = localPosition;
            sourcePosition.x += (UnityEngine.Random.value * 16) - 8;
            sourcePosition.y += (UnityEngine.Random.value * 16) - 8;

            int f = Mathf.FloorToInt(UnityEngine.Random.value * anim.GetComponent<CheckpointFruitCostAnim>().sprites.Length);
            anim.GetComponent<CheckpointFruitCostAnim>().initSingleTween(anim.GetComponent<CheckpointFruitCostAnim>().sprites[f], targetPosition, sourcePosition, startTime, travelTime, Ease.InBack);
            startTime += deltaTime;
            deltaTime -= 0.02f;
            if (deltaTime < 0.05f)
                deltaTime = 0.05f;
        }
    }

    /// <summary>
    /// Shakes the Shake object, flashes the screen, starts the confetti and explodes
    /// ConfettiManager confetti, then flashes again 0.5 s later. If checkpointUnlockedText is set,
    /// a paused sequence starts after 0.5 s: it waits 1.3 s, shows the text, moves it to
    /// wordWobbleHeight in 0.2 s, holds 1.5 s and drops it to -300, so the text appears about 1.8 s
    /// after opening.
    /// </summary>
    public void displayEffects()
    {
        Shake.Instance.DoShakeRotation(0.2f, 3, 100);
        ScreenFlash.instance.flashScreen();
        confettiTarget.start();
        if (checkpointUnlockedText != null) {
            Sequence words_seq = DOTween.Sequence();
            words_seq.AppendInterval(1.3f);
            words_seq.AppendCallback(() => { checkpointUnlockedText.start(); });
            words_seq.Append(checkpointUnlockedText.transform.DOLocalMoveY(wordWobbleHeight, 0.2f));
            words_seq.AppendInterval(1.5f);
            words_seq.Append(checkpointUnlockedText.transform.DOLocalMoveY(-300, 0.2f));
            words_seq.Pause();

            // ignoreTimeScale is false, so this delay counts scaled time and does not advance
            // while timeScale is 0.
            DOVirtual.DelayedCall(0.5f, () => { words_seq.Play(); }, false);
        }

        ConfettiManager.instance.explodeConfetti(false);
        // Invoked by method name, so renaming doScreenFlash silently drops the second flash;
        // Invoke also uses scaled time.
        Invoke("doScreenFlash", 0.5f);
    }

    /// <summary>
    /// Gives each digit sprite of the HUD counter its own 0.55 s blink: six 0.05 s colour tweens
    /// separated by five 0.05 s gaps. denyChest runs once per digit, and with no digits it is not
    /// reached.
    /// </summary>
    public void flashFruitCounterRed()
    {
        int len = IngameUI.instance.fruit_count.sprites.Count;
        for (int ii = 0; ii < len; ++ii)
        {
            SpriteRenderer renderer = IngameUI.instance.fruit_count.sprites[ii].GetComponent<SpriteRenderer>();
            // Blink 3 times red and restore to white
            Sequence s = DOTween.Sequence();
            s.Append(renderer.DOColor(Color.red, 0.05f));
            s.AppendInterval(0.05f);
            s.Append(renderer.DOColor(Color.white, 0.05f));
            s.AppendInterval(0.05f);
            s.Append(renderer.DOColor(Color.red, 0.05f));
            s.AppendInterval(0.05f);
            s.Append(renderer.DOColor(Color.white, 0.05f));
            s.AppendInterval(0.05f);
            s.Append(renderer.DOColor(Color.red, 0.05f));
            s.AppendInterval(0.05f);
            s.Append(renderer.DOColor(Color.white, 0.05f));

            denyChest();
        }
    }

    public bool isAdvertChest()
    {
        return advertChest;
    }

    /// <summary>
    /// Called through TwoChests.disableAdChest and disableFruitChest.
    /// </summary>
    public void disable()
    {
        disabled = true;
    }

    public void doScreenFlash()
    {
        ScreenFlash.instance.flashScreen();
    }

    /// <summary>
    /// Restores normal time after the pause set in openChest.
    /// </summary>
    public void goBackFromAdvert()
    {
        Time.timeScale = 1;
    }

    public void enable()
    {
        disabled = false;
    }
}
