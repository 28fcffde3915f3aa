/*
 * An enemy that, on enable, resets its EnemyBase to spawn nothing and its walker to idle, then
 * starts the hatch coroutine. After a random wait of 1.5 to 2.43 seconds, it plays
 * hatchingSprites. 0.93 seconds later it starts walking and marks itself hatched. Once hatched,
 * each frame it lets EnemyBase spawn walkers only while two conditions hold: the player is within
 * 300 vertical units, and fewer than totalSpawnable enemies in the tile map's current chunk are
 * alive. Otherwise it moves LastSpawn up to two seconds into the future.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChickenSpawning : MonoBehaviour
{
	public Sprite[] hatchingSprites;
	public float baseVelocity;
	public int totalSpawnable = 5;

	private EnemyBase eb;
	private bool hatching;
	private bool hatched;
	private GameObject player;
	private Sprite[] originalSprites;

	// Use this for initialization
	private void OnEnable()
	{
		Reset();
		StartCoroutine(Hatch());
		player = GameObject.FindGameObjectWithTag("Player");
		originalSprites = GetComponent<EnemyAnimWalking>().idleSprites;
	}

	// Update is called once per frame
	private void Update()
	{
		if(hatched)
		{
			if (Mathf.Abs(player.transform.position.y - transform.position.y) < 300)
			{
				var count = 0;
				for (var i = 0; i < eb.GetTileMap.enemiesInThisChunk.Count; i++)
				{
					if (!eb.GetTileMap.enemiesInThisChunk[i].GetComponent<EnemyBase>().dead)
					{
						count++;
					}
				}

				if (count < totalSpawnable)
				{
					eb.spawning = EnemyBase.SPAWNING.WALKER;
				}
				else
				{
					eb.spawning = EnemyBase.SPAWNING.NOTHING;
					eb.LastSpawn = Time.time + Random.Range(0f, 2f);
				}
			}
			else
			{
				eb.spawning = EnemyBase.SPAWNING.NOTHING;
				eb.LastSpawn = Time.time + Random.Range(0f, 2f);
			}
		}
	}

	private IEnumerator Hatch()
	{
		hatching = true;
		GetComponent<SpriteRenderer>().sortingOrder = -1;
		yield return new WaitForSeconds(Random.Range(1.5f, 2.43f));
		GetComponent<EnemyAnimWalking>().SwapIdleSprites(hatchingSprites, 15, false);
		yield return new WaitForSeconds(0.93f);
		// Integer Random.Range excludes its upper bound, so the offset is a whole number from -10
		// to 9.
		GetComponent<EnemyWalking>().velocity = baseVelocity + Random.Range(-10, 10);
		GetComponent<EnemyWalking>().state = EnemyBase.STATE.WALKING;
		GetComponent<SpriteRenderer>().sortingOrder = 0; // Reset the sorting order so this chicken can walk on enemies again.  Will walk over some enemies temporarily, but ok.
		eb.LastSpawn = Time.time;
		hatched = true;
		GetComponent<EnemyAnimWalking>().SwapIdleSprites(originalSprites, 15, true);
	}

	public void Reset()
	{
		hatching = false;
		hatched = false;
		eb = GetComponent<EnemyBase>();
		eb.spawning = EnemyBase.SPAWNING.NOTHING;
		eb.LastSpawn = 0;
		GetComponent<EnemyWalking>().state = EnemyBase.STATE.IDLE;
	}
}
