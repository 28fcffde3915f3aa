/*
 * A singleton set in Start records enemy spawn positions with their prefabs. It forwards position
 * offsets and resets to every TileMap under Level.levels.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemiesTracker : MonoBehaviour
{
	public static EnemiesTracker instance;
	public struct ORIGINAL_POSITION
	{
		public Vector3 p;
		public GameObject prefab;
	}
	public List<ORIGINAL_POSITION> originalPositions=new List<ORIGINAL_POSITION>();
	
	void Start ()
	{
		instance = this;
	}
	
	void Update ()
	{
	}
	public void addEnemyPosition(Vector3 p, GameObject prefab){
		ORIGINAL_POSITION r=new ORIGINAL_POSITION();
		r.p=p;
		r.prefab=prefab;
		originalPositions.Add(r);
	}
	public void fixEnemyPositions(Vector3 d){
		foreach(Transform t in Level.levels.transform){
			TileMap tm=t.GetComponent<TileMap> ();
			if(tm){
				tm.fixEnemyPositions (d);
			}
		}
	}
	/// <summary>
	/// Active spawned enemies play their disappear effect through AppearDisappear or EnemyAnimBase.
	/// Inactive ones are destroyed, and then each TileMap resets its enemies.
	/// </summary>
	public void resetEnemies(){
		if(EnemyBase.spawnedEnemies){
			foreach(Transform enemy in EnemyBase.spawnedEnemies.transform){
				if(enemy.gameObject.activeSelf){
					if(enemy.gameObject.GetComponent<AppearDisappear>()!=null){
						enemy.gameObject.GetComponent<AppearDisappear>().disappear();
					}else if(enemy.gameObject.GetComponent<EnemyAnimBase>()!=null){
						enemy.gameObject.GetComponent<EnemyAnimBase>().disappear();
					}
				}else{
					Destroy(enemy.gameObject);
				}
			}
		}
		foreach(Transform t in Level.levels.transform){
			TileMap tm=t.GetComponent<TileMap> ();
			if(tm){
				tm.resetEnemies ();
			}
		}
	}
	/// <summary>
	/// Only logs for each stored entry whose prefab matches g.
	/// </summary>
	public void findEnemy(GameObject g){
		for(int a=0;a<originalPositions.Count;a++){
			if(originalPositions[a].prefab==g){
				Debug.Log("OBJECT FOUND!");
			}
		}
	}
}
