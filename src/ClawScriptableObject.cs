/*
 * Defines a serializable per-day record holding a hiscore and a world number, plus a
 * ScriptableObject asset that keeps a list of these records.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class DayScriptableObjectClass
{
    [SerializeField]
    public string day;
    [SerializeField]
    public int hiscore;
    [SerializeField]
    public int world;

    public DayScriptableObjectClass(string d, int h, int w)
    {
        day = d;
        hiscore = h;
        world = w;
    }

}


[Serializable]
public class ClawScriptableObjectClass : ScriptableObject
{
    public List<DayScriptableObjectClass> days = new List<DayScriptableObjectClass>();
}
