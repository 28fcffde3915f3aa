/*
 * Tints a set of UI images on pointer down and restores them a set delay after pointer up, with
 * the delay counted in Update. ColorEnable and ColorDisable set the not-pressed or the disabled
 * tint directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ConnectButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public Image[] targetImages;
    public Color pressedColor;
    public Color notPressedColor;
    public Color disabledColor;
    public float transitionDelay;

    private bool transitionActive;
    private float transitionTimer;

    public void OnPointerDown(PointerEventData eventData)
    {
        OnPressStart();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OnPressEnd();
    }
	
	// Update is called once per frame
	void Update () {
        if (transitionActive)
        {
            CheckPressEnd();
        }
	}

    void OnPressStart()
    {
        for(int i=0;i<this.targetImages.Length;i++)
        {
            this.targetImages[i].color = pressedColor;
        }
    }

    void OnPressEnd()
    {
        transitionTimer = 0.0f;
        // Release only arms the timer; Update then calls CheckPressEnd every frame until more than
        // transitionDelay seconds of Time.deltaTime have accumulated.
        transitionActive = true;
    }

    void CheckPressEnd()
    {
        transitionTimer += Time.deltaTime;
        if (transitionTimer > transitionDelay)
        {
            PressEndFinish();
        }
    }

    void PressEndFinish()
    {
        // Clearing transitionActive stops Update from checking the timer until the next release.
        transitionTimer = 0.0f;
        transitionActive = false;
        for (int i = 0; i < this.targetImages.Length; i++)
        {
            this.targetImages[i].color = notPressedColor;
        }
    }

    void ChangeColor(Color newColor)
    {
        for (int i = 0; i < this.targetImages.Length; i++)
        {
            this.targetImages[i].color = newColor;
        }
    }

    public void ColorEnable()
    {
        ColorNotPress();
    }

    public void ColorDisable()
    {
        ChangeColor(disabledColor);
    }

    void ColorPress()
    {
        ChangeColor(pressedColor);
    }

    void ColorNotPress()
    {
        ChangeColor(notPressedColor);
    }
}
