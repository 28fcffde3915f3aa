/*
 * Keeps the lock state of special characters in step with the premium subscription saved in prefs.
 * While the component is enabled, three static events (subscription check end, subscription
 * activation and character prefs update) all call RunChecks. RunChecks first rebuilds the list of
 * special character IDs and grants or locks each one, then moves the current character back to the
 * default ID if that character is special and no subscription is active. It relies on the
 * CharacterManager on the same GameObject, fetched in Awake.
 */
using UnityEngine;
using System.Collections.Generic;



[RequireComponent(typeof(CharacterManager))]
public class CharacterSubscription : MonoBehaviour {
    private CharacterManager characterManager;
    private List<int> specialCharactersIDs = new List<int>();
    private const int DEFAULT_NO_SUBSCRIPTION_CHARACTER_ID = 0;

    void OnEnable() {
        IAPurchaser.onSubscriptionCheckEndEvent += RunChecks;
        InAppPurchaseListener.onActivateSubscriptionEvent += RunChecks;
        CharacterManager.onUpdateCharactersPrefs += RunChecks;
    }

    void OnDisable() {
        IAPurchaser.onSubscriptionCheckEndEvent -= RunChecks;
        InAppPurchaseListener.onActivateSubscriptionEvent -= RunChecks;
        CharacterManager.onUpdateCharactersPrefs -= RunChecks;
    }

    void Awake() {
        characterManager = GetComponent<CharacterManager>();
    }

    void RunChecks() {
        // Unity's null check catches a manager that Awake did not find or that has since been
        // destroyed, so the checks below never touch a missing component.
        if (!characterManager) {
            Debug.Log("ERROR!! CharacterManager instance not found, cant check subscription characters");
            return;
        }

        Debug.Log("----CHARACTER SUBSCRIPTION RUN CHECKS");

        CheckSpecialCharactersSubscription();
        CheckCurrentCharacterSubscription();
    }


    private bool ShouldCheckForSpecialCharacters() {
        return true;
    }

    private bool CanUnlockSpecialCharacters() {
        return PremiumSubscription.IsPrefsSubscriptionActive();
    }

    void CheckSpecialCharactersSubscription() {
        if (!ShouldCheckForSpecialCharacters()) return;

        // The list is rebuilt on every run, so IDs from packs that are gone do not linger. The
        // Contains check stops duplicates: two packs with ID 5 give one entry.
        specialCharactersIDs.Clear();

        for (int i = 0; i < characterManager.characterPacks.Count; i++) {
            if (characterManager.characterPacks[i].isSpecialCharacter &&
                !specialCharactersIDs.Contains(characterManager.characterPacks[i].characterID)) {
                specialCharactersIDs.Add(characterManager.characterPacks[i].characterID);
            }
        }

        for (int i = 0; i < specialCharactersIDs.Count; i++) {
            if (CanUnlockSpecialCharacters()) {
                Debug.Log("UNLOCK SPECIAL CHARACTERS");
                characterManager.GrantSpecialCharacter(specialCharactersIDs[i], true);
            } else {
                Debug.Log("LOCK SPECIAL CHARACTERS");
                // Both guards make locking repeatable, so firing several events in a row leaves
                // one locked entry and no unlocked entry.
                if (!characterManager.lockedCharacters.Contains(specialCharactersIDs[i])) {
                    characterManager.AddToLockedCharacters(specialCharactersIDs[i]);
                }

                if (characterManager.unlockedCharacters.Contains(specialCharactersIDs[i])) {
                    characterManager.unlockedCharacters.Remove(specialCharactersIDs[i]);
                }

                // Locked characters get an unlock-days check, but only when the premium
                // subscription is available.
                CheckCharacterUnlockDays(specialCharactersIDs[i]);
            }
        }
    }

    void CheckCurrentCharacterSubscription() {
        if (!PremiumSubscription.IsPrefsSubscriptionActive()) {
            if (IsCurrentCharacterSubscriptionOnly()) {
                // For example, if the current character is special and the subscription has
                // lapsed, CurrentCharacter becomes 0.
                characterManager.CurrentCharacter = DEFAULT_NO_SUBSCRIPTION_CHARACTER_ID;
            }
        }
    }

    bool IsCurrentCharacterSubscriptionOnly() {
        return characterManager.GetCurrentCharacter().isSpecialCharacter;
    }

    void CheckCharacterUnlockDays(int specialCharID) {
        if (!ShouldCheckCharacterUnlockDays()) return;

        CharacterManager.CharacterPack character = CharacterManager.instance.GetCharacterWithIndex(specialCharID);
        CharacterManager.instance.CheckCharacterUnlockDays(character);
    }

    private bool ShouldCheckCharacterUnlockDays() {
        if (!PremiumSubscription.IsAvailable())
            return false;

        return true;
    }
}
