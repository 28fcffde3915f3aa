using UnityEngine;
using Sirenix.OdinInspector;

// To set, attach script to empty gameObject in scene. It will change the behaviour. Deactive when needed.
public class ForceCap : MonoBehaviour
{
    public bool activeCap;
    public int targetFPS = 10;

    private void Start()
    {
        ForcedFPS();
    }

    [Button("Apply FPS Cap")]
    private void ForcedFPS()
    {
        if (!activeCap)
            return;

        // vSync is turned off too, since a vSync count above zero makes Unity ignore
        // targetFrameRate.
        Application.targetFrameRate = targetFPS;
        QualitySettings.vSyncCount = 0;
    }
}
