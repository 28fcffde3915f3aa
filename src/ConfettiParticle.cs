/*
 * A confetti sprite with a random colour that spins and drifts each frame by v plus a random fall,
 * and deactivates once it is 500 units below the player; calendar confetti also fades out after 12
 * seconds.
 */
using DG.Tweening;
using UnityEngine;

public class ConfettiParticle : MonoBehaviour
{

    public Vector3 v = Vector3.zero;
    bool dirRight;
    bool spinRight;
    float divider = 1;



    public bool calendarConfetti = false;

    Vector3 k = new Vector3(0, 0, 0);

    Color[] colors = { new Color(234f / 255f, 1, 0, 1),
                        new Color(1, 0, 211f / 255f, 1),
                        new Color(89f / 255f, 245f / 255f, 246f / 255f, 1),
                        new Color(67f / 255f, 182f / 255f, 18f / 255f, 1) };

    // Use this for initialization
    void Start()
    {
        // Spin of 3 to 7 degrees per frame; spinRight is true for 24 of the 50 rolls (26 to 49).
        divider = 3 + UnityEngine.Random.Range(0, 5);
        if (UnityEngine.Random.Range(0, 50) > 25)
        {
            spinRight = true;
        }

        // Fall of 0.2 to 0.49 units per frame, added to v.
        k.y = -1 * UnityEngine.Random.Range(20, 50) / 100f;

        GetComponent<SpriteRenderer>().color = colors[UnityEngine.Random.Range(0, colors.Length)];

        if (calendarConfetti)
        {
            DOVirtual.DelayedCall(12, fadeAndEnd, true);
        }
    }

    public void fadeAndEnd()
    {
        GetComponent<SpriteRenderer>().DOFade(0, 1).OnComplete(killConfetti);
    }

    public void killConfetti()
    {
        gameObject.SetActive(false);
    }


    // Update is called once per frame
    void Update()
    {
        if (spinRight)
        {
            transform.Rotate(0, 0, divider);
        }
        else
        {
            transform.Rotate(0, 0, -divider);
        }
        transform.localPosition = transform.localPosition + v + k;
        if (Player.instance.transform.position.y - transform.position.y > 500)
        {
            gameObject.SetActive(false);
        }
    }
}
