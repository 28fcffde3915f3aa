// Level scene, ads part: the listener that a finished rewarded ad reaches (IcentivizedAdListener,
// which AdTransitionDisplay looks up when the intermission screen slides out), and the screen log
// of the ad flows.
using System;
using UnityEngine;

public static partial class LevelScene
{
	static partial void AdsObjects(Level level)
	{
		new GameObject("IcentivizedAdListener").AddComponent<IcentivizedAdListener>();
		new GameObject("AdsScreenLog").AddComponent<AdsScreenLog>();
	}

	/// <summary>The screen point (pixels) of the middle of the no-ads banner's visible part, where it rests once it has slid in.</summary>
	public static Vector2 NoAdsBannerAt()
	{
		Camera cam = Camera.main;
		Bounds b = NoAdsReminder.instance.GetComponent<SpriteRenderer>().bounds;
		float top = Mathf.Min(b.max.y, cam.transform.position.y + cam.orthographicSize);
		Vector3 p = cam.WorldToScreenPoint(new Vector3(b.center.x, (top + b.min.y) * 0.5f, 0f));
		return new Vector2(Mathf.Round(p.x), Mathf.Round(p.y));
	}
}

/// <summary>
/// The host's stand-in for the screen (nothing is drawn): prints when the intermission screen slides
/// in and out, and when the no-ads banner has come down (with the point to tap) and when it goes, so
/// a run shows what a player would see.
/// </summary>
public class AdsScreenLog : MonoBehaviour
{
	bool intermission, banner;
	float bannerY, bannerStart = float.NaN;

	void LateUpdate()
	{
		AdTransitionDisplay ad = AdTransitionDisplay.instance;
		bool now = ad != null && ad.GetComponent<SpriteRenderer>().enabled;
		if (now != intermission)
		{
			intermission = now;
			Console.WriteLine("[screen] intermission screen " + (now ? "in" : "out"));
		}

		// the banner is shown once it rests (its slide in done), gone once it starts to leave
		NoAdsReminder reminder = NoAdsReminder.instance;
		bool up = reminder != null && reminder.isVisible && !reminder.unavailable;
		float y = up ? reminder.transform.localPosition.y : float.NaN;
		if (!up) bannerStart = float.NaN;
		else if (float.IsNaN(bannerStart)) bannerStart = y;
		now = up && (banner || (y == bannerY && y != bannerStart));
		bannerY = y;
		if (now != banner)
		{
			banner = now;
			Vector2 at = now ? LevelScene.NoAdsBannerAt() : Vector2.zero;
			Console.WriteLine("[screen] no-ads banner " + (now ? "shown: tap it at " + at.x + "," + at.y : "gone"));
		}
	}
}
