/*
 * Spawns fireflyPrefab copies as children at this object's origin.
 */
using UnityEngine;

public class FireflyController : MonoBehaviour
{
	public GameObject   fireflyPrefab;
	public int          maxFireflies = 1;
	public int          m = 1;
	
	// Use this for initialization
	void Start ()
	{
		// The integer maximum is exclusive, so this yields 1 to maxFireflies.
		m = Random.Range(1, maxFireflies + 1);

		for (int i = 0; i < m; ++i)
		{
			GameObject newFirefly = Instantiate(fireflyPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			newFirefly.transform.parent = transform;

			newFirefly.transform.localPosition = Vector3.zero;
		}
	}
}
