/*
 * Slides a tutorial panel in on the first play, tracked by the first_play pref. The panel slides
 * out once the player rises above a point 20 units below it.
 */
using UnityEngine;
using DG.Tweening;

public class Tutorial : MonoBehaviour
{

    bool isShowing;

    // Use this for initialization
    void Start()
    {
        // A missing key and a value of 0 both count as a first play. The pref is set to 1 before
        // the panel is shown, so later runs deactivate the object at once.
        if (!PlayerPrefs.HasKey("first_play"))
        {
            PlayerPrefs.SetInt("first_play", 1);

            PlayTutorial();
        }
        else
        {
            if (PlayerPrefs.GetInt("first_play") == 0)
            {
                PlayerPrefs.SetInt("first_play", 1);

                PlayTutorial();
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Player.instance != null)
        {
            if (Player.instance.transform.position.y > transform.position.y - 20f)
            {
                if (isShowing)
                {
                    HideTutorial();
                }
            }
        }
    }

    void PlayTutorial()
    {
        isShowing = true;

        transform.DOMoveX(50f, 1);

    }
    void HideTutorial()
    {
        isShowing = false;

        transform.DOMoveX(-280f, 1f).OnComplete<Tweener>(() =>
        {
            this.gameObject.SetActive(false);
        });
    }
}
