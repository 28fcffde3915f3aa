/*
 * Covers the camera view with a grid of 64-unit transition tiles, using either the normal or the
 * reversed prefab, and parents each tile to this object. Start caches the main camera, sets the
 * static instance and builds the grid.
 */
using UnityEngine;

public class TiledTransition : MonoBehaviour {

    public static TiledTransition instance;
    public GameObject transitionPrefab;
    public GameObject transitionPrefabReversed;
    public bool reversed = false;

    private Camera cachedCamera;

    void Start () {
        instance = this;
        cachedCamera = Camera.main;
        generateTiles(reversed);
	}
	// Update is called once per frame
	void Update () {
	
	}

    public void generateTiles(bool reversed)
    {
        Vector3 scrPos = cachedCamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 scrPos2 = cachedCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
        Vector3 diff = scrPos2 - scrPos;

        Debug.Log("w:"+diff.x+" h:"+diff.y);
        // Width and height both follow the screen in 64-unit tiles,
        // e.g. 600 units tall gives 1+9=10 rows.
        int t_w = 1+Mathf.FloorToInt(diff.x/64f);
        int t_h = 1+Mathf.FloorToInt(diff.y/64f);

        // t_w/2 is integer division done before the float conversion, so 10 columns give 5 and 9
        // columns give 4. The grid starts that many tiles left of and above the camera position,
        // then fills right and down.
        float half_w = t_w/2;
        float half_h = t_h / 2;

        Vector3 start_pos = cachedCamera.transform.position + new Vector3(-half_w * 64f, half_h*64f, 0f);
        start_pos.z = 0;

        for (int j=0; j<t_h; j++)
        {
            for (int t = 0; t < t_w; t++)
            {
                GameObject ta_obj = (GameObject)Instantiate(reversed ? transitionPrefabReversed : transitionPrefab, start_pos + new Vector3(t * 64f, -j * 64f, 0f), Quaternion.identity);
                ta_obj.transform.parent = this.transform;
            }
        }
    }
}
