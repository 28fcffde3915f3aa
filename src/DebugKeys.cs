/*
 * A component with empty Start and Update and a helper that writes each list string as a quoted
 * line ending in a comma.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using DG.Tweening;
using LeapDay;

public class DebugKeys : MonoBehaviour
{

    public DebugKeys()
    {

    }

    void Start()
    {
    }

    void Update()
    {
    }

    void dumpStringList(StreamWriter sw, List<string> l)
    {

        for (int i = 0; i < l.Count; i++)
        {
            sw.WriteLine("\"" + l[i] + "\",");
        }
    }
}
