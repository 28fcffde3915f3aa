/*
 * Spawns a fish prefab every frequency seconds as a child of this object, at the left or right
 * spawn point chosen at random with x jittered by up to xVariance; left-side fish are mirrored and
 * flagged through their Fish component.
 */
using UnityEngine;
using System.Collections.Generic;

public class FishSpawner : MonoBehaviour
{
    public GameObject fishPrefab;
    public Vector2 spawnPointL;
    public Vector2 spawnPointR;
    public float xVariance;
    public float frequency;

    private List<GameObject> fishList;
    private float clock;

    void Start()
    {
        fishList = new List<GameObject>();
    }
	
    void Update()
    {
        // The check runs before clock is advanced, so a spawn happens on the first frame after the
        // accumulated time exceeds frequency.
        if (clock > frequency)
        {
            clock = 0;
            // Integer Random.Range excludes its upper bound, so rand is 0 (right side) or 1 (left
            // side).
            int rand = Random.Range(0, 2);
            bool left = true;
            if (rand % 2 == 0)
            {
                left = false;
            }

            Vector3 pos = new Vector3(spawnPointL.x + Random.Range(-xVariance, xVariance), spawnPointL.y);
            if (!left)
            {
                pos.x = spawnPointR.x + Random.Range(-xVariance, xVariance);
                pos.y = spawnPointR.y;
            }
            GameObject fish = GameObject.Instantiate(fishPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            fishList.Add(fish);
            fish.transform.SetParent(transform);
            fish.transform.localPosition = new Vector3(pos.x, pos.y);
            if (left)
            {
                fish.transform.localScale = new Vector3(-1f, 1f);
                fish.GetComponent<Fish>().Left = true;
            }
        }

        clock += Time.deltaTime;
    }
}
