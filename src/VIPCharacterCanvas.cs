using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel of the character screen shown for a VIP (special) character. While the character is
/// locked it also shows how many more days must be completed before it unlocks without the
/// subscription (the countdown runs only while the subscription is on offer).
/// </summary>
public class VIPCharacterCanvas : MonoBehaviour
{
	public GameObject lockedGroup;
	public Text daysLeftText;

	public void Activate(CharacterManager.CharacterPack character, bool locked)
	{
		gameObject.SetActive(true);

		bool showDaysLeft = locked && PremiumSubscription.IsAvailable();
		if (lockedGroup != null)
		{
			lockedGroup.SetActive(showDaysLeft);
		}

		if (showDaysLeft && daysLeftText != null)
		{
			daysLeftText.text = CharacterManager.instance.GetUnlockDaysLeft(character).ToString();
		}
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}
}
