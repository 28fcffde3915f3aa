/*
 * Plays music and pooled sound effects for the whole game from one object that is kept across
 * scenes and reached through the static instance. Music runs on this object's AudioSource. Effects
 * rotate through channelCount AudioSources created on a child in Awake; indexSound advances on
 * each attempt, and a clip is dropped if its channel is busy. Clips are looked up by name in the
 * two inspector lists. The music and effect switches are 0/1 ints persisted in PlayerPrefs. Music
 * fades run frame by frame in Update, while volume and low-pass tweens go through DOTween.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundManager : MonoBehaviour
{
	[System.Serializable]
	public class MusicItem
	{
		public string name;
		public AudioClip clip;
	}

	protected AudioClip lastSoundPlayed;
	/// <summary>
	/// Frames since the last effect started; together with lastSoundPlayed it blocks repeats of one
	/// clip within 4 frames.
	/// </summary>
	protected int lastSoundTimer;
	/// <summary>
	/// Next channel to try, always kept below channelCount.
	/// </summary>
	protected int indexSound = 0;

    public static SoundManager instance;
    /// <summary>
    /// Each is 0 or 1, mirrored to PlayerPrefs under the music enabled and sfx enabled keys.
    /// </summary>
    public int musicEnabled = 1;
    public int sfxEnabled = 1;
    [Header("MUSIC")]
    public List<MusicItem> musicItems;
    public bool musicIsPlaying = false;

    [Header("SOUNDS")]
    public int channelCount = 8;
    public List<MusicItem> soundItems;

    protected List<AudioSource> audioSources;
    protected AudioSource musicAudioSource;

    private bool musicFadingOut = false;
    /// <summary>
    /// Volume that fades and duck restores treat as current; fadeTarget is where the per-frame fade
    /// stops.
    /// </summary>
    private float musicCurrentVolume = 1.0f;
    private float fadeTarget = 1.0f;

    private Camera cachedCamera;

    void Awake()
    {
        // A second instance returns here and sets nothing up; only the first registers for scene
        // loads.
        if (instance != null) return;
        instance = this;

		musicAudioSource = GetComponent<AudioSource>();
		// Needs at least one music item, or this index throws.
		musicAudioSource.clip = musicItems[0].clip;

		audioSources = new List<AudioSource>();
        GameObject channels = new GameObject("Channels");
        channels.transform.SetParent(transform);
        // From here the list length equals channelCount, and later code indexes it with indexSound
        // modulo channelCount.
        for (int i = 0; i < channelCount; i++)
        {
            channels.AddComponent<AudioSource>();
        }
        audioSources.AddRange(channels.GetComponents<AudioSource>());

        DontDestroyOnLoad(gameObject);

        // On first run the default 1 is stored, so later reads find the key.
        if (!PlayerPrefs.HasKey("music enabled"))
        {
            musicEnabled = 1;
            PlayerPrefs.SetInt("music enabled", musicEnabled);
        }
        else
        {
            musicEnabled = PlayerPrefs.GetInt("music enabled");
        }

        if (!PlayerPrefs.HasKey("sfx enabled"))
        {
            sfxEnabled = 1;
            PlayerPrefs.SetInt("sfx enabled", sfxEnabled);
        }
        else
        {
            sfxEnabled = PlayerPrefs.GetInt("sfx enabled");
        }

        SceneManager.sceneLoaded += NewSceneLoaded;
    }

    void NewSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // Each scene load re-reads Camera.main for the range checks.
        cachedCamera = Camera.main;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= NewSceneLoaded;
    }

    void Update()
    {
        // Counted in frames, not seconds, so the 4-frame repeat guard depends on frame rate.
        lastSoundTimer++;
        if (musicFadingOut)
        {
            // Drops 0.08 per frame: fading from 1.0 toward 0.3 passes it on the ninth frame (0.28)
            // and is clamped to 0.3; a target of 0 instead calls stopMusic after 13 frames.
            musicCurrentVolume -= 0.08f;

            if (musicCurrentVolume <= fadeTarget) // FADES OUT THE MUSIC
            {
                if (fadeTarget > 0f)
                {
                    musicCurrentVolume = fadeTarget;
                    musicFadingOut = false;
                }
                else
                {
                    stopMusic();
                }
            }

            musicAudioSource.volume = musicCurrentVolume;
        }
    }

    public void playSound(string clipName, float v = 0.8f, bool loop = false, float duck_music = 1.0f)
    {
        // A pitch shift of 0 leaves the channel's pitch as it is.
        playSound(clipName, 0, v, loop, duck_music);
    }

    public void playSoundInRange(string clipName, Vector3 pos, float v = 0.8f, bool loop = false, float duck_music = 1.0f, bool check_x = true)
    {
        if (cachedCamera == null)
        {
            cachedCamera = Camera.main;
        }

        // Plays only when pos.y is strictly inside the camera's vertical view, centre ±
        // orthographicSize. With check_x the camera's GameCamera must also not be on a side
        // screen, so the main camera must carry one.
        if (pos.y < cachedCamera.transform.position.y + cachedCamera.orthographicSize)
        {
            if (pos.y > cachedCamera.transform.position.y - cachedCamera.orthographicSize)
            {
                if (check_x)
                {
                    if (!cachedCamera.GetComponent<GameCamera>().isOnOtherScreen())
                    {
                        playSound(clipName, v, loop, duck_music);
                    }
                }
                else
                {
                    playSound(clipName, v, loop, duck_music);
                }
            }
        }
    }

    public void playPitchedSoundInRange(string clipName, Vector3 pos, float Pitch, float v = 0.8f, bool loop = false, float duck_music = 1.0f, bool check_x = true)
    {
        if (cachedCamera == null)
        {
            cachedCamera = Camera.main;
        }

        if (pos.y < cachedCamera.transform.position.y + cachedCamera.orthographicSize)
        {
            if (pos.y > cachedCamera.transform.position.y - cachedCamera.orthographicSize)
            {
                if (check_x)
                {
                    if (!cachedCamera.GetComponent<GameCamera>().isOnOtherScreen())
                    {
                        // Pitch here is a shift added to the channel's pitch, not an absolute
                        // value.
                        playSound(clipName, Pitch, v, loop, duck_music);
                    }
                }
                else
                {
                    playSound(clipName, v, loop, duck_music);
                }
            }
        }
    }

    public void playPitchedSoundInRangeWithoutCooldown(string clipName, Vector3 pos, float Pitch, float v = 0.8f, bool loop = false, float duck_music = 1.0f, bool check_x = true)
    {
        if (cachedCamera == null)
        {
            cachedCamera = Camera.main;
        }

        if (pos.y < cachedCamera.transform.position.y + cachedCamera.orthographicSize)
        {
            if (pos.y > cachedCamera.transform.position.y - cachedCamera.orthographicSize)
            {
                if (check_x)
                {
                    if (!cachedCamera.GetComponent<GameCamera>().isOnOtherScreen())
                    {
                        // Same checks as above, but playback skips the repeat guard.
                        playSoundWithoutCooldown(clipName, Pitch, v, loop, duck_music);
                    }
                }
                else
                {
                    playSound(clipName, v, loop, duck_music);
                }
            }
        }
    }

    /// <summary>
    /// Starts a looping effect, and a coroutine stops its channel after time seconds.
    /// </summary>
    public void playSoundLooped(string clipName, float time, float volume = 0.8f)
    {
        int channel = indexSound;
        playSound(clipName, volume, true);
        // The delayed stop targets the channel chosen before playSound advanced indexSound.
        StartCoroutine(stopSoundDelayed(time, channel));
    }

    private IEnumerator stopSoundDelayed(float delay, int index)
    {
        yield return new WaitForSeconds(delay);
        if (audioSources[index].isPlaying)
        {
            audioSources[index].Stop();
        }
    }

    /// <summary>
    /// Matches by clip name across channels, stops the first playing one (or every one with
    /// stopAll) and clears its loop flag; channels that match but are silent are skipped.
    /// </summary>
    public void stopSound(string clipName, bool stopAll = false)
    {
        AudioClip clip = FetchSound(clipName);

        if (clip != null)
        {
            string name = clip.name;

            for (int i = 0; i < audioSources.Count; i++)
            {
                if (audioSources[i].clip != null && audioSources[i].clip.name == name)
                {
                    if (audioSources[i].isPlaying)
                    {
                        audioSources[i].Stop();
                        audioSources[i].loop = false;

                        if (!stopAll)
                            break;
                    }
                }
            }
        }
    }

    // No default volume here, so a call with one number (a volume) goes to the overload above.
    public void playSound(string clipName, float pitchShift, float v, bool loop = false, float duck_music = 1.0f, int priority = 128)
    {
        // With effects off nothing plays, and indexSound stays where it is.
        if (this.sfxEnabled == 0)
        {
            return;
        }

        AudioClip clip = FetchSound(clipName);

        if (clip != null)
        {
            // The same clip again within 4 frames is dropped before the channel index moves.
            if (clip == lastSoundPlayed && lastSoundTimer < 4)
            {
                return;
            }

            // A busy channel drops this sound, but indexSound still advances below, so the next
            // call tries the next channel.
            if (!audioSources[indexSound].isPlaying)
            {
                audioSources[indexSound].volume = v;
                audioSources[indexSound].loop = false;
                audioSources[indexSound].clip = clip;

                if (loop == true)
                {
                    audioSources[indexSound].loop = true;
                }

                // Ducking only lowers the music to duck_music and restores it to the current music
                // volume after the clip length.
                if (musicIsPlaying && duck_music < 1.0f)
                {
                    musicAudioSource.volume = duck_music;
                    StartCoroutine(RestoreMusicVolume(clip.length));
                }

                audioSources[indexSound].priority = priority;
                float randomPitch = audioSources[indexSound].pitch;
                // The shift stacks on the channel's current pitch; resetPitch sets it back to 1
                // after the clip's length.
                audioSources[indexSound].pitch += pitchShift;
                audioSources[indexSound].Play();
                StartCoroutine(resetPitch(indexSound, clip.length));
                lastSoundPlayed = clip;
                lastSoundTimer = 0;
            }

            indexSound++;
            // Round-robin: with 8 channels, index 7 wraps to 0.
            indexSound %= channelCount;
        }
    }

    /// <summary>
    /// Works like playSound but without the repeat guard, while still updating lastSoundPlayed and
    /// lastSoundTimer for it.
    /// </summary>
    public void playSoundWithoutCooldown(string clipName, float pitchShift, float v = 0.8f, bool loop = false, float duck_music = 1.0f, int priority = 128)
    {
        if (this.sfxEnabled == 0)
        {
            return;
        }

        AudioClip clip = FetchSound(clipName);

        if (clip != null)
        {
            if (!audioSources[indexSound].isPlaying)
            {
                audioSources[indexSound].volume = v;
                audioSources[indexSound].loop = false;
                audioSources[indexSound].clip = clip;

                if (loop == true)
                {
                    audioSources[indexSound].loop = true;
                }

                if (musicIsPlaying && duck_music < 1.0f)
                {
                    musicAudioSource.volume = duck_music;
                    StartCoroutine(RestoreMusicVolume(clip.length));
                }

                audioSources[indexSound].priority = priority;
                float randomPitch = audioSources[indexSound].pitch;
                audioSources[indexSound].pitch += pitchShift;
                audioSources[indexSound].Play();
                StartCoroutine(resetPitch(indexSound, clip.length));
                lastSoundPlayed = clip;
                lastSoundTimer = 0;
            }

            indexSound++;
            indexSound %= channelCount;
        }
    }

    IEnumerator resetPitch(int audioIndex, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Resets to 1, not to the pitch the channel had before the shift.
        audioSources[audioIndex].pitch = 1;
    }

    public void playDelayedSound(string clipName, float delay, float v = 0.8f, bool loop = false, float duck_music = 1.0f)
    {
        // sfxEnabled and the repeat guard are checked when the delay ends, not now.
        StartCoroutine(delaySound(clipName, delay, v, loop, duck_music));
    }

    IEnumerator delaySound(string clipName, float delay, float v = 0.8f, bool loop = false, float duck_music = 1.0f)
    {
        yield return new WaitForSeconds(delay);
        playSound(clipName, v, loop, duck_music);
    }

    IEnumerator RestoreMusicVolume(float time)
    {
        yield return new WaitForSeconds(time);
        // Restores whatever musicCurrentVolume holds when the wait ends, not the volume from
        // before the duck.
        musicAudioSource.volume = musicCurrentVolume;
    }

    public void stopSound(AudioClip clip)
    {
        for (int i = 0; i < channelCount; i++)
        {
            // Compares by reference and clears the clip, so the name-based stopSound and
            // isSFXPlaying no longer match that channel.
            if (audioSources[i].clip == clip)
            {
                audioSources[i].Stop();
                audioSources[i].clip = null;
            }
        }
    }

    public void stopAllSounds()
    {
        for (int i = 0; i < audioSources.Count; i++)
        {
            audioSources[i].Stop();
        }
    }

    public void fadeOutAllSounds()
    {
        for (int i = 0; i < audioSources.Count; i++)
        {
            // Fades over 0.5 s without stopping; the next playSound on a channel sets its volume
            // again.
            audioSources[i].DOFade(0f, 0.5f);
        }
    }

    public bool playMusic(string musicName, float v = 1.0f, float startTime = 0f)
    {
        AudioClip clip = FetchMusic(musicName);
        if (clip != null)
        {
            // Returns false for an unknown name or for the clip already playing without a fade; a
            // fading track is restarted.
            if (!musicFadingOut && musicIsPlaying && clip == musicAudioSource.clip)
            {
                return false;
            }

            if (musicEnabled == 0)
            {
                // With music off the track still starts, at volume 0.
                musicCurrentVolume = 0.0f;
            }
            else
            {
                musicCurrentVolume = v;
            }

            musicAudioSource.clip = clip;
            musicAudioSource.volume = musicCurrentVolume;
            musicAudioSource.loop = true;

            if (startTime > 0)
            {
                musicAudioSource.time = startTime;
            }

            musicAudioSource.Play();
            musicIsPlaying = true;
            musicFadingOut = false;
            return true;
        }
        return false;
    }

    public AudioClip FetchSound(string name)
    {
        // Linear search; the first matching name wins, and null means not found.
        for (int i = 0; i < soundItems.Count; i++)
        {
            if (soundItems[i].name == name)
            {
                return soundItems[i].clip;
            }
        }
        return null;
    }

    public AudioClip FetchMusic(string name)
    {
        for (int i = 0; i < musicItems.Count; i++)
        {
            if (musicItems[i].name == name)
            {
                return musicItems[i].clip;
            }
        }
        return null;
    }

    /// <summary>
    /// Silences the music rather than stopping it: the source keeps playing at volume 0. Nothing
    /// happens while music is off.
    /// </summary>
    public void stopMusic()
    {
        if (musicEnabled == 0)
        {
            return;
        }

        musicCurrentVolume = 0.0f;
        musicFadingOut = false;
        musicIsPlaying = false;
        musicAudioSource.volume = musicCurrentVolume;
    }

    public void resumeMusic()
    {
        // Acts only while musicEnabled is 0, bringing music back at 0.2.
        if (musicEnabled == 1)
        {
            return;
        }

        musicCurrentVolume = 0.2f;
        musicFadingOut = false;
        musicIsPlaying = true;
        musicAudioSource.volume = musicCurrentVolume;
    }

    public void toggleMusic()
    {
        // The flag flips after the call because stopMusic and resumeMusic both check musicEnabled,
        // and resumeMusic only acts while it is still 0.
        if (musicEnabled == 1)
        {
            stopMusic();
            musicEnabled = 0;
        }
        else
        {
            resumeMusic();
            musicEnabled = 1;
        }

        PlayerPrefs.SetInt("music enabled", musicEnabled);
    }

    public void toggleSound()
    {
        if (sfxEnabled == 1)
        {
            sfxEnabled = 0;
            fadeOutAllSounds();
        }
        else
        {
            sfxEnabled = 1;
        }

        PlayerPrefs.SetInt("sfx enabled", sfxEnabled);
    }

    public void muteAllForAdvert()
    {
        fadeOutAllSounds();
        stopMusic();
    }

    public void restoreSoundsAfterAdvert(int soundEffectsEnabled)
    {
        // Music returns at full volume 1.0 when enabled; the effects switch takes the caller's
        // value without touching PlayerPrefs.
        if (musicEnabled == 1)
        {
            musicCurrentVolume = 1.0f;
            musicFadingOut = false;
            musicIsPlaying = true;
            musicAudioSource.volume = musicCurrentVolume;
        }

        this.sfxEnabled = soundEffectsEnabled;
    }

    public void fadeOutMusicToTarget(float target)
    {
        if (musicEnabled == 0)
        {
            return;
        }

        // Starts the per-frame fade in Update; a fade already running keeps its target, and a
        // target of 0 or below ends in stopMusic.
        if (musicIsPlaying && !musicFadingOut)
        {
            fadeTarget = target;
            musicFadingOut = true;
        }
    }

    public void tweenMusicVolume(float target, float duration)
    {
        if (musicEnabled == 0)
        {
            return;
        }

        if (musicIsPlaying && !musicFadingOut)
        {
            // Pauses tweens already on the source before starting the new fade; musicCurrentVolume
            // is left unchanged.
            musicAudioSource.DOPause();
            musicAudioSource.DOFade(target, duration);
        }
    }

    public void tweenLowPass(float target, float duration)
    {
        if (musicEnabled == 0)
        {
            return;
        }

        if (musicIsPlaying)
        {
            // Needs an AudioLowPassFilter on this object; GameCamera uses 1500 on side screens and
            // 22000 in the centre.
            DOTween.To(() => GetComponent<AudioLowPassFilter>().cutoffFrequency, x => GetComponent<AudioLowPassFilter>().cutoffFrequency = x, target, duration);
        }
    }

    /// <summary>
    /// Returns true if a fade to silence is now running, whether it started here or earlier; false
    /// when music is off or not playing.
    /// </summary>
    public bool fadeOutMusic()
    {
        if (musicEnabled == 0)
        {
            return false;
        }

        if (!musicIsPlaying)
        {
            return false;
        }

        if (!musicFadingOut)
        {
            fadeTarget = 0f;
            musicFadingOut = true;
        }

        return true;
    }

    public bool isSFXPlaying(string clipName)
    {
        AudioClip clip = FetchSound(clipName);

        if (clip != null)
        {
            string name = clip.name;

            // True if any channel holding a clip of that name is playing.
            for (int i = 0; i < audioSources.Count; i++)
            {
                if (audioSources[i].clip != null && audioSources[i].clip.name == name)
                {
                    if (audioSources[i].isPlaying)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
}
