/*
 * Watches the selected character every frame and switches the player's special-character mode when
 * it changes. Update polls CharacterManager, a changed pack becomes a SpecialCharacter value, and
 * ChangeActiveSpecialCharacter deactivates the old mode on the Player, raises
 * onChangeSpecialCharacter, then activates the new one. The last seen pack and the current mode
 * persist on this component between frames.
 */
using UnityEngine;

[RequireComponent(typeof(Player))]
public class SpecialCharactersController : MonoBehaviour
{
    /// <summary>
    /// Gate read by IsSpecialCharacterEnable; when false, CheckSpecialCharacters returns before
    /// touching CharacterManager.
    /// </summary>
    private static bool SPECIAL_CHARACTERS_ENABLE = true;
    public delegate void OnChangeSpecialCharacter(SpecialCharacter specialCharacter);
    public static event OnChangeSpecialCharacter onChangeSpecialCharacter;

    public enum SpecialCharacter { NONE, SUPER_YOLK, ROBOT_YOLK, MUSCLE_YOLK, LENGTH };

    [System.Serializable]
    public struct UnlockData
    {
        public string prefsKey;
        public int daysUnlock;
    }

    private SpecialCharacter currentSpecialCharacter;
    private CharacterManager.CharacterPack lastActiveCharacter;
    private Player player;

    #region UNITY_METHODS
    private void Awake()
    {
        player = GetComponent<Player>();
    }

    private void Update()
    {
        CheckSpecialCharacters();
    }
    #endregion UNITY_METHODS
    private void CheckSpecialCharacters()
    {
        if (!IsSpecialCharacterEnable())
        {
            return;
        }

        CharacterManager.CharacterPack currentCharacter = CharacterManager.instance.GetCurrentCharacter();

        // Only a pack that differs from the one seen last goes on, so the switch runs once per
        // change rather than every frame.
        if (currentCharacter.Equals(lastActiveCharacter))
        {
            return;
        }

        lastActiveCharacter = currentCharacter;

        Debug.Log("New current Character name: " + currentCharacter.characterName);

        ChangeActiveSpecialCharacter(currentCharacter.isSpecialCharacter ? currentCharacter.specialCharacter : SpecialCharacter.NONE);
    }

    public bool IsCurrentCharacterSpecial()
    {
        return CharacterManager.instance.GetCurrentCharacter().isSpecialCharacter;
    }

    private bool IsSpecialCharacterEnable()
    {
        return SPECIAL_CHARACTERS_ENABLE;
    }

    private void ChangeActiveSpecialCharacter(SpecialCharacter newSpecialCharacter)
    {
        // currentSpecialCharacter starts as NONE, the enum's first value, so if an ordinary
        // character is the first one seen, this just logs and returns. NONE and LENGTH have no
        // case in either switch.
        if (currentSpecialCharacter.Equals(newSpecialCharacter))
        {
            Debug.Log("Current Special Character is equal to New Special Character");
            return;
        }

        switch (currentSpecialCharacter)
        {
            case SpecialCharacter.SUPER_YOLK:
                player.DeactivateSuperYolk();
                break;
            case SpecialCharacter.ROBOT_YOLK:
                player.DeactivateRobotYolk();
                break;
            case SpecialCharacter.MUSCLE_YOLK:
                player.DeactivateMuscleYolk();
                break;
        }

        currentSpecialCharacter = newSpecialCharacter;

        Debug.Log("New Special Character: " + newSpecialCharacter);

        // Listeners get the new value after the old mode is deactivated but before the new one is
        // activated.
        if(onChangeSpecialCharacter != null)
        {
            onChangeSpecialCharacter(newSpecialCharacter);
        }

        switch (currentSpecialCharacter)
        {
            case SpecialCharacter.SUPER_YOLK:
                player.ActivateSuperYolk();
                break;
            case SpecialCharacter.ROBOT_YOLK:
                player.ActivateRobotYolk();
                break;
            case SpecialCharacter.MUSCLE_YOLK:
                player.ActivateMuscleYolk();
                break;
        }
    }
}
