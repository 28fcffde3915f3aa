/*
 * Picks sprite frames from elapsed time rather than a frame counter. The frame is (time since
 * startTime + offset) * framesPerSecond, read from level time or, when useRealTime is set, real
 * time. Init and Reset record startTime, and the frame setters move startTime so the same formula
 * lands on a chosen frame. Non-looping playback holds on the last frame and writes the renderer
 * only when the index changes.
 */
using UnityEngine;

public class FrameAnimation {

	Sprite[] sprites;

	float framesPerSecond;
	float startTime;
	bool loop;
	int index = 0;
    float offset = 0;
    /// <summary>
    /// Read both when startTime is recorded and when time is read back, so both use the same clock
    /// only if it is set before Init; the four-argument Init does this.
    /// </summary>
    bool useRealTime = false;

	public bool Looping
	{
		get { return loop; }
	}

	public int Index
	{
		get { return index; }
	}

    /// <summary>
    /// Last frame written in non-looping mode; it starts at 0.
    /// </summary>
    int lastIndex = 0;

    public void Init(Sprite[] sprites, float framesPerSecond, bool loop = false)
    {
        this.sprites = sprites;
        this.framesPerSecond = framesPerSecond;
        this.loop = loop;
        startTime = Time.timeSinceLevelLoad;
        if (useRealTime)
        {
            startTime = Time.realtimeSinceStartup;
        }
    }

    public void Init(Sprite[] sprites, float framesPerSecond, bool loop,bool useRealTime)
    {
        this.useRealTime = useRealTime;
        Init(sprites, framesPerSecond, loop);
    }

    public void UpdateAnimation()
    {
        float current = Time.timeSinceLevelLoad - startTime + offset;
        if (useRealTime)
        {
            current = Time.realtimeSinceStartup - startTime + offset;
        }
        // Computes index without touching a renderer. For example, 10 fps at 0.6 s with 4 sprites
        // gives 6; non-looping leaves it at 6, while looping wraps it to 2.
        index = (int)(current * framesPerSecond);

        if (!loop && index >= sprites.Length)
        {
            return;
        }
        index = index % sprites.Length;
    }


    // Frametohold allows you to configure the animation to stay on a specific frame for a specific amount of time.
    // This might be useful when you're using a single animation, but want to just change the hold time of each sprite.
    // eg - you want to squash + stretch the "walk cycle" on your character
    public void UpdateAnimation(SpriteRenderer renderer, int frameToHold = -1)
    {
        // An empty sprite array leaves the renderer unchanged.
        if (sprites.Length <= 0)
        {
            return;
        }

        // A held frame bypasses timing and is used as an array index as given.
        if(frameToHold != -1)
        {
            renderer.sprite = sprites[frameToHold];
            return;
        }

        float current = Time.timeSinceLevelLoad - startTime + offset;
        if (useRealTime)
        {
            current = Time.realtimeSinceStartup - startTime + offset;
        } 
        

        // Example: 10 fps after 0.25 s gives frame 2.
        index = (int)(current * framesPerSecond);

        if(index < 0)
        {
            index = 0;
        }

        if(!Looping)
        {
            // Clamps to the last frame, so 0.6 s with 4 sprites shows frame 3.
            if (index > sprites.Length - 1)
            {
                // stop on last frame
                index = sprites.Length - 1;
            }

            // While index equals lastIndex the renderer keeps its current sprite.
            if (index == lastIndex)
            {
                return;
            }

            lastIndex = index;
        }

        if (!loop && index >= sprites.Length)
        {
            return;
        }
        index = index % sprites.Length;
        renderer.sprite = sprites[index];
    }

    public void Animate(SpriteRenderer renderer, int index)
    {
        if(index < 0)
        {
            index = 0;
        }
        // Negative indexes become 0 and larger ones wrap by modulo.
        this.index = index % sprites.Length;
        renderer.sprite = sprites[this.index];
    }

    public bool IsFinished()
    {
        if (loop)
        {
            return false;
        }
        // Elapsed time here leaves out offset. At 10 fps with 4 sprites this reports finished from
        // 0.4 s.
        float current = Time.timeSinceLevelLoad - startTime;
        if (useRealTime)
        {
            current = Time.realtimeSinceStartup - startTime;
        }
        int lastIndex = (int)(current * framesPerSecond);
        if (lastIndex >= sprites.Length)
        {
            return true;
        }
        return false;
    }

    public bool IsFinishing()
    {
        if (loop)
        {
            return false;
        }
        float current = Time.timeSinceLevelLoad - startTime;
        if (useRealTime)
        {
            current = Time.realtimeSinceStartup - startTime;
        }
        int lastIndex = (int)(current * framesPerSecond);
        // True only while the computed frame is exactly the last, 0.3 to 0.4 s in that example.
        if (lastIndex == sprites.Length-1)
        {
            return true;
        }
        return false;
    }

    public void Reset()
    {
        // Restarts timing from frame 0 plus offset; the frame rate and looping are kept.
        startTime = Time.timeSinceLevelLoad;
        if (useRealTime)
        {
            startTime = Time.realtimeSinceStartup;
        }
    }

    public int getIndex()
    {
        return index;
    }

    public void setFrameOffset(float offset)
    {
        this.offset = offset;
    }

    public void setAnimationToFrame(float frame)
    {
        // Sets startTime so that now - startTime + offset equals frame / framesPerSecond. Example:
        // frame 3 at 10 fps gives current 0.3, so index 3.
        startTime = Time.timeSinceLevelLoad + offset - frame / framesPerSecond;
        if (useRealTime)
        {
            startTime = Time.realtimeSinceStartup + offset - frame / framesPerSecond;
        }

    }

    public void setAnimationAndSpriteToFrame(SpriteRenderer renderer,float frame)
    {
        startTime = Time.timeSinceLevelLoad + offset - frame / framesPerSecond;
        if (useRealTime)
        {
            startTime = Time.realtimeSinceStartup + offset - frame / framesPerSecond;
        }
        // The sprite index is (int)frame with no wrap or clamp.
        renderer.sprite = sprites[(int)frame];
    }

    public void setFramerate(float fps)
    {
        framesPerSecond = fps;
    }

    public void ActivateRealTime()
    {
        useRealTime = true;
    }

    public string GetName()
    {
        // Reports the first sprite's name.
        return sprites[0].name;
    }
}
