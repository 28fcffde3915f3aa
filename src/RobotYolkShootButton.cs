using UnityEngine;

public class RobotYolkShootButton : MonoBehaviour
{
    public void PressButtonShoot()
    {
        // Only works when the player and the character manager exist and the current character is
        // RobotYolk.
        if (!CanPressButton())
            return;

        //BIG FIX. ONLY A BIG FIX BC STUPID CAN'T FIX ANOTHER QUICK WAY
        if (!Player.instance.HaveFruits() && IngameUI.instance)
            IngameUI.instance.FlashFruitCounterRed();

        // Firing is still attempted with no fruits. The red flash is only feedback.
        Player.instance.RobotFireFruit();
    }

    private bool CanPressButton()
    {
        return Player.instance && CharacterManager.instance && CharacterManager.instance.GetCurrentCharacter().IsCharacterRobotYolk();
    }
}
