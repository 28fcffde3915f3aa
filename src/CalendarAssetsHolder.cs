/*
 * Asset, creatable from the Calendar menu, holding the sprites for unlocked and locked days.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CalendarAssetsHolder", menuName = "Calendar/AssetsHolder", order = 1)]
public class CalendarAssetsHolder : ScriptableObject
{
	public Sprite unlockedDaySprite;
	public Sprite lockedDaySprite;
}
