/*
 * Jam tile that covers a spike. Init disables the spike's collider, Start picks a random sprite
 * pair, and the first player contact plays the melt animation and gives the spike its collider
 * back. The tile removes itself when the player dies or when it is disabled, and it restores the
 * spike collider each time.
 */
using UnityEngine;
using System;

public class FruitJamTile : MonoBehaviour
{
    [Serializable]
    public struct TileSprites
    {
        public Sprite frontSprite;
        public Sprite backSprite;
    }

    public TileSprites[] possibleSprites;
    public SpriteRenderer backSpriteRenderer;
    private bool touchPlayer = false;
    private Animator anim;
    private SpriteRenderer spriteRenderer;
    private BoxCollider2D boxCollider2D;
    /// <summary>
    /// The covered spike's collider; Init must set it before MeltTile runs.
    /// </summary>
    private BoxCollider2D spikeBC2d;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        boxCollider2D = GetComponent<BoxCollider2D>();
    }

    private void Start()
    {
        CoverTile();
    }
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            MeltTile();
        }
    }
    private void OnEnable()
    {
        // Subscribed only while enabled; OnDisable unsubscribes again.
        Player.onDeathEvent += DestroyTile;
    }

    private void OnDisable()
    {
        // Disabling the tile for any reason also removes it and restores the spike collider.
        DestroyTile();
        Player.onDeathEvent -= DestroyTile;
    }

    public void Init(BoxCollider2D _spikeBC2d)
    {
        spikeBC2d = _spikeBC2d;
        spikeBC2d.enabled = false;
    }

    //Solution for spike with fruit jam collison scale bug on Unity. Should call the function after the spawning. So we
    //disable the spriteRenderer and set the sprites in one frame on Start();
    private void CoverTile()
    {
        spriteRenderer.enabled = false;
        var randSprites = GetRandomTileSprites();
        spriteRenderer.sprite = randSprites.frontSprite;
        backSpriteRenderer.sprite = randSprites.backSprite;
    }

    private void DestroyTile()
    {
        if (spikeBC2d)
        {
            spikeBC2d.enabled = true;
        }
        if (gameObject)
        {
            Destroy(gameObject);
        }
    }

    private TileSprites GetRandomTileSprites()
    {
        // The int overload of Random.Range excludes the maximum, so every index can be chosen;
        // possibleSprites must not be empty.
        return possibleSprites[UnityEngine.Random.Range(0, possibleSprites.Length)];
    }

    private void MeltTile()
    {
        if (!CanMelt())
        {
            return;
        }
        // Set first, so later contacts stop at CanMelt and the melt is triggered only once.
        touchPlayer = true;
        anim.SetBool("Melt", true);
        // The spike becomes dangerous again as soon as the melt starts.
        spikeBC2d.enabled = true;
    }

    private bool CanMelt()
    {
        return !touchPlayer;
    }
}
