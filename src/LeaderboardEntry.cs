/*
 * Displays one leaderboard row. Init sizes the row and its fonts by rank, fills in the name and
 * formatted time, then highlights the row if the entry's id matches the current user. Awake must
 * run first, because it caches the RectTransform and the starting color and scale that every
 * highlight reset restores.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using DG.Tweening;

public class LeaderboardEntry : MonoBehaviour
{
    [Header("Texts")]
    public Text textRank;
    public Text textName;
    public Text textTime;

    [Header("Current User Highlight")]
    public Image backgroundImage;
    [FormerlySerializedAs("currentUserColor")] public Color highlightColor;
    public float highlightScaleValue = 1.1f;
    public float highlightTimeStep = 1f;
    [FormerlySerializedAs("currentUserCurve")] public AnimationCurve highlightCurve;

    private int rank;
    private RectTransform rectTransform;
    private Color defaultColor;
    private Vector3 defaultScale;

    /// <summary>
    /// Captures the defaults before any highlight changes them, so a reused row can be returned to
    /// its plain look.
    /// </summary>
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        defaultColor = backgroundImage.color;
        defaultScale = rectTransform.localScale;
    }

    public struct Dimensions
    {
        public float height;
        public int rankFontSize;
        public int nameFontSize;
        public int timeFontSize;

        public Dimensions(float _height, int _rankFontSize, int _nameFontSize, int _timeFontSize)
        {
            height = _height;
            rankFontSize = _rankFontSize;
            nameFontSize = _nameFontSize;
            timeFontSize = _timeFontSize;
        }
    }



    /// <summary>
    /// Safe to call again on the same row, because each step overwrites what an earlier call set.
    /// </summary>
    public void Init(int _rank, LeaderboardEntryData data)
    {
        RefreshRank(_rank);
        RefreshText(data);
        CheckID(data);
    }

    private void RefreshRank(int _rank)
    {
        rank = _rank;
        textRank.text = LeaderboardEntryData.GetRankFormat(rank);

        LeaderboardEntry.Dimensions dim = LeaderboardEntryData.GetDimensions(rank);
        // Only the height changes; the width stays as the layout set it.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, dim.height);
        textRank.fontSize = dim.rankFontSize;
        textName.fontSize = dim.nameFontSize;
        textTime.fontSize = dim.timeFontSize;
    }

    private void RefreshText(LeaderboardEntryData data)
    {
        textName.text = data.name;
        textTime.text = Speedrun.GetTextTimeFormat(data.time, Speedrun.TimeFormat.INCLUDE_FRACTION);
    }

    public static bool IsIDFromCurrentUser(string id)
    {
        string userID = "123456789";
        // A null id throws here, so every entry must carry an id.
        return id.Equals(userID);
    }

    private void CheckID(LeaderboardEntryData data)
    {
        // Stops any running tween first, or a looping scale left from an earlier highlighted entry
        // would keep playing after the reset.
        rectTransform.DOKill();
        rectTransform.localScale = defaultScale;
        backgroundImage.color = defaultColor;
        if (IsIDFromCurrentUser(data.id))
        {
            backgroundImage.color = highlightColor;

            // SetLoops(-1, Yoyo) repeats forever, growing to highlightScaleValue and shrinking
            // back every highlightTimeStep seconds until the next CheckID stops it.
            rectTransform.DOScale(Vector3.one * highlightScaleValue, highlightTimeStep)
                .SetEase(highlightCurve).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
