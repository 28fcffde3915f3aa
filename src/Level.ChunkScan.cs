/*
 * Builds pools of level chunks that later draws can take from. filterChunks loads the XML text of
 * every chunk listed in chunksList and scans it with newShouldDiscardChunkNew2 for enemy names,
 * trap names and a difficulty. assignChunkList then files each kept chunk into chunksNotUsed,
 * grouped by element type, element name and difficulty. findAndUseChunk draws a random chunk from
 * one group with Globals.levelRNG and moves it into the matching group of chunksUsed. The scans
 * read whatWeWantSet, chosenEnemies, chosenTraps and EnemyInstancer.instance.preselectedEnemies,
 * and can also add to that last list, so results depend on the state of those sets at call time.
 * loadPredefinedChunk skips scanning and instead copies a stored chunk sequence and enemy set into
 * levelChunks when one matches Globals.lastClickedDay.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using UnityEngine;

public partial class Level : MonoBehaviour
{
  /// <summary>
  /// Overwrites every field of the existing entry at index i in newLevelChunks; it adds nothing, so
  /// i must already be a valid index.
  /// </summary>
  public void setChunk(int i, string name, bool isCheckpoint = false, int number = 0, bool endchunk = false, int ind = 0, BONUS_ROOM bonusRoom = BONUS_ROOM.NONE)
  {
    newLevelChunks[i].name = name;
    newLevelChunks[i].isEndchunk = endchunk;
    newLevelChunks[i].isCheckpoint = isCheckpoint;
    newLevelChunks[i].checkpointNumber = number;
    newLevelChunks[i].index = ind;
    newLevelChunks[i].bonusRoom = bonusRoom;
  }

  /// <summary>
  /// Builds a new CHUNK_DEF from the same fields that setChunk writes and appends it to the given
  /// list, without checking for duplicates.
  /// </summary>
  public void addChunkToListNew(List<CHUNK_DEF> list, string name, bool isCheckpoint = false, int number = 0, bool endchunk = false, int ind = 0, BONUS_ROOM bonusRoom = BONUS_ROOM.NONE)
  {
    CHUNK_DEF newChunk = new CHUNK_DEF();
    newChunk.name = name;
    newChunk.isEndchunk = endchunk;
    newChunk.isCheckpoint = isCheckpoint;
    newChunk.checkpointNumber = number;
    newChunk.index = ind;
    newChunk.bonusRoom = bonusRoom;
    list.Add(newChunk);
  }

  /// <summary>
  /// Visits chunksList from last to first, so chunk names enter each pool in that order, and that
  /// order decides which chunk a given random index in findAndUseChunk lands on.
  /// </summary>
  public void filterChunks()
  {

    string chunk = null;

    if(GlobalDebug.instance.LOG_DATE_SEED)
    {
      Debug.Log("number of chunks in chunkslist:" + chunksList.Count);
    }
    for(int i = chunksList.Count - 1; i >= 0 ; i--)
    {
      string chunkId = chunksList[i];
      // Resources.Load returns null when no TextAsset exists at chunkId, and reading text from it
      // then throws, which ends the whole loop.
      TextAsset chunkAsset = (TextAsset)Resources.Load(chunkId, typeof(TextAsset));
      chunk = chunkAsset.text;

      // The scan may add entries to EnemyInstancer's preselected list, so a chunk scanned later
      // can be judged against enemies added while scanning an earlier one.
      CHUNK_SCAN_RESULT r = newShouldDiscardChunkNew2(chunk, chunkId);
      assignChunkList(r);
    }
  }

  /// <summary>
  /// Skips discarded chunks. A chunk with no scanned elements goes into one ELEMENT_NONE group per
  /// difficulty. Otherwise each distinct element adds the chunk to its own (type, name, difficulty)
  /// group, so one chunk can sit in several groups. Example: chunk A at difficulty 1 listing enemy
  /// X and trap Y is added to (ENEMY, X, 1) and to (TRAP, Y, 1).
  /// </summary>
  public void assignChunkList(CHUNK_SCAN_RESULT r)
  {
    if(r.shouldBeDiscarded)
      return;

    if(r.elements.Count == 0)
    {
      // This match checks only type and difficulty, not elementName. A name already in the group
      // returns without adding it again.
      for(int i = 0; i < chunksNotUsed.Count; i++)
      {
        if(chunksNotUsed[i].elementType == ELEMENT_TYPE.ELEMENT_NONE && chunksNotUsed[i].difficulty == r.difficulty)
        {
          for(int j = 0; j < chunksNotUsed[i].chunks.Count; j++)
          {
            if(chunksNotUsed[i].chunks[j] == r.chunkName)
              return;
          }
          chunksNotUsed[i].chunks.Add(r.chunkName);
          return;
        }
      }
      // No ELEMENT_NONE group exists yet for this difficulty, so one is created with an empty
      // element name and this chunk name.
      ELEMENT_CHUNKS elementChunk = new ELEMENT_CHUNKS(ELEMENT_TYPE.ELEMENT_NONE, string.Empty, r.difficulty, r.chunkName);
      chunksNotUsed.Add(elementChunk);
    }
    else
    {
      for(int i = 0; i < r.elements.Count; i++)
      {
        bool handled = false;
        // Looks for the first group matching type and difficulty, then name. handled records
        // whether such a group was found, so a new group is created only when none matched.
        for(int j = 0; j < chunksNotUsed.Count; j++)
        {
          if(chunksNotUsed[j].elementType == r.elements[i].elementType && chunksNotUsed[j].difficulty == r.difficulty)
          {
            if(chunksNotUsed[j].elementName == r.elements[i].elementName)
            {
              bool alreadyThere = false;
              for(int m = 0; m < chunksNotUsed[j].chunks.Count; m++)
              {
                if(chunksNotUsed[j].chunks[m] == r.chunkName)
                {
                  alreadyThere = true;
                  break;
                }
              }
              if(!alreadyThere)
                chunksNotUsed[j].chunks.Add(r.chunkName);
              handled = true;
              break;
            }
          }
        }
        if(!handled)
        {
          ELEMENT_CHUNKS elementChunk = new ELEMENT_CHUNKS(r.elements[i].elementType, r.elements[i].elementName, r.difficulty, r.chunkName);
          chunksNotUsed.Add(elementChunk);
        }
      }
    }
  }

  /// <summary>
  /// Linear search that returns the first group matching all three keys, or null. Difficulty is
  /// compared with exact float equality, which works for the values the scans produce (0, 0.5, 1
  /// and 2), all exactly representable.
  /// </summary>
  public ELEMENT_CHUNKS findChunks(ELEMENT_TYPE elementType, string elementName, float difficulty, List<ELEMENT_CHUNKS> list)
  {
    for(int i = 0; i < list.Count; i++)
    {
      if(list[i].difficulty == difficulty && list[i].elementType == elementType && list[i].elementName == elementName)
      {
        return list[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Returns null when there is no matching group in chunksNotUsed or the group is empty; otherwise
  /// it returns the drawn chunk name after moving it from that group to chunksUsed.
  /// </summary>
  public string findAndUseChunk(ELEMENT_TYPE elementType, string elementName, float difficulty)
  {
    string useChunk = string.Empty;
    ELEMENT_CHUNKS elementChunks = findChunks(elementType, elementName, difficulty, chunksNotUsed);
    if(elementChunks == null)
      return null;

    if(elementChunks.chunks.Count == 0)
    {
      return null;
    }

    // The draw happens only after both null checks, so a failed lookup takes no number from
    // Globals.levelRNG and later draws stay unchanged. The result is used directly as an index
    // into the group's list.
    int rand = Globals.levelRNG.Range(0, elementChunks.chunks.Count);

    // Example: a group holding [A, B, C] with rand 1 records B in the chunksUsed group for the
    // same keys, creating that group if it is missing, returns B and leaves [A, C].
    ELEMENT_CHUNKS elementChunksUsed = findChunks(elementType, elementName, difficulty, chunksUsed);
    if(elementChunksUsed == null)
    {
      elementChunksUsed = new ELEMENT_CHUNKS(elementType, elementName, difficulty, elementChunks.chunks[rand]);
      chunksUsed.Add(elementChunksUsed);
    }
    else
    {
      elementChunksUsed.chunks.Add(elementChunks.chunks[rand]);
    }

    useChunk = elementChunks.chunks[rand];
    // Removes the chunk from this group only; the same name can remain in other groups filled by
    // assignChunkList, and removeChunkFromAllEntries can take it out of those.
    elementChunks.chunks.RemoveAt(rand);
    return useChunk;
  }

  /// <summary>
  /// Removes every occurrence of chunkName from every group in list.
  /// </summary>
  public void removeChunkFromAllEntries(string chunkName, List<ELEMENT_CHUNKS> list)
  {
    for(int i = 0; i < list.Count; i++)
    {
      // Iterates each group backwards so RemoveAt does not shift an unvisited item into the
      // current slot. Example: [A, A, B] with A gives j=2 keep B, j=1 remove, j=0 remove, leaving
      // [B].
      for(int j = list[i].chunks.Count - 1; j >= 0; j--)
      {
        if(list[i].chunks[j] == chunkName)
          list[i].chunks.RemoveAt(j);
      }
    }
  }

  /// <summary>
  /// True when forbiddenElements has an entry with both the same type and the same name.
  /// </summary>
  public bool isElementInForbidden(string name, ELEMENT_TYPE type)
  {
    for(int i = 0; i < whatWeWantSet.forbiddenElements.Count; i++)
    {
      if(whatWeWantSet.forbiddenElements[i].elementType == type && whatWeWantSet.forbiddenElements[i].elementName == name)
        return true;
    }
    return false;
  }

  /// <summary>
  /// True when the name appears as an enemy entry in either mustHaveElements or enemyElements of
  /// whatWeWantSet.
  /// </summary>
  public bool isEnemyInWhatWeWant(string name)
  {
    for(int i = 0; i < whatWeWantSet.mustHaveElements.Count; i++)
    {
      if(whatWeWantSet.mustHaveElements[i].elementType == ELEMENT_TYPE.ELEMENT_ENEMY && whatWeWantSet.mustHaveElements[i].elementName == name)
        return true;
    }
    for(int i = 0; i < whatWeWantSet.enemyElements.Count; i++)
    {
      if(whatWeWantSet.enemyElements[i].elementType == ELEMENT_TYPE.ELEMENT_ENEMY && whatWeWantSet.enemyElements[i].elementName == name)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Same check as isEnemyInWhatWeWant, for trap entries in mustHaveElements or trapElements.
  /// </summary>
  public bool isTrapInWhatWeWant(string name)
  {
    for(int i = 0; i < whatWeWantSet.mustHaveElements.Count; i++)
    {
      if(whatWeWantSet.mustHaveElements[i].elementType == ELEMENT_TYPE.ELEMENT_TRAP && whatWeWantSet.mustHaveElements[i].elementName == name)
        return true;
    }
    for(int i = 0; i < whatWeWantSet.trapElements.Count; i++)
    {
      if(whatWeWantSet.trapElements[i].elementType == ELEMENT_TYPE.ELEMENT_TRAP && whatWeWantSet.trapElements[i].elementName == name)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Like isEnemyInWhatWeWant, but the second list is chosenEnemies rather than
  /// whatWeWantSet.enemyElements. newShouldDiscardChunkNew2 uses this check.
  /// </summary>
  public bool isEnemyInWhatWeSelected(string name)
  {
    for(int i = 0; i < whatWeWantSet.mustHaveElements.Count; i++)
    {
      if(whatWeWantSet.mustHaveElements[i].elementType == ELEMENT_TYPE.ELEMENT_ENEMY && whatWeWantSet.mustHaveElements[i].elementName == name)
        return true;
    }
    for(int i = 0; i < chosenEnemies.Count; i++)
    {
      if(chosenEnemies[i].elementType == ELEMENT_TYPE.ELEMENT_ENEMY && chosenEnemies[i].elementName == name)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Trap version of isEnemyInWhatWeSelected, checking mustHaveElements and chosenTraps.
  /// </summary>
  public bool isTrapInWhatWeSelected(string name)
  {
    for(int i = 0; i < whatWeWantSet.mustHaveElements.Count; i++)
    {
      if(whatWeWantSet.mustHaveElements[i].elementType == ELEMENT_TYPE.ELEMENT_TRAP && whatWeWantSet.mustHaveElements[i].elementName == name)
        return true;
    }
    for(int i = 0; i < chosenTraps.Count; i++)
    {
      if(chosenTraps[i].elementType == ELEMENT_TYPE.ELEMENT_TRAP && chosenTraps[i].elementName == name)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Scans one chunk's XML into a CHUNK_SCAN_RESULT and judges it against EnemyInstancer's
  /// preselected enemies and trap groups. An enemy node with no preselected name discards the
  /// chunk, and traps are judged by Globals.trapRule.
  /// </summary>
  public CHUNK_SCAN_RESULT newShouldDiscardChunkNew(string r, string name)
  {
    bool shouldBeDiscarded = false;
    CHUNK_SCAN_RESULT ret = new CHUNK_SCAN_RESULT();

    ret.chunkName = name;
    ret.difficulty = 1.0f;
    ret.shouldBeDiscarded = false;
    ret.elements = new List<CHUNK_SCAN_ELEMENT_RESULT>();

    XmlDocument xmlDoc = new XmlDocument();
    // LoadXml throws on text that is not well-formed XML, which stops the scan of this and every
    // later chunk in filterChunks.
    xmlDoc.LoadXml(r);
    // Only the first level element is read. With none, the result has no elements, difficulty 1
    // and is kept.
    XmlNodeList levelNodes = xmlDoc.GetElementsByTagName("level");
    XmlNode level = null;
    if(levelNodes.Count > 0)
      level = levelNodes.Item(0);

    if(level != null)
    {
      foreach(XmlNode childNode in level.ChildNodes)
      {
        if(childNode.Name == "enemy")
        {
          bool anyEnemy = true;
          // A missing properties attribute makes GetNamedItem return null, and reading Value then
          // throws. Example split: a value of "a#b" yields the names a and b.
          string[] splitStringArr = childNode.Attributes.GetNamedItem("properties").Value.Split('#');
          foreach(string enemyName in splitStringArr)
          {

            string enemyNameFinal = enemyName;
            // Each listed variant name is recorded under a shared name. If the shared name is
            // preselected but the variant is not, the variant's object is appended to
            // EnemyInstancer's preselected list, changing state that later scans and other code
            // read.
            if(enemyName == "wallplantR")
            {
              enemyNameFinal = "wallplantL";
              if(!EnemyInstancer.instance.isEnemyPreselected("wallplantR") && EnemyInstancer.instance.isEnemyPreselected("wallplantL"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.wallplantR);
            }
            else if(enemyName == "cactussmall")
            {
              enemyNameFinal = "cactusmed";
              if(!EnemyInstancer.instance.isEnemyPreselected("cactussmall") && EnemyInstancer.instance.isEnemyPreselected("cactusmed"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.cactussmall);
            }
            else if(enemyName == "cactusbig")
            {
              enemyNameFinal = "cactusmed";
              if(!EnemyInstancer.instance.isEnemyPreselected("cactusbig") && EnemyInstancer.instance.isEnemyPreselected("cactusmed"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.cactusbig);
            }
            else if(enemyName == "ghostR")
            {
              enemyNameFinal = "ghostL";
              if(!EnemyInstancer.instance.isEnemyPreselected("ghostR") && EnemyInstancer.instance.isEnemyPreselected("ghostL"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.ghostR);
            }
            else if(enemyName == "woolyTrunkySr")
            {
              enemyNameFinal = "woolyTrunky";
              if(!EnemyInstancer.instance.isEnemyPreselected("woolyTrunkySr") && EnemyInstancer.instance.isEnemyPreselected("woolyTrunky"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.woolyTrunkySr);
            }
            else if(enemyName == "tonguePlantR")
            {
              enemyNameFinal = "tonguePlantL";
              if(!EnemyInstancer.instance.isEnemyPreselected("tonguePlantR") && EnemyInstancer.instance.isEnemyPreselected("tonguePlantL"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.tonguePlantR);
            }

            // anyEnemy starts true and is cleared once any mapped name in this node is
            // preselected. A node listing none of them discards the chunk, and no later node can
            // reset the discard.
            if(EnemyInstancer.instance.isEnemyPreselected(enemyNameFinal))
              anyEnemy = false;

            CHUNK_SCAN_ELEMENT_RESULT elementResult = new CHUNK_SCAN_ELEMENT_RESULT();
            elementResult.elementType = ELEMENT_TYPE.ELEMENT_ENEMY;
            elementResult.elementName = enemyNameFinal;
            addElement(ret, elementResult);
          }
          if(anyEnemy)
            shouldBeDiscarded = true;
        }
        else if(childNode.Name == "difficulty")
        {
          // Matches exact text only, so values such as "0.50" or " 1" fall back to 1. A later
          // difficulty node overwrites an earlier one.
          if(childNode.InnerText == "0")
            ret.difficulty = 0;
          else if(childNode.InnerText == "0.5")
            ret.difficulty = 0.5f;
          else if(childNode.InnerText == "1")
            ret.difficulty = 1f;
          else if(childNode.InnerText == "2")
            ret.difficulty = 2f;
          else
            ret.difficulty = 1f;
        }
      }
    }

    // Traps are read in a second pass over the same children, so every enemy element is added to
    // the result before any trap element, whatever the XML order.
    if(level != null)
    {
      foreach(XmlNode childNode in level.ChildNodes)
      {
        if(childNode.Name == "traps")
        {
          bool anyTrap = true;
          string[] splitStringArr = childNode.Attributes.GetNamedItem("properties").Value.Split('#');
          // With trapRule 0 the chunk is discarded only when none of the node's traps is in a
          // preselected group.
          if(Globals.trapRule == 0)
          {
            foreach(string trapName in splitStringArr)
            {
              if(EnemyInstancer.instance.isTrapGroupPreselected(trapName))
                anyTrap = false;

              CHUNK_SCAN_ELEMENT_RESULT elementResult = new CHUNK_SCAN_ELEMENT_RESULT();
              elementResult.elementType = ELEMENT_TYPE.ELEMENT_TRAP;
              elementResult.elementName = trapName;
              addElement(ret, elementResult);
            }

            if(anyTrap)
              shouldBeDiscarded = true;
          }
          else if(Globals.trapRule == 1)
          {
            // With trapRule 1, any trap outside the preselected groups discards the chunk. Any
            // other trapRule value records no traps and discards nothing here.
            foreach(string trapName in splitStringArr)
            {
              if(EnemyInstancer.instance.isTrapGroupPreselected(trapName))
                anyTrap = false;
              else
                shouldBeDiscarded = true;

              CHUNK_SCAN_ELEMENT_RESULT elementResult = new CHUNK_SCAN_ELEMENT_RESULT();
              elementResult.elementType = ELEMENT_TYPE.ELEMENT_TRAP;
              elementResult.elementName = trapName;
              addElement(ret, elementResult);
            }

            if(anyTrap)
              shouldBeDiscarded = true;
          }
        }
      }
    }

    ret.shouldBeDiscarded = shouldBeDiscarded;
    return ret;
  }

  /// <summary>
  /// Same scan as newShouldDiscardChunkNew, with a longer variant table, judged against
  /// isEnemyInWhatWeSelected, isTrapInWhatWeSelected and the forbidden list. A chunk is discarded
  /// when an enemy node or trap node has no selected name, or when any listed enemy or trap is
  /// forbidden.
  /// </summary>
  public CHUNK_SCAN_RESULT newShouldDiscardChunkNew2(string r, string name)
  {
    bool shouldBeDiscarded = false;
    CHUNK_SCAN_RESULT ret = new CHUNK_SCAN_RESULT();

    ret.chunkName = name;
    ret.difficulty = 1.0f;
    ret.shouldBeDiscarded = false;
    ret.elements = new List<CHUNK_SCAN_ELEMENT_RESULT>();

    XmlDocument xmlDoc = new XmlDocument();
    xmlDoc.LoadXml(r);
    XmlNodeList levelNodes = xmlDoc.GetElementsByTagName("level");
    XmlNode level = null;
    if(levelNodes.Count > 0)
      level = levelNodes.Item(0);

    if(level != null)
    {
      foreach(XmlNode childNode in level.ChildNodes)
      {
        if(childNode.Name == "enemy")
        {
          bool anyEnemy = true;
          string[] splitStringArr = childNode.Attributes.GetNamedItem("properties").Value.Split('#');
          foreach(string enemyName in splitStringArr)
          {

            string enemyNameFinal = enemyName;
            // Same variant mapping and preselection side effect as in newShouldDiscardChunkNew,
            // extended with the entries below. Several variants can share one recorded name.
            if(enemyName == "wallplantR")
            {
              enemyNameFinal = "wallplantL";
              if(!EnemyInstancer.instance.isEnemyPreselected("wallplantR") && EnemyInstancer.instance.isEnemyPreselected("wallplantL"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.wallplantR);
            }
            else if(enemyName == "cactussmall")
            {
              enemyNameFinal = "cactusmed";
              if(!EnemyInstancer.instance.isEnemyPreselected("cactussmall") && EnemyInstancer.instance.isEnemyPreselected("cactusmed"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.cactussmall);
            }
            else if(enemyName == "cactusbig")
            {
              enemyNameFinal = "cactusmed";
              if(!EnemyInstancer.instance.isEnemyPreselected("cactusbig") && EnemyInstancer.instance.isEnemyPreselected("cactusmed"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.cactusbig);
            }
            else if(enemyName == "ghostR")
            {
              enemyNameFinal = "ghostL";
              if(!EnemyInstancer.instance.isEnemyPreselected("ghostR") && EnemyInstancer.instance.isEnemyPreselected("ghostL"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.ghostR);
            }
            else if(enemyName == "woolyTrunkySr")
            {
              enemyNameFinal = "woolyTrunky";
              if(!EnemyInstancer.instance.isEnemyPreselected("woolyTrunkySr") && EnemyInstancer.instance.isEnemyPreselected("woolyTrunky"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.woolyTrunkySr);
            }
            else if(enemyName == "tonguePlantR")
            {
              enemyNameFinal = "tonguePlantL";
              if(!EnemyInstancer.instance.isEnemyPreselected("tonguePlantR") && EnemyInstancer.instance.isEnemyPreselected("tonguePlantL"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.tonguePlantR);
            }
            else if(enemyName == "homingcannonLeft")
            {
              enemyNameFinal = "homingcannonDown";
              if(!EnemyInstancer.instance.isEnemyPreselected("homingcannonLeft") && EnemyInstancer.instance.isEnemyPreselected("homingcannonDown"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.homingcannonLeft);
            }
            else if(enemyName == "homingcannonRight")
            {
              enemyNameFinal = "homingcannonDown";
              if(!EnemyInstancer.instance.isEnemyPreselected("homingcannonRight") && EnemyInstancer.instance.isEnemyPreselected("homingcannonDown"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.homingcannonRight);
            }
            else if(enemyName == "homingcannonUp")
            {
              enemyNameFinal = "homingcannonDown";
              if(!EnemyInstancer.instance.isEnemyPreselected("homingcannonUp") && EnemyInstancer.instance.isEnemyPreselected("homingcannonDown"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.homingcannonUp);
            }
            else if(enemyName == "candleSoldierOff")
            {
              enemyNameFinal = "candleSoldier";
              if(!EnemyInstancer.instance.isEnemyPreselected("candleSoldierOff") && EnemyInstancer.instance.isEnemyPreselected("candleSoldier"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.candleSoldierOff);
            }
            else if(enemyName == "balloonWithSoldier")
            {
              enemyNameFinal = "candleSoldier";
              if(!EnemyInstancer.instance.isEnemyPreselected("balloonWithSoldier") && EnemyInstancer.instance.isEnemyPreselected("candleSoldier"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.balloonWithSoldier);
            }
            else if(enemyName == "fruitMimicNoStop")
            {
              enemyNameFinal = "fruitMimic";
              if(!EnemyInstancer.instance.isEnemyPreselected("fruitMimicNoStop") && EnemyInstancer.instance.isEnemyPreselected("fruitMimic"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.FruitMimicNoStop);
            }
            else if(enemyName == "GhostPotRight")
            {
              enemyNameFinal = "GhostPotLeft";
              if(!EnemyInstancer.instance.isEnemyPreselected("GhostPotRight") && EnemyInstancer.instance.isEnemyPreselected("GhostPotLeft"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.GhostPotR);
            }
            else if(enemyName == "GhostPotUp")
            {
              enemyNameFinal = "GhostPotLeft";
              if(!EnemyInstancer.instance.isEnemyPreselected("GhostPotUp") && EnemyInstancer.instance.isEnemyPreselected("GhostPotLeft"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.GhostPotU);
            }
            else if(enemyName == "GhostPotLeftBig")
            {
              enemyNameFinal = "GhostPotLeft";
              if(!EnemyInstancer.instance.isEnemyPreselected("GhostPotLeftBig") && EnemyInstancer.instance.isEnemyPreselected("GhostPotLeft"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.GhostPotBigL);
            }
            else if(enemyName == "GhostPotRightBig")
            {
              enemyNameFinal = "GhostPotLeft";
              if(!EnemyInstancer.instance.isEnemyPreselected("GhostPotRightBig") && EnemyInstancer.instance.isEnemyPreselected("GhostPotLeft"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.GhostPotBigR);
            }
            else if(enemyName == "GhostPotUpBig")
            {
              enemyNameFinal = "GhostPotLeft";
              if(!EnemyInstancer.instance.isEnemyPreselected("GhostPotUpBig") && EnemyInstancer.instance.isEnemyPreselected("GhostPotLeft"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.GhostPotBigU);
            }
            else if(enemyName == "eelHoriFirst")
            {
              enemyNameFinal = "eelVertFirst";
              if(!EnemyInstancer.instance.isEnemyPreselected("eelHoriFirst") && EnemyInstancer.instance.isEnemyPreselected("eelVertFirst"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.EelHori);
            }
            else if(enemyName == "eelTopLeftFirst")
            {
              enemyNameFinal = "eelVertFirst";
              if(!EnemyInstancer.instance.isEnemyPreselected("eelTopLeftFirst") && EnemyInstancer.instance.isEnemyPreselected("eelVertFirst"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.EelTopLeft);
            }
            else if(enemyName == "eelBtmRightFirst")
            {
              enemyNameFinal = "eelVertFirst";
              if(!EnemyInstancer.instance.isEnemyPreselected("eelBtmRightFirst") && EnemyInstancer.instance.isEnemyPreselected("eelVertFirst"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.EelBtmRight);
            }
            else if(enemyName == "eelTopRightFirst")
            {
              enemyNameFinal = "eelVertFirst";
              if(!EnemyInstancer.instance.isEnemyPreselected("eelTopRightFirst") && EnemyInstancer.instance.isEnemyPreselected("eelVertFirst"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.EelTopRight);
            }
            else if(enemyName == "eelBtmLeftFirst")
            {
              enemyNameFinal = "eelVertFirst";
              if(!EnemyInstancer.instance.isEnemyPreselected("eelBtmLeftFirst") && EnemyInstancer.instance.isEnemyPreselected("eelVertFirst"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.EelBtmLeft);
            }
            else if(enemyName == "ABRedBot")
            {
              enemyNameFinal = "ABBlueBot";
              if(!EnemyInstancer.instance.isEnemyPreselected("ABRedBot") && EnemyInstancer.instance.isEnemyPreselected("ABBlueBot"))
                EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.ABRedBot);
            }

            // The check uses the mapped name, so a chunk listing only a variant counts as selected
            // when its shared name is selected.
            if(isEnemyInWhatWeSelected(enemyNameFinal))
              anyEnemy = false;

            // The forbidden check also uses the mapped name. Example: forbidding cactusmed
            // discards a chunk that lists cactusbig, because cactusbig is recorded as cactusmed.
            if(isElementInForbidden(enemyNameFinal, ELEMENT_TYPE.ELEMENT_ENEMY))
            {
              shouldBeDiscarded = true;
            }

            CHUNK_SCAN_ELEMENT_RESULT elementResult = new CHUNK_SCAN_ELEMENT_RESULT();
            elementResult.elementType = ELEMENT_TYPE.ELEMENT_ENEMY;
            elementResult.elementName = enemyNameFinal;
            // Elements are recorded even when the chunk is already marked for discard;
            // assignChunkList ignores them in that case.
            addElement(ret, elementResult);
          }
          if(anyEnemy)
            shouldBeDiscarded = true;
        }
        else if(childNode.Name == "difficulty")
        {
          if(childNode.InnerText == "0")
            ret.difficulty = 0;
          else if(childNode.InnerText == "0.5")
            ret.difficulty = 0.5f;
          else if(childNode.InnerText == "1")
            ret.difficulty = 1f;
          else if(childNode.InnerText == "2")
            ret.difficulty = 2f;
          else
            ret.difficulty = 1f;
        }
      }
    }

    if(level != null)
    {
      foreach(XmlNode childNode in level.ChildNodes)
      {
        if(childNode.Name == "traps")
        {
          bool anyTrap = true;
          // Unlike newShouldDiscardChunkNew, this trap scan does not consult Globals.trapRule.
          string[] splitStringArr = childNode.Attributes.GetNamedItem("properties").Value.Split('#');

          foreach(string trapName in splitStringArr)
          {
            if(isTrapInWhatWeSelected(trapName))
              anyTrap = false;

            CHUNK_SCAN_ELEMENT_RESULT elementResult = new CHUNK_SCAN_ELEMENT_RESULT();
            elementResult.elementType = ELEMENT_TYPE.ELEMENT_TRAP;
            elementResult.elementName = trapName;
            addElement(ret, elementResult);

            // A forbidden trap discards the chunk even when another trap in the same node is
            // selected.
            if(isElementInForbidden(trapName, ELEMENT_TYPE.ELEMENT_TRAP))
            {
              shouldBeDiscarded = true;
            }
          }

          if(anyTrap)
          {
            shouldBeDiscarded = true;
          }
        }
      }
    }

    // The flag only ever moves from false to true during the scan, so one failing node is enough
    // to discard the chunk.
    ret.shouldBeDiscarded = shouldBeDiscarded;
    return ret;
  }

  /// <summary>
  /// Appends el unless an element with the same type and name is already present, keeping
  /// first-seen order. Example: an enemy node listing cactussmall#cactusbig records only one
  /// cactusmed element.
  /// </summary>
  public void addElement(CHUNK_SCAN_RESULT r, CHUNK_SCAN_ELEMENT_RESULT el)
  {
    for(int i = 0; i < r.elements.Count; i++)
    {
      if(r.elements[i].elementType == el.elementType)
      {
        if(r.elements[i].elementName == el.elementName)
          return;
      }
    }
    r.elements.Add(el);
  }

  /// <summary>
  /// Returns false for test levels and when no stored definition matches. Otherwise it appends the
  /// first matching definition's chunks to levelChunks, which is not cleared first, and returns
  /// true.
  /// </summary>
  public bool loadPredefinedChunk()
  {
    if(Globals.isTestLevel())
      return false;

    // The day is formatted as two-digit year, month and day, and compared as an exact string with
    // each stored date.
    string todayStr = Globals.lastClickedDay.ToString("yyMMdd");
    for(int i = 0; i < oldLevelDefs.Count; i++)
    {
      if(oldLevelDefs[i].date == todayStr)
      {
        for(int j = 0; j < oldLevelDefs[i].chunks.Count; j++)
        {
          CHUNK_DEF def = new CHUNK_DEF();
          // Checkpoint number and flag are taken from oldLevelsIndexes and oldLevelsIsCheckpoint
          // by position j, so both need at least as many entries as this definition has chunks.
          def.checkpointNumber = oldLevelsIndexes[j];
          def.index = -1;
          def.isEndchunk = false;
          def.isCheckpoint = oldLevelsIsCheckpoint[j];
          def.name = oldLevelDefs[i].chunks[j];
          def.bonusRoom = BONUS_ROOM.NONE;

          // The plain checkpoint chunk is swapped for PremiumCheckpoint's current chunk when ads
          // are removed, and it can also carry the fruit machine bonus room.
          if(def.name == "Levels/checkpoint")
          {
            if(AdsManager.instance.AreAdsRemoved())
              def.name = PremiumCheckpoint.GetCurrentChunkName();

            if(ShouldHaveFruitMachineBonusRoom())
              def.bonusRoom = BONUS_ROOM.FRUIT_MACHINE_ROOM;
          }

          levelChunks.Add(def);
        }
        // Clearing first makes the stored enemy list replace the current preselection rather than
        // add to it.
        EnemyInstancer.instance.preselectedEnemies.Clear();
        for(int j = 0; j < oldLevelDefs[i].enemies.Count; j++)
        {
          EnemyInstancer.instance.preselectedEnemies.Add(EnemyInstancer.instance.findEnemyObject(oldLevelDefs[i].enemies[j]));
        }

        Debug.Log(">>>>>>>  wooohoooo!");
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// True when the stored PlayerPrefs integer under this key is 1 (GetInt gives 0 for a missing
  /// key), when BonusRoomChecker reports a bonus room available, or when the current theme is
  /// Casino.
  /// </summary>
  private bool ShouldHaveFruitMachineBonusRoom()
  {
    return PlayerPrefs.GetInt("DBRO") == 1 || BonusRoomChecker.instance.bonusRoomAvail || currentTheme == Theme.Casino;
  }

}
