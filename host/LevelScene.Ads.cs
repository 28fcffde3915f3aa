// Level scene, ads part: the listener that a finished rewarded ad reaches (IcentivizedAdListener,
// which AdTransitionDisplay looks up when the intermission screen slides out).
using UnityEngine;

public static partial class LevelScene
{
	static partial void AdsObjects(Level level)
	{
		new GameObject("IcentivizedAdListener").AddComponent<IcentivizedAdListener>();
	}
}
