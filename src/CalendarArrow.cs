/*
 * A tappable calendar arrow. It passes a press on to the delegate its owner assigned, with haptic
 * feedback, and copies a year number and a fade alpha onto the attached number display.
 */
using UnityEngine;

public class CalendarArrow : MonoBehaviour {

    public bool arrowDown;

    public GameObject yearPrefab;

    public CalendarController.arrowPressedDelegate del;

    void OnMouseDown()
    {

        // Presses are dropped while a calendar popup is open.
        if (CalendarPopUp.popupBeingDisplayed)
        {
            return;
        }
        if (del != null)
        {
            HapticFeedback.Instance.PressButton();
            del();
        }
           
    }

    public void setYear(int year)
    {
        if (yearPrefab)
        {
            yearPrefab.GetComponent<NumberComponent>().SetNumber(year);
        }
    }

    public void setAlpha(float a)
    {
        Color c = new Color(1f, 1f, 1f, a);
        GetComponent<SpriteRenderer>().color = c;
        yearPrefab.GetComponent<NumberComponent>().setAlpha(a);
    }
}
