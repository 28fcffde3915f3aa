// Stand-in for the device's vibration (plain: it prints what the phone would do).
using UnityEngine;

public static class Vibration
{
	public static void Vibrate(long milliseconds) { Debug.Log("[Vibration] " + milliseconds + " ms"); }
}
