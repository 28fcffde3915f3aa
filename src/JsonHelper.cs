using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// JsonUtility reads only objects, so a JSON array (as the leaderboard file holds its entries) is
/// read inside a wrapper object.
/// </summary>
public static class JsonHelper
{
    [Serializable]
    private class Wrapper<T>
    {
        public List<T> Items;
    }

    public static List<T> FromJsonList<T>(string json)
    {
        if (string.IsNullOrEmpty(json) || json.Trim().Length == 0)
        {
            return new List<T>();
        }

        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"Items\":" + json + "}");

        if (wrapper == null || wrapper.Items == null)
        {
            return new List<T>();
        }

        return wrapper.Items;
    }
}
