/*
 * Decides once per game day which enemy prefabs and trap groups a level may spawn, then hands
 * prefabs to spawning code on request. Awake derives the trap rule from the day of the month. When
 * the day's theme filter exists and the day is on or after UPDATE6_DATE, it takes the allowed
 * enemies and trap groups from that filter; otherwise it gathers them from the dated master lists.
 * It then calls preselectEnemies and preselectTrapGroups. Per-day override entries replace the
 * random picks and publish the trap rule, extra weights and override flags through Globals. The
 * getters then draw from the preselected, combined or full enemy lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyInstancer : MonoBehaviour {

    /// <summary>
    /// Override entries cast this into Globals.trapRule, giving 0 for ONE_TRAP_OTHER_ALLOWED and 1
    /// for THREE_TRAPS_NO_OTHER, the values Awake maps to one and three trap groups.
    /// </summary>
    public enum TRAP_RULE {
        ONE_TRAP_OTHER_ALLOWED, // ZAPPER, GRENADE
        THREE_TRAPS_NO_OTHER, // FREEZE, SAW, LASER
    }

    public int forcedEnemyLoad = 2; // will force preselectEnemies into choosing enemy in index, if it gets randomized
    public int forcedTrapLoad = 0;  // will force preselectTrapGroups into choosing trap group in index, if it gets randomized

    [System.Serializable]
    public struct DATESTAMPED_ENEMY_LIST {
        public string minDate;
        public List<GameObject> enemies;

        public int extraMediumTrapsWeight;
        public int extraWeight1; // extra weight for enemies with random weight 1
        public int extraWeight2;
        public int extraWeight3;
        public int extraWeight4;
    }
    [System.Serializable]
    public struct DATESTAMPED_TRAP_LIST {
        public string minDate;
        public List<string> trapGroups;
    }

    [System.Serializable]
    public struct DATESTAMPED_TRAP_OVERRIDE_DAY_LIST {
        public string dayDate;
        public TRAP_RULE rule;
        public List<string> trapGroups;
    }

    public List<DATESTAMPED_TRAP_OVERRIDE_DAY_LIST> overrideTrapsDayList = new List<DATESTAMPED_TRAP_OVERRIDE_DAY_LIST>(); // every day
    public List<DATESTAMPED_TRAP_LIST> masterTraps = new List<DATESTAMPED_TRAP_LIST>();   // not every day

    public List <DATESTAMPED_ENEMY_LIST> masterEnemies = new List<DATESTAMPED_ENEMY_LIST>();
    // every day
    public List<DATESTAMPED_ENEMY_LIST> overrideEnemiesDayList = new List<DATESTAMPED_ENEMY_LIST>();

    public List<GameObject> enemyFullList = new List<GameObject>();         // a list of all enemies in the game
    public List<GameObject> enemiesToSpawn = new List<GameObject>();        // allowed enemies list (FROM THEME)
    public List<string> trapGroupsToSpawn = new List<string>();    // allowed trap groups list (FROM THEME)

    public List<GameObject> preselectedEnemies = new List<GameObject>();       // enemies for the day
    public List<string> preselectedTrapGroups = new List<string>();            // 1 or 3 traps group to summon today
    public static EnemyInstancer instance;

    public GameObject[] fruitsToSpawn;
    public GameObject[] fruitsOnPathToSpawn;
    public GameObject[] bigFruitsOnPathToSpawn;

    /// <summary>
    /// Fixed prefabs that can be resolved even when absent from today's lists:
    /// createCombinedEnemies and findEnemyObject both read 18 of them, and backupEnemyBasic is what
    /// getEnemyToSpawnFromRange returns when no name resolves.
    /// </summary>
    public GameObject FruitMimicNoStop,
        GhostPotR, GhostPotU, GhostPotBigL, GhostPotBigR, GhostPotBigU,
        EelHori, EelTopLeft, EelBtmRight, EelTopRight, EelBtmLeft,
        wallplantR, cactussmall, cactusbig, ghostR, woolyTrunkySr, tonguePlantR,
        homingcannonLeft, homingcannonRight, homingcannonUp, candleSoldierOff, balloonWithSoldier,
        backupEnemyBasic, ABRedBot;

    /// <summary>
    /// Parallel lists kept index-aligned by createCombinedEnemies, so an IndexOf in the name list
    /// gives the matching prefab.
    /// </summary>
    protected List<GameObject> combinedEnemies = new List<GameObject>();
    protected List<string> combinedEnemiesNames = new List<string>();

    void Awake() {
        if (instance == null) {
            instance = this;
        } else {        // destroying doubles
            Destroy(gameObject);
        }

        // Runs before enemiesToSpawn is reassigned below, so the combined list starts from
        // whatever enemiesToSpawn holds as Awake begins.
        createCombinedEnemies();

        // Odd days give 1 (three trap groups) and even days give 0 (one group); e.g. day 15 gives
        // 15 % 2 = 1. The Halloween branch or an override entry may still change it.
        Globals.trapRule = Globals.lastPlayedDay.Day % 2;

        // get theme from Level!
        Level.Theme levelTheme = Level.instance.CalculateTheme( Globals.lastPlayedDay );
        int themeIndex = (int)levelTheme;
        ThemeFilter f = Level.instance.themeFilters[themeIndex];
        string levelDayS = Globals.lastPlayedDay.ToString("yyMMdd");

        bool createAsInsert = false;
        // yyMMdd strings parse to integers that order like the calendar within one century, so
        // this asks whether the played day is on or after UPDATE6_DATE.
        if ((f != null) && (int.Parse(Globals.UPDATE6_DATE.ToString("yyMMdd")) <= int.Parse(levelDayS))) {
            createAsInsert = true;
        }

        // Number of enemies to preselect; only the Halloween branch lowers it.
        int howMany = 4;
        if (createAsInsert) {
            f.init();
            enemiesToSpawn = f.allowedEnemiesOutputList;
            trapGroupsToSpawn = f.allowedTrapsOutputList;
            // On the Halloween month and day, the theme-filter path asks for one trap group and
            // one enemy; an override entry for that day still wins in both preselect methods.
            if ( (Globals.lastPlayedDay.Month == Globals.HALLOWEEN_DATE.Month) && (Globals.lastPlayedDay.Day == Globals.HALLOWEEN_DATE.Day) ) {
                Globals.trapRule = 0;
                howMany = 1;
            }
        } else {
            // On this path the enemy pool is cumulative from masterEnemies, and the trap pool is
            // built later inside preselectTrapGroups.
            createEnemyListFromMaster();
        }

        preselectEnemies(howMany, createAsInsert);

        if (Globals.trapRule == 0) {
            preselectTrapGroups(1, createAsInsert);
        } else {
            preselectTrapGroups(3, createAsInsert);
        }
    }

    /// <summary>
    /// Rebuilds enemiesToSpawn by appending, in list order, the enemies of every masterEnemies
    /// entry whose minDate is "*" or not after the played day. A prefab listed in two qualifying
    /// entries is added twice, so it appears twice in the pool preselectEnemies draws from.
    /// </summary>
    public void createEnemyListFromMaster() {
        string lastPlayedDayString = "160514";
        lastPlayedDayString = Globals.lastPlayedDay.ToString("yyMMdd");

        enemiesToSpawn.Clear();

        for (int i = 0; i < masterEnemies.Count; i++) {
            bool add = false;

            if ( masterEnemies[i].minDate == "*") {
                add = true;
            } else if (int.Parse( masterEnemies[i].minDate ) <= int.Parse(lastPlayedDayString)) {
                add = true;
            }

            if (add) {
                if ( masterEnemies[i].enemies != null ) {
                    enemiesToSpawn.AddRange( masterEnemies[i].enemies );
                }
            }
        }
    }


    /// <summary>
    /// Rebuilds trapGroupsToSpawn for the old path. An override entry dated exactly today takes
    /// precedence: its groups alone are used, its rule replaces Globals.trapRule and true is
    /// returned. Otherwise the groups of every master entry dated "*" or on or before today are
    /// concatenated and false is returned, so preselectTrapGroups picks randomly.
    /// </summary>
    public bool createTrapListFromMaster() {
        string lastPlayedDayString = "160514";
        lastPlayedDayString = Globals.lastPlayedDay.ToString("yyMMdd");

        trapGroupsToSpawn.Clear();

        // Cleared first so a flag from an earlier call does not survive a day without an override.
        Globals.trapsOverriden = false;
        for (int i = 0; i < overrideTrapsDayList.Count; i++) {
            if (int.Parse(overrideTrapsDayList[i].dayDate) == int.Parse(lastPlayedDayString)) {
                Globals.trapRule = (int)overrideTrapsDayList[i].rule;
                trapGroupsToSpawn.AddRange(overrideTrapsDayList[i].trapGroups);
                Debug.Log("### OVERRIDE RULE");
                Globals.trapsOverriden = true;
                return true;
            }
        }

        for (int i = 0; i < masterTraps.Count; i++) {
            bool add = false;

            if ( masterTraps[i].minDate == "*") {
                add = true;
            } else if (int.Parse( masterTraps[i].minDate ) <= int.Parse(lastPlayedDayString)) {
                add = true;
            }

            if (add) {
                if ( masterTraps[i].trapGroups != null ) {
                    trapGroupsToSpawn.AddRange( masterTraps[i].trapGroups );
                }
            }
        }

        return false;
    }

    // attr e.g. "fruitMimicNoStop#GhostPotRight"         
    public GameObject getEnemyToSpawnFromRange(string attrs, string preferred, bool endchunk = false) {

        // Resolves each '#'-separated name in attrs to a prefab and returns one of them. Without
        // endchunk, a name is looked up in preselectedEnemies first and then in enemyFullList, so
        // names outside today's selection still resolve; with endchunk, the combined list is
        // searched first. For example, attrs "a#b" with a preselected and b only in enemyFullList
        // gives choices [a, b]. A preferred of "b" returns b; any other preferred returns index 0
        // or 1 from Globals.enemyRNG.
        List<GameObject> choices = new List<GameObject>();
        List<string> names = new List<string>();

        char[] delimiters = {'#'}; // split it
        string[] enemyNames;
        enemyNames = attrs.Split( delimiters );

        foreach (string n in enemyNames) {
            int enemyFoundIndex = -1;

            if (endchunk) {
                // A hit here skips the other searches. A miss leaves the index at -1 and falls
                // through to enemyFullList, bypassing preselectedEnemies.
                enemyFoundIndex = combinedEnemiesNames.IndexOf(n);
                if (enemyFoundIndex >= 0) {
                    choices.Add( combinedEnemies[enemyFoundIndex] );
                    names.Add( combinedEnemiesNames[enemyFoundIndex] );
                    continue;
                }
            } else {
                for (int i = 0; i < preselectedEnemies.Count; i++) {
                    if (preselectedEnemies[i].name == n) {
                        enemyFoundIndex = i;
                        break;
                    }
                }
            }

            if (enemyFoundIndex >= 0) {
                choices.Add( preselectedEnemies[enemyFoundIndex] );
                names.Add( preselectedEnemies[enemyFoundIndex].name );
            } else {

                // now look in full list
                for (int i = 0; i < enemyFullList.Count; i++) {
                    if (enemyFullList[i].name == n) {
                        enemyFoundIndex = i;
                        break;
                    }
                }

                // Names in neither list are tried through findEnemyObject only in the test modes;
                // otherwise they add nothing to choices.
                if (enemyFoundIndex < 0) {
                    // CAUTION, THIS MIGHT CAUSE PREVIEW IN TEST REAL TO BEHAVE DIFFERENTLY DUE TO PRELOAD SET DIFFERENCE (ALL/ALLOWED)
                    if (Globals.testAllElements || Globals.testAllEnemies ) {
                        GameObject foundObject = findEnemyObject( n );
                        if (foundObject != null) {
                            choices.Add( foundObject );
                            names.Add( foundObject.name);
                        } else {
                            Debug.Log("... AND STILL NOT FOUND!!!");
                        }
                    }
                }
                if (enemyFoundIndex >= 0) {
                    choices.Add( enemyFullList[enemyFoundIndex] );
                    names.Add( enemyFullList[enemyFoundIndex].name );
                }
            }
        }

        // An empty result, including attrs where no name matched, falls back to backupEnemyBasic
        // rather than returning null.
        if (choices.Count == 0) {
            Debug.Log("!!! ERROR - NO ENEMY TO SPAWN:" + attrs);
            return backupEnemyBasic;
        } else {

            // names mirrors choices by index; if the same name resolved more than once, the first
            // occurrence is returned.
            if (names.Contains(preferred) ) {
                int preferredIndex = names.IndexOf(preferred);
                return choices[preferredIndex];
            } else {
                return choices[Globals.enemyRNG.Range(0,choices.Count)];
            }
        }
    }


    public GameObject getFruitToSpawn() {
        // Uses UnityEngine.Random, not Globals.enemyRNG. With an empty array, Range(0, 0) returns
        // 0 and the index throws.
        return fruitsToSpawn[Random.Range(0, fruitsToSpawn.Length)];
    }

    public GameObject getFruitOnPathToSpawn() {
        return fruitsOnPathToSpawn[Random.Range(0, fruitsOnPathToSpawn.Length)];
    }

    public GameObject getBigFruitOnPathToSpawn() {
        return bigFruitsOnPathToSpawn[Random.Range(0, bigFruitsOnPathToSpawn.Length)];
    }

    public string getEnemyNameToSpawn() {
        // Both getters index today's preselection with a value in [0, Count) from
        // Globals.enemyRNG.
        return preselectedEnemies[Globals.enemyRNG.Range(0,preselectedEnemies.Count)].name;
    }

    public GameObject getEnemyToSpawn() {
        return preselectedEnemies[Globals.enemyRNG.Range(0,preselectedEnemies.Count)];
    }

    /// <summary>
    /// Rebuilds the parallel lists from enemiesToSpawn followed by 18 fixed prefabs. Every one of
    /// those fields must be assigned, as reading .name of a null field throws. Because lookups use
    /// IndexOf, a name present in enemiesToSpawn resolves to that entry rather than to the fixed
    /// field.
    /// </summary>
    public void createCombinedEnemies() {
        combinedEnemies.Clear();
        combinedEnemiesNames.Clear();

        for (int i =0; i < enemiesToSpawn.Count; i++) {
            combinedEnemies.Add(enemiesToSpawn[i]);
            combinedEnemiesNames.Add( enemiesToSpawn[i].name );
        }

        combinedEnemies.Add(FruitMimicNoStop);
        combinedEnemiesNames.Add( FruitMimicNoStop.name );

        combinedEnemies.Add(GhostPotR);
        combinedEnemiesNames.Add( GhostPotR.name );
        combinedEnemies.Add(GhostPotU);
        combinedEnemiesNames.Add( GhostPotU.name );
        combinedEnemies.Add(GhostPotBigL);
        combinedEnemiesNames.Add( GhostPotBigL.name );
        combinedEnemies.Add(GhostPotBigR);
        combinedEnemiesNames.Add( GhostPotBigR.name );
        combinedEnemies.Add(GhostPotBigU);
        combinedEnemiesNames.Add( GhostPotBigU.name );

        combinedEnemies.Add(EelHori);
        combinedEnemiesNames.Add( EelHori.name );
        combinedEnemies.Add(EelTopLeft);
        combinedEnemiesNames.Add( EelTopLeft.name );
        combinedEnemies.Add(EelBtmRight);
        combinedEnemiesNames.Add( EelBtmRight.name );
        combinedEnemies.Add(EelTopRight);
        combinedEnemiesNames.Add( EelTopRight.name );
        combinedEnemies.Add(EelBtmLeft);
        combinedEnemiesNames.Add( EelBtmLeft.name );

        combinedEnemies.Add(wallplantR);
        combinedEnemiesNames.Add( wallplantR.name );
        combinedEnemies.Add(cactussmall);
        combinedEnemiesNames.Add( cactussmall.name );
        combinedEnemies.Add(cactusbig);
        combinedEnemiesNames.Add( cactusbig.name );
        combinedEnemies.Add(ghostR);
        combinedEnemiesNames.Add( ghostR.name );
        combinedEnemies.Add(tonguePlantR);
        combinedEnemiesNames.Add( tonguePlantR.name );
        combinedEnemies.Add(woolyTrunkySr);
        combinedEnemiesNames.Add( woolyTrunkySr.name );
        combinedEnemies.Add(ABRedBot);
        combinedEnemiesNames.Add( ABRedBot.name );
    }

    /// <summary>
    /// Fills preselectedEnemies for the day, zeroing the Globals extra weights first so that only a
    /// matching override can set them. On the new path, an override entry whose minDate equals
    /// today supplies the whole list and returns, skipping howMany, the Electricity rule and random
    /// picking. Otherwise picks are drawn without repetition from a copy of enemiesToSpawn,
    /// stopping early when the copy runs out.
    /// </summary>
    public void preselectEnemies(int howMany, bool newSystem = false) {   // called once per day
        Globals.extraWeightMediumTraps = 0;
        Globals.extraWeightEnemy1 = 0;
        Globals.extraWeightEnemy2 = 0;
        Globals.extraWeightEnemy3 = 0;
        Globals.extraWeightEnemy4 = 0;
        
        List<GameObject> tmpEnemies = new List<GameObject>(enemiesToSpawn);    // copy allowed enemies
        preselectedEnemies.Clear();

        if (newSystem) {
            string lastPlayedDayString = "160514";
            lastPlayedDayString = Globals.lastPlayedDay.ToString("yyMMdd");
            Globals.enemiesOverriden = false;

            for (int i = 0; i < overrideEnemiesDayList.Count; i++) {
                if (int.Parse(overrideEnemiesDayList[i].minDate) == int.Parse(lastPlayedDayString)) {
                    preselectedEnemies.AddRange(overrideEnemiesDayList[i].enemies);
                    Globals.enemiesOverriden = true;
                    
                    Globals.extraWeightMediumTraps = overrideEnemiesDayList[i].extraMediumTrapsWeight;
                    Globals.extraWeightEnemy1 = overrideEnemiesDayList[i].extraWeight1;
                    Globals.extraWeightEnemy2 = overrideEnemiesDayList[i].extraWeight2;
                    Globals.extraWeightEnemy3 = overrideEnemiesDayList[i].extraWeight3;
                    Globals.extraWeightEnemy4 = overrideEnemiesDayList[i].extraWeight4;
                    return;
                }
            }
        }

        // On Electricity days the first "ghostL" in the pool is always included and counts toward
        // howMany. With howMany 4 and six allowed enemies, the result is ghostL plus three random
        // picks from the other five. With howMany 1, as on Halloween, ghostL is the only enemy.
        if (Level.instance.CalculateTheme(Globals.lastPlayedDay) == Level.Theme.Electricity) {  // add electricity incursion
            int ghostLIndex = -1;
            for (int i = 0; i < tmpEnemies.Count; i++) {
                if (tmpEnemies[i].name == "ghostL") {
                    ghostLIndex = i;
                    break;
                }
            }
            if (ghostLIndex >= 0) {
                preselectedEnemies.Add(tmpEnemies[ghostLIndex]);
                tmpEnemies.RemoveAt(ghostLIndex);
                howMany--;
            }
        }

        bool debugForcedEnemyHit = false;
        // Each pick is removed from the copy, so picks never repeat. When howMany exceeds the
        // pool, the loop stops once the pool is empty, e.g. 4 requested from 2 gives 2.
        while (howMany > 0) { // pick enemies with no repetition
            int enemyIndex = Globals.enemyRNG.Range(0, tmpEnemies.Count);    // first arg inclusive, second exclusive
            if (debugForcedEnemyHit) {
                debugForcedEnemyHit = false;
                enemyIndex = forcedEnemyLoad;
            }
            preselectedEnemies.Add(tmpEnemies[ enemyIndex ]);
            tmpEnemies.RemoveAt( enemyIndex );
            howMany--;
            if (tmpEnemies.Count == 0) {
                break;
            }
        }
    }

    /// <summary>
    /// Fills preselectedTrapGroups for the day. The new path checks overrideTrapsDayList directly;
    /// the old path delegates to createTrapListFromMaster, which also rebuilds trapGroupsToSpawn.
    /// Either way, a matching override supplies the whole list and may change Globals.trapRule
    /// after Awake has already chosen howMany. Without an override, howMany groups are drawn
    /// without repetition from trapGroupsToSpawn.
    /// </summary>
    public void preselectTrapGroups(int howMany, bool newSystem = false) {   // called once per day
        preselectedTrapGroups.Clear();
        List<string> tmpTrapGroups;

        if (newSystem) {
            string lastPlayedDayString = "160514";
            lastPlayedDayString = Globals.lastPlayedDay.ToString("yyMMdd");
            Globals.trapsOverriden = false;
            for (int i = 0; i < overrideTrapsDayList.Count; i++) {
            
                if (int.Parse(overrideTrapsDayList[i].dayDate) == int.Parse(lastPlayedDayString)) {
                    Globals.trapRule = (int)overrideTrapsDayList[i].rule;
                    preselectedTrapGroups.AddRange(overrideTrapsDayList[i].trapGroups);
                    Globals.trapsOverriden = true;
                    return;
                }
            }
        } else {
            Debug.Log("######################### OLD SYSTEM!!!");
            bool trapListCreatedFormOverride = createTrapListFromMaster();
            if (trapListCreatedFormOverride) {
                preselectedTrapGroups.AddRange( trapGroupsToSpawn );
                return;
            }
        }

        tmpTrapGroups = new List<string>( trapGroupsToSpawn );    // copy allowed trap groups

        bool debugForcedTrapHit = false;
        while (howMany > 0) { // pick trap groups with no repetition
            int trapIndex = Globals.enemyRNG.Range(0, tmpTrapGroups.Count);    // first arg inclusive, second exclusive
            if (debugForcedTrapHit) {
                debugForcedTrapHit = false;
                trapIndex = forcedTrapLoad;
            }
            preselectedTrapGroups.Add(tmpTrapGroups[ trapIndex ]);
            tmpTrapGroups.RemoveAt( trapIndex );
            howMany--;
            if (tmpTrapGroups.Count == 0) {
                break;
            }
        }
    }


    public bool isEnemyPreselected(string enemyName) {
        for (int i = 0; i < preselectedEnemies.Count; i++) {
            if (preselectedEnemies[i].name == enemyName) {
                return true;
            }
        }
        return false;
    }

    public bool isTrapGroupPreselected(string trapGroupName) {
        // "deathlock" counts as preselected on every day, whatever was picked.
        if (trapGroupName == "deathlock") {
            return true;
        }
        return preselectedTrapGroups.Contains(trapGroupName);
    }

    /// <summary>
    /// Fixed fields are checked before enemyFullList; GhostPotRight maps to GhostPotR and GhostPotUp
    /// to GhostPotU. Returns null when nothing matches.
    /// </summary>
    public GameObject findEnemyObject(string name) {
        if (name == "woolyTrunkySr") {
            return woolyTrunkySr;
        } else if ( name == "cactussmall" ) {
            return cactussmall;
        } else if ( name == "cactusbig" ) {
            return cactusbig;
        } else if ( name == "ghostR" ) {
            return ghostR;
        } else if ( name == "tonguePlantR" ) {
            return tonguePlantR;
        } else if ( name == "wallplantR" ) {
            return wallplantR;
        } else if ( name == "fruitMimicNoStop" ) {
            return FruitMimicNoStop;
        } else if ( name == "GhostPotRight" ) {
            return GhostPotR;
        } else if ( name == "GhostPotUp" ) {
            return GhostPotU;
        } else if ( name == "GhostPotLeftBig" ) {
            return GhostPotBigL;
        } else if ( name == "GhostPotRightBig" ) {
            return GhostPotBigR;
        } else if ( name == "GhostPotUpBig" ) {
            return GhostPotBigU;
        } else if ( name == "eelHoriFirst" ) {
            return EelHori;
        } else if ( name == "eelTopLeftFirst" ) {
            return EelTopLeft;
        } else if ( name == "eelBtmRightFirst" ) {
            return EelBtmRight;
        } else if ( name == "eelTopRightFirst" ) {
            return EelTopRight;
        } else if ( name == "eelBtmLeftFirst" ) {
            return EelBtmLeft;
        } else if ( name == "ABRedBot" ) {
            return ABRedBot;
        }


        // Reached only when no fixed name matched; returns the first prefab whose name is an
        // exact, case-sensitive match.
        for (int i = 0; i < enemyFullList.Count; i++) {
            if (enemyFullList[i].name == name) {
                return enemyFullList[i];
            }
        }
        return null;
    }
}
