/// <summary>
/// Keeps a pool of confetti particles as children of container and launches inactive ones from just
/// above a camera's view.
/// </summary>
public class ConfettiManager : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Start sets this to the manager that ran, so other code can reach it without a reference.
    /// </summary>
    public static ConfettiManager instance;
    public UnityEngine.GameObject[] confettiPrefabs;
    public UnityEngine.GameObject container;
    private UnityEngine.Camera cachedCamera;
    public ConfettiManager() {
    }
    private void Start() {
        instance = this;
        // Fills the pool with 50 particles before the camera is cached, because init does not use
        // the camera.
        init(50, 0.05f);
        cachedCamera = UnityEngine.Camera.main;
    }
    private void Update() {
    }
    /// <summary>
    /// Creates numberOfParticles copies, each from a random prefab, and parents each one to
    /// container in an inactive state so the spawn methods can pick it up. The integer Random.Range
    /// never returns its upper bound, so the index stays within the array.
    /// </summary>
    public void init(int numberOfParticles, float spawningTime) {
        for (int i = 0; i < numberOfParticles; i++) {
            UnityEngine.GameObject particle = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(confettiPrefabs[UnityEngine.Random.Range(0, confettiPrefabs.Length)]);
            particle.transform.SetParent(container.transform);
            particle.SetActive(false);
        }
    }
    /// <summary>
    /// Walks container's children in order and launches up to howmany inactive ones. The count is
    /// checked after each child, so if fewer are free, every free one is launched.
    /// </summary>
    public void prewarm(int howmany, bool ignoreOffscreen, bool onCalendar = false, int offsetX = 0) {
        foreach (UnityEngine.Transform child in container.transform) {
            if (!child.gameObject.activeSelf) {
                AnimatedElement animated = child.GetComponent<AnimatedElement>();
                UnityEngine.Vector3 spawnPosition;
                int spawnOffsetX = offsetX;
                UnityEngine.Camera cam = cachedCamera;
                // Calendar confetti uses the calendar's camera and a fixed x offset of 900 in
                // place of offsetX. It also moves the sprite to the UI layer at order 10.
                if (onCalendar) {
                    cam = CalendarController.instance.cam;
                    spawnOffsetX = 900;
                    child.GetComponent<UnityEngine.SpriteRenderer>().sortingLayerName = "UI";
                    child.GetComponent<UnityEngine.SpriteRenderer>().sortingOrder = 10;
                    child.GetComponent<ConfettiParticle>().calendarConfetti = true;
                }
                // orthographicSize is half the view height, so y lands 50 to 200 units above the
                // top edge. For example, a camera at y 0 with size 480 gives y between 530 and
                // 680, and x runs from the offset to the offset plus 640.
                float halfHeight = cam.orthographicSize;
                spawnPosition = new UnityEngine.Vector3(UnityEngine.Random.Range(0f, 640f) + spawnOffsetX, cam.transform.position.y + UnityEngine.Random.Range(halfHeight + 50f, halfHeight + 200f), 0f);
                child.position = spawnPosition;
                // The element is reset while still inactive and only then shown.
                animated.reset();
                child.gameObject.SetActive(true);
                howmany--;
            }
            if (howmany == 0) {
                break;
            }
        }
    }
    /// <summary>
    /// Launches up to 90 particles.
    /// </summary>
    public void explodeConfetti(bool onCalendar = false) {
        prewarm(90, true, onCalendar, 0);
    }
    /// <summary>
    /// Launches up to 30 particles in a narrower band, with x from -260 to 40 and y from the view's
    /// top edge to 160 above it.
    /// </summary>
    public void bonusRoomLightConfetti() {
        int remaining = 30;
        foreach (UnityEngine.Transform child in container.transform) {
            if (!child.gameObject.activeSelf) {
                AnimatedElement animated = child.GetComponent<AnimatedElement>();
                UnityEngine.Vector3 spawnPosition;
                int spawnOffsetX = -260;
                UnityEngine.Camera cam = cachedCamera;
                float halfHeight = cam.orthographicSize;
                spawnPosition = new UnityEngine.Vector3(UnityEngine.Random.Range(0f, 300f) + spawnOffsetX, cam.transform.position.y + UnityEngine.Random.Range(halfHeight, halfHeight + 160f), 0f);
                child.position = spawnPosition;
                animated.reset();
                child.gameObject.SetActive(true);
                remaining--;
            }
            if (remaining == 0) {
                break;
            }
        }
    }
    /// <summary>
    /// Uses the same band as the light burst but launches up to 90 particles.
    /// </summary>
    public void bonusRoomHeavyConfetti() {
        int remaining = 90;
        foreach (UnityEngine.Transform child in container.transform) {
            if (!child.gameObject.activeSelf) {
                AnimatedElement animated = child.GetComponent<AnimatedElement>();
                UnityEngine.Vector3 spawnPosition;
                int spawnOffsetX = -260;
                UnityEngine.Camera cam = cachedCamera;
                float halfHeight = cam.orthographicSize;
                spawnPosition = new UnityEngine.Vector3(UnityEngine.Random.Range(0f, 300f) + spawnOffsetX, cam.transform.position.y + UnityEngine.Random.Range(halfHeight, halfHeight + 160f), 0f);
                child.position = spawnPosition;
                animated.reset();
                child.gameObject.SetActive(true);
                remaining--;
            }
            if (remaining == 0) {
                break;
            }
        }
    }
}
