/*
 * Controls a checkpoint door built from stacked tiles, together with the two chests beside it.
 * Each frame while the player is vertically near, it refreshes the checkpoint fruits once and may
 * auto-unlock the checkpoint for players without ads. It also greys out or re-enables the fruit
 * and ad chests from the fruit count and rewarded-ad readiness. A small state machine opens the
 * door when the player approaches a locked checkpoint and closes it behind them once the
 * checkpoint is unlocked. Opening and closing go through a self-restarting coroutine that hides or
 * shows one tile per step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Door : MonoBehaviour
{
    /// <summary>
    /// Each tile sits 16 units below the previous one, starting at the door's own position.
    /// </summary>
    public int doorHeight = 4;
    public GameObject doorTile;
    [HideInInspector] public bool checkpointUnlocked;

    enum EDoorState
    {
        OPEN,
        OPENING,
        CLOSING,
        CLOSED
    };

    EDoorState doorState = EDoorState.CLOSED;
    GameObject[] doorTiles;
    /// <summary>
    /// Index of the next tile to change during an animation. It is reset to 0 while the door rests
    /// open or closed, so every animation starts from 0.
    /// </summary>
    int progressCounter = 0;
    GameObject player;

    public GameObject chestControllerObject;
    public GameObject fruitSign;

    public GameObject adSign;

    public GameObject fruitCounter;
    public Color fruitCounterDisabledColor;

    /// <summary>
    /// Makes setCheckpointFruits run once, on the first frame the player is in range.
    /// </summary>
    bool fruitsUpdated = false;

    void Start ()
    {
        doorTiles = new GameObject[doorHeight];
        for(int i=0; i<doorHeight; ++i)
        {
            doorTiles[i] = (GameObject)Instantiate(doorTile,new Vector3(transform.position.x,transform.position.y + i * -16,0),doorTile.transform.rotation);
            doorTiles[i].transform.SetParent(transform);
        }
        // Takes the root of the tagged object so that position checks use the whole player
        // hierarchy.
        player = GameObject.FindGameObjectWithTag("Player").transform.root.gameObject;
    }

    void Update()
    {
        // Stays false unless the player is in range and ads are removed with auto mode stored.
        // When true, it keeps the door from opening and allows it to close.
        bool isAutoCheckpointUnlockable = false;
        if (player != null)
        {
            // All chest logic runs only while the player is within 100 units vertically.
            if (Mathf.Abs(player.transform.position.y - transform.position.y) < 100)
            {
                if (!fruitsUpdated)
                {
                    fruitsUpdated = true;
                    chestControllerObject.GetComponent<TwoChests>().setCheckpointFruits();
                }

                if (AdsManager.instance != null && AdsManager.instance.AreAdsRemoved())
                {
                    // Auto unlock applies when the stored mode equals AUTO (1). A missing key
                    // reads as 0, which is FREE.
                    isAutoCheckpointUnlockable = PlayerPrefs.GetInt(PremiumCheckpoint.CHECKPOINT_MODE_KEY).Equals(PremiumCheckpoint.MODE.AUTO.GetNumber());

                    if (!checkpointUnlocked && isAutoCheckpointUnlockable)
                    {
                        chestControllerObject.GetComponent<TwoChests>().unlockCheckpoint();
                        chestControllerObject.GetComponent<TwoChests>().fruitChest.displayEffects();

                        // Dips the music to 0.3 volume with a 1500 low-pass cutoff under the
                        // unlock sound; restoreMusic reverses this 2.3 seconds later.
                        SoundManager.instance.tweenMusicVolume(0.3f, 0.3f);
                        SoundManager.instance.tweenLowPass(1500, 0.3f);

                        SoundManager.instance.playSound("checkpoint_unlock");

                        Invoke("restoreMusic", 2.3f);
                    }
                }

                var twoChests = chestControllerObject.GetComponent<TwoChests>();
                // The premium fruit chest is greyed out below 20 fruits and restored at 20 or
                // more. The disabled checks on each side make the swap happen once per crossing
                // rather than every frame.
                if (!twoChests.checkpointUnlocked && twoChests.fruitChest && twoChests.fruitChest.premiumFruitChest)
                {
                    if(Player.instance.FruitCount < 20 && !twoChests.isFruitChestDisabled())
                    {
                        twoChests.disableFruitChest(true);

                        fruitSign.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1);

                        var numberComponent = fruitCounter.GetComponent<NumberComponent>();
                        for (int i = 0; i < numberComponent.sprites.Count; i++)
                        {
                            var child = numberComponent.sprites[i];
                            SpriteRenderer childSprite = child.GetComponent<SpriteRenderer>();
                            childSprite.color = fruitCounterDisabledColor;
                        }

                    }
                    else if (Player.instance.FruitCount >= 20 && !twoChests.isFruitChestOpened() && twoChests.isFruitChestDisabled())
                    {
                        twoChests.enableFruitChest(true);

                        fruitSign.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);

                        var numberComponent = fruitCounter.GetComponent<NumberComponent>();
                        for (int i = 0; i < numberComponent.sprites.Count; i++)
                        {
                            var child = numberComponent.sprites[i];
                            SpriteRenderer childSprite = child.GetComponent<SpriteRenderer>();
                            childSprite.color = twoChests.getFruitPriceNumbersColor();
                        }

                    }
                }
                // Without ad removal, the fruit chest follows the same 20-fruit rule, but only
                // while the ad chest is unopened.
                if (!twoChests.checkpointUnlocked && !AdsManager.instance.AreAdsRemoved())
                {
                    if (Player.instance.FruitCount < 20 && !chestControllerObject.GetComponent<TwoChests>().isFruitChestDisabled() && !chestControllerObject.GetComponent<TwoChests>().isAdChestOpened())
                    {
                        chestControllerObject.GetComponent<TwoChests>().disableFruitChest(false);

                        fruitSign.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1);

                        var numberComponent = fruitCounter.GetComponent<NumberComponent>();
                        for (int i = 0; i < numberComponent.sprites.Count; i++)
                        {
                            var child = numberComponent.sprites[i];
                            SpriteRenderer childSprite = child.GetComponent<SpriteRenderer>();
                            childSprite.color = fruitCounterDisabledColor;
                        }

                    }
                    else if (Player.instance.FruitCount >= 20 && !chestControllerObject.GetComponent<TwoChests>().isFruitChestOpened() && chestControllerObject.GetComponent<TwoChests>().isFruitChestDisabled() && !chestControllerObject.GetComponent<TwoChests>().isAdChestOpened() && !AdsManager.instance.AreAdsRemoved())
                    {
                        chestControllerObject.GetComponent<TwoChests>().enableFruitChest(false);

                        fruitSign.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);

                        var numberComponent = fruitCounter.GetComponent<NumberComponent>();
                        for (int i = 0; i < numberComponent.sprites.Count; i++)
                        {
                            var child = numberComponent.sprites[i];
                            SpriteRenderer childSprite = child.GetComponent<SpriteRenderer>();
                            childSprite.color = chestControllerObject.GetComponent<TwoChests>().getFruitPriceNumbersColor();
                        }

                    }


                    // The ad chest follows rewarded-ad readiness. It is greyed out with the no-ads
                    // sign while no rewarded ad is loaded, and enabled again once one is.
                    if (!GameServices.IsRewardedReady() && !twoChests.isAdChestDisabled())
                    {
                        chestControllerObject.GetComponent<TwoChests>().adChestNoAdsSign.enabled = true;
                        chestControllerObject.GetComponent<TwoChests>().disableAdChest();

                        adSign.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1);
                    }
                    else if (GameServices.IsRewardedReady() && twoChests.isAdChestDisabled() && !twoChests.checkpointUnlocked)
                    {
                        chestControllerObject.GetComponent<TwoChests>().adChestNoAdsSign.enabled = false;
                        chestControllerObject.GetComponent<TwoChests>().enableAdChest();

                        adSign.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
                    }
                }

            }

            if (doorState == EDoorState.CLOSED)
            {
                //If the player is close, we open it
                if (Mathf.Abs(player.transform.position.y - transform.position.y) < 100 && !checkpointUnlocked && !isAutoCheckpointUnlockable)
                {
                    doorState = EDoorState.OPENING;
                    StartCoroutine(OpenDoor());
                    SoundManager.instance.playSound("door_open");
                }

                progressCounter = 0;
            }
            else if (doorState == EDoorState.OPEN)
            {
                //If the player is on the other side, we close it 
                progressCounter = 0;
                // Closes once the player is more than 16 units to the left of the door, and only
                // for an unlocked checkpoint; otherwise the door stays open.
                if (player.transform.position.x < transform.position.x - 16)
                {
                    if (checkpointUnlocked || isAutoCheckpointUnlockable)
                    {
                        SoundManager.instance.playSound("door_close");
                        doorState = EDoorState.CLOSING;
                        StartCoroutine(OpenDoor(false));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each step waits 0.05 s, changes one tile and starts a new copy of itself. Opening hides
    /// tiles from index 0 onward, and closing shows them from the last index back. With 4 tiles
    /// there are five waits, so the state settles after about 0.25 s.
    /// </summary>
    IEnumerator OpenDoor(bool open = true)
    {
        yield return new WaitForSeconds(0.05f);
        if (progressCounter < doorTiles.Length)
        {
            if (open)
            {
                doorTiles[progressCounter].SetActive(false);

            }
            else
            {
                doorTiles[doorTiles.Length - 1 - progressCounter].SetActive(true);
            }
            progressCounter++;
            StartCoroutine(OpenDoor(open));
        }
        else
        {
            if (open)
            {
                doorState = EDoorState.OPEN;
            }
            else
            {
                doorState = EDoorState.CLOSED;
            }
        }
    }

    /// <summary>
    /// Returns volume and the low-pass cutoff to their full values over 0.3 s.
    /// </summary>
    public void restoreMusic()
    {
        SoundManager.instance.tweenMusicVolume(1.0f, 0.3f);
        SoundManager.instance.tweenLowPass(22000, 0.3f);
    }
}
