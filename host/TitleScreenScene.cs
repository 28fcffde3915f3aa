// Builds the TitleScreen scene: the objects the scene file held.
using System;
using System.Collections.Generic;
using GAF.Core;
using StandIn;
using UnityEngine;

/// <summary>
/// The title screen: RunFromAnyScene, the camera, the title clip with TitleScreen on it, its loop
/// clip, tile transition and loading animation, and the five check pop-up prefabs (internet, date,
/// version, GDPR, OS) with the game's sprite buttons. The camera maps world units to screen pixels
/// one to one (centre 540,960, half height 960), so a pop-up button at world x,y is tapped at
/// screen x,y: every pop-up's first button (GDPR OK, Retry, Continue, Update) at BUTTON_X,BUTTON_Y,
/// the version pop-up's Cancel at BUTTON_X,SECOND_Y, the GDPR links beside it.
/// </summary>
public static class TitleScreenScene
{
	public const float CLIP_LENGTH = 2f;
	public const float BUTTON_X = 540f, BUTTON_Y = 700f, SECOND_Y = 520f;
	public const float BUTTON_W = 400f, BUTTON_H = 160f;
	public const string PRIVACY_URL = "https://example.com/privacy";
	public const string TERMS_URL = "https://example.com/terms";

	public static TitleScreen Title;
	public static GameObject Loop;

	public static void Build()
	{
		Managers.Ensure();
		new GameObject("RunFromAnyScene").AddComponent<RunFromAnyScene>();
		MakeCamera();
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);

		GameObject title = new GameObject("Title");
		GAFMovieClip clip = title.AddComponent<GAFMovieClip>();
		clip.length = CLIP_LENGTH;
		Title = title.AddComponent<TitleScreen>();

		Loop = new GameObject("TitleLoop");
		Loop.AddComponent<GAFMovieClip>().length = CLIP_LENGTH;
		Loop.SetActive(false);
		Title.loop = Loop;

		GameObject loading = new GameObject("LoadingAnim");
		loading.AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite("loading", 128f, 128f);
		loading.SetActive(false);
		Title.loadingAnim = loading;

		GameObject tile = Under(prefabs, "TransitionTile");
		tile.AddComponent<SpriteRenderer>();
		TweenAnimatedElement transition = new GameObject("Transition").AddComponent<TweenAnimatedElement>();
		transition.transitionPrefab = tile;
		transition.animationSprites = new List<Sprite>();
		for (int i = 0; i < 8; i++) transition.animationSprites.Add(Engine.BlankSprite("transition" + i, 64f, 64f));
		transition.pushForward = true;
		Title.transition = transition;

		GameObject background = Under(prefabs, "PopUpBackground");
		background.AddComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0.6f);
		background.AddComponent<CalendarBackground>();

		CalendarPopUpCheckInternet internet = PopUp<CalendarPopUpCheckInternet>(prefabs, background, "InternetCheckPopUp");
		SpriteButton(internet, "Retry", BUTTON_Y, internet.ButtonRetry);
		Title.internetCheckPopUp = internet.gameObject;

		CalendarPopUpCheckDate date = PopUp<CalendarPopUpCheckDate>(prefabs, background, "DateCheckPopUp");
		SpriteButton(date, "Retry", BUTTON_Y, date.ButtonRetry);
		Title.dateCheckPopUp = date.gameObject;

		CalendarPopUpCheckVersion version = PopUp<CalendarPopUpCheckVersion>(prefabs, background, "VersionCheckPopUp");
		version.androidURL = "https://example.com/update";
		SpriteButton(version, "Update", BUTTON_Y, version.GoToUpdatePage);
		SpriteButton(version, "Cancel", SECOND_Y, version.Cancel);
		Title.versionCheckPopUp = version.gameObject;

		CalendarPopUpCheckGDPR gdpr = PopUp<CalendarPopUpCheckGDPR>(prefabs, background, "GDPRCheckPopUp");
		SpriteButton(gdpr, "OK", BUTTON_Y, gdpr.ButtonOK);
		gdpr.privacyLink = LinkButton(gdpr, "Privacy", BUTTON_X - 250f, PRIVACY_URL);
		gdpr.termsLink = LinkButton(gdpr, "Terms", BUTTON_X + 250f, TERMS_URL);
		Title.gdprAndroidCheckPopUp = gdpr.gameObject;

		CalendarPopUpCheckOS os = PopUp<CalendarPopUpCheckOS>(prefabs, background, "OSCheckPopUp");
		SpriteButton(os, "Continue", BUTTON_Y, os.ButtonContinue);
		Title.osVersionCheckPopUp = os.gameObject;

		new GameObject("ScreenLog").AddComponent<ScreenLog>();
	}

	/// <summary>The start scenes' camera: orthographic, world units = screen pixels.</summary>
	public static Camera MakeCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = Screen.height / 2f;
		go.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);
		return cam;
	}

	static GameObject Under(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>A pop-up prefab: the check script on a root at the screen centre, its panel on a canvas that the show and hide sequences scale.</summary>
	static T PopUp<T>(GameObject prefabs, GameObject background, string name) where T : CalendarPopUpCheck
	{
		GameObject root = Under(prefabs, name);
		root.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		T popup = root.AddComponent<T>();
		popup.backgroundPrefab = background;
		popup.canvasParent = Engine.CreateUIObject("Canvas", root.transform, Screen.width / 2f, Screen.height / 2f, 1000f, 1000f).GetComponent<RectTransform>();
		Under(popup.canvasParent.gameObject, "Panel").AddComponent<SpriteRenderer>().sprite = Engine.BlankSprite(name, 1000f, 1000f);
		return popup;
	}

	/// <summary>The game's sprite button: a sprite, a box collider for the tap, and its event aimed at the pop-up's method.</summary>
	static LeapDay.Button SpriteButton(CalendarPopUpCheck popup, string name, float y, UnityEngine.Events.UnityAction action)
	{
		GameObject go = Under(popup.canvasParent.gameObject, name);
		go.transform.position = new Vector3(BUTTON_X, y, -1f);
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(BUTTON_W, BUTTON_H);
		LeapDay.Button button = go.AddComponent<LeapDay.Button>();
		button.normalIcon = Engine.BlankSprite(name.ToLowerInvariant() + "_button", BUTTON_W, BUTTON_H);
		button.pressedIcon = Engine.BlankSprite(name.ToLowerInvariant() + "_button_pressed", BUTTON_W, BUTTON_H);
		sr.sprite = button.normalIcon;
		button.myevent.AddListener(action);
		return button;
	}

	/// <summary>A UI button that opens a page (the GDPR pop-up's privacy and terms links).</summary>
	static Link LinkButton(CalendarPopUpCheck popup, string name, float x, string url)
	{
		Link link = new Link();
		link.url = url;
		link.button = Engine.CreateUIObject(name, popup.canvasParent, x, SECOND_Y, 300f, 120f).AddComponent<UnityEngine.UI.Button>();
		return link;
	}
}

/// <summary>
/// The host's stand-in for the screen (nothing is drawn): prints when the title screen is ready
/// for a tap and when a check pop-up opens or closes, so a run shows what a player would see.
/// </summary>
public class ScreenLog : MonoBehaviour
{
	readonly Dictionary<CalendarPopUpCheck, bool> shown = new Dictionary<CalendarPopUpCheck, bool>();
	bool ready;

	void Update()
	{
		if (!ready && TitleScreenScene.Loop != null && TitleScreenScene.Loop.activeSelf)
		{
			ready = true;
			Console.WriteLine("[screen] title ready: tap below 85% of the screen height to play");
		}
		foreach (CalendarPopUpCheck popup in FindObjectsOfType<CalendarPopUpCheck>())
		{
			bool was, now = popup.IsActive();
			shown.TryGetValue(popup, out was);
			if (now == was) continue;
			shown[popup] = now;
			Console.WriteLine("[screen] " + popup.GetType().Name + (now ? " shown: tap its button at " + TitleScreenScene.BUTTON_X + "," + TitleScreenScene.BUTTON_Y : " closed"));
		}
	}
}
