/*
 * Shows or hides a list of objects according to which special character is selected, reacting to
 * the controller's change event while enabled. Elements are active only when the selection equals
 * the target character and is not NONE, and IsDisplaying reports the last decision.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisibleBasedOnSpecialCharacter : MonoBehaviour
{
    public List<GameObject> visibleElements;
    public SpecialCharactersController.SpecialCharacter targetSpecialCharacter;

    /// <summary>
    /// Starts false and changes only when a change event arrives, so until then IsDisplaying
    /// reports hidden whatever the elements' scene state is.
    /// </summary>
    private bool isDisplaying;

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable stops a disabled object from reacting to
        // the static event.
        SpecialCharactersController.onChangeSpecialCharacter += OnNewCharacterSelected;
    }

    private void OnDisable()
    {
        SpecialCharactersController.onChangeSpecialCharacter -= OnNewCharacterSelected;
    }

    private void OnNewCharacterSelected(SpecialCharactersController.SpecialCharacter specialCharacter)
    {
        CheckDisplay(specialCharacter);
    }

    private void CheckDisplay(SpecialCharactersController.SpecialCharacter specialCharacter =
        SpecialCharactersController.SpecialCharacter.NONE)
    {
        bool shouldDisplay = ShouldDisplay(specialCharacter);
        ToggleDisplay(shouldDisplay);
    }

    private void ToggleDisplay(bool shouldDisplay)
    {
        for (int i = 0; i < visibleElements.Count; i++)
        {
            visibleElements[i].SetActive(shouldDisplay);
        }

        isDisplaying = shouldDisplay;
    }

    private bool ShouldDisplay(SpecialCharactersController.SpecialCharacter specialCharacter =
        SpecialCharactersController.SpecialCharacter.NONE)
    {
        // NONE never displays, even when the target is also NONE.
        if (specialCharacter.Equals(SpecialCharactersController.SpecialCharacter.NONE)) return false;
        return targetSpecialCharacter.Equals(specialCharacter);
    }

    public bool IsDisplaying()
    {
        return isDisplaying;
    }
}
