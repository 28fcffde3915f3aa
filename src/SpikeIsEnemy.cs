using UnityEngine;

/// <summary>
/// Empty behaviour; it adds no logic to the object it is on.
/// </summary>
public class SpikeIsEnemy : MonoBehaviour
{
}
