/*
 * Shows or hides a level clock object, found by the "Clock" tag, according to where the player
 * stands relative to this sign, and queues a bronze or silver sharing prompt on it. Each frame,
 * Update first uses a wide vertical window to set nearPlayer, then a narrower window to decide
 * whether the clock shows or is lowered. The sharing flags on the CheckpointCounter are set here,
 * so later frames skip scheduling a prompt while they stay true. Player.instance and
 * NoAdsReminder.instance must already exist when Update runs.
 */
using DG.Tweening;
using UnityEngine;

public class CheckpointSign : MonoBehaviour
{
    public string audioItem;

    public CheckpointCounter currentCheckpointCounter;

    private GameObject clock;

    private bool nearPlayer;

    public float frequency = 1f;

    private bool playingSound;

    private Camera cachedCamera;

    private void OnEnable()
    {
        // FindGameObjectWithTag returns null when no object carries the tag, which is why Update
        // repeats this lookup while clock is null.
        clock = GameObject.FindGameObjectWithTag("Clock");
        StartCoroutine(AudioStart());
    }

    private void OnDisable()
    {
        StopCoroutine(AudioLoop());
    }

    private void Start()
    {
        cachedCamera = Camera.main;
    }

    private void Update()
    {
        // Example: with the sign at y=1000 and the player at y=750, the player lies inside
        // 700..1300 and counts as near.
        if (RalnozoUtils.withinRange(Player.instance.transform.position.y, transform.position.y - 300f, transform.position.y + 300f))
        {
            nearPlayer = true;
        }
        else
        {
            nearPlayer = false;
        }
        
        if (nearPlayer)
        {
            if (clock == null)
            {
                clock = GameObject.FindGameObjectWithTag("Clock");
            }

            // Being on the negative-x side blocks showing the clock and, inside the narrow window,
            // forces it down.
            bool flag = Player.instance.transform.position.x < 0f;
            
            // Example: with the sign at y=1000, the clock shows for a player y between 880 and
            // 1030.
            if (RalnozoUtils.withinRange(Player.instance.transform.position.y, transform.position.y - 120f, transform.position.y + 30f))
            {
                if (!clock.GetComponent<NewLevelClock>().Down && !NoAdsReminder.instance.isVisible && !flag)
                {
                    clock.GetComponent<NewLevelClock>().Show(true);

                    // Bronze is checked first, so when both shares are true only the bronze prompt
                    // is scheduled.
                    if (currentCheckpointCounter.BronzeShare)
                    {
                        if (!currentCheckpointCounter.bronzeShareCalled)
                        {
                            Debug.Log("bronze");
                            currentCheckpointCounter.bronzeShareCalled = true;
                            // DOTween runs the delegate after 0.5 seconds, rendering the last
                            // frame before the sharing panel opens.
                            DOVirtual.DelayedCall(0.5f, delegate
                            {
                                ShareScreen.instance.RenderLast();
                                clock.GetComponent<NewLevelClock>().ShowSharing(true, "bronze");
                            });
                        }
                    }
                    else if (currentCheckpointCounter.SilverShare)
                    {
                        if (!currentCheckpointCounter.silverShareCalled)
                        {
                            Debug.Log("silver");
                            currentCheckpointCounter.silverShareCalled = true;
                            DOVirtual.DelayedCall(0.5f, delegate
                            {
                                ShareScreen.instance.RenderLast();
                                clock.GetComponent<NewLevelClock>().ShowSharing(true, "silver");
                            });
                        }
                    }
                    else
                    {
                        clock.GetComponent<NewLevelClock>().ShowSharing(false, string.Empty);
                    }
                }
                else if (flag && clock.GetComponent<NewLevelClock>().Down)
                {
                    clock.GetComponent<NewLevelClock>().ShowSharing(false, string.Empty);
                    clock.GetComponent<NewLevelClock>().Show(false);
                }
            }
            else if (!cachedCamera.GetComponent<GameCamera>().isOnOtherScreen() || NoAdsReminder.instance.isVisible || flag)
            {
                if (clock.GetComponent<NewLevelClock>().Down)
                {
                    clock.GetComponent<NewLevelClock>().ShowSharing(false, string.Empty);
                    clock.GetComponent<NewLevelClock>().Show(false);
                }
            }
        }

        if (nearPlayer && !playingSound)
        {
            AudioStart();
            playingSound = true;
        }
        else if (!nearPlayer && playingSound)
        {
            playingSound = false;
        }
    }

    /// <summary>
    /// Waits 0.6 seconds before starting the loop.
    /// </summary>
    private System.Collections.IEnumerator AudioStart()
    {
        yield return new WaitForSeconds(0.6f);
        StartCoroutine(AudioLoop());
    }

    /// <summary>
    /// Each pass waits frequency seconds and then starts a new copy of itself, so the chain keeps
    /// repeating.
    /// </summary>
    private System.Collections.IEnumerator AudioLoop()
    {
        yield return new WaitForSeconds(frequency);
        StartCoroutine(AudioLoop());
    }
}
