/*
 * Plays the intro animation with a timed sound track, then moves to the TitleScreen scene one
 * second after the clip stops, or at once when the mouse button is pressed. Start records the
 * device identifier, initialises game services and hooks Callback to the clip's stop event.
 * startAnim must run after Start, because it uses the clip that Start fetches. shouldAutoLoad is
 * shared between Update and the delayed load, so a manual skip cancels the automatic load.
 */
using DG.Tweening;
using GAF.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class Intro : MonoBehaviour
{
    private GAFBakedMovieClip clip;

    /// <summary>
    /// Cleared by a press in Update so that a pending Delay coroutine does not load the title scene
    /// a second time.
    /// </summary>
    private bool shouldAutoLoad;

    // Use this for initialization
    void Start()
    {
        shouldAutoLoad = true;
        Debug.Log("### VERSION NUMBER:" + Application.version);

        Globals.uniqueID = SystemInfo.deviceUniqueIdentifier;
        GameServices.InitializeStuff();

        clip = GetComponent<GAFBakedMovieClip>();
        clip.on_stop_play += Callback;
        Globals.secondRun = true;


    }

    void CreateSoundSequence()
    {
        // Each callback fires at its offset in seconds from the sequence start, which lines the
        // sounds up with the clip that startAnim plays right after.
        Sequence outroSequence = DOTween.Sequence();

        outroSequence.InsertCallback(0.90f, () =>
        {
            SoundManager.instance.playSound("jump", 0.8f, false, 1f);
        });
        outroSequence.InsertCallback(1.25f, () =>
        {
            SoundManager.instance.playSound("jump", 0.8f, false, 1f);
        });
        outroSequence.InsertCallback(1.60f, () =>
        {
            SoundManager.instance.playSound("jump", 0.8f, false, 1f);
        });

        outroSequence.InsertCallback(2.75f, () =>
        {
            SoundManager.instance.playSound("jump1", 0.8f, false, 1f);
        });

        outroSequence.InsertCallback(3.4f, () =>
        {
            SoundManager.instance.playSound("jump", 0.8f, false, 1f);
        });
        outroSequence.InsertCallback(3.75f, () =>
        {
            SoundManager.instance.playSound("jump", 0.8f, false, 1f);
        });
        outroSequence.InsertCallback(4.10f, () =>
        {
            SoundManager.instance.playSound("jump", 0.8f, false, 1f);
        });
        outroSequence.InsertCallback(4.45f, () =>
        {
            SoundManager.instance.playSound("jump", 0.8f, false, 1f);
        });
        outroSequence.InsertCallback(5.0f, () =>
        {
            SoundManager.instance.playSound("skull_lock", 0.8f, false, 1f);
        });
        outroSequence.InsertCallback(5.3f, () =>
        {
            SoundManager.instance.playSound("fall", 0.8f, false, 1f);
        });

        outroSequence.InsertCallback(6.2f, () =>
        {
            SoundManager.instance.playSound("ralnozo", 0.8f, false, 1f);
        });
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            shouldAutoLoad = false;
            // Passing false kills every tween without completing it, so the sound callbacks still
            // queued in the outro sequence do not fire during the scene change.
            DG.Tweening.DOTween.KillAll(false);
            SceneManager.LoadScene("TitleScreen");
        }
    }

    void OnDestroy()
    {
        // Unhooks the handler so the clip no longer calls back into this destroyed component.
        clip.on_stop_play -= Callback;
    }

    void Callback(GAFInternal.Core.IGAFMovieClip _Clip)
    {
        StartCoroutine(Delay());
    }

    IEnumerator Delay()
    {
        yield return new WaitForSeconds(1f);
        // Stays true unless a press in Update has already started loading the scene.
        if (shouldAutoLoad)
        {
            SceneManager.LoadScene("TitleScreen");

        }
    }

    public void startAnim()
    {
        CreateSoundSequence();
        clip.play();
    }
}
