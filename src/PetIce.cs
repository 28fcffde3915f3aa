/*
 * Pet variant that hunts active objects tagged Spike whose name contains "generic", hides each one
 * and puts a matching snow-covered tile and a snowflake effect in its place. The Spin animator
 * flag is on for exactly as long as the pet is in the execute-action state. Each hidden spike and
 * its snow tile are stored as a pair, so that Death can bring the spikes back and remove the snow
 * before the base class destroys the pet.
 */
using UnityEngine;
using System.Collections.Generic;

public class PetIce : Pet
{
    public struct TargetTile
    {
        public GameObject disabledTile;
        public GameObject snowCoveredTile;

        public TargetTile(GameObject _disabledTile, GameObject _snowCoveredTile)
        {
            disabledTile = _disabledTile;
            snowCoveredTile = _snowCoveredTile;
        }

        /// <summary>
        /// Brings back the hidden spike and removes its snow cover.
        /// </summary>
        public void Restore()
        {
            disabledTile.SetActive(true);
            Destroy(snowCoveredTile);
        }
    }

    [Header("Extra")]

    public GameObject snowflakePrefab;
    public Vector2 snowflakeOffset;

    private List<TargetTile> storedTargets = new List<TargetTile>();

    protected override void StartStateFollowPlayer()
    {
    }

    protected override void StartStateExecuteAction()
    {
        anim.SetBool("Spin", true);
    }

    protected override void ExitStateFollowPlayer()
    {
    }

    protected override void ExitStateExecuteAction()
    {
        anim.SetBool("Spin", false);
    }

    protected override bool CanCheckForTargets()
    {
        // No scanning while returning, so the queue that CheckPlayerPosition emptied stays empty.
        return !movementReturnToPlayer;
    }

    protected override bool IsValidTarget(GameObject possibleTarget)
    {
        // The activeInHierarchy and Contains checks stop spikes that are already hidden or already
        // queued from being taken again.
        return possibleTarget.activeInHierarchy &&
            possibleTarget.CompareTag("Spike") && !currentTargets.Contains(possibleTarget) && possibleTarget.name.Contains("generic");
    }

    protected override void ActionTarget()
    {
        SetState(State.EXECUTE_ACTION);

        GameObject target = CurrentTarget();

        target.SetActive(false);

        // Taking the target out of the queue ends the action for it; the next frame moves on to
        // the next spike or back to the player.
        currentTargets.Remove(target);

        GameObject snowflake = Instantiate(snowflakePrefab, SnowflakePosition(target), target.transform.rotation);

        GameObject snowCoveredTile = Instantiate(
            GetSnowCoveredTile(target), target.transform.position, target.transform.rotation);

        // Sharing the spike's parent keeps the snow tile in the same tile map, which SnowTile's
        // GetComponentInParent<TileMap> lookups depend on.
        snowCoveredTile.transform.SetParent(target.transform.parent);

        SnowTile snowTile = snowCoveredTile.GetComponentInChildren<SnowTile>();
        // Lets the snow tile bring the spike back when it melts.
        snowTile.AddCoveredSpike(target);

        TargetTile targetTile = new TargetTile(target, snowCoveredTile);
        storedTargets.Add(targetTile);
    }

    private Vector2 SnowflakePosition(GameObject _target)
    {
        return (Vector2)_target.transform.position + snowflakeOffset;
    }

    private GameObject GetSnowCoveredTile(GameObject targetTile)
    {
        string tileSpritename = targetTile.name;
        string snowTileName = string.Empty;

        // The checks run in order; for example "generic_08" maps to "snow_tile_3", which SnowTile
        // reads as a spike with sprite index 1. Any other "generic" name falls through to
        // "snow_tile_1", which SnowTile reveals as empty.
        if (tileSpritename.Contains("generic_02"))
        {
            snowTileName = "snow_tile_2";
        }
        else if (tileSpritename.Contains("generic_08"))
        {
            snowTileName = "snow_tile_3";
        }
        else if (tileSpritename.Contains("generic_09"))
        {
            snowTileName = "snow_tile_4";
        }
        else if (tileSpritename.Contains("generic_10"))
        {
            snowTileName = "snow_tile_5";
        }
        else
        {
            snowTileName = "snow_tile_1";
        }

        return Level.instance.getTilePrefab(snowTileName);
    }

    protected override void Death()
    {
        // Restores every pair before base.Death destroys this pet, then clears the list.
        for (int i = 0; i < storedTargets.Count; i++)
            storedTargets[i].Restore();

        storedTargets.Clear();

        base.Death();
    }
}
