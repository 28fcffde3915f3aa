/*
 * Animates a suit that assembles from its child pieces, plays a one-shot sprite sequence, and then
 * scatters. Start records each child's rest position, pushes it 128 units further out sideways and
 * gives it a random upward speed. Update pulls the pieces back in and lets them bounce once; when
 * a piece settles, it marks the suit complete, shows the sprite and adds boost effects. disperse,
 * called from outside, removes the boosts and starts a two-second scatter, after which the pieces
 * and the object are destroyed.
 */
using UnityEngine;
using System.Collections.Generic;


public class PowerUpRocketSuit : MonoBehaviour
{
    List<Transform> _parts = new List<Transform>();
    List<Vector3> _suitPartPos = new List<Vector3>();
    List<Vector3> _suitPartVels = new List<Vector3>();

    bool _suitComplete = false;
    bool _seperate = false;
    public GameObject SuitMegaBoostPF;
    public GameObject SuitBoostPF;
    GameObject _mb;
    GameObject _ba;
    GameObject _bb;
    float _countDown;

    SpriteRenderer _sr;
    public Sprite[] SuitSprites;
    public int fps = 15;
    float _fGap;
    float _t;
    int _index;

    bool _suitImpactDone = false;
    bool _canBounce;

    // Use this for initialization
    void Start()
    {
        // Setup parts
        for (int i = 0, children = transform.childCount; i < children; ++i)
        {
            _parts.Add(transform.GetChild(i));
            _suitPartPos.Add(transform.GetChild(i).localPosition);
            // The y speed (3 to 7) is unused during assembly and only drives the upward toss in
            // the scatter.
            _suitPartVels.Add(new Vector3(0.0f, 3.0f + 4.0f * Random.value));
        }

        foreach (Transform t in _parts)
        {
            Vector3 pos = t.localPosition;
            if (pos.x < 0.0f)
            {
                // Pieces at exactly x 0 count as right-hand pieces and are pushed to +128.
                pos.x -= 128.0f;
            } else
            {
                pos.x += 128.0f;
            }
            t.localPosition = pos;
        }

        // init
        _suitComplete = false;
        _seperate = false;
        _canBounce = true;

        _sr = gameObject.GetComponent<SpriteRenderer>();
        
        _index = 0;
        _fGap = 1.0f / fps;
        _t = 0.0f;
        _sr.sprite = SuitSprites[_index];
        _sr.enabled = false;

        _suitImpactDone = false;

        SoundManager.instance.playSound("ironsuit_start", 0.8f, false, 1.0f);
    }

    // Update is called once per frame
    void Update()
    {

        if (!_suitComplete)
        {
            bool restart = true;
            bool impacted = false;
            for (int i = 0; i < _parts.Count; i++)
            {
                Vector3 pos = _parts[i].localPosition;
                Vector3 dest = _suitPartPos[i];
                Vector3 vel = _suitPartVels[i];

                // The acceleration of 30 per second points toward the side of zero opposite the
                // rest x, so a right-hand piece starting at rest+128 speeds up leftward.
                if (dest.x > 0.0f)
                {
                    vel.x -= Time.smoothDeltaTime * 30.0f;
                } else
                {
                    vel.x += Time.smoothDeltaTime * 30.0f;
                }

                pos.x += vel.x;
                // The product goes negative once a piece has passed x 0 to the side opposite its
                // rest x.
                if ((dest.x * pos.x) < 0.0f)
                {
                    if (_canBounce)
                    {
                        // The bounce undoes this frame's step and reverses at a fifth of the
                        // speed, sending the piece back out before its second approach.
                        pos.x -= vel.x;
                        vel.x *= -0.2f;
                        Shake.Instance.DoShakeRotation(0.05f, 4.0f, 100);
                        impacted = true;
                        SoundManager.instance.playSound("ironsuit_impact", 0.8f, false, 1.0f);
                    }
                    else
                    {
                        // The second crossing snaps the piece to its rest x and gives it a small
                        // outward x speed plus a random spin, which the scatter later uses.
                        pos.x = dest.x;
                        restart = false;
                        if (pos.x < 0.0f) // move outwards a bit
                        {
                            vel.x = -2.0f;
                        } else
                        {
                            vel.x = 2.0f;
                        }
                        // extra twirl
                        vel.z = vel.x * Random.value;
                    }
                }

                _suitPartVels[i] = vel;
                _parts[i].localPosition = pos;
            }

            // _canBounce is cleared after the loop, so every piece that crosses in the same frame
            // bounces, but later crossings snap.
            if (impacted == true)
            {
                // Only bounce once
                _canBounce = false;
            }

            // One settled piece is enough to complete the suit; from then on, the other pieces
            // stay wherever they are.
            if (restart == false)
            {
                _suitComplete = true;
                _sr.enabled = true;
                addBoostAnims();
                Shake.Instance.DoShakeRotation(0.1f, 4.0f, 100);
                SoundManager.instance.playSound("ironsuit_thrust", 0.8f, false, 1.0f);
            }
        }
        else
        {
            if (_suitImpactDone == false)
            {
                // Runs until the sprite sequence has played once, after which the most recent
                // sprite stays.
                displaySingleSuit();
            }

            if (_seperate)
            {
                // Scatter the suit pieces
                for (int i = _parts.Count - 1; i >= 0; i--)
                {
                    Transform t = _parts[i];
                    Vector3 pos = t.localPosition;
                    Vector3 vel = _suitPartVels[i];
                    vel.y -= Time.smoothDeltaTime * 30.0f;
                    _suitPartVels[i] = vel;

                    pos.x += _suitPartVels[i].x;
                    pos.y += _suitPartVels[i].y;
                    _parts[i].localPosition = pos;
                    Vector3 angleVec = t.eulerAngles;
                    angleVec.z -= _suitPartVels[i].z;
                    _parts[i].eulerAngles = angleVec;
                    // FINALLY destroy pieces
                    if (_countDown < 0.5f)
                    {
                        Destroy(_parts[i].gameObject);
                        _parts.RemoveAt(i);
                    }
                }
                if (_countDown > 0.0f)
                {
                    _countDown -= Time.deltaTime;
                } else
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                Shake.Instance.DoShakeRotation(0.1f, 3.0f, 100);
            }
        }
    }

    private void addBoostAnims()
    {
        _mb = Instantiate(SuitMegaBoostPF) as GameObject;
        _mb.transform.position = transform.position;
        _mb.transform.parent = transform;
        _mb.transform.localPosition = new Vector3(-0.32f, -53.0f, 0.0f);

        _ba = Instantiate(SuitBoostPF) as GameObject;
        _ba.transform.position = transform.position;
        _ba.transform.parent = transform;
        _ba.transform.localPosition = new Vector3(-18.0f, -33.5f, 0.0f);

        _bb = Instantiate(SuitBoostPF) as GameObject;
        _bb.transform.position = transform.position;
        _bb.transform.parent = transform;
        _bb.transform.localPosition = new Vector3(18.0f, -33.5f, 0.0f);
    }

    public void disperse()
    {

        _seperate = true;
        Destroy(_mb);
        Destroy(_ba);
        Destroy(_bb);

        _countDown = 2.0f;

        _sr.enabled = false;
        SoundManager.instance.playSound("ironsuit_end", 0.8f, false, 1.0f);
    }

    private void displaySingleSuit()
    {
        bool restart = false;
        // Advances by the fixed time step rather than the frame time. With fps 15, _fGap is about
        // 0.067, and a long gap can advance several frames at once.
        _t -= Time.fixedDeltaTime;
        while (_t < 0.0f)
        {
            _t += _fGap;
            _index++;
            restart = true;
        }

        // Running past the last sprite ends the sequence without showing index 0, so the most
        // recent sprite stays visible.
        if (restart && _index >= SuitSprites.Length)
        {
            _index = 0;
            restart = false;
            _suitImpactDone = true;
        }

        if (restart)
        {
            _sr.sprite = SuitSprites[_index];
        }
    }
}
