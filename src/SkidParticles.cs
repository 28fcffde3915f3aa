/*
 * Follows the parent's EnemyWalking state, starting the particles on entering TURNING and stopping
 * them on returning to WALKING. The playing flag makes Play run only on those transitions, and any
 * other state leaves the emitter as it is.
 */
using UnityEngine;

public class SkidParticles : MonoBehaviour
{
    EnemyWalking walking;
    bool playing = false;

    private void Awake()
    {
        walking = transform.parent.GetComponent<EnemyWalking>();
    }

    void Update()
    {
        if (!playing && walking.state == EnemyBase.STATE.TURNING)
        {
            playing = true;
            GetComponent<ConstantParticles>().Play(true);
        }
        else if (playing && walking.state == EnemyBase.STATE.WALKING)
        { 
            playing = false;
            GetComponent<ConstantParticles>().Play(false);
        }
    }
}
