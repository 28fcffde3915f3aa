using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity adds a Button if one is missing, so the GetComponent lookup in Awake finds one.
/// </summary>
[RequireComponent(typeof(Button))]
public class HapticButton : MonoBehaviour
{
    Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    private void Start()
    {
        if (button)
        {
            // Start runs after Awake has cached the button, so each click then plays the
            // button-press haptic.
            button.onClick.AddListener(() => OnClick());
        }
    }

    private void OnClick()
    {
        HapticFeedback.Instance.PressButton();
    }
}
