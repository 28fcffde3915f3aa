/*
 * Animates a fruit meter while its visibility component reports that it is displayed. The fill and
 * its shadow ease toward the player's fruit fill amount, and a top marker slides between two
 * anchors by the same fraction.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(VisibleBasedOnSpecialCharacter))]
public class MuscleYolkFruitBar : MonoBehaviour
{
    [Header("Fill")]
    public Image fillImage;
    public Image shadowFillImage;
    public float fillSmoothing;

    [Header("Top")]
    public RectTransform topTransform;
    public RectTransform topStartPoint;
    public RectTransform topEndPoint;
    public Animator topAnim;

    private float fruitFillVelocity;
    private VisibleBasedOnSpecialCharacter visibleSpecialCharacter;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void Start()
    {
        visibleSpecialCharacter = GetComponent<VisibleBasedOnSpecialCharacter>();
    }

    private void Update()
    {
        if (ShouldUpdateFruitFill()) CheckFruitFill();
    }

    private bool ShouldUpdateFruitFill()
    {
        return visibleSpecialCharacter.IsDisplaying();
    }

    private void CheckFruitFill()
    {
        float fillAmount = fillImage.fillAmount;
        float targetFruitFill = Player.instance.GetFruitFillAmount();
        // The velocity field carries SmoothDamp's state from frame to frame; fillSmoothing sets
        // roughly how many seconds the fill takes to catch up.
        float newFillAmount = Mathf.SmoothDamp(fillAmount, targetFruitFill, ref fruitFillVelocity, fillSmoothing);
        fillImage.fillAmount = newFillAmount;
        shadowFillImage.fillAmount = newFillAmount;

        // The fill value is used as the lerp fraction, so at 0.5 the top sits halfway between the
        // start and end anchors; Lerp clamps the fraction to the range 0 to 1.
        topTransform.anchoredPosition = Vector3.Lerp(topStartPoint.anchoredPosition, topEndPoint.anchoredPosition,
            newFillAmount);
    }
}
