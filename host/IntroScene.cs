// Builds the Intro scene: the objects the scene file held.
using GAF.Core;
using UnityEngine;

/// <summary>
/// The first scene: the managers that live across scenes, FirstScriptEverRun, the camera, the intro
/// clip with Intro on it, and the TimedEvent that starts Intro.startAnim a moment after the scene
/// starts. The clip plays for CLIP_LENGTH seconds (its last sound is at 6.2 s); Intro loads the
/// title screen one second after it stops, or at once on a tap.
/// </summary>
public static class IntroScene
{
	public const float START_DELAY = 0.5f;
	public const float CLIP_LENGTH = 7f;

	public static Intro Intro;

	public static void Build()
	{
		Managers.Ensure();
		new GameObject("FirstScriptEverRun").AddComponent<FirstScriptEverRun>();
		TitleScreenScene.MakeCamera();

		GameObject clip = new GameObject("IntroClip");
		clip.transform.position = new Vector3(540f, 960f, 0f);
		GAFBakedMovieClip gaf = clip.AddComponent<GAFBakedMovieClip>();
		gaf.playAutomatically = false;
		gaf.length = CLIP_LENGTH;
		Intro = clip.AddComponent<Intro>();

		TimedEvent timed = new GameObject("StartAnim").AddComponent<TimedEvent>();
		timed.duration = START_DELAY;
		timed.playOnEnable = true;
		timed.targetEvent.AddListener(Intro.startAnim);
		clip.AddComponent<IntroSoundLog>();
	}
}

/// <summary>Nothing is heard: prints each sound the intro starts (its timed sound sequence), with the time since the scene began.</summary>
public class IntroSoundLog : MonoBehaviour
{
	void LateUpdate()
	{
		if (SoundManager.instance == null) return;
		foreach (AudioSource source in SoundManager.instance.GetComponentsInChildren<AudioSource>())
			if (source.isPlaying && source.time == 0f && source.clip != null)
				System.Console.WriteLine("[sound] " + source.clip.name + " at " + Time.timeSinceLevelLoad.ToString("0.00") + "s");
	}
}
