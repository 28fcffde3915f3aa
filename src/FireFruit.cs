/*
 * Drives a fired fruit projectile: Shot gives it an impulse, and its trigger callback stops it
 * when it touches a solid layer or an enemy component. Both checks go through CanCollide, and
 * Collision sets the shared isColliding flag, so the projectile reacts to at most one contact.
 * After that contact it freezes, plays its collide animation and is destroyed 0.3 seconds later.
 * Enemy hits also spawn an effect prefab taken from the FireFruitSpike in its children, then
 * notify the enemy.
 */
using UnityEngine;

public class FireFruit : MonoBehaviour
{
    public float fireSpeed = 50.0f;

    /// <summary>
    /// Cached in Awake; Shot and Collision use these, so neither may run before Awake.
    /// </summary>
    private Rigidbody2D rb2d;
    private Animator anim;
    private FireFruitSpike fireFruitSpike;
    /// <summary>
    /// Set once by Collision and never cleared; the object is destroyed instead of being reset.
    /// </summary>
    private bool isColliding = false;
    /// <summary>
    /// Delay in seconds before Destroy, which gives the collide animation time to play.
    /// </summary>
    private const float FIRE_FRUIT_COLLIDE_ANIM_TIME = 0.3f;
    private const string FIRE_FRUIT_COLLIDE_ANIM_STR = "Collide";

    #region SOMETHING
    private void Awake()
    {
        rb2d = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        // Can be null; EnemyCollision checks it before spawning the effect.
        fireFruitSpike = GetComponentInChildren<FireFruitSpike>();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // The solid test runs first. A collider on a solid layer that also carries an enemy
        // component sets isColliding here, so the enemy test below returns false and that enemy is
        // never notified.
        if (IsCollidingWithSolid(collider))
            SolidCollision(collider);

        if (IsCollidingWithEnemy(collider))
            EnemyCollision(collider);
    }

    private bool IsCollidingWithSolid(Collider2D collider)
    {
        if (!CanCollide())
            return false;

        // Layers are looked up by name on each call; a name with no layer gives -1, which never
        // matches a real layer.
        return collider.gameObject.layer == LayerMask.NameToLayer("scenery") ||
            collider.gameObject.layer == LayerMask.NameToLayer("CloudPlatform") ||
                collider.gameObject.layer == LayerMask.NameToLayer("deadly");
    }

    private bool IsCollidingWithEnemy(Collider2D collider)
    {
        if (!CanCollide())
            return false;

        var enemy = collider.gameObject.GetComponent<EnemyBase>();
        var newEnemy = collider.gameObject.GetComponent<NewEnemyBase>();
        // Uses Unity's object-to-bool conversion, so a missing component counts as absent; either
        // base type is enough.
        return enemy || newEnemy;
    }
    #endregion

    private bool CanCollide()
    {
        return !isColliding;
    }

    private void SolidCollision(Collider2D collider)
    {
        Collision();
    }

    private void EnemyCollision(Collider2D collider)
    {
        // Freezes the projectile and schedules its destruction first; the rest of this method
        // still runs in this call because the Destroy is delayed.
        Collision();

        // Only the first fruit tile's effect is used, spawned at the projectile's position and
        // rotation.
        if (fireFruitSpike && fireFruitSpike.fruitTiles.Length > 0)
        {
            var pos = transform.position;
            var rotation = transform.rotation;

            GameObject spikeEffect = Instantiate(fireFruitSpike.fruitTiles[0].effect, pos, rotation);
        }
        else
        {
            Debug.Log("ERROR!! Missing fruit tile effect prefab on fire fruit bullet");
        }

        EnemyBase enemy = collider.gameObject.GetComponent<EnemyBase>();
        NewEnemyBase newEnemy = collider.gameObject.GetComponent<NewEnemyBase>();
        // EnemyBase and NewEnemyBase are handled independently, so an object carrying both gets
        // both notifications.
        if (enemy)
        {
            enemy.RobotFruitContact();
        }

        // Concrete types are tried in this fixed order and only the first one found is notified.
        // If the enemy refuses fire fruit or no type matches, nothing else happens.
        if (newEnemy && newEnemy.CanBeKillByFireFruit())
        {
            var candleSoldier = newEnemy.gameObject.GetComponent<CandleSoldier>();
            if (candleSoldier != null)
            {
                candleSoldier.RobotFruitContact();
                return;
            }

            var fruitBat = newEnemy.gameObject.GetComponent<FruitBat>();
            if (fruitBat != null)
            {
                fruitBat.RobotFruitContact();
                return;
            }

            var fruitMimic = newEnemy.gameObject.GetComponent<FruitMimic>();
            if (fruitMimic != null)
            {
                fruitMimic.RobotFruitContact();
                return;
            }

            var blob = newEnemy.gameObject.GetComponent<ValentinesBlob>();
            if (blob != null)
            {
                blob.RobotFruitContact();
                return;
            }

            var cupid = newEnemy.gameObject.GetComponent<Cupid>();
            if (cupid != null)
            {
                cupid.RobotFruitContact();
                return;
            }

            var horned = newEnemy.gameObject.GetComponent<HornedJumper>();
            if (horned != null)
            {
                horned.RobotFruitContact();
                return;
            }

            var wooly = newEnemy.gameObject.GetComponent<WoolyTrunky>();
            if (wooly != null)
            {
                wooly.RobotFruitContact();
                return;
            }

            var bigwooly = newEnemy.gameObject.GetComponent<BigWoolyTrunky>();
            if (bigwooly != null)
            {
                bigwooly.RobotFruitContact();
                return;
            }

            var worm = newEnemy.gameObject.GetComponent<Worm>();
            if (worm != null)
            {
                worm.RobotFruitContact();
                return;
            }

            var bullet = newEnemy.gameObject.GetComponent<GiantCrabBullet>();
            if (bullet != null)
            {
                bullet.RobotFruitContact();
                return;
            }
            
            var dropper = newEnemy.gameObject.GetComponent<IceDropper>();
            if (dropper != null)
            {
                dropper.RobotFruitContact();
                return;
            }
            
            var ghost = newEnemy.gameObject.GetComponent<Ghost>();
            if (ghost != null)
            {
                ghost.RobotFruitContact();
                return;
            }
            
            var mashroom = newEnemy.gameObject.GetComponent<MushroomMan>();
            if (mashroom != null)
            {
                mashroom.RobotFruitContact();
                return;
            }

            var homingCloud = newEnemy.gameObject.GetComponent<HomingCloud>();
            if (homingCloud != null)
            {
                homingCloud.RobotFruitContact();
                return;
            }

            var homingGhost = newEnemy.gameObject.GetComponent<HomingGhost>();
            if (homingGhost != null)
            {
                homingGhost.RobotFruitContact();
                return;
            }
        }
    }

    private void Collision()
    {
        isColliding = true;
        // FreezeAll locks position and rotation, so the fruit stays where it hit while the
        // animation plays.
        rb2d.constraints = RigidbodyConstraints2D.FreezeAll;
        anim.SetBool(FIRE_FRUIT_COLLIDE_ANIM_STR, true);
        Destroy(gameObject, FIRE_FRUIT_COLLIDE_ANIM_TIME);
    }

    public void Shot(Player.Direction shotDirection)
    {
        // GetVector maps the direction to a unit vector, so with fireSpeed 50 a right shot gets an
        // impulse of (50, 0), added to any current velocity.
        Vector2 vel = fireSpeed * shotDirection.GetVector();
        rb2d.AddForce((vel), ForceMode2D.Impulse);
        // The scale from GetScale mirrors the sprite on x for left shots.
        transform.localScale = shotDirection.GetScale();
        SoundManager.instance.playSound("trunky_shot", 0.8f, false, 1f);
    }
}
