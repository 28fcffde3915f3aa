/*
 * A settings button that decides in Awake whether parentGO is shown and, when changeSprites is
 * set, swaps between on and off sprites. The starting sprite comes from the PlayerPrefs int stored
 * under stringPrefs, which counts as on only when it equals 1. Each click flips the state through
 * GetOppositeState.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class SettingsButtonUI : MonoBehaviour
{
	public GameObject parentGO;

	[Header("Button Sprites")]
	public bool changeSprites;
	[ShowIf("changeSprites", true)]
	public string stringPrefs;
	[ShowIf("changeSprites", true)]
	public Sprite onSprite;
	[ShowIf("changeSprites", true)]
	public Sprite offSprite;

	[Header("Visible")]
	public bool onlyIOS;
	public bool onlyPremium;

	private static int STRING_PREFS_ON = 1;
	private Button buttonUI;
	private Image imageUI;
	private UnityUIButton.State currentButtonState = UnityUIButton.State.NONE;

	private void Awake()
	{
		buttonUI = GetComponent<Button>();
		imageUI = GetComponent<Image>();
		// Hidden whenever onlyIOS is set, and also when onlyPremium is set while an AdsManager
		// exists and reports that ads are not removed; with no AdsManager, a premium-only button
		// stays visible.
		parentGO.SetActive(ShouldBeVisible());
	}

	private void Start()
	{
		buttonUI.onClick.AddListener(() =>
		{
			OnClick();
		});

		if (changeSprites)
		{
			CheckInitialState();
		}
	}

	private void CheckInitialState()
	{
		ChangeButtonEnabled(GetPrefsState());
	}

	private UnityUIButton.State GetPrefsState()
	{
		return IsPrefsActive() ? UnityUIButton.State.ON : UnityUIButton.State.OFF;
	}

	private bool IsPrefsActive()
	{
		// A missing key reads as -1, so it counts as off.
		return PlayerPrefs.GetInt(stringPrefs, -1) == STRING_PREFS_ON;
	}

	private void OnClick()
	{
		if (changeSprites)
		{
			ChangeButtonEnabled(currentButtonState.GetOppositeState());
		}
	}

	private void ChangeButtonEnabled(UnityUIButton.State newButtonEnabled)
	{
		currentButtonState = newButtonEnabled;

		switch (currentButtonState)
		{
			case UnityUIButton.State.ON:
				EnabledOn();
				break;
			case UnityUIButton.State.OFF:
				EnabledOff();
				break;
		}
	}

	private void EnabledOn()
	{
		imageUI.sprite = onSprite;
	}

	private void EnabledOff()
	{
		imageUI.sprite = offSprite;
	}

	private bool ShouldBeVisible()
	{
		if (onlyIOS)
		{
			return false;
		}
		if (onlyPremium && AdsManager.instance && !AdsManager.instance.AreAdsRemoved())
		{
			return false;
		}
		return true;
	}
}
