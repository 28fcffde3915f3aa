using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// DOTween shortcuts that take their settings from inspector values.
/// </summary>
public static class DotweenHelper
{
    // The settings of a punch, as DOPunchScale takes them
    [Serializable]
    public class PunchValues
    {
        public Vector3 punch = new Vector3(0.3f, 0.3f, 0.3f);
        public float duration = 0.5f;
        public int vibrato = 10;
        public float elasticity = 0.5f;
    }

    public static class DO
    {
        // Unset values punch with the defaults above
        public static Tween PunchScale(RectTransform target, PunchValues values)
        {
            if (values == null) values = new PunchValues();

            return target.DOPunchScale(values.punch, values.duration, values.vibrato, values.elasticity);
        }
    }
}
