/*
 * Builds the chunk layout of a 49-slot level and stores it in newLevelChunks. fillBaseChunks
 * allocates the array, places the fixed chunks and the checkpoints, and queues the 24 free medium
 * slots in medChunksUnused. prepare picks which enemies and traps the level features. The fill
 * methods then pull chunk paths from chunksNotUsed by difficulty and element type and write them
 * into slots through setChunk. checkAndOverrideChunks renames slots for debug test flags or
 * date-matched overrides. Every random pick draws from the shared Globals.levelRNG, so adding,
 * removing or reordering a draw changes every later pick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Level : MonoBehaviour
{

    /// <summary>
    /// Overwrites the name field of entries in newLevelChunks, so newLevelChunks must already be
    /// allocated. Any slot changed here loses whatever a fill method put there.
    /// </summary>
    public void checkAndOverrideChunks()
    {
        // The flags are tested in this order and only the first true one applies. When none is
        // set, the date-based overrides in the final else branch run instead.
        if (Globals.testAllElements)
        {
            //FOR DEBUG - TEST ALL ELEMENTS
            int counter = 0;
            // Each debug branch walks the slots in index order and hands out the test list's
            // entries one by one. For example, with 3 entries in testAllTraps, the first three
            // non-checkpoint slots are renamed and every later slot keeps its name.
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                // Checkpoint slots are skipped, so checkpoints stay in place. The counter check
                // stops renaming once the test list runs out, and a test list longer than the free
                // slots is cut short.
                if (!newLevelChunks[i].isCheckpoint && counter < testAllTraps.Count)
                {
                    // Only the name is replaced. The slot's checkpoint data stays as it was set
                    // earlier.
                    newLevelChunks[i].name = testAllTraps[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.testAllEnemies)
        {
            //FOR DEBUG - TEST ALL ENEMIES
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < testAllEnemies.Count)
                {
                    newLevelChunks[i].name = testAllEnemies[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.test3Bday)
        {
            //FOR DEBUG - TEST 3 BDAY ELEMENTS
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < test3Bday.Count)
                {
                    newLevelChunks[i].name = test3Bday[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.testNewEnemiesEasy)
        {
            //FOR DEBUG
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < testNewEnemiesEasy.Count)
                {
                    newLevelChunks[i].name = testNewEnemiesEasy[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.testNewEnemies1)
        {
            //FOR DEBUG
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < testNewEnemies1.Count)
                {
                    newLevelChunks[i].name = testNewEnemies1[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.testNewEnemies2)
        {
            //FOR DEBUG
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < testNewEnemies2.Count)
                {
                    newLevelChunks[i].name = testNewEnemies2[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.testNewEnemies3)
        {
            //FOR DEBUG
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < testNewEnemies3.Count)
                {
                    newLevelChunks[i].name = testNewEnemies3[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.testNewEnemiesHard)
        {
            //FOR DEBUG
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < testNewEnemiesHard.Count)
                {
                    newLevelChunks[i].name = testNewEnemiesHard[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.testAllCasino1)
        {
            //FOR DEBUG - TEST ALL CASINO ELEMENTS
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < testAllCasino1.Count)
                {
                    newLevelChunks[i].name = testAllCasino1[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.testAllCasino2)
        {
            //FOR DEBUG - TEST ALL CASINO ELEMENTS
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < testAllCasino2.Count)
                {
                    newLevelChunks[i].name = testAllCasino2[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.testAllCasino3)
        {
            //FOR DEBUG - TEST ALL CASINO ELEMENTS
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < testAllCasino3.Count)
                {
                    newLevelChunks[i].name = testAllCasino3[counter].name;
                    counter++;
                }
            }
        }
        else if (Globals.testAllABBots)
        {
            //FOR DEBUG - TEST ALL AB BOTS METAL
            int counter = 0;
            for (int i = 0; i < newLevelChunks.Length; i++)
            {
                if (!newLevelChunks[i].isCheckpoint && counter < testAllABBots.Count)
                {
                    newLevelChunks[i].name = testAllABBots[counter].name;
                    counter++;
                }
            }
        }
        else
        {
            // The override key is the last played day formatted as a six-digit yyMMdd string, and
            // it is compared to each entry's date as plain text.
            string todaysDatePath = Globals.lastPlayedDay.ToString("yyMMdd");
            for (int i = 0; i < overrideChunksNew.Count; i++)
            {
                // Every entry whose date matches is applied, not just the first one. When two
                // matching entries target the same slot, the later entry wins.
                if (todaysDatePath == overrideChunksNew[i].date)
                {
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                    {
                        Debug.Log(">>>>>>>>>>>>>>> same: " + todaysDatePath);
                    }
                    for (int j = 0; j < overrideChunksNew[i].chunks.Count; j++)
                    {
                        // chunkNr is used directly as an index into newLevelChunks, so it must lie
                        // within 0 to 48 or this throws. The stored chunkPath becomes the slot's
                        // name.
                        newLevelChunks[overrideChunksNew[i].chunks[j].chunkNr].name = overrideChunksNew[i].chunks[j].chunkPath;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the level's featured enemies and traps. It resets the chosen lists and
    /// EnemyInstancer's preselection, records the must-have elements, and tops each kind up to
    /// three with random picks.
    /// </summary>
    public void prepare()
    {
        int currentNumberOfEnemies = 0;
        int currentNumberOfTraps = 0;
        extraRandomElements.Clear();
        chosenEnemies.Clear();
        chosenTraps.Clear();
        EnemyInstancer.instance.preselectedEnemies.Clear();
        EnemyInstancer.instance.preselectedTrapGroups.Clear();
        // The must-have elements are counted by type. Entries whose type is neither enemy nor trap
        // are ignored here.
        for (int i = 0; i < whatWeWantSet.mustHaveElements.Count; i++)
        {
            if (whatWeWantSet.mustHaveElements[i].elementType == ELEMENT_TYPE.ELEMENT_ENEMY)
            {
                currentNumberOfEnemies++;
                // A must-have enemy still counts toward the limit of three even when
                // findEnemyObject returns null. It is only left out of preselectedEnemies.
                GameObject go = EnemyInstancer.instance.findEnemyObject(whatWeWantSet.mustHaveElements[i].elementName);
                if (go != null)
                {
                    EnemyInstancer.instance.preselectedEnemies.Add(go);
                }
            }
            else if (whatWeWantSet.mustHaveElements[i].elementType == ELEMENT_TYPE.ELEMENT_TRAP)
            {
                currentNumberOfTraps++;
                EnemyInstancer.instance.preselectedTrapGroups.Add(whatWeWantSet.mustHaveElements[i].elementName);
            }
        }
        // numberOfEnemies and numberOfTraps hold only the must-have counts, not the random picks
        // added below.
        numberOfEnemies = currentNumberOfEnemies;
        numberOfTraps = currentNumberOfTraps;
        if (GlobalDebug.instance.LOG_FILL_CHUNKS)
        {
            Debug.Log("########## Traps:" + currentNumberOfTraps + " / enemies:" + currentNumberOfEnemies);
        }

        //choose random 3-numberOfEnemies - enemies
        //choose random 3-numberOfEnemies - traps
        List<ELEMENT_NEEDED> whatWeCanSpawnListTraps = new List<ELEMENT_NEEDED>(whatWeWantSet.trapElements);
        // Copies of the candidate lists are made so that the RemoveAt calls below never change
        // whatWeWantSet.
        List<ELEMENT_NEEDED> whatWeCanSpawnListEnemies = new List<ELEMENT_NEEDED>(whatWeWantSet.enemyElements);
        // For example, one must-have enemy leaves room for two random ones. With three or more
        // must-haves the result is zero or less, and the loop does not run.
        int howManyEnemiesChosen = 3 - currentNumberOfEnemies;
        for (int i = 0; i < howManyEnemiesChosen && whatWeCanSpawnListEnemies.Count > 0; i++)
        {
            // The random index selects from the candidates still left in the copy.
            int whichElement = Globals.levelRNG.Range(0, whatWeCanSpawnListEnemies.Count);
            chosenEnemies.Add(whatWeCanSpawnListEnemies[whichElement]);

            GameObject go = EnemyInstancer.instance.findEnemyObject(whatWeCanSpawnListEnemies[whichElement].elementName);
            if (go != null)
            {
                EnemyInstancer.instance.preselectedEnemies.Add(go);
            }

            // Removing the pick prevents the same element from being chosen twice. The loop
            // condition also stops early when the candidates run out.
            whatWeCanSpawnListEnemies.RemoveAt(whichElement);
        }
        // Traps follow the same top-up rule as enemies, using the same RNG after the enemy draws.
        int howManyTrapsChosen = 3 - currentNumberOfTraps;
        for (int i = 0; i < howManyTrapsChosen && whatWeCanSpawnListTraps.Count > 0; i++)
        {
            int whichElement = Globals.levelRNG.Range(0, whatWeCanSpawnListTraps.Count);
            chosenTraps.Add(whatWeCanSpawnListTraps[whichElement]);
            EnemyInstancer.instance.preselectedTrapGroups.Add(whatWeCanSpawnListTraps[whichElement].elementName);
            whatWeCanSpawnListTraps.RemoveAt(whichElement);
        }
    }

    /// <summary>
    /// Places the chunks for each listed element into random free medium slots, up to that
    /// element's howMany, using the same loop as fillMediumChunks2.
    /// </summary>
    public void fillMediumChunksWithGivenList(List<ELEMENT_NEEDED> listToProcess)
    {
        for (int i = 0; i < listToProcess.Count; i++)
        {
            int howMany = listToProcess[i].howMany;
            // The loop stops when either the free slots or the requested count runs out, so an
            // element may receive fewer than howMany chunks.
            while (medChunksUnused.Count > 0 && howMany > 0)
            {
                // findAndUseChunk supplies a chunk path for the type, name and difficulty, or
                // returns null when it has none left.
                string chunkToProcess = findAndUseChunk(listToProcess[i].elementType, listToProcess[i].elementName, listToProcess[i].difficulty);
                if (chunkToProcess != null)
                {
                    // The target slot is drawn at random from the slots still free, so the order
                    // of elements in the list does not decide their positions.
                    int whatChunk = Globals.levelRNG.Range(0, medChunksUnused.Count);
                    setChunk(medChunksUnused[whatChunk].index, chunkToProcess, medChunksUnused[whatChunk].isCheckpoint,
                        medChunksUnused[whatChunk].checkpointNumber, medChunksUnused[whatChunk].isCheckpoint, 0, BONUS_ROOM.NONE);
                    // Removing the slot once it is filled keeps it from being written twice.
                    medChunksUnused.RemoveAt(whatChunk);
                    howMany--;
                }
                else
                {
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                    {
                        Debug.Log("No more chunks!");
                    }
                    // When no chunk is found, the loop moves on to the next element instead of
                    // retrying.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Fills the medium slots in priority order: must-have elements first, then the random enemies
    /// and traps chosen by prepare, then neutral filler until no slots are left. Run prepare first
    /// so chosenEnemies and chosenTraps are current.
    /// </summary>
    public void fillMediumChunks2()
    {
        int currentNumberOfEnemies = 0;
        int currentNumberOfTraps = 0;

        for (int i = 0; i < whatWeWantSet.mustHaveElements.Count; i++)
        {
            // howMany is a local countdown, so the element definitions in whatWeWantSet are not
            // changed.
            int howMany = whatWeWantSet.mustHaveElements[i].howMany;
            if (whatWeWantSet.mustHaveElements[i].elementType == ELEMENT_TYPE.ELEMENT_ENEMY)
            {
                currentNumberOfEnemies++;
            }
            else if (whatWeWantSet.mustHaveElements[i].elementType == ELEMENT_TYPE.ELEMENT_TRAP)
            {
                currentNumberOfTraps++;
            }

            // Must-haves are placed before anything else, so they get the first claim on the
            // limited medium slots.
            while (medChunksUnused.Count > 0 && howMany > 0)
            {
                if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("looking for:" + whatWeWantSet.mustHaveElements[i].elementName);
                string chunkToProcess = findAndUseChunk(whatWeWantSet.mustHaveElements[i].elementType, whatWeWantSet.mustHaveElements[i].elementName, whatWeWantSet.mustHaveElements[i].difficulty);
                if (chunkToProcess != null)
                {
                    int whatChunk = Globals.levelRNG.Range(0, medChunksUnused.Count);
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("added wanted chunk:" + whatWeWantSet.mustHaveElements[i].elementName + "/" + chunkToProcess + " @" + medChunksUnused[whatChunk].index);
                    setChunk(medChunksUnused[whatChunk].index, chunkToProcess, medChunksUnused[whatChunk].isCheckpoint,
                        medChunksUnused[whatChunk].checkpointNumber, medChunksUnused[whatChunk].isCheckpoint, 0, BONUS_ROOM.NONE);
                    medChunksUnused.RemoveAt(whatChunk);
                    howMany--;
                    // The used chunk path is removed from the pool entries in chunksNotUsed, which
                    // keeps later lookups from returning it again.
                    removeChunkFromAllEntries(chunkToProcess, chunksNotUsed);
                }
                else
                {
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("No more chunks!");
                    break;
                }
            }
        }
        // The enemies chosen by prepare are placed next, using the same slot and chunk steps as
        // the must-have pass.
        for (int i = 0; i < chosenEnemies.Count; i++)
        {
            int howMany = chosenEnemies[i].howMany;
            while (medChunksUnused.Count > 0 && howMany > 0)
            {
                if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("looking for:" + chosenEnemies[i].elementName);
                string chunkToProcess = findAndUseChunk(chosenEnemies[i].elementType, chosenEnemies[i].elementName, chosenEnemies[i].difficulty);
                if (chunkToProcess != null)
                {
                    int whatChunk = Globals.levelRNG.Range(0, medChunksUnused.Count);
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("added wanted chunk:" + chosenEnemies[i].elementName + "/" + chunkToProcess + " @" + medChunksUnused[whatChunk].index);
                    setChunk(medChunksUnused[whatChunk].index, chunkToProcess, medChunksUnused[whatChunk].isCheckpoint,
                        medChunksUnused[whatChunk].checkpointNumber, medChunksUnused[whatChunk].isCheckpoint, 0, BONUS_ROOM.NONE);
                    medChunksUnused.RemoveAt(whatChunk);
                    howMany--;
                    removeChunkFromAllEntries(chunkToProcess, chunksNotUsed);
                }
                else
                {
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("No more chunks!");
                    break;
                }
            }
        }
        // Traps chosen by prepare are placed last among the featured elements.
        for (int i = 0; i < chosenTraps.Count; i++)
        {
            int howMany = chosenTraps[i].howMany;
            while (medChunksUnused.Count > 0 && howMany > 0)
            {
                if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("looking for:" + chosenTraps[i].elementName);
                string chunkToProcess = findAndUseChunk(chosenTraps[i].elementType, chosenTraps[i].elementName, chosenTraps[i].difficulty);
                if (chunkToProcess != null)
                {
                    int whatChunk = Globals.levelRNG.Range(0, medChunksUnused.Count);
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("added wanted chunk:" + chosenTraps[i].elementName + "/" + chunkToProcess + " @" + medChunksUnused[whatChunk].index);
                    setChunk(medChunksUnused[whatChunk].index, chunkToProcess, medChunksUnused[whatChunk].isCheckpoint,
                        medChunksUnused[whatChunk].checkpointNumber, medChunksUnused[whatChunk].isCheckpoint, 0, BONUS_ROOM.NONE);
                    medChunksUnused.RemoveAt(whatChunk);
                    howMany--;
                }
                else
                {
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("No more chunks!");
                    break;
                }
            }
        }
        // Every remaining free slot is filled with a neutral chunk, until the slots or the chunks
        // run out.
        while (medChunksUnused.Count > 0)
        {
            // Filler chunks are requested with no element type and difficulty 1.
            string newChunk = findAndUseChunk(ELEMENT_TYPE.ELEMENT_NONE, string.Empty, 1);
            if (newChunk != null)
            {
                int whatChunk = Globals.levelRNG.Range(0, medChunksUnused.Count);
                if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("added normal chunk:" + newChunk + " @" + medChunksUnused[whatChunk].index);
                setChunk(medChunksUnused[whatChunk].index, newChunk, medChunksUnused[whatChunk].isCheckpoint, medChunksUnused[whatChunk].checkpointNumber, medChunksUnused[whatChunk].isCheckpoint, 0, BONUS_ROOM.NONE);
                medChunksUnused.RemoveAt(whatChunk);
            }
            else
            {
                if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("No more normal chunks!");
                break;
            }
        }
    }

    /// <summary>
    /// Same two-stage fill as fillMediumChunks2, except the featured elements come from the single
    /// whatWeWant list. Filler chunks are also removed from chunksNotUsed here.
    /// </summary>
    public void fillMediumChunks()
    {
        for (int i = 0; i < whatWeWant.Count; i++)
        {
            int howMany = whatWeWant[i].howMany;
            while (medChunksUnused.Count > 0 && howMany > 0)
            {
                string chunkToProcess = findAndUseChunk(whatWeWant[i].elementType, whatWeWant[i].elementName, whatWeWant[i].difficulty);
                if (chunkToProcess != null)
                {
                    int whatChunk = Globals.levelRNG.Range(0, medChunksUnused.Count);
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("added wanted chunk:" + whatWeWant[i].elementName + "/" + chunkToProcess + " @" + medChunksUnused[whatChunk].index);
                    setChunk(medChunksUnused[whatChunk].index, chunkToProcess, medChunksUnused[whatChunk].isCheckpoint, medChunksUnused[whatChunk].checkpointNumber, medChunksUnused[whatChunk].isCheckpoint, 0, BONUS_ROOM.NONE);
                    medChunksUnused.RemoveAt(whatChunk);
                    howMany--;
                    removeChunkFromAllEntries(chunkToProcess, chunksNotUsed);
                }
                else
                {
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("No more chunks!");
                    break;
                }
            }
        }
        // The filler stage ends when findAndUseChunk returns null, so some slots may stay empty if
        // the neutral pool runs dry.
        while (medChunksUnused.Count > 0)
        {
            string newChunk = findAndUseChunk(ELEMENT_TYPE.ELEMENT_NONE, string.Empty, 1);
            if (newChunk != null)
            {
                int whatChunk = Globals.levelRNG.Range(0, medChunksUnused.Count);
                if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("added normal chunk:" + newChunk + " @" + medChunksUnused[whatChunk].index);
                setChunk(medChunksUnused[whatChunk].index, newChunk, medChunksUnused[whatChunk].isCheckpoint, medChunksUnused[whatChunk].checkpointNumber, medChunksUnused[whatChunk].isCheckpoint, 0, BONUS_ROOM.NONE);
                medChunksUnused.RemoveAt(whatChunk);
                removeChunkFromAllEntries(newChunk, chunksNotUsed);
            }
            else
            {
                if (GlobalDebug.instance.LOG_FILL_CHUNKS) Debug.Log("No more normal chunks!");
                break;
            }
        }
    }

    /// <summary>
    /// Decides whether the easy sections feature enemies or traps on the last played day.
    /// </summary>
    private Level.ELEMENT_TYPE getEasyPartTypeForDay()
    {
        string todaysDatePath = Globals.lastPlayedDay.ToString("yyMMdd");
        // The yyMMdd string is turned into an integer, so the date comparisons below are plain
        // integer comparisons.
        int todaysDate = int.Parse(todaysDatePath);

        // Only these six listed Globals dates switch the easy sections to enemies. Any other day
        // uses traps.
        if ((int.Parse(Globals.UPDATE11_DATE.ToString("yyMMdd")) == todaysDate)
            || (int.Parse(Globals.UPDATE11_DATE2.ToString("yyMMdd")) == todaysDate)
            || (int.Parse(Globals.UPDATE11_DATE3.ToString("yyMMdd")) == todaysDate)
            || (int.Parse(Globals.UPDATE11_DATE5.ToString("yyMMdd")) == todaysDate)
            || (int.Parse(Globals.UPDATE11_DATE6.ToString("yyMMdd")) == todaysDate)
            || (int.Parse(Globals.UPDATE11_DATE7.ToString("yyMMdd")) == todaysDate)
            )
        {
            return ELEMENT_TYPE.ELEMENT_ENEMY;
        }
        else
        {
            return ELEMENT_TYPE.ELEMENT_TRAP;
        }
    }

    /// <summary>
    /// Fills slots 0 to 2 with difficulty-0 chunks. It first uses chunks of the day's featured type
    /// whose element was selected, then neutral difficulty-0 chunks for any slot still empty.
    /// </summary>
    public void fillEasyChunks()
    {
        // Slot indices for the easy chunks. The neutral pass below writes to index easyCount
        // instead, which gives the same slots because these values equal their positions.
        int[] whatPosition = { 0, 1, 2 };
        // The checkpoint number given to every easy slot. It is one above the 15 that
        // fillBaseChunks gives the first checkpoint at index 3.
        int[] checkpointPosition = { 16, 16, 16 };
        int easyCount = 0;
        Level.ELEMENT_TYPE easyPartType = getEasyPartTypeForDay();
        // Only pools in chunksNotUsed whose difficulty is exactly 0 and whose type is the day's
        // type are collected.
        List<ELEMENT_SIMPLE_DEF> foundEasyChunks2 = findAllDefsOfGivenDifficultyAndType(0, easyPartType);

        if (GlobalDebug.instance.LOG_FILL_CHUNKS)
            Debug.Log("setting easy chunks (traps), chunks found:" + foundEasyChunks2.Count);
        List<ELEMENT_SIMPLE_DEF> tempList = new List<ELEMENT_SIMPLE_DEF>();

        if (GlobalDebug.instance.LOG_FILL_CHUNKS)
            Debug.Log("# fillEasy number of chunks: " + foundEasyChunks2.Count);

        for (int i = 0; i < foundEasyChunks2.Count; i++)
        {
            if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                Debug.Log(i + ": " + foundEasyChunks2[i].name);
            // A chunk is used only when its element is among the level's selected traps or
            // enemies. This ties the easy section to the elements chosen for the level.
            if (easyPartType == Level.ELEMENT_TYPE.ELEMENT_TRAP)
            {
                if (isTrapInWhatWeSelected(foundEasyChunks2[i].name))
                {
                    tempList.Add(foundEasyChunks2[i]);
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                        Debug.Log("# found:" + foundEasyChunks2[i].name);
                }
            }
            else
            {
                if (isEnemyInWhatWeSelected(foundEasyChunks2[i].name))
                {
                    tempList.Add(foundEasyChunks2[i]);
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                        Debug.Log("# found:" + foundEasyChunks2[i].name);
                }
            }
        }

        // easyCount is kept after this loop. For example, if only one selected trap chunk exists,
        // slot 0 gets it and the neutral pass fills slots 1 and 2.
        for (; easyCount < 3 && tempList.Count > 0; easyCount++)
        {
            int foundIndex = Globals.levelRNG.Range(0, tempList.Count);
            setChunk(whatPosition[easyCount], tempList[foundIndex].chunk, false, checkpointPosition[easyCount], false, 0, BONUS_ROOM.NONE);
            if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                Debug.Log("Easy chunk added:" + tempList[foundIndex]);
            tempList.RemoveAt(foundIndex);
        }

        foundEasyChunks2.Clear();
        // The list is rebuilt from the neutral difficulty-0 pools for the slots that are still
        // empty.
        foundEasyChunks2 = findAllDefsOfGivenDifficultyAndType(0, ELEMENT_TYPE.ELEMENT_NONE);
        if (GlobalDebug.instance.LOG_FILL_CHUNKS)
            Debug.Log("setting Easy chunks (none), chunks found:" + foundEasyChunks2.Count);
        // The loop continues from where the featured pass stopped. If both pools are empty, the
        // remaining easy slots are left unset.
        for (; easyCount < 3 && foundEasyChunks2.Count > 0; easyCount++)
        {
            int foundIndex = Globals.levelRNG.Range(0, foundEasyChunks2.Count);
            // The random pick is removed from the list after placement, so no neutral chunk is
            // used twice in this section.
            setChunk(easyCount, foundEasyChunks2[foundIndex].chunk, false, checkpointPosition[easyCount], false, 0, BONUS_ROOM.NONE);
            if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                Debug.Log("Easy chunk added:" + foundEasyChunks2[foundIndex]);
            foundEasyChunks2.RemoveAt(foundIndex);
        }
    }

    /// <summary>
    /// Same two-pass fill as fillEasyChunks, but at difficulty 0.5 and for the two slots that lie
    /// on either side of index 5.
    /// </summary>
    public void fillEasyMediumChunks()
    {
        // Slots 4 and 6 sit between the first checkpoint at index 3 and the next one at 7. Index 5
        // is kept for the TV chunk placed by fillBaseChunks.
        int[] whatPosition = { 4, 6 };
        int[] checkpointPosition = { 15, 15 };
        int easyCount = 0;

        Level.ELEMENT_TYPE easyPartType = getEasyPartTypeForDay();

        // Difficulty matching uses exact float equality, so a pool's difficulty must be exactly
        // 0.5 to be found here.
        List<ELEMENT_SIMPLE_DEF> foundEasyChunks2 = findAllDefsOfGivenDifficultyAndType(0.5f, easyPartType);
        if (GlobalDebug.instance.LOG_FILL_CHUNKS)
            Debug.Log("setting EasyMedium chunks (traps), chunks found:" + foundEasyChunks2.Count);

        List<ELEMENT_SIMPLE_DEF> tempList = new List<ELEMENT_SIMPLE_DEF>();

        for (int i = 0; i < foundEasyChunks2.Count; i++)
        {
            if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                Debug.Log(i + ": " + foundEasyChunks2[i].name);
            if (easyPartType == Level.ELEMENT_TYPE.ELEMENT_TRAP)
            {
                if (isTrapInWhatWeSelected(foundEasyChunks2[i].name))
                {
                    tempList.Add(foundEasyChunks2[i]);
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                        Debug.Log("# found:" + foundEasyChunks2[i].name);
                }
            }
            else
            {
                if (isEnemyInWhatWeSelected(foundEasyChunks2[i].name))
                {
                    tempList.Add(foundEasyChunks2[i]);
                    if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                        Debug.Log("# found:" + foundEasyChunks2[i].name);
                }
            }
        }

        // Up to two featured chunks are placed. easyCount then carries over into the neutral pass.
        for (; easyCount < 2 && tempList.Count > 0; easyCount++)
        {
            int foundIndex = Globals.levelRNG.Range(0, tempList.Count);
            setChunk(whatPosition[easyCount], tempList[foundIndex].chunk, false, checkpointPosition[easyCount], false, 0, BONUS_ROOM.NONE);
            if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                Debug.Log("EasyMedium chunk added:" + tempList[foundIndex].chunk);
            tempList.RemoveAt(foundIndex);
        }

        // The neutral difficulty-0.5 pools fill whatever slots the featured pass could not.
        foundEasyChunks2 = findAllDefsOfGivenDifficultyAndType(0.5f, ELEMENT_TYPE.ELEMENT_NONE);

        if (GlobalDebug.instance.LOG_FILL_CHUNKS)
            Debug.Log("setting EasyMedium chunks (none), chunks found:" + foundEasyChunks2.Count);
        for (; easyCount < 2 && foundEasyChunks2.Count > 0; easyCount++)
        {
            int foundIndex = Globals.levelRNG.Range(0, foundEasyChunks2.Count);
            setChunk(whatPosition[easyCount], foundEasyChunks2[foundIndex].chunk, false, checkpointPosition[easyCount], false, 0, BONUS_ROOM.NONE);
            if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                Debug.Log("EasyMedium chunk added:" + foundEasyChunks2[foundIndex]);
            foundEasyChunks2.RemoveAt(foundIndex);
        }
    }

    /// <summary>
    /// Fills the two hard slots before the last checkpoint with selected difficulty-2 trap chunks,
    /// topped up with neutral ones, and picks the end chunk for slot 47 from date-based rotation
    /// lists.
    /// </summary>
    public void fillHardChunks()
    {
        // Slots 44 and 45 lie between the checkpoint at 43 and the one at 46. Their checkpoint
        // number 2 matches that of the checkpoint at index 43.
        int[] whatPosition = { 44, 45 };
        int[] checkpointPosition = { 2, 2 };
        int hardCount = 0;
        // The hard section always uses traps, regardless of getEasyPartTypeForDay.
        List<ELEMENT_SIMPLE_DEF> foundHardChunks2 = findAllDefsOfGivenDifficultyAndType(2, ELEMENT_TYPE.ELEMENT_TRAP);

        List<ELEMENT_SIMPLE_DEF> tempList = new List<ELEMENT_SIMPLE_DEF>();

        for (int i = 0; i < foundHardChunks2.Count; i++)
        {
            if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                Debug.Log(i + ": " + foundHardChunks2[i].name);
            if (isTrapInWhatWeSelected(foundHardChunks2[i].name))
            {
                tempList.Add(foundHardChunks2[i]);
                if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                    Debug.Log("# found:" + foundHardChunks2[i].name);
            }
        }

        // The loop is bounded by whatPosition.Length, so at most two hard chunks are placed.
        for (; hardCount < whatPosition.Length && tempList.Count > 0; hardCount++)
        {
            int foundIndex = Globals.levelRNG.Range(0, tempList.Count);
            setChunk(whatPosition[hardCount], tempList[foundIndex].chunk, false, checkpointPosition[hardCount], false, 0, BONUS_ROOM.NONE);
            if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                Debug.Log("Hard chunk added:" + tempList[foundIndex]);
            tempList.RemoveAt(foundIndex);
        }

        // TimeSpan.Days counts whole days and truncates toward zero. Each value is the number of
        // days since the matching update date.
        TimeSpan diff10 = Globals.lastPlayedDay - Globals.UPDATE10_DATE;
        int diffDays10 = diff10.Days;

        TimeSpan diff13 = Globals.lastPlayedDay - Globals.UPDATE13_DATE;
        int diffDays13 = diff13.Days;

        TimeSpan diff14 = Globals.lastPlayedDay - Globals.UPDATE14_DATE;
        int diffDays14 = diff14.Days;

        TimeSpan diff15 = Globals.lastPlayedDay - Globals.UPDATE15_DATE;
        int diffDays15 = diff15.Days;

        // The newest update date that has been reached chooses which end-chunk list is used. Older
        // lists are only consulted for days before the newer dates.
        if (diffDays15 >= 0)
        {
            // The day count modulo the list size rotates through the list one entry per day. For
            // example, 7 days with 5 entries gives index 2. The selected list must hold at least
            // one entry, because Count 0 makes the modulo throw.
            setChunk(47, endChunksList15[diffDays15 % endChunksList15.Count], false, 1, true, 0, BONUS_ROOM.NONE);
        }
        else if (diffDays14 >= 0)
        {
            setChunk(47, endChunksList14[diffDays14 % endChunksList14.Count], false, 1, true, 0, BONUS_ROOM.NONE);
        }
        else if (diffDays13 >= 0)
        {
            setChunk(47, endChunksList13[diffDays13 % endChunksList13.Count], false, 1, true, 0, BONUS_ROOM.NONE);
        }
        else if (diffDays10 >= 0)
        {
            setChunk(47, endChunksList10[diffDays10 % endChunksList10.Count], false, 1, true, 0, BONUS_ROOM.NONE);
        }
        else
        {
            Debug.Log("END CHUNK OTHER");
            // When none of the newer update dates has been reached, the rotation counts days since
            // the UPDATE8_CHRISTMAS_DATE value instead.
            TimeSpan diff = Globals.lastPlayedDay - Globals.UPDATE8_CHRISTMAS_DATE;
            int diffDays = diff.Days;
            setChunk(47, endChunksList8[diffDays % endChunksList8.Count], false, 1, true, 0, BONUS_ROOM.NONE);
        }
        // Neutral difficulty-2 chunks fill any hard slot that the trap pass left empty.
        foundHardChunks2 = findAllDefsOfGivenDifficultyAndType(2, ELEMENT_TYPE.ELEMENT_NONE);
        if (GlobalDebug.instance.LOG_FILL_CHUNKS)
            Debug.Log("setting H chunks (none), chunks found:" + foundHardChunks2.Count);
        // hardCount carries over from the trap pass. With one selected trap chunk, slot 44 gets
        // the trap and slot 45 gets a neutral chunk.
        for (; hardCount < whatPosition.Length && foundHardChunks2.Count > 0; hardCount++)
        {
            int foundIndex = Globals.levelRNG.Range(0, foundHardChunks2.Count);
            setChunk(whatPosition[hardCount], foundHardChunks2[foundIndex].chunk, false, checkpointPosition[hardCount], false, 0, BONUS_ROOM.NONE);
            if (GlobalDebug.instance.LOG_FILL_CHUNKS)
                Debug.Log("Hard chunk added:" + foundHardChunks2[foundIndex]);
            foundHardChunks2.RemoveAt(foundIndex);
        }
    }

    /// <summary>
    /// Gathers every distinct chunk path from the unused pools with exactly this difficulty. A path
    /// shared by several pools is listed once, at its first position.
    /// </summary>
    public List<string> findAllChunksOfGivenDifficulty(float diff)
    {
        List<string> tempList = new List<string>();
        for (int i = 0; i < chunksNotUsed.Count; i++)
        {
            if (chunksNotUsed[i].difficulty == diff)
            {
                for (int j = 0; j < chunksNotUsed[i].chunks.Count; j++)
                {
                    // IndexOf scans the whole list on each check, so building the list costs
                    // quadratic time in the number of paths.
                    if (tempList.IndexOf(chunksNotUsed[i].chunks[j]) == -1)
                    {
                        tempList.Add(chunksNotUsed[i].chunks[j]);
                    }
                }
            }
        }
        return tempList;
    }

    /// <summary>
    /// Same as findAllChunksOfGivenDifficulty, but also requires the pool's element type to match.
    /// </summary>
    public List<string> findAllChunksOfGivenDifficultyAndType(float diff, ELEMENT_TYPE type)
    {
        List<string> tempList = new List<string>();
        for (int i = 0; i < chunksNotUsed.Count; i++)
        {
            if (chunksNotUsed[i].difficulty == diff && chunksNotUsed[i].elementType == type)
            {
                for (int j = 0; j < chunksNotUsed[i].chunks.Count; j++)
                {
                    if (tempList.IndexOf(chunksNotUsed[i].chunks[j]) == -1)
                    {
                        tempList.Add(chunksNotUsed[i].chunks[j]);
                    }
                }
            }
        }
        return tempList;
    }


    /// <summary>
    /// Returns one ELEMENT_SIMPLE_DEF per distinct chunk path in the matching pools. Each def
    /// carries its pool's difficulty, type and element name, so callers can filter by name.
    /// </summary>
    public List<ELEMENT_SIMPLE_DEF> findAllDefsOfGivenDifficultyAndType(float diff, ELEMENT_TYPE type)
    {
        List<ELEMENT_SIMPLE_DEF> tempList = new List<ELEMENT_SIMPLE_DEF>();
        for (int i = 0; i < chunksNotUsed.Count; i++)
        {
            if (chunksNotUsed[i].difficulty == diff && chunksNotUsed[i].elementType == type)
            {
                for (int j = 0; j < chunksNotUsed[i].chunks.Count; j++)
                {
                    bool skipIt = false;
                    // This is a linear duplicate check on the path. When two pools share a path,
                    // the def from the first pool is kept, along with that pool's element name.
                    for (int k = 0; k < tempList.Count; k++)
                    {
                        if (tempList[k].chunk == chunksNotUsed[i].chunks[j])
                        {
                            skipIt = true;
                        }
                    }
                    if (!skipIt)
                    {
                        // The struct is filled field by field without new. C# needs every field
                        // assigned before the value can be added, so any new field in
                        // ELEMENT_SIMPLE_DEF must also be set here.
                        ELEMENT_SIMPLE_DEF eDef;
                        eDef.chunk = chunksNotUsed[i].chunks[j];
                        eDef.difficulty = chunksNotUsed[i].difficulty;
                        eDef.type = chunksNotUsed[i].elementType;
                        eDef.name = chunksNotUsed[i].elementName;
                        tempList.Add(eDef);
                    }
                }
            }
        }

        return tempList;
    }

    /// <summary>
    /// Builds a fresh 49-slot layout. Combined with the other fill methods the slots are: 0 to 2
    /// easy, 3 checkpoint, 4 and 6 easy-medium, 5 TV, 7 to 46 checkpoints every third index with
    /// medium pairs between them, 44 and 45 hard, 47 end chunk and 48 finish.
    /// </summary>
    public void fillBaseChunks()
    {
        freeIndexesMedium.Clear();
        // A new array is allocated, so a call here discards anything set earlier, including
        // overrides.
        newLevelChunks = new CHUNK_DEF[49];

        int currentCheckpointNr = 15;
        string checkpointPath = "Levels/checkpoint";
        // When ads are removed, the checkpoint chunk path comes from PremiumCheckpoint instead of
        // the default one.
        if (AdsManager.instance != null && AdsManager.instance.AreAdsRemoved())
        {
            checkpointPath = PremiumCheckpoint.GetCurrentChunkName();
        }

        // Starting values for the medium-pair loop. The counter drops to 14 before the loop, and
        // the loop lowers it again at the top of each pass.
        int i = 7;
        currentCheckpointNr--;

        // Each pass skips one index for a checkpoint and queues the next two as medium slots. For
        // example, the first pass queues 8 and 9 with checkpoint number 14, and the last pass
        // queues 41 and 42 with 3. That gives 12 passes and 24 medium slots.
        while (i < 43)
        {
            currentCheckpointNr--;
            i++;
            // The post-increments move i forward past both queued slots, so the next pass starts
            // on the following checkpoint index.
            addChunkToListNew(medChunksUnused, string.Empty, false, currentCheckpointNr + 1, false, i++, BONUS_ROOM.NONE);
            addChunkToListNew(medChunksUnused, string.Empty, false, currentCheckpointNr + 1, false, i++, BONUS_ROOM.NONE);
        }

        // The last played day, as yyMMdd, is tested against three fixed inclusive ranges. Integer
        // comparison of yyMMdd values orders dates correctly within one century. Days outside all
        // three ranges get the default TV chunk in slot 5.
        if ((int.Parse("170511") <= int.Parse(Globals.lastPlayedDay.ToString("yyMMdd")))
            && (int.Parse(Globals.lastPlayedDay.ToString("yyMMdd")) <= int.Parse("170517")))
        {
            //TEMP CAKE ADD
            setChunk(5, "Levels/cake_tv", false, 15, false, 0, BONUS_ROOM.NONE);
            //TEMP CAKE ADD
        }
        else if ((int.Parse("180511") <= int.Parse(Globals.lastPlayedDay.ToString("yyMMdd")))
            && (int.Parse(Globals.lastPlayedDay.ToString("yyMMdd")) <= int.Parse("180517")))
        {
            //TEMP CAKE ADD
            setChunk(5, "Levels/cake_tv2", false, 15, false, 0, BONUS_ROOM.NONE);
            //TEMP CAKE ADD
        }
        else if ((int.Parse("190511") <= int.Parse(Globals.lastPlayedDay.ToString("yyMMdd")))
            && (int.Parse(Globals.lastPlayedDay.ToString("yyMMdd")) <= int.Parse("190520")))
        {
            //TEMP CAKE ADD
            setChunk(5, "Levels/cake_tv3", false, 15, false, 0, BONUS_ROOM.NONE);
            //TEMP CAKE ADD
        }
        else
        {
            //TEMP TV ADD
            setChunk(5, "Levels/tom_tv", false, 15, false, 0, BONUS_ROOM.NONE);
            //TEMP TV ADD
        }

        // The finish chunk always occupies the last slot, index 48.
        setChunk(48, "Levels/finish2", false, 1, false, 0, BONUS_ROOM.NONE);
        currentCheckpointNr = 15;

        // The post-decrement passes 15 and then leaves the counter at 14 before
        // GetCurrentBonusRoom is evaluated. The bonus-room check therefore sees 14, and it adds 1
        // back.
        setChunk(3, checkpointPath, true, currentCheckpointNr--, false, 0, GetCurrentBonusRoom(currentCheckpointNr));
        // Checkpoints go at 7, 10 and so on up to 46, which is 14 more, numbered 14 down to 1.
        // They fill exactly the indices that the medium loop skipped.
        for (int j = 7; j < 47; j += 3)
        {
            setChunk(j, checkpointPath, true, currentCheckpointNr--, false, 0, GetCurrentBonusRoom(currentCheckpointNr));
        }

        if (GlobalDebug.instance.LOG_DATE_SEED)
            Debug.Log("? MEDIUM CHUNKS: " + medChunksUnused.Count);
    }

    /// <summary>
    /// Chooses the bonus room for a checkpoint. The fruit machine room takes priority over the VIP
    /// room, and NONE is returned when neither applies.
    /// </summary>
    private BONUS_ROOM GetCurrentBonusRoom(int _checkpointNumber)
    {
        // The +1 undoes the post-decrement done by the caller, so desiredNumber equals the
        // checkpoint number stored for that slot. For example, index 3 has checkpoint number 15
        // and desiredNumber 15.
        int desiredNumber = _checkpointNumber + 1;

        // Both the feature switch and the index check must pass. Only when the fruit machine room
        // is rejected is the VIP room considered.
        if (ShouldHaveFruitMachineBonusRoom() && FruitMachineBonusRoom.IsIndexCorrect(desiredNumber))
        {
            return BONUS_ROOM.FRUIT_MACHINE_ROOM;
        }

        if (VIPRoomData.ShouldBeActive() && VIPRoomData.IsCheckpointIndexCorrect(desiredNumber))
        {
            return BONUS_ROOM.VIP_ROOM;
        }

        return BONUS_ROOM.NONE;
    }
}
