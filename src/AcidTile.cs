/*
 * A temporary hazard that stays active for activeTime seconds. It then sets the Animator's Fade
 * flag, disables its BoxCollider2D, and destroys itself fadeTime seconds later. One timer serves
 * both phases and is reset to zero when fading starts. A player respawn event destroys the tile at
 * any point.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AcidTile : MonoBehaviour
{
	public float activeTime;
	public float fadeTime;
	private float timer;
	private bool isFading;

	/// <summary>
	/// Start applies this offset once, so a tile spawned at (0, 0) ends up at (8, -8).
	/// </summary>
	private static Vector3 POS_OFFSET = new Vector2(8, -8);
	private BoxCollider2D bc2d;
	private Animator anim;

	private void OnEnable()
	{
		Player.onRespawnEvent += TileDestroy;
	}


	private void OnDisable()
	{
		Player.onRespawnEvent -= TileDestroy;
	}

	private void Awake()
	{
		bc2d = GetComponent<BoxCollider2D>();
		anim = GetComponent<Animator>();
	}

	void Start()
	{
		transform.position += POS_OFFSET;
	}

	private void Update()
	{
		CheckFade();
		CheckDestroy();
	}

	private void CheckFade()
	{
		if (!ShouldCheckFade())
		{
			return;
		}
		timer += Time.deltaTime;
		if (timer > activeTime)
		{
			Fade();
		}
	}

	private bool ShouldCheckFade()
	{
		return !isFading;
	}

	private void Fade()
	{
		timer = 0;
		isFading = true;
		anim.SetBool("Fade", true);
		bc2d.enabled = false;
	}

	private void CheckDestroy()
	{
		if (!ShouldCheckDestroy())
		{
			return;
		}
		timer += Time.deltaTime;
		if (timer > fadeTime)
		{
			TileDestroy();
		}
	}

	private bool ShouldCheckDestroy()
	{
		return isFading;
	}

	private void TileDestroy()
	{
		GameObject.Destroy(gameObject);
	}
}
