/*
 * Emits one particle at a time into a Particles component, at a random offset and velocity within
 * the configured ranges, with a random gap of frames between emissions. OnEnable and Play reset
 * the gap to delay and the timer to duration. A duration of zero or less means emission never
 * stops.
 */
using UnityEngine;

public class ConstantParticles : MonoBehaviour
{
    public Particles particles;

    public bool playOnStart;

    public Vector2 xRange;
    public Vector2 yRange;

    public Vector2 xVelRange;
    public Vector2 yVelRange;

    public Vector2 lifetime;

    float timer;
    public float duration = -1;
    bool playing;

    public int delay;
    public int delayMin;
    [HideInInspector]
    public int delayCounter;

    public bool Playing { get { return playing; } }
    // Start is called before the first frame update
    void OnEnable()
    {
        delayCounter = delay;

        if(playOnStart)
        {
            playing = true;
            timer = duration;
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(playing)
        {

            // The timer drops by Time.fixedDeltaTime per emission, not per frame, so duration 0.1
            // with a step of 0.02 gives about five particles.
            if(timer > 0 || duration <= 0)
            {

                //randomly generate particles in the defined x range and y range
                if (delayCounter <= 0)
                {
                    particles.Add(transform.position + new Vector3(Random.Range(xRange.x, xRange.y), Random.Range(yRange.x, yRange.y)),
                    new Vector3(Random.Range(xVelRange.x, xVelRange.y), Random.Range(yVelRange.x, yVelRange.y)),
                    1, 1, 1, 1, 0);

                    timer -= Time.fixedDeltaTime;

                    // The next gap is a random integer from delayMin up to but not including
                    // delay, counted in Update calls.
                    delayCounter = Random.Range(delayMin, delay);
                    // Returning skips the countdown below, so the new gap starts counting on the
                    // next frame.
                    return;
                }
                
            }

        }

        if (delayCounter > 0)
        {
            delayCounter--;
        }
    }

    public void Clear()
    {
        particles.Stop();
        playing = false;
    }

    public void HardClear()
    {
        particles.Stop();
        particles.Clear();
        playing = false;
    }

    public void Play(bool play=true)
    {
        // Play always stops the particles first, so Play(false) leaves emission off.
        particles.Stop();

        playing = play;
        timer = duration;

        delayCounter = delay;
    }
}
