/*
 * Turns a UI button into a debug toggle chosen by buttonType. Each press flips one setting, either
 * an integer PlayerPrefs key or a flag held by the speedrun, haptic, leaderboard or subscription
 * code. SetButtonVisualState then picks the on or off sprite from that same source. Close and
 * directional types hide the popup instead, and directional types also show a target button. Awake
 * must fetch the Image and Button before Start attaches the click listener and sets the first
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;

public class SwitchDebugButtonCanvas : MonoBehaviour {

    /// <summary>
    /// SetButtonVisualState has no branch for CLOSE_BUTTON, PREVIOUS_BUTTON or NEXT_BUTTON, so
    /// their image is left as assigned.
    /// </summary>
    public enum TYPE
    {
        SELNEVAN,
		FORCE_ADS_ON,
		DISPLAY_LEVEL_NAMES,
        AUTO_SCORE,
        BONUS_ROOM_ON,
        CLOSE_BUTTON,
        PREVIOUS_BUTTON,
        NEXT_BUTTON,
        SPEEDRUN_UNLOCKED,
        HAPTIC_FEEDBACK,
        SPEEDRUN_DEBUG_MODE,
        CUSTOM_LEADERBOARD,
        BUILTIN_LEADERBOARD,
        ENABLE_SUBSCRIPTION,
        FORCE_ACTIVE_VIP,
    }

    public TYPE buttonType;
    public Sprite buttonOn;
    public Sprite buttonOff;

    public GameObject popup;

    /// <summary>
    /// Odin shows this field in the inspector only for the two directional types, which is the same
    /// test OnPressButton uses.
    /// </summary>
    [ShowIf("IsButtonDirectional", true)]
    public GameObject targetDirectionalButton;

    private Image image;
    private Button button;

    /// <summary>
    /// Both components are cached here because Start and every later press use them.
    /// </summary>
    void Awake () {
        image = GetComponent<Image>();
		button = GetComponent<Button>();
	}

    void Start()
    {
        button.onClick.AddListener(() => { OnPressButton(); });

        SetButtonVisualState();
    }

    /// <summary>
    /// Each branch reads one setting and shows the on sprite when the setting is on.
    /// PlayerPrefs.GetInt returns 0 for a missing key, so an unset key shows the off sprite.
    /// </summary>
    private void SetButtonVisualState()
    {
        if (this.buttonType == TYPE.SELNEVAN)
        {
            if (PlayerPrefs.GetInt("DFPL") == 1)
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
        if (buttonType == TYPE.FORCE_ADS_ON)
        {
            if (PlayerPrefs.GetInt("DFAO") == 1)
                image.sprite = buttonOn;
            else image.sprite = buttonOff;
        }
        if (buttonType == TYPE.DISPLAY_LEVEL_NAMES)
        {
            if (PlayerPrefs.GetInt("DDLN") == 1)
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
        if (buttonType == TYPE.AUTO_SCORE)
        {
            if (PlayerPrefs.GetInt("DAS") == 1)
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
        if (buttonType == TYPE.BONUS_ROOM_ON)
        {
            if (PlayerPrefs.GetInt("DBRO") == 1)
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
        if (buttonType == TYPE.SPEEDRUN_UNLOCKED)
        {
            if (Speedrun.IsUnlock())
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
        if (buttonType == TYPE.HAPTIC_FEEDBACK)
        {
            if (HapticFeedback.IsFlagEnabled())
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
        // The button shows on only when the speedrun debug mode is RESTORE. Any other mode shows
        // off.
        if (buttonType == TYPE.SPEEDRUN_DEBUG_MODE)
        {
            if (Speedrun.GetDebugMode().Equals(Speedrun.DebugMode.RESTORE))
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
        if (buttonType == TYPE.CUSTOM_LEADERBOARD)
        {
            if (SpeedrunLeaderboard.IsEnabled())
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
        // Reads the same leaderboard flag as CUSTOM_LEADERBOARD, so these two buttons always show
        // the same state.
        if (buttonType == TYPE.BUILTIN_LEADERBOARD)
        {
            if (SpeedrunLeaderboard.IsEnabled())
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
        if (buttonType == TYPE.ENABLE_SUBSCRIPTION)
        {
            if (PremiumSubscription.IsAvailableSubscriptionForced())
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
        if (buttonType == TYPE.FORCE_ACTIVE_VIP)
        {
            if (PremiumSubscription.IsSubscriptionVIPForced())
                image.sprite = buttonOn;
            else
                image.sprite = buttonOff;
        }
                       
    }

    void OnPressButton()
    {
        // The pref toggles treat only 1 as on, so a missing key or any other value flips to 1.
        // Save writes the change to disk at once.
        if (buttonType == TYPE.SELNEVAN)
        {
            if (PlayerPrefs.GetInt("DFPL") == 1)
                PlayerPrefs.SetInt("DFPL", 0);
            else
                PlayerPrefs.SetInt("DFPL", 1);

            PlayerPrefs.Save();
        }
        if (buttonType == TYPE.FORCE_ADS_ON)
        {
            if (PlayerPrefs.GetInt("DFAO") == 1)
                PlayerPrefs.SetInt("DFAO", 0);
            else
                PlayerPrefs.SetInt("DFAO", 1);

            PlayerPrefs.Save();
        }
        if (buttonType == TYPE.AUTO_SCORE)
        {
            if (PlayerPrefs.GetInt("DAS") == 1)
                PlayerPrefs.SetInt("DAS", 0);
            else
                PlayerPrefs.SetInt("DAS", 1);

            PlayerPrefs.Save();
        }
        if (buttonType == TYPE.BONUS_ROOM_ON)
        {
            if (PlayerPrefs.GetInt("DBRO") == 1)
                PlayerPrefs.SetInt("DBRO", 0);
            else
                PlayerPrefs.SetInt("DBRO", 1);

            PlayerPrefs.Save();
        }
		if (buttonType == TYPE.DISPLAY_LEVEL_NAMES)
		{
			// Turning level names on also sets the current character to 1, stores that in the
			// currentCharacter pref and reapplies the player's animations. Turning them off leaves
			// the character unchanged.
			if (PlayerPrefs.GetInt ("DDLN") == 1) {
				PlayerPrefs.SetInt ("DDLN", 0);
			} else {
				PlayerPrefs.SetInt ("DDLN", 1);
                CharacterManager.instance.CurrentCharacter = 1;
                PlayerPrefs.SetInt("currentCharacter", 1);
                CharacterManager.instance.SetupAnims(Player.instance);
            }

			PlayerPrefs.Save ();
        }
        if (buttonType == TYPE.SPEEDRUN_UNLOCKED)
        {
            if (Speedrun.IsUnlock())
                Speedrun.Lock();
            else
                Speedrun.Unlock();

            PlayerPrefs.Save();
        }

        if (buttonType == TYPE.HAPTIC_FEEDBACK)
        {
            HapticFeedback.ToggleFlag();
        }
        // Any mode other than NORMAL, RESTORE included, is switched back to NORMAL.
        if(buttonType == TYPE.SPEEDRUN_DEBUG_MODE)
        {
            if(Speedrun.GetDebugMode().Equals(Speedrun.DebugMode.NORMAL))
                Speedrun.ChangeDebugMode(Speedrun.DebugMode.RESTORE);
            else
                Speedrun.ChangeDebugMode(Speedrun.DebugMode.NORMAL);

            PlayerPrefs.Save();
        }

        if (buttonType == TYPE.CUSTOM_LEADERBOARD)
        {
            if (SpeedrunLeaderboard.IsEnabled())
                SpeedrunLeaderboard.SetLeaderboardPrefs(false);
            else
                SpeedrunLeaderboard.SetLeaderboardPrefs(true);

            PlayerPrefs.Save();
        }

        // Flips the same leaderboard flag as the CUSTOM_LEADERBOARD branch.
        if (buttonType == TYPE.BUILTIN_LEADERBOARD)
        {
            if (SpeedrunLeaderboard.IsEnabled())
                SpeedrunLeaderboard.SetLeaderboardPrefs(false);
            else
                SpeedrunLeaderboard.SetLeaderboardPrefs(true);

            PlayerPrefs.Save();
        }

        // These two go through PremiumSubscription's own enable, disable and toggle calls, and
        // this method makes no Save call for them.
        if (buttonType == SwitchDebugButtonCanvas.TYPE.ENABLE_SUBSCRIPTION)
        {
            if (PremiumSubscription.IsAvailableSubscriptionForced())
                PremiumSubscription.DisableAvailableForceSubscription();
            else
                PremiumSubscription.EnableAvailableForceSubscription();
        }
        if (buttonType == SwitchDebugButtonCanvas.TYPE.FORCE_ACTIVE_VIP)
        {
            if (PremiumSubscription.IsSubscriptionVIPForced())
                PremiumSubscription.ToggleForcedVIP(false);
            else
                PremiumSubscription.ToggleForcedVIP(true);
        }

        // Closing clears Globals.ignoreRegularButtons so other buttons respond again. If no popup
        // is assigned, nothing happens.
        if (buttonType == TYPE.CLOSE_BUTTON && popup != null)
        {
            Globals.ignoreRegularButtons = false;
            popup.SetActive(false);
        }

        // Directional buttons swap panels: the target button is shown and then this popup is
        // hidden. Both targetDirectionalButton and popup must be set for these types.
        if (IsButtonDirectional()) 
        {
            targetDirectionalButton.SetActive(true);
            popup.SetActive(false);
        }

        // Refreshing after every press keeps the sprite in step with the setting that was just
        // flipped.
        SetButtonVisualState();
	}

    private bool IsButtonDirectional()
    {
        return buttonType.Equals(TYPE.PREVIOUS_BUTTON) || buttonType.Equals(TYPE.NEXT_BUTTON);
    }
}
