/*
 * Drives a pop-up character picker. Start records the base positions of the name and portrait,
 * finds the current character's slot in the unlocked list, plays the opening squash animation and
 * spawns a background behind the window. characterToSelect is a position in the combined count of
 * unlocked and locked characters, which CharacterManager.GetCharacterAtIndexFromLockedUnlocked
 * turns into a pack index. Each scroll clears the camera icons, steps the position with wraparound
 * while skipping hidden subscription characters, and rebuilds the view through SetWindowData. A
 * purchase sets processingIAP, which blocks scrolling until unlockCharacterVisually clears it, and
 * a subscription activation event can unlock a special character picked through BuySubscription.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSelector : MonoBehaviour
{
	/// <summary>
	/// Step direction passed to GetNextIndex; NONE returns the index unchanged.
	/// </summary>
	public enum IndexDirection
	{
		NONE,
		RIGHT,
		LEFT
	}

	/// <summary>
	/// Inspector pairing of a special character with the upsell popup type that
	/// GetSpecialCharacterUpsellPrefab returns for it.
	/// </summary>
	[Serializable]
	public struct SpecialCharacterUpsell
	{
		public SpecialCharactersController.SpecialCharacter specialChar;

		public VIPUpsellAds.Type upsellType;
	}

	public SpriteRenderer portrait;

	public SpriteRenderer characterName;

	public GameObject cameraIcon;

	/// <summary>
	/// Horizontal spacing between camera icons, in the icon bucket's local space.
	/// </summary>
	public float iconGap;

	public GameObject iconBucket;

	public GameObject backgroundPrefab;

	public GameObject[] arrowButtons;

	private GameObject bck;

	private CharacterManager.CharacterPack currentChar;

	private CharacterManager local;

	/// <summary>
	/// Position in the combined unlocked/locked ordering, not a pack index; every lookup converts
	/// it through getCharacterAtIndexFromLockedUnlocked.
	/// </summary>
	private int characterToSelect;

	/// <summary>
	/// Pack index of the displayed character, refreshed by SetWindowData and applied by
	/// SelectCharacter.
	/// </summary>
	private int characterToUnlock;

	/// <summary>
	/// True while the displayed character is locked; the scroll methods set it and SetWindowData
	/// reads it to choose the locked or unlocked view.
	/// </summary>
	private bool silhouette;

	private List<GameObject> cameraIcons;

	private Sequence seq;

	public GameObject buttonCancel;

	public GameObject buttonOK;

	public GameObject buttonBuy;

	public GameObject buttonGetApp;

	public GameObject thelock;

	public GameObject price;

	public GameObject buttonPremium;

	public GameObject buttonSpecialChar;

	public VIPCharacterCanvas canvasSpecialChar;

	public List<SpecialCharacterUpsell> upsells;

	public Vector3 cancelOriginalPos;

	public Vector3 cancelMovedPos;

	public Vector3 punchScale;

	private Vector3 nameOriginalPosition;

	private Vector3 portraitOriginalPosition;

	private string targetURL;

	private string iapName;

	/// <summary>
	/// Set by buyCharacter and cleared by unlockCharacterVisually; while true, scrolling and
	/// further purchase taps are ignored.
	/// </summary>
	public bool processingIAP;

	public GameObject unlockedPadlockPrefab;

	public static CharacterSelector instance;

	/// <summary>
	/// Character on screen when BuySubscription was pressed; a later subscription activation
	/// unlocks it visually only if it is a special character.
	/// </summary>
	private CharacterManager.CharacterPack currentSubscriptionCharacter;

	/// <summary>
	/// Subscribing here and removing the handler in OnDisable keeps a disabled or destroyed
	/// selector from reacting to subscription activations.
	/// </summary>
	private void OnEnable()
	{
		InAppPurchaseListener.onActivateSubscriptionEvent += new InAppPurchaseListener.OnActivateSubscription(CheckUnlockSpecialCharacterVisually);
	}

	private void OnDisable()
	{
		InAppPurchaseListener.onActivateSubscriptionEvent -= new InAppPurchaseListener.OnActivateSubscription(CheckUnlockSpecialCharacterVisually);
	}

	private void Awake()
	{
		cameraIcons = new List<GameObject>();
		local = CharacterManager.instance;
	}

	private void Start()
	{
		processingIAP = false;
		instance = this;
		nameOriginalPosition = characterName.gameObject.transform.position;
		portraitOriginalPosition = portrait.gameObject.transform.position;
		// silhouette keeps its default false here, so the first view shows the current character
		// unlocked.
		characterToSelect = getCharacterIndexFromUnlockedCharacters(local.CurrentCharacter);
		
		Debug.Log("# characterToselect:" + characterToSelect);
		// Marks a popup as shown; killObject clears the flag when the window closes.
		CalendarPopUp.popupBeingDisplayed = true;
		doSequence(false);
		InitWindowData();
		// The background is placed at the calendar camera's x and y with z fixed at -3.
		bck = UnityEngine.Object.Instantiate(backgroundPrefab);
		bck.transform.position = new Vector3(CalendarController.instance.cam.transform.position.x, CalendarController.instance.cam.transform.position.y, -3f);
	}

	private void ClearIconBucket()
	{
		// Destroys the previous character's icons and resets the bucket to x 0, keeping its y, so
		// SetWindowData starts from an empty row.
		for (int i = 0; i < cameraIcons.Count; i++)
		{
			UnityEngine.Object.Destroy(cameraIcons[i]);
		}
		cameraIcons.Clear();
		iconBucket.transform.localPosition = new Vector3(0f, iconBucket.transform.localPosition.y);
	}

	public void InitWindowData()
	{
		characterToSelect = getCharacterIndexFromUnlockedCharacters(local.CurrentCharacter);
		SetWindowData();
	}

	public void SetWindowData()
	{
		// One camera icon per unlocked selfie, each placed at i * iconGap from the bucket origin.
		int unlockedSelfiesForCharacterNew = local.GetUnlockedSelfiesForCharacterNew(getCharacterAtIndexFromLockedUnlocked(characterToSelect));
		for (int i = 0; i < unlockedSelfiesForCharacterNew; i++)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(cameraIcon, iconBucket.transform.position, Quaternion.identity);
			cameraIcons.Add(gameObject);
			gameObject.transform.SetParent(iconBucket.transform);
			gameObject.transform.localPosition = new Vector3(iconGap * (float)i, 0f);
		}
		// Shifts the bucket left by half the row width to centre it: 3 icons with iconGap 1 sit at
		// 0, 1 and 2, and the bucket moves to -1. With no icons, Count - 1 is -1, so the bucket
		// moves right by iconGap / 2.
		iconBucket.transform.localPosition = new Vector3(iconGap * (float)(cameraIcons.Count - 1) * -1f / 2f, iconBucket.transform.localPosition.y);
		CharacterManager.CharacterPack currentCharacter = GetCurrentCharacter();
		characterToUnlock = getCharacterAtIndexFromLockedUnlocked(characterToSelect);
		characterName.sprite = currentCharacter.nameSprite;
		portrait.sprite = currentCharacter.portrait;
		// The get-app button fades in over 0.2 s; for other characters it fades out and is
		// deactivated only after that fade completes.
		if (currentCharacter.isGetAppCharacter)
		{
			buttonGetApp.gameObject.SetActive(true);
			buttonGetApp.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 1f, 1f, 1f), 0.2f);
			targetURL = currentCharacter.urlToGetApp;
		}
		else
		{
			buttonGetApp.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 1f, 1f, 0f), 0.2f).OnComplete(delegate
			{
				buttonGetApp.gameObject.SetActive(false);
			});
		}
		if (silhouette)
		{
			disableCharacterPortrait();
		}
		else
		{
			enableCharacterPortrait();
		}
		// Per-pack offsets are added to the positions captured in Start, so repeated calls never
		// accumulate.
		characterName.gameObject.transform.position = nameOriginalPosition + local.characterPacks[getCharacterAtIndexFromLockedUnlocked(characterToSelect)].nameOffset;
		portrait.gameObject.transform.position = portraitOriginalPosition + local.characterPacks[getCharacterAtIndexFromLockedUnlocked(characterToSelect)].portraitOffset;
	}

	private CharacterManager.CharacterPack GetCurrentCharacter()
	{
		return local.characterPacks[getCharacterAtIndexFromLockedUnlocked(characterToSelect)];
	}

	/// <summary>
	/// Locked view: black portrait, no OK button, cancel moved to cancelMovedPos and the lock faded
	/// in. Special characters show their button and canvas instead of a price. Others show the
	/// price from Globals.characterPrices, keyed by the pack's iapName, or "..." while no price is
	/// known, which buyCharacter treats as not yet purchasable.
	/// </summary>
	public void disableCharacterPortrait()
	{
		portrait.color = Color.black;
		buttonOK.gameObject.SetActive(false);
		buttonCancel.transform.localPosition = cancelMovedPos;
		thelock.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 1f, 1f, 1f), 0.2f);
		if (GetCurrentCharacter().isSpecialCharacter)
		{
			buttonBuy.gameObject.SetActive(false);
			buttonSpecialChar.SetActive(true);
			canvasSpecialChar.Activate(GetCurrentCharacter(), true);
			price.SetActive(false);
		}
		else
		{
			buttonBuy.gameObject.SetActive(true);
			buttonSpecialChar.SetActive(false);
			canvasSpecialChar.Deactivate();
			price.SetActive(true);
			price.GetComponent<TextComponentImage>().clearChildren();
			string text = "...";
			if (Globals.characterPrices.ContainsKey(local.characterPacks[getCharacterAtIndexFromLockedUnlocked(characterToSelect)].iapName))
			{
				text = Globals.characterPrices[local.characterPacks[getCharacterAtIndexFromLockedUnlocked(characterToSelect)].iapName];
			}
			price.GetComponent<TextComponentImage>().SetText(text);
		}
		// Stored for buyCharacter, which sends it as the in-app purchase name.
		iapName = local.characterPacks[getCharacterAtIndexFromLockedUnlocked(characterToSelect)].iapName;
		characterToUnlock = getCharacterAtIndexFromLockedUnlocked(characterToSelect);
	}

	/// <summary>
	/// Unlocked view; resetting iapName to "..." leaves no purchase name attached to an owned
	/// character.
	/// </summary>
	public void enableCharacterPortrait()
	{
		portrait.color = Color.white;
		buttonOK.gameObject.SetActive(true);
		buttonBuy.gameObject.SetActive(false);
		buttonSpecialChar.SetActive(false);
		if (GetCurrentCharacter().isSpecialCharacter)
		{
			canvasSpecialChar.Activate(GetCurrentCharacter(), false);
		}
		else
		{
			canvasSpecialChar.Deactivate();
		}
		buttonCancel.transform.localPosition = cancelOriginalPos;
		thelock.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 1f, 1f, 0f), 0.2f);
		price.SetActive(false);
		iapName = "...";
	}

	public int getCharacterAtIndexFromLockedUnlocked(int index)
	{
		return local.GetCharacterAtIndexFromLockedUnlocked(index);
	}

	/// <summary>
	/// Returns the slot in the unlocked list that holds the characterID of pack mainIndex, or 0
	/// (the first unlocked slot) when that character is not in the list.
	/// </summary>
	public int getCharacterIndexFromUnlockedCharacters(int mainIndex)
	{
		int characterID = local.characterPacks[mainIndex].characterID;
		for (int i = 0; i < local.unlockedCharacters.Count; i++)
		{
			if (local.unlockedCharacters[i] == characterID)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// The click sound plays even while a purchase is pending. Setting unit scale and killing
	/// running tweens before the punch keeps rapid taps from stacking punches and leaving the
	/// window at an odd scale.
	/// </summary>
	public void ScrollRight()
	{
		SoundManager.instance.playSound("click");
		if (processingIAP)
		{
			return;
		}
		ClearIconBucket();
		CharacterRight();
		base.transform.localScale = Vector3.one;
		base.transform.DOKill();
		base.transform.DOPunchScale(punchScale, 0.5f, 10, 0.3f).OnComplete(delegate
		{
			base.transform.localScale = Vector3.one;
		});
		SetWindowData();
	}

	private void CharacterRight()
	{
		int currentIndex = characterToSelect;
		characterToSelect = GetCharacterRightIndex(currentIndex);
		silhouette = IsCharacterLock(characterToSelect);
	}

	/// <summary>
	/// Last position in the combined ordering, e.g. 4 unlocked and 3 locked give 6.
	/// </summary>
	private int GetCharactersLastIndex()
	{
		return local.unlockedCharacters.Count + local.lockedCharacters.Count - 1;
	}

	/// <summary>
	/// Keeps stepping right until CanShowCharacterByIndex accepts a position, so at least one
	/// position must pass or the loop never ends.
	/// </summary>
	private int GetCharacterRightIndex(int currentIndex)
	{
		int i = GetNextIndex(currentIndex, IndexDirection.RIGHT);
		while (!CanShowCharacterByIndex(i))
		{
			i = GetNextIndex(i, IndexDirection.RIGHT);
		}
		return i;
	}

	private int GetCharacterLeftIndex(int currentIndex)
	{
		int i = GetNextIndex(currentIndex, IndexDirection.LEFT);
		while (!CanShowCharacterByIndex(i))
		{
			i = GetNextIndex(i, IndexDirection.LEFT);
		}
		return i;
	}

	/// <summary>
	/// With a last index of 6, RIGHT from 6 wraps to 0 and LEFT from 0 wraps to 6.
	/// </summary>
	private int GetNextIndex(int currentIndex, IndexDirection indexDirection)
	{
		switch (indexDirection)
		{
		case IndexDirection.NONE:
		default:
			return currentIndex;
		case IndexDirection.RIGHT:
			return (currentIndex + 1 > GetCharactersLastIndex()) ? 0 : (currentIndex + 1);
		case IndexDirection.LEFT:
			return (currentIndex - 1 < 0) ? GetCharactersLastIndex() : (currentIndex - 1);
		}
	}

	/// <summary>
	/// Rejects positions at or past the pack count, and characters flagged
	/// showOnSubscriptionEnabled unless a subscription is active in prefs or can be offered.
	/// </summary>
	private bool CanShowCharacterByIndex(int index)
	{
		if (!IsCharacterIndexValid(index))
		{
			return false;
		}
		if (GetCharacterFromIndex(index).showOnSubscriptionEnabled && !CanShowSubscriptionCharacters())
		{
			return false;
		}
		return true;
	}

	private bool CanShowSubscriptionCharacters()
	{
		if (PremiumSubscription.IsPrefsSubscriptionActive())
		{
			return true;
		}
		return PremiumSubscription.IsAvailable();
	}

	/// <summary>
	/// Returns false when no CharacterManager exists; otherwise compares the position with the
	/// number of character packs.
	/// </summary>
	private bool IsCharacterIndexValid(int index)
	{
		if (!CharacterManager.instance)
		{
			return false;
		}
		return index < CharacterManager.instance.characterPacks.Count;
	}

	private bool IsCharacterLock(int index)
	{
		return local.IsCharacterLock(index);
	}

	private CharacterManager.CharacterPack GetCharacterFromIndex(int currentIndex)
	{
		return local.GetCharacterWithIndex(getCharacterAtIndexFromLockedUnlocked(currentIndex));
	}

	public void ScrollLeft()
	{
		SoundManager.instance.playSound("click");
		if (processingIAP)
		{
			return;
		}
		ClearIconBucket();
		CharacterLeft();
		base.transform.localScale = Vector3.one;
		base.transform.DOKill();
		base.transform.DOPunchScale(punchScale, 0.5f, 10, 0.3f).OnComplete(delegate
		{
			base.transform.localScale = Vector3.one;
		});
		SetWindowData();
	}

	private void CharacterLeft()
	{
		int currentIndex = characterToSelect;
		characterToSelect = GetCharacterLeftIndex(currentIndex);
		silhouette = IsCharacterLock(characterToSelect);
	}

	public void openGameURL()
	{
		if (targetURL != null)
		{
			Application.OpenURL(targetURL);
		}
	}

	/// <summary>
	/// Ignores the tap while a purchase is pending or the price still reads "...". processingIAP is
	/// set only after the request is sent.
	/// </summary>
	public void buyCharacter()
	{
		if (processingIAP || price.GetComponent<TextComponentImage>().text == "...")
		{
			return;
		}
		GameServices.PurchaseInApp(this.iapName);
		processingIAP = true;
	}

	public void BuyPremium()
	{
	}

	/// <summary>
	/// Remembers the displayed character so the subscription activation event can unlock it, and
	/// clears CHANGE_LEVEL_AFTER_PREMIUM before calling GameServices.
	/// </summary>
	public void BuySubscription()
	{
		currentSubscriptionCharacter = GetCurrentCharacter();
		Globals.CHANGE_LEVEL_AFTER_PREMIUM = false;
		GameServices.OnSpecialCharacterSelectorPress();
	}

	/// <summary>
	/// Applies characterToUnlock, the pack index SetWindowData stored for the displayed character,
	/// then closes the window.
	/// </summary>
	public void SelectCharacter()
	{
		local.SetCurrentCharacter(characterToUnlock);
		local.SetupAnims(Player.instance);
		doSequenceDisappear(true);
		SoundManager.instance.playSound("menu_close");
	}

	public void Cancel()
	{
		doSequenceDisappear(true);
		SoundManager.instance.playSound("menu_close");
	}

	/// <summary>
	/// Four 0.1 s scale steps stretch the window and settle it at unit scale; with kill true, the
	/// window is destroyed when the sequence completes.
	/// </summary>
	public void doSequence(bool kill)
	{
		float num = 0.1f;
		seq = DOTween.Sequence();
		seq.Append(base.transform.DOScale(new Vector3(0.3f, 1.2f, 1f), num));
		seq.Append(base.transform.DOScale(new Vector3(1.2f, 0.6f, 1f), num));
		seq.Append(base.transform.DOScale(new Vector3(0.6f, 1.1f, 1f), num));
		seq.Append(base.transform.DOScale(new Vector3(1f, 1f, 1f), num));
		if (kill)
		{
			seq.OnComplete(delegate
			{
				killObject(false);
			});
		}
	}

	/// <summary>
	/// Squashes the window down to 0.1 scale over 0.25 s in total; fade is passed on to killObject.
	/// </summary>
	public void doSequenceDisappear(bool kill, bool fade = false)
	{
		float num = 0.1f;
		seq = DOTween.Sequence();
		seq.Append(base.transform.DOScale(new Vector3(1.2f, 0.5f, 1f), num));
		seq.Append(base.transform.DOScale(new Vector3(0.1f, 1.3f, 1f), num));
		seq.Append(base.transform.DOScale(new Vector3(0.1f, 0.1f, 1f), 0.5f * num));
		if (kill)
		{
			seq.OnComplete(delegate
			{
				killObject(fade);
			});
		}
	}

	/// <summary>
	/// When fade is set and both the fader and the calendar controller exist, it starts a fade into
	/// the controller's start level. It then clears the popup flag, makes the background disappear,
	/// destroys the window and clears the static instance.
	/// </summary>
	public void killObject(bool fade)
	{
		if (fade && (bool)CalendarController.fader && (bool)CalendarController.instance)
		{
			CalendarController.fader.setFadeIn(CalendarController.instance.startLevel);
		}
		CalendarPopUp.popupBeingDisplayed = false;
		if (bck != null && (bool)bck.GetComponent<CalendarBackground>())
		{
			bck.GetComponent<CalendarBackground>().makeDisappear();
		}
		bck = null;
		if ((bool)base.gameObject)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		instance = null;
	}

	/// <summary>
	/// Responds only when a special character was chosen through BuySubscription.
	/// </summary>
	private void CheckUnlockSpecialCharacterVisually()
	{
		if (ShouldCurrentCharacterUnlockWithSubscription())
		{
			UnlockSpecialCharacterVisually();
		}
	}

	/// <summary>
	/// Clearing the remembered character first stops a repeated activation from replaying the
	/// unlock.
	/// </summary>
	private void UnlockSpecialCharacterVisually()
	{
		currentSubscriptionCharacter = null;
		SpecialCharactersPopup.IsDone();
		unlockCharacterVisually(null);
	}

	private bool ShouldCurrentCharacterUnlockWithSubscription()
	{
		if (currentSubscriptionCharacter == null)
		{
			return false;
		}
		return currentSubscriptionCharacter.isSpecialCharacter;
	}

	/// <summary>
	/// Spawns the unlocked-padlock effect at the lock, hides the lock at once instead of fading it,
	/// ends the pending purchase, fires confetti and switches to the unlocked view.
	/// </summary>
	public void unlockCharacterVisually(string iapToUnlock)
	{
		UnityEngine.Object.Instantiate(unlockedPadlockPrefab, thelock.transform.position, Quaternion.identity);
		thelock.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		processingIAP = false;
		ConfettiManager.instance.explodeConfetti(true);
		enableCharacterPortrait();
	}

	public void PressSpecialCharacterButton()
	{
		if (!CanPressSpecialCharacterButton())
		{
			return;
		}
		VIPUpsellAds.Type specialCharacterUpsellPrefab = GetSpecialCharacterUpsellPrefab(GetCurrentCharacter().specialCharacter);
		AdsManager.instance.vipUpsellManager.ShowPopup(specialCharacterUpsellPrefab);
	}

	private bool CanPressSpecialCharacterButton()
	{
		return GetCurrentCharacter().isSpecialCharacter;
	}

	/// <summary>
	/// Returns the upsell type of the first matching entry, or CHARACTER_GOLDEN when no entry
	/// matches.
	/// </summary>
	public VIPUpsellAds.Type GetSpecialCharacterUpsellPrefab(SpecialCharactersController.SpecialCharacter specialCharacter)
	{
		for (int i = 0; i < upsells.Count; i++)
		{
			SpecialCharacterUpsell specialCharacterUpsell = upsells[i];
			if (specialCharacterUpsell.specialChar.Equals(specialCharacter))
			{
				return upsells[i].upsellType;
			}
		}
		return VIPUpsellAds.Type.CHARACTER_GOLDEN;
	}
}
