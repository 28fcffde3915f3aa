/*
 * A pooled projectile. When it enters a trigger tagged Cloud or Default, it spawns an AcidTile at
 * that collider's position, returns itself to its pool and plays a splat sound.
 */
using UnityEngine;

public class AcidBall : MonoBehaviour
{
	public AcidTile acidTile;
	private ObjectPool parentPool;

	public void Init(ObjectPool _parentPool, Vector2 initPos)
	{
		parentPool = _parentPool;
		transform.position = initPos;
	}

	private void OnTriggerEnter2D(Collider2D coll)
	{
		if (IsColliderWall(coll))
		{
			Collision(coll.gameObject);
		}
	}

	private bool IsColliderWall(Collider2D coll)
	{
		return coll.CompareTag("Cloud") || coll.CompareTag("Default");
	}

	private void Collision(GameObject wallGO)
	{
		Instantiate(acidTile, wallGO.transform.position, Quaternion.identity);
		// Returns this object to the pool that Init stored, so Init must run before any collision.
		parentPool.AddObject(gameObject);
		SoundManager.instance.playSound("splat", 0.8f);
	}

}
