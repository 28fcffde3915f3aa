/*
 * Reveals targetGO when a press is held longer than targetTime. Pointer down starts counting
 * unscaled time, so a paused timeScale does not stop the count, and pointer up checks and then
 * resets it.
 */
using UnityEngine;

public class RalnozoLogoDebug : MonoBehaviour
{

    public GameObject targetGO;
    public float targetTime;
    
    private float timer;
    private bool logoHold;

    public void OnPointerDown()
    {
        logoHold = true;
    }

    public void OnPointerUp()
    {
        logoHold = false;
        if (timer > targetTime)
        {
            OpenTarget();
        }
        timer = 0;

    }

    // Update is called once per frame
    void Update()
    {
        UpdateHoldTime();
    }

    private void UpdateHoldTime()
    {
        if (!CanHold())
        {
            return;
        }
        timer += Time.unscaledDeltaTime;

    }

    private bool CanHold()
    {
        return logoHold;
    }

    private void OpenTarget()
    {
        targetGO.SetActive(true);
    }
}
