/*
 * Clicking the object's collider makes the player robot fire fruit, but only while a player
 * instance exists and isDisplaying is set.
 */
using UnityEngine;

public class SpecialButton : MonoBehaviour
{
    private bool isDisplaying;

    void OnMouseDown()
    {
        PressButton();
    }

    void PressButton()
    {
        if (!CanPressButton())
        {
            return;
        }

        Player.instance.RobotFireFruit();
    }

    private bool CanPressButton()
    {
        return Player.instance && isDisplaying;
    }
}
