/*
 * Marks one mud tile belonging to a MudMonsterOnPath. It forwards player sightings to that monster
 * and plays one of its bubbles at random on request. Init links the tile to the monster and makes
 * the monster search around it, which is how neighbouring tiles are found.
 */
using UnityEngine;

public class MudMonsterTile : MonoBehaviour
{
    #region public variables
    public MuddyBubble[] bubbles;
    #endregion public variables

    #region private variables
    private MudMonsterOnPath parentMudMonster;
    #endregion private variables

    #region main functions
    public void Init(MudMonsterOnPath _parentMudMonster)
    {
        parentMudMonster = _parentMudMonster;
        // The search can reach other tiles' Init in turn, spreading the monster's tile set outward
        // from this tile.
        parentMudMonster.SearchForTiles(transform.position);
    }

    public void EndParenting()
    {
        parentMudMonster = null;
    }

    #region player detected
    public void PlayerDetected(Player player, Vector2 pos)
    {
        if (ShouldDetectPlayer(player))
        {
            parentMudMonster.PlayerDetected(pos);
        }
    }

    private bool IsPlayer(GameObject possiblePlayer)
    {
        return possiblePlayer.CompareTag("Player");
    }

    private bool ShouldDetectPlayer(Player player)
    {
        // A missing player or one that is already dying is ignored.
        return player && !player.dying;
    }
    #endregion player detected

    #region bubble functions
    public void PlayBubbleAnimation()
    {
        if (!HaveRandomBubble())
        {
            return;
        }

        ChooseRandomBubble().Play();
    }

    private bool HaveRandomBubble()
    {
        return (bubbles.Length > 0);
    }

    private MuddyBubble ChooseRandomBubble()
    {
        int rnd = Random.Range(0, bubbles.Length);
        return bubbles[rnd];
    }
    #endregion bubble functions
    #endregion main functions
}
