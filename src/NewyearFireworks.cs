/*
 * Spawns randomly colored firework prefabs around the main camera once startFireworks is called,
 * exposing the last awakened component through the static instance; ready turns true three seconds
 * after starting, while spawning continues.
 */
using UnityEngine;

public class NewyearFireworks : MonoBehaviour
{
    public static NewyearFireworks instance;
    public GameObject[] fireworkPrefabs;
    float startTime;
    float lastTime;
    public bool started = false;
    public bool ready = false;
    Camera cachedCamera;
    Color[] colors = new Color[] { new Color(234f / 255f, 1f, 0f / 255f), new Color(1f, 0f, 211 / 255f), new Color(89f / 255f, 245f / 255f, 246f / 255f), new Color(67f / 255f, 182f / 255f, 18f / 255f) };
    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        startTime = lastTime = Time.time;
        cachedCamera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        if (started)
            if (Time.time - lastTime > 0.6f)
            {
                // The jitter makes each gap between spawns 0.3 to 0.9 seconds.
                lastTime = Time.time + Random.Range(-0.3f, 0.3f);
                // With orthographicSize 100, radius is 70, so y ranges from 35 below to 70 above
                // the camera; integer x spans 30 to 193.
                float radius = cachedCamera.orthographicSize - 30;
                GameObject firworks = Instantiate(fireworkPrefabs[Random.Range(0, fireworkPrefabs.Length)], new Vector3(Random.Range(30, 194), Random.Range(Camera.main.transform.position.y - radius / 2, Camera.main.transform.position.y + radius), 0), Quaternion.identity);
                firworks.GetComponent<AnimatedElement>().init();
                firworks.GetComponent<AnimatedElement>().setColor(colors[Random.Range(0, colors.Length)]);
            }
    }

    public void flash()
    {
        BackgroundFlash.instance.flashBackground();
    }

    public void startFireworks()
    {
        if (!started)
        {
            started = true;
            startTime = lastTime = Time.time;
            // Invoke finds endFireworks by name, so renaming that method silently stops ready from
            // being set.
            Invoke("endFireworks", 3f);
        }
    }
    
    public void endFireworks()
    {
        ready = true;
    }
}
