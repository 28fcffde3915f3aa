/*
 * Drives the in-game HUD. On Start it places the score and fruit counters near the top of the
 * orthographic view and raises the best-score line according to the saved bestScore. Each frame
 * the shown fruit count, kept in the static m_LocalFruitCount, steps by one every fourth frame
 * toward the player's real count. Whenever the real count changes, the fruit icon animation
 * replays with the collected fruit's frames appended. FlashFruitCounterRed blinks the digits red
 * and refuses to start again while a blink is running.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class IngameUI : MonoBehaviour
{
    [Serializable]
    public class FruitUpdateAnims
    {
       public string name;
       public Sprite[] fruitAnim;
    }

    public static IngameUI instance = null;
    public Level level;
    public Transition transition;
    public NumberComponent score;
    public NumberComponent fruit_count;
    public GameObject bestLine;
    public AnimatedElement fruitIcon;
    public FruitUpdateAnims[] fruitUpdateAnims;
    public ShareScreenButton shareScreenButton;

    protected float startHeight;
    protected float maxHeight;
    public static int m_LocalFruitCount = 0;
    private int lastPlayerFruitCount;
    private Sprite[] originalFruitEffectFrames;
    private bool isFruitCounterFlashing;

    void Start()
    {
        // Assigned in Start, not Awake, so code that reads instance earlier in the same frame sees
        // null.
        instance = this;
        startHeight = level.player.transform.position.y;
        maxHeight = level.player.transform.position.y - Player.yFix;
        score.SetNumber(0);
        // orthographicSize is half the view height, so both counters sit 8 units below the top
        // edge.
        score.transform.localPosition = new Vector3(score.centered ? 0 : score.transform.position.x, Camera.main.orthographicSize - 8f, 1);
        fruit_count.SetNumber(m_LocalFruitCount);
        fruit_count.transform.localPosition = new Vector3(fruit_count.centered ? 0 : fruit_count.transform.localPosition.x, Camera.main.orthographicSize - 8f, 1);
        int topheight = PlayerPrefs.GetInt("bestScore", 0);

        bestLine.transform.position = new Vector3(0, level.player.transform.position.y + ((topheight * 16)+16f), -1.0f);
        // Snapshot of the icon's own frames, so each pickup rebuilds from the originals instead of
        // stacking onto the previous combination.
        originalFruitEffectFrames = fruitIcon.animationSprites.ToArray();
    }

    void Update()
    {
        if (m_LocalFruitCount != level.player.FruitCount) {
            if (lastPlayerFruitCount != level.player.FruitCount)
            {
                lastPlayerFruitCount = level.player.FruitCount;
                // LastFruitID indexes fruitUpdateAnims directly, so that array needs an entry for
                // every fruit id.
                Sprite[] newFruitEffectFrames = fruitUpdateAnims[level.player.LastFruitID].fruitAnim;
                var combinedFrames = new System.Collections.Generic.List<Sprite>();
                combinedFrames.AddRange(originalFruitEffectFrames);
                combinedFrames.AddRange(newFruitEffectFrames);
                fruitIcon.init(combinedFrames.ToArray(), 30, false);
                fruitIcon.start();
            }
            // One step per four frames: a jump of 20 fruits takes about 80 frames to count
            // through.
            if (Time.frameCount % 4 == 1) {
                
                if (m_LocalFruitCount < level.player.FruitCount)                                     
                    m_LocalFruitCount++;
                else if (m_LocalFruitCount > level.player.FruitCount) 
                    m_LocalFruitCount--;
            }
            fruit_count.SetNumber(m_LocalFruitCount);

        }
        // (int)(x + 1) % 11 moves the line one unit per frame and wraps x through 0 to 10.
        bestLine.transform.position = new Vector3((int)(bestLine.transform.position.x + 1f) % 11, bestLine.transform.position.y, -1.0f);
    }

    /// <summary>
    /// The flag blocks overlapping calls; every digit's sequence sets it back to false when it
    /// completes, and all of them last the same 0.55 s.
    /// </summary>
    public void FlashFruitCounterRed() {
        if (isFruitCounterFlashing)
        {
            return;
        }
        isFruitCounterFlashing = true;
        int len = instance.fruit_count.sprites.Count;
        for (int ii = 0; ii < len; ++ii)
        {
            SpriteRenderer renderer = instance.fruit_count.sprites[ii].GetComponent<SpriteRenderer>();
            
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

            s.OnComplete(() => isFruitCounterFlashing = false);
        }
    }
}
