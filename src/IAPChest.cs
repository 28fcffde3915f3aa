/*
 * Handles a chest that starts an in-app purchase flow and, once actuallyOpenChest is called, opens
 * with effects and restarts the level. openChest pauses time, hands itself and checkpointLogic to
 * InAppPurchaseListener's static fields, and calls GameServices.OnChestPress. Opening plays the
 * frame animation, resizes the collider, reseeds the RNGs, unlocks the checkpoint and reloads the
 * scene. When Globals.removeAdsPrice equals "...", the chest is shown disabled and presses only
 * give deny feedback.
 */
using UnityEngine;
using DG.Tweening;

public class IAPChest : MonoBehaviour
{
    bool opening;
    bool disabled;
    public BoxCollider2D bc;
    public Vector2 newSize;
    public Vector2 newOffset;
    public AnimatedElement confettiTarget;
    public Sprite[] animationSprites;
    public int animationFPS;
    public TwoChests checkpointLogic;

    protected FrameAnimation anim = new FrameAnimation();
    protected SpriteRenderer spriteRenderer;
    protected bool initialised;

    public Sprite disabledChestSprite;
    public GameObject noConnectionObject;
    public AnimatedElement denyCrossObject;

    #region Propberties
    public bool Opneing{get{return opening;}}
    public bool Disabled{get{return disabled;}}
    #endregion

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        anim.Init(animationSprites, animationFPS, false);
        // This check runs only once at Start; openChest repeats it on every press.
        if(Globals.removeAdsPrice == "...")
        {
            disabled = true;
            spriteRenderer.sprite = disabledChestSprite;
            noConnectionObject.GetComponent<SpriteRenderer>().enabled = true;
        }
    }
    
    void FixedUpdate()
    {
        if(opening)
        {
            anim.UpdateAnimation(spriteRenderer);
        }
    }

    public bool isOpened ()
    {
        return opening;
    }

    private bool ignoreCollisions = false;
    public void openChest()
    {
        if(Globals.removeAdsPrice == "...")
        {
            if(denyCrossObject != null)
            {
                denyCrossObject.start();
            }
            SoundManager.instance.playSound("cannot_open_chest", 0.8f, false);
            return;
        }
        // The ignoreCollisions flag blocks repeat presses. Invoke runs on scaled time and
        // timeScale is set to 0 next, so enableCollisions fires only after timeScale rises again.
        if (opening || disabled || ignoreCollisions) return;
        Time.timeScale = 0f;

        InAppPurchaseListener.iapChest = this;
        InAppPurchaseListener.checkpointLogic = checkpointLogic;
        GameServices.OnChestPress();
        ignoreCollisions = true;
        Invoke("enableCollisions", 1f);
    }

    public void enableCollisions()
    {
        ignoreCollisions = false;
    }

    public void actuallyOpenChest ()
    {
        // The guard makes opening happen once, and the collider switches to the opened shape.
        if (opening || disabled)
            return;
        anim.Reset();
        opening = true;
        bc.size = newSize;
        bc.offset = newOffset;
        Debug.Log("$$$$$$$$$ IAP $$$$$$$$$");
        Shake.Instance.DoShakeRotation(0.2f, 3f);
        ScreenFlash.instance.flashScreen();
        confettiTarget.start();
        ConfettiManager.instance.explodeConfetti(false);

        // Both generators get the same seed from Globals.lastClickedDay, so they restart from a
        // known state before the level reloads.
        int dailySeed = Globals.getSeed(Globals.lastClickedDay);
        Globals.enemyRNG.initSeed(dailySeed);
        Globals.levelRNG.initSeed(dailySeed);
        
        unlockCheckpoint();
        // The last argument false makes the 0.1 s delay follow timeScale.
        DOVirtual.DelayedCall(0.1f, init, false);
    }

    void init()
    {
        Level.LoadLevelScene();
    }

    public void unlockCheckpoint()
    {
        checkpointLogic.unlockCheckpoint();
    }

    public void disable()
    {
        disabled = true;
    }

}
