/*
 * Turns generic spikes into fruit jam tiles. On touching such a spike, it spawns the first fruit
 * tile's effect and tile there, and the tile takes over the spike's collider.
 */
using UnityEngine;
using System;

public class FireFruitSpike : MonoBehaviour
{
    [Serializable]
    public struct FruitTile
    {
        public GameObject effect;
        public GameObject tile;
    }

    public FruitTile[] fruitTiles;

    private Vector2 fruitTileOffset = new Vector2(7, -7);

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (IsCollidingWithSpike(collider))
            SpikeCollision(collider.gameObject);
    }

    private bool IsCollidingWithSpike(Collider2D collider)
    {
        // All three must hold: the deadly layer, the Spike tag and a name containing "generic".
        return collider.gameObject.layer == LayerMask.NameToLayer("deadly") &&
            collider.gameObject.CompareTag("Spike") && collider.gameObject.name.Contains("generic");
    }

    private void SpikeCollision(GameObject targetSpike)
    {
        // fruitTiles needs at least one entry. The effect is offset by (7, -7), so a spike at
        // (100, 50) gets its effect at (107, 43).
        GameObject spikeEffect = Instantiate(fruitTiles[0].effect, FruitTilePosition(targetSpike), targetSpike.transform.rotation);
        GameObject fruitTile = Instantiate(fruitTiles[0].tile, targetSpike.transform.position, targetSpike.transform.rotation);
        var fjt = fruitTile.GetComponent<FruitJamTile>();
        var bc2d = targetSpike.GetComponent<BoxCollider2D>();
        // Hands over the spike's collider, which Init disables while the tile covers it.
        fjt.Init(bc2d);
        // Reparented to the spike's parent so the tile sits in the same hierarchy as the spike.
        fruitTile.transform.SetParent(targetSpike.transform.parent);
    }

    private Vector2 FruitTilePosition(GameObject _target)
    {
        return (Vector2)_target.transform.position + fruitTileOffset;
    }
}
