/*
 * Holds per-enemy flags that decide how player power-ups (invincibility, shield, fire fruit,
 * muscle yolk) treat this enemy. It also switches the listed child objects between the
 * "passableEnemy" and "enemy" layers. Every kill and disable check except the canDizzyMuscleYolk
 * branch of CanBeAttackByMuscleYolk returns false once dead is set.
 */
using UnityEngine;

public class NewEnemyBase : MonoBehaviour
{
    public Vector3 originalPosition;

    //if they should be taken out of the normal enemy pool
    public bool dead;

    public bool petKillable = true;

    [Header("Invincible Player Interaction")]
    public bool invincibleKillable = true;

    [Header("Passable Layer Targets")]
    public bool canBeDisabled = true;
    public GameObject[] passableEnemyTargets;

    [Header("Muscle Yolk Interaction")]
    public bool muscleYolkKillable = true;
    public bool canDizzyMuscleYolk;
    private bool isDizzy;

    [Header("Robot Yolk Interaction")]
    public bool robotFruitKillable = true;

    void Awake()
    {
        // Looks up SpawnedEnemies only while the static field shared through EnemyBase is still
        // null, so the first enemy to wake finds it for all of them.
        if(EnemyBase.spawnedEnemies == null)
        {
            EnemyBase.spawnedEnemies = GameObject.Find("SpawnedEnemies");
        }
    }

    public bool ShouldChangeForInvincibility() {
        if (CanBeDisabledByInvincibility()) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Invincibility makes an enemy passable only when it cannot kill it, so each live enemy is
    /// either killable or disableable, not both.
    /// </summary>
    bool CanBeDisabledByInvincibility() {
        return !dead && !invincibleKillable && canBeDisabled;
    }

    public void MakeInvincibilityChanges() {
        TurnCollisionsPassable();
    }

    public bool CanBeKillByInvincibility() {
        return !dead && invincibleKillable;
    }

    public bool ShouldChangeForShield() {
        if (CanBeDisabledByShield()) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike invincibility, the shield disables any live enemy with canBeDisabled, whatever
    /// invincibleKillable says.
    /// </summary>
    bool CanBeDisabledByShield() {
        return !dead && canBeDisabled;
    }

    public void MakeShieldChanges() {
        TurnCollisionsPassable();
    }

    public bool CanBeKillByFireFruit() {
        return !dead && robotFruitKillable;
    }

    /// <summary>
    /// Dizziness is checked first. canDizzyMuscleYolk then returns true even for dead or unkillable
    /// enemies.
    /// </summary>
    public bool CanBeAttackByMuscleYolk() {
        if (IsDizzy()) {
            return false;
        }

        if (canDizzyMuscleYolk) {
            return true;
        }

        return !dead && muscleYolkKillable;
    }

    bool IsDizzy() {
        return isDizzy;
    }

    public void ToggleDizzy(bool value) {
        isDizzy = value;
    }

    /// <summary>
    /// Only the objects in passableEnemyTargets change layer, not this object, and an empty array
    /// changes nothing.
    /// </summary>
    public void TurnCollisionsPassable()
    {
        for (int i = 0; i < passableEnemyTargets.Length; i++)
        {
            passableEnemyTargets[i].layer = LayerMask.NameToLayer("passableEnemy");
        }
    }

    public void EndCollisionsPassable()
    {
        for (int i = 0; i < passableEnemyTargets.Length; i++)
        {
            passableEnemyTargets[i].layer = LayerMask.NameToLayer("enemy");
        }
    }
}
