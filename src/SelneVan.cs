/*
 * True only when the PlayerPrefs integer DFPL is 1; an absent key reads 0, giving false.
 */
using UnityEngine;

public static class SelneVan
{
    public static bool IsActive()
    {
        return (PlayerPrefs.GetInt("DFPL") == 1);
    }
}
