/*
 * Runs a debug export one day at a time. While the export start date is not past the end date,
 * Start schedules LoadLevel, which seeds both random generators from that day, advances the start
 * date and loads the level scene. Otherwise two closing braces are appended to a text file.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.IO;

public class DebugChunksNamesGenerator : MonoBehaviour {

    public DebugChunksNamesGenerator()
    {
    }

    void Start()
    {
        if (Globals.DEBUG_EXPORT_CHUNKS_START <= Globals.DEBUG_EXPORT_CHUNKS_END)
        {
            // Invoke delays LoadLevel by half a second, and lastClickedDay is set on the next
            // line. LoadLevel therefore reads the new day when it computes the seed.
            Invoke("LoadLevel", 0.5f);

            Globals.lastClickedDay = Globals.lastPlayedDay = Globals.DEBUG_EXPORT_CHUNKS_START;
        }
        else
        {
            StreamWriter sw = new StreamWriter(Application.persistentDataPath + "level_defs.txt", true);

            sw.WriteLine("}");
            sw.WriteLine("}");

            sw.Close();


            Debug.Log("!!! FINISHED");
        }
    }

    private void LoadLevel()
    {
        DateTime d = Globals.DEBUG_EXPORT_CHUNKS_START;

        int dailySeed = Globals.getSeed(Globals.lastClickedDay);
        Debug.Log("SEED INIT:" + dailySeed);
        Globals.enemyRNG.initSeed(dailySeed);
        Globals.levelRNG.initSeed(dailySeed);

        Globals.lastPlayedDay = new DateTime(d.Year, d.Month, d.Day);

        Globals.DEBUG_EXPORT_CHUNKS_START = Globals.DEBUG_EXPORT_CHUNKS_START.AddDays(1);

        Level.LoadLevelScene();
    }
}
