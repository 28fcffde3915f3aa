// Level scene, premium part: the VIP upsell pop-ups (VIPUpsellManager, handed to AdsManager, with
// the info pop-up and the upsell pop-ups: no ads and one for each subscribers' character, each with
// its plan buttons), and the screen log of the VIP pop-ups.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class LevelScene
{
	// Screen points (pixels) of the VIP pop-ups' buttons; every pop-up has them in the same places,
	// below the no-ads banner (which comes down from the top after an interstitial) and clear of the
	// default tap point (540,300).
	public static readonly Vector2 VipFreeTrialButton = new Vector2(540f, 950f);
	public static readonly Vector2 VipMonthlyButton = new Vector2(540f, 780f);
	public static readonly Vector2 VipYearlyButton = new Vector2(540f, 610f);
	public static readonly Vector2 VipInfoButton = new Vector2(540f, 440f);
	public static readonly Vector2 VipCloseButton = new Vector2(540f, 120f);

	public static VIPUpsellManager VipUpsell;

	static partial void PremiumObjects(Level level)
	{
		BuildVIPUpsell();
	}

	/// <summary>
	/// The upsell pop-ups live in the level: AdsManager (kept across loads) is handed this scene's
	/// manager, which instantiates the pop-ups from their prefabs when it starts.
	/// </summary>
	static void BuildVIPUpsell()
	{
		VIPUpsellAssets assets = ScriptableObject.CreateInstance<VIPUpsellAssets>();
		assets.possiblePalettes = new VIPUpsellPopup.Palette[] {
			Palette(new Color(0.16f, 0.10f, 0.30f), new Color(1f, 0.80f, 0.20f), Color.black),
			Palette(new Color(0.05f, 0.25f, 0.35f), new Color(0.30f, 0.90f, 0.60f), Color.white)
		};

		GameObject go = new GameObject("VIPUpsellManager");
		VipUpsell = go.AddComponent<VIPUpsellManager>();
		VipUpsell.upsellShowMode = VIPUpsellManager.ShowMode.RANDOM;
		VipUpsell.vipUpsellInfoPrefab = VIPPopupPrefab("VIPUpsellInfo", VIPUpsellAds.Type.INFO, assets);
		VipUpsell.allVIPUpsellPrefabs = new GameObject[] {
			VIPPopupPrefab("VIPUpsellNoAds", VIPUpsellAds.Type.NO_ADS, assets),
			VIPPopupPrefab("VIPUpsellCharacterGolden", VIPUpsellAds.Type.CHARACTER_GOLDEN, assets),
			VIPPopupPrefab("VIPUpsellCharacterRobot", VIPUpsellAds.Type.CHARACTER_ROBOT, assets),
			VIPPopupPrefab("VIPUpsellCharacterMuscle", VIPUpsellAds.Type.CHARACTER_MUSCLE, assets),
			VIPPopupPrefab("VIPUpsellPowerupInvincibility", VIPUpsellAds.Type.POWERUP_INVINCIBILITY, assets),
			VIPPopupPrefab("VIPUpsellPowerupIronsuit", VIPUpsellAds.Type.POWERUP_IRONSUIT, assets),
			VIPPopupPrefab("VIPUpsellPowerupYellowPet", VIPUpsellAds.Type.POWERUP_YELLOWPET, assets),
			VIPPopupPrefab("VIPUpsellPowerupTornadoPet", VIPUpsellAds.Type.POWERUP_TORNADOPET, assets) };

		foreach (AdsManager ads in UnityEngine.Object.FindObjectsOfType<AdsManager>(true)) ads.vipUpsellManager = VipUpsell;
		go.AddComponent<PremiumScreenLog>();
	}

	static VIPUpsellPopup.Palette Palette(Color bg, Color button, Color text)
	{
		VIPUpsellPopup.Palette p = new VIPUpsellPopup.Palette();
		p.bgColor = bg;
		p.buttonColor = button;
		p.textColor = text;
		return p;
	}

	/// <summary>A full-screen pop-up: a fade overlay, and under parentGO its background, plan buttons and hide overlay.</summary>
	static GameObject VIPPopupPrefab(string name, VIPUpsellAds.Type type, VIPUpsellAssets assets)
	{
		GameObject go = Engine.CreateUIObject(name, Prefabs.transform, 540f, 960f, 1080f, 1920f);
		VIPUpsellPopup popup = go.AddComponent<VIPUpsellPopup>();
		popup.upsellType = type;
		popup.vipUpsellAssets = assets;
		popup.parentFadeImage = Overlay("ParentFade", go.transform);

		GameObject canvas = Engine.CreateUIObject("Canvas", go.transform, 540f, 960f, 1080f, 1920f);
		popup.parentGO = canvas;
		popup.bgImage = Engine.CreateUIObject("Background", canvas.transform, 540f, 960f, 1080f, 1920f).AddComponent<Image>();

		List<Image> images = new List<Image>();
		List<Text> texts = new List<Text>();
		VIPButton(canvas.transform, "FreeTrial", VipFreeTrialButton, popup.OnFreeTrialButtonPress, images, texts);
		VIPButton(canvas.transform, "Monthly", VipMonthlyButton, popup.OnMontlyButtonPress, images, texts);
		VIPButton(canvas.transform, "Yearly", VipYearlyButton, popup.OnYearlyButtonPress, images, texts);
		if (type != VIPUpsellAds.Type.INFO) VIPButton(canvas.transform, "Info", VipInfoButton, popup.OnInfoButtonPress, images, texts);
		VIPButton(canvas.transform, "Close", VipCloseButton, popup.OnCloseButtonPress, images, texts);
		popup.buttonImages = images.ToArray();
		popup.texts = texts.ToArray();

		popup.fadeImage = Overlay("Fade", canvas.transform);
		return go;
	}

	static Image Overlay(string name, Transform parent)
	{
		Image image = Engine.CreateUIObject(name, parent, 540f, 960f, 1080f, 1920f).AddComponent<Image>();
		image.color = new Color(0f, 0f, 0f, 0f);
		return image;
	}

	static void VIPButton(Transform parent, string name, Vector2 at, UnityAction call, List<Image> images, List<Text> texts)
	{
		GameObject go = Engine.CreateUIObject(name, parent, at.x, at.y, 640f, 150f);
		images.Add(go.AddComponent<Image>());
		go.AddComponent<Button>().onClick.AddListener(call);
		Text text = Engine.CreateUIObject("Text", go.transform, at.x, at.y, 640f, 150f).AddComponent<Text>();
		text.text = name;
		texts.Add(text);
	}
}

/// <summary>
/// The host's stand-in for the screen (nothing is drawn): prints when a VIP pop-up opens (with the
/// points of its buttons) or closes, so a run shows what a player would see.
/// </summary>
public class PremiumScreenLog : MonoBehaviour
{
	readonly Dictionary<VIPUpsellPopup, bool> shown = new Dictionary<VIPUpsellPopup, bool>();

	void LateUpdate()
	{
		foreach (VIPUpsellPopup popup in GetComponentsInChildren<VIPUpsellPopup>(true))
		{
			bool was, now = popup.gameObject.activeSelf && popup.parentGO.activeSelf;
			shown.TryGetValue(popup, out was);
			if (now == was) continue;
			shown[popup] = now;
			string buttons = "";
			foreach (Button b in popup.GetComponentsInChildren<Button>(true))
			{
				Vector3 p = b.transform.position;
				buttons += (buttons.Length > 0 ? ", " : "") + b.name + " at " + p.x + "," + p.y;
			}
			Console.WriteLine("[screen] VIP pop-up " + popup.upsellType + (now ? " shown: tap " + buttons : " closed"));
		}
	}
}
