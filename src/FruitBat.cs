using UnityEngine;

/// <summary>
/// Answers the player's powers as the other new enemies do: the pet, invincibility and the robot
/// fruit kill it with the usual effects, a muscle yolk first freezes it and then knocks it away.
/// </summary>
public class FruitBat : MonoBehaviour
{
    public Sprite deadSprite;

    NewEnemyBase neb;
    Rigidbody2D rb;
    SpriteRenderer sr;
    AnimatedElement ae;

    void Start()
    {
        neb = GetComponent<NewEnemyBase>();
        rb = GetComponent<Rigidbody2D>();
        sr = GetComponent<SpriteRenderer>();
        ae = GetComponent<AnimatedElement>();
    }

    /// <summary>
    /// Pops the body up at 200 under gravity 100 with every collider off, so it falls through the
    /// level.
    /// </summary>
    void Die()
    {
        CancelInvoke();
        neb.dead = true;
        if (ae != null)
        {
            ae.enabled = false;
        }
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody2D>();
        }
        rb.gravityScale = 100;
        rb.isKinematic = false;
        rb.velocity = new Vector3(0, 200, 0);
        if (deadSprite != null)
        {
            sr.sprite = deadSprite;
        }
        foreach (Collider2D c in GetComponents<Collider2D>())
        {
            c.enabled = false;
        }
    }

    void DeathEffects()
    {
        SoundManager.instance.playSound("enemy_hit3", 0.8f, false, 1f);
        gameObject.layer = LayerMask.NameToLayer("passableEnemy");
        Shake.Instance.DoShakeRotation(0.2f, 3f, 100);
        ScreenFlash.instance.flashScreen();
    }

    public void petAttack()
    {
        DeathEffects();
        Die();
    }

    public void RobotFruitContact()
    {
        DeathEffects();
        Die();
    }

    /// <summary>
    /// Freezes the body in place; MuscleYolkContact follows with the hit.
    /// </summary>
    public void MuscleYolkStop()
    {
        StopMovementCompletely();
    }

    void StopMovementCompletely()
    {
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody2D>();
        }
        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        rb.mass = 1;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0;
    }

    public void MuscleYolkContact(Vector2 hitVector)
    {
        DeathEffects();
        DieByMuscleYolkAttack(hitVector);
    }

    /// <summary>
    /// Zero gravity and a cleared velocity leave the impulse alone to carry the body away along
    /// hitVector.
    /// </summary>
    void DieByMuscleYolkAttack(Vector2 hitVector)
    {
        neb.dead = true;
        if (ae != null)
        {
            ae.enabled = false;
        }
        foreach (Collider2D c in GetComponents<Collider2D>())
        {
            c.enabled = false;
        }
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody2D>();
        }
        rb.Sleep();
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.mass = 1;
        rb.gravityScale = 0;
        rb.velocity = Vector3.zero;
        rb.AddForce(hitVector, ForceMode2D.Impulse);
        if (deadSprite != null)
        {
            sr.sprite = deadSprite;
        }
    }
}
