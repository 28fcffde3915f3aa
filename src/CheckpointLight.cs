/*
 * On Start, picks the VIP frames when PremiumSubscription reports available, else the premium
 * frames, and hands them to the sibling AnimatedElement.
 */
using UnityEngine;

[RequireComponent(typeof(AnimatedElement))]
public class CheckpointLight : MonoBehaviour
{
    [Header("Premium Light")]
    public Sprite[] premiumLightFrames;

    [Header("VIP Light")]
    public Sprite[] vipLightFrames;

    private AnimatedElement animatedElement;

    private void Awake()
    {
        animatedElement = GetComponent<AnimatedElement>();
    }

    private void Start()
    {
        CheckState();
    }

    private void CheckState()
    {
        var _frames = PremiumSubscription.IsAvailable() ? vipLightFrames : premiumLightFrames;

        animatedElement.ReplaceFrames(_frames);
    }
}
