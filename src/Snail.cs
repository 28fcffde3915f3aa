using UnityEngine;

public class Snail : MonoBehaviour
{
    public float speed;
    Camera cachedCamera;
    Vector3 origin;
    // Start is called before the first frame update
    void Start()
    {
        cachedCamera = Camera.main;
        origin = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 position = origin;
        // Equals origin.y plus half of camera y and Player.yFix: camera rising 10 lifts the snail
        // 5.
        position.y = origin.y + cachedCamera.transform.position.y - (cachedCamera.transform.position.y - Player.yFix) * 0.5f;
        origin.y += speed * Time.deltaTime;
        transform.position = position;
    }
}
