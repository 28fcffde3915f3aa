/*
 * Decides whether a level chunk is discarded for containing forbidden enemies or trap groups.
 * Designers fill date-stamped lists; init flattens each into an output list of entries whose start
 * date the last played day has reached. shouldDiscardThisChunk parses the chunk XML and checks its
 * enemy and trap properties against the forbidden outputs, so init must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;


public class ThemeFilter : MonoBehaviour
{
    /// <summary>
    /// minDate is "*" for always active, or a yyMMdd number compared with the last played day.
    /// </summary>
    [System.Serializable]
    public struct DATESTAMPED_STRING_LIST
    {
        public string minDate;
        public List<string> strings;
    }

    [System.Serializable]
    public struct DATESTAMPED_GAMEOBJECT_LIST
    {
        public string minDate;
        public List<GameObject> gameObjects;
    }

    public List<DATESTAMPED_STRING_LIST> allowedTraps = new List<DATESTAMPED_STRING_LIST>();
    public List<DATESTAMPED_GAMEOBJECT_LIST> allowedEnemies = new List<DATESTAMPED_GAMEOBJECT_LIST>();
    public List<DATESTAMPED_STRING_LIST> forbiddenTraps = new List<DATESTAMPED_STRING_LIST>();
    public List<DATESTAMPED_GAMEOBJECT_LIST> forbiddenEnemies = new List<DATESTAMPED_GAMEOBJECT_LIST>();

    public List<GameObject> allowedEnemiesOutputList = new List<GameObject>();
    public List<string> allowedTrapsOutputList = new List<string>();

    public List<GameObject> forbiddenEnemiesOutputList = new List<GameObject>();
    public List<string> forbiddenTrapsOutputList = new List<string>();

    public void init()
    {
        createTrapListFromMaster(allowedTraps, ref allowedTrapsOutputList);
        createTrapListFromMaster(forbiddenTraps, ref forbiddenTrapsOutputList);
        createEnemyListFromMaster(allowedEnemies, ref allowedEnemiesOutputList);
        createEnemyListFromMaster(forbiddenEnemies, ref forbiddenEnemiesOutputList);
    }

    /// <summary>
    /// Returns true if the first level element has a direct enemy or traps child naming a forbidden
    /// entry. A chunk without a level element is kept.
    /// </summary>
    public bool shouldDiscardThisChunk(string chunkXml)
    {
        bool result = false;

        XmlDocument docChunk = new XmlDocument();
        // With no resolver, external entities referenced by the XML are not fetched.
        docChunk.XmlResolver = null;
        docChunk.LoadXml(chunkXml);
        XmlNodeList levelNodeList = docChunk.GetElementsByTagName("level");

        XmlNode levelElement = null;
        if (levelNodeList.Count > 0)
        {
            levelElement = levelNodeList.Item(0);
        }
        if (levelElement != null)
        {
            foreach (XmlNode unitNode in levelElement.ChildNodes)
            {
                if (unitNode.Name == "enemy")
                {
                    char[] separator = new char[1]
                    {
                        '#'
                    };
                    // Properties hold several names joined by '#'. A missing properties attribute
                    // makes GetNamedItem return null, and the Value access throws.
                    string[] group = unitNode.Attributes.GetNamedItem("properties").Value.Split(separator);
                    string[] array = group;
                    foreach (string p in array)
                    {
                        // Variants fold into one base name so one forbidden GameObject covers them
                        // all: "cactusbig" and "cactussmall" are checked as "cactusmed", and every
                        // GhostPot direction or size as "GhostPotLeft".
                        string p2 = p;
                        if (p == "wallplantR")
                            p2 = "wallplantL";
                        else if (p == "cactussmall") p2 = "cactusmed";
                        else if (p == "cactusbig") p2 = "cactusmed";
                        else if (p == "ghostR") p2 = "ghostL";
                        else if (p == "woolyTrunkySr") p2 = "woolyTrunky";
                        else if (p == "tonguePlantR") p2 = "tonguePlantL";
                        else if (p == "fruitMimicNoStop") p2 = "fruitMimic";
                        else if (p == "GhostPotRight") p2 = "GhostPotLeft";
                        else if (p == "GhostPotUp") p2 = "GhostPotLeft";
                        else if (p == "GhostPotLeftBig") p2 = "GhostPotLeft";
                        else if (p == "GhostPotRightBig") p2 = "GhostPotLeft";
                        else if (p == "GhostPotUpBig") p2 = "GhostPotLeft";
                        else if (p == "eelHoriFirst") p2 = "eelVertFirst";
                        else if (p == "eelTopLeftFirst") p2 = "eelVertFirst";
                        else if (p == "eelBtmRightFirst") p2 = "eelVertFirst";
                        else if (p == "eelTopRightFirst") p2 = "eelVertFirst";
                        else if (p == "eelBtmLeftFirst") p2 = "eelVertFirst";
                        else if (p == "ABRedBot") p2 = "ABBlueBot";


                        // Matching continues after a hit, but the result stays true; enemies are
                        // checked before any trap.
                        if (isEnemyOnList(p2, ref forbiddenEnemiesOutputList))
                        {
                            result = true;
                        }
                    }
                }
            }
        }

        if (result)
            return result;

        if (levelElement != null)
        {
            foreach (XmlNode unitNode in levelElement.ChildNodes)
            {
                if (unitNode.Name == "traps")
                {
                    char[] separator = new char[1]
                    {
                        '#'
                    };
                    string[] group = unitNode.Attributes.GetNamedItem("properties").Value.Split(separator);
                    foreach (string p in group)
                    {

                        // Trap groups are compared unfolded, and the first forbidden one returns
                        // at once.
                        if (isTrapGroupOnList(p, ref forbiddenTrapsOutputList))
                        {
                            result = true;
                            return result;
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Rebuilds result from scratch from each list whose minDate is "*" or not after the last
    /// played day. With day 160514, a list dated 160601 is skipped and one dated 160501 is added;
    /// duplicates are kept.
    /// </summary>
    public void createEnemyListFromMaster(List<DATESTAMPED_GAMEOBJECT_LIST> master, ref List<GameObject> result, bool useOverride = false)
    {
        string tmpTodayDateNum = "160514";
        tmpTodayDateNum = Globals.lastPlayedDay.ToString("yyMMdd");

        result.Clear();
        for (int i = 0; i < master.Count; i++)
        {
            bool active = false;
            if (master[i].minDate == "*")
            {
                active = true;
            }
            else if (Int32.Parse(master[i].minDate) <= Int32.Parse(tmpTodayDateNum))
            {
                active = true;
            }
            if (active)
            {
                if (master[i].gameObjects != null)
                {
                    result.AddRange(master[i].gameObjects);
                }
            }
        }

    }

    public bool createTrapListFromMaster(List<DATESTAMPED_STRING_LIST> master, ref List<string> result)
    {
        string tmpTodayDateNum = "160514";
        tmpTodayDateNum = Globals.lastPlayedDay.ToString("yyMMdd");

        result.Clear();
        for (int i = 0; i < master.Count; i++)
        {
            bool active = false;
            if (master[i].minDate == "*")
            {
                active = true;
            }
            else if (Int32.Parse(master[i].minDate) <= Int32.Parse(tmpTodayDateNum))
            {
                active = true;
            }
            if (active)
            {
                if (master[i].strings != null)
                {
                    result.AddRange(master[i].strings);
                }
            }
        }


        return false;
    }

    public bool isEnemyOnList(string enemyName, ref List<GameObject> list)
    {
        for (int j = 0; j < list.Count; ++j)
        {
            // Exact, case-sensitive match on the GameObject's name, so folded names must equal
            // those names.
            if (list[j].name == enemyName)
                return true;
        }
        return false;
    }

    public bool isTrapGroupOnList(string trapGroupName, ref List<string> list)
    {
        // A "deathlock" group counts as forbidden whatever the list holds.
        if (trapGroupName == "deathlock")
            return true;

        return list.Contains(trapGroupName);
    }
}
