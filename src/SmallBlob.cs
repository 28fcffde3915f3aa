/*
 * Drives a small blob enemy that either starts on its own with a timed, hidden spawn phase or is
 * held ready by a MotherBlob and launched later. PreSpawn parks it hidden and kinematic and makes
 * Init skip the spawn state. Spawn then turns physics back on, shows the blob, pushes it with the
 * given force and puts it straight into ALIVE. Its jump cycle skips the wind-up and landing
 * phases.
 */
using UnityEngine;

public class SmallBlob : BaseBlob
{
    #region Public Variables
    [System.Serializable]
    public struct Data
    {
        public Vector2 force;
        public bool changeDirectionOnStart;
    }
    #endregion Public Variables

    #region Private Variables
    private bool spawnFromAnotherEnemy;
    #endregion Private Variables

    #region main functions
    protected override void Init()
    {
        // PreSpawn must run before Init for this early return to take effect.
        if (spawnFromAnotherEnemy)
        {
            return;
        }

        ChangeEnemyState(EnemyState.SPAWN);
    }

    protected override void StartSpawnState()
    {
        TurnInvisible();
        // The timer is cleared so that spawnTime counts from this point.
        enemyStatesTimer = 0f;
    }

    protected override void StartAliveState()
    {
    }

    protected override void StartDyingState()
    {
        die();
        animBase.setStompAnimation();
    }

    protected override void StartDeadState()
    {
        Death();
    }

    protected override void UpdateSpawnState()
    {
        enemyStatesTimer += Time.deltaTime;

        // Example: with spawnTime 1, the hidden blob turns ALIVE once the timer passes 1 s.
        if (enemyStatesTimer > spawnTime)
        {
            ChangeEnemyState(EnemyState.ALIVE);
        }
    }

    protected override void UpdateAliveState()
    {
        UpdateJumpState();
        StopHorizontalDrag();
    }

    protected override void UpdateDyingState()
    {
        enemyStatesTimer += Time.deltaTime;

        if (enemyStatesTimer > dyingAnimationTime)
        {
            ChangeEnemyState(EnemyState.DEAD);
        }
    }

    protected override void UpdateDeadState()
    {
    }

    protected override void StartReadyJumpState()
    {
        // No wind-up: the ready state moves straight to jumping.
        ChangeJumpState(JumpState.JUMPING);
    }

    protected override void StartJumpingJumpState()
    {
        anim.SetBool("Jump", true);
        ExecuteJump();
    }

    protected override void StartLandJumpState()
    {
        ChangeJumpState(JumpState.FINISH);
    }

    protected override void StartFinishJumpState()
    {
        anim.SetBool("Jump", false);
        ChangeJumpState(JumpState.NONE);
    }

    protected override void UpdateNoneJumpState()
    {
        CheckJump();
        CollisionCheckSide();
    }

    protected override void UpdateStartJumpState()
    {
    }

    protected override void UpdateJumpingJumpState()
    {
        anim.SetFloat("JumpDirection", Mathf.Sign(rb.velocity.y));

        if (IsGrounded())
        {
            // Landing goes straight to FINISH, which clears the Jump flag and returns to NONE.
            ChangeJumpState(JumpState.FINISH);
        }
    }

    protected override void UpdateLandJumpState()
    {
    }

    protected override void Death()
    {
        anim.SetBool("Death", true);
    }

    public void PreSpawn()
    {
        spawnFromAnotherEnemy = true;

        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        DisableColliders();

        enemySprite.enabled = false;
        appearSprite.enabled = false; 
    }

    public void Spawn(Data spawnData)
    {
        rb.bodyType = RigidbodyType2D.Dynamic;
        EnableColliders();

        enemySprite.enabled = true;
        appearSprite.enabled = true;

        // AddRelativeForce applies the force along the body's local axes, so on a rotated body the
        // push follows that rotation.
        rb.AddRelativeForce(spawnData.force);

        if (spawnData.changeDirectionOnStart)
        {
            ChangeSideDirection();
        }

        // Goes straight to ALIVE, skipping the timed SPAWN phase.
        ChangeEnemyState(EnemyState.ALIVE);
    }
    #endregion main functions
}
