/*
 * Builds statistics about level chunks, themes and elements and writes them as CSV files under the
 * project's data folder. Start turns the dated filter sets in themeFilterWithDates into
 * themeFilters, pairing each set's filters by position with themesFilterOrder. It then expands the
 * first set into one ElementByThemeData for each must-have, enemy and trap element. Chunk records
 * carry enemy and trap names, which GetChunkEnemies and GetChunkTraps extract from chunk XML. Days
 * come from Level.instance.oldLevelDefs and are matched against chunks and themes, each match
 * appending a date string to a list. The Save methods turn those lists' counts into rows in the
 * shared rowData buffer and write one file each.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LevelOutput : MonoBehaviour
{

    #region Vars
    public TextAsset[] chunkFiles;
    /// <summary>
    /// Each entry pairs a yyMMdd date string with a filter array whose positions must line up with
    /// themesFilterOrder. LoadThemeElements converts them into themeFilters in this list's order,
    /// and GetThemeDataByDate expects that order to be ascending by date.
    /// </summary>
    public List<ThemeFiltersWithDate> themeFilterWithDates;
    /// <summary>
    /// Per-chunk record of its enemy and trap names and of the day dates it qualifies for. Although
    /// it is a struct, every list field is a reference, so a call such as chunks[i].CheckDay on the
    /// copy returned by the list indexer still appends to the lists of the stored element.
    /// </summary>
    [Serializable]
    public struct ChunkData
    {
        public string name;
        public string path;
        public DateTime date;
        public string dateStr;
        public List<string> enemies;
        public List<string> traps;

        /// <summary>
        /// Themes whose filters this chunk matches, filled by CheckElements; IsThemeMustHave and
        /// IsThemeCanHave read them when days are checked, so CheckElements must run for a theme
        /// before days of that theme are counted.
        /// </summary>
        private List<Level.Theme> mustHaveThemes;
        private List<Level.Theme> canHaveThemes;

        /// <summary>
        /// Date strings of days whose level lists this chunk's path, of days whose theme it matches
        /// by must-have elements, and of days whose theme it matches by any listed enemy or trap;
        /// their counts become the CSV columns.
        /// </summary>
        public List<string> selectedDays;
        public List<string> mustHaveDays;
        public List<string> canHaveDays;

        public ChunkData(string _name, string _path, DateTime _date, string[] _enemies, string[] _traps)
        {
            name = _name;
            path = _path;
            date = _date;
            // Kept in the same six-digit yyMMdd form used by level dates and filter dates.
            dateStr = date.ToString("yyMMdd");
            // ToList copies the arrays, so a null enemies or traps array throws here;
            // GetChunkEnemies and GetChunkTraps return an empty array rather than null when the
            // XML node is missing.
            enemies = _enemies.ToList();
            traps = _traps.ToList();

            mustHaveThemes = new List<Level.Theme>();
            canHaveThemes = new List<Level.Theme>();

            selectedDays = new List<string>();
            mustHaveDays = new List<string>();
            canHaveDays = new List<string>();
        }

        public void CheckElements(ThemeData themeData)
        {
            // Each list is checked independently, so a chunk can be both must-have and can-have
            // for the same theme; calling this again with the same ThemeData adds the theme a
            // second time.
            if (themeData.IncludeMustHaveElements(this)) mustHaveThemes.Add(themeData.theme);
            if (themeData.IncludeCanHaveElements(this)) canHaveThemes.Add(themeData.theme);
        }

        public void CheckDay(DayData dayData)
        {
            // For a generic chunk both checks pass, so it counts as must-have and can-have on
            // every day it is checked.
            if (IsThemeMustHave(dayData.theme)) mustHaveDays.Add(dayData.level.date);
            if (IsThemeCanHave(dayData.theme)) canHaveDays.Add(dayData.level.date);
            // Compares the chunk's path, not its name, against the level's chunk list, so the
            // level must list chunks by the same path string.
            if (dayData.level.chunks.Contains(path)) selectedDays.Add(dayData.level.date);
        }

        private bool IsThemeMustHave(Level.Theme theme)
        {
            if (IsGeneric()) return true;
            return mustHaveThemes.Contains(theme);
        }
        private bool IsThemeCanHave(Level.Theme theme)
        {
            if (IsGeneric()) return true;
            return canHaveThemes.Contains(theme);
        }

        public int GetNumberMustHaveDays() => mustHaveDays.Count;
        public int GetNumberCanHaveDays() => canHaveDays.Count;
        public int GetNumberSelectedDays() => selectedDays.Count;

        public int GetNumberOfElements() => enemies.Count + traps.Count;
        /// <summary>
        /// A chunk with no enemies and no traps fits any theme. Splitting an empty properties
        /// attribute yields one empty string, which counts as an element here.
        /// </summary>
        public bool IsGeneric() => GetNumberOfElements() <= 0;
    }

    /// <summary>
    /// One theme paired with its element requirements from a dated filter set;
    /// ChunkData.CheckElements asks it which of its two lists the chunk satisfies.
    /// </summary>
    [Serializable]
    public struct ThemeData
    {
        public Level.Theme theme;
        public Level.ELEMENT_NEEDED_SET elements;

        public ThemeData(Level.Theme _theme, Level.ELEMENT_NEEDED_SET _elements)
        {
            theme = _theme;
            elements = _elements;
        }

        /// <summary>
        /// Returns true as soon as any must-have element name appears among the chunk's enemies or
        /// traps, compared case-insensitively; an empty must-have list gives false.
        /// </summary>
        public bool IncludeMustHaveElements(ChunkData chunkData)
        {
            for (int i = 0; i < elements.mustHaveElements.Count; i++)
            {
                if (chunkData.enemies.Contains(elements.mustHaveElements[i].elementName, StringComparer.OrdinalIgnoreCase)
                    || chunkData.traps.Contains(elements.mustHaveElements[i].elementName, StringComparer.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Trap elements are matched only against the chunk's traps and enemy elements only against
        /// its enemies, whereas the must-have check looks in both lists.
        /// </summary>
        public bool IncludeCanHaveElements(ChunkData chunkData)
        {
            for (int i = 0; i < elements.trapElements.Count; i++)
                if (chunkData.traps.Contains(elements.trapElements[i].elementName, StringComparer.OrdinalIgnoreCase)) return true;
            for (int i = 0; i < elements.enemyElements.Count; i++)
                if (chunkData.enemies.Contains(elements.enemyElements[i].elementName, StringComparer.OrdinalIgnoreCase)) return true;

            return false;
        }
    }
    [Serializable]
    public struct DayData
    {
        public Level.Theme theme;
        public Level.LEVEL_DEF level;
        public DateTime levelDate;

        public DayData(Level.LEVEL_DEF _level)
        {
            // ParseExact throws FormatException on any date not in yyMMdd form, and the theme
            // comes from Level.instance, which must exist before any DayData is made.
            DateTime _date = DateTime.ParseExact(_level.date, "yyMMdd", CultureInfo.InvariantCulture);

            theme = Level.instance.CalculateTheme(_date);
            level = _level;
            levelDate = _date;
        }
    }

    /// <summary>
    /// Serialized form of a dated filter set as entered on the component; GetDateTime parses
    /// dateStr exactly as yyMMdd and throws on anything else.
    /// </summary>
    [Serializable]
    public struct ThemeFiltersWithDate
    {
        public string dateStr;
        public NewThemeFilter[] themeFilters;

        public DateTime GetDateTime()
        {
            return DateTime.ParseExact(dateStr, "yyMMdd", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Parsed form of a ThemeFiltersWithDate: its date plus one ThemeData for each entry of
    /// themesFilterOrder.
    /// </summary>
    [Serializable]
    public struct ThemeFiltersData
    {
        public DateTime date;
        public List<ThemeData> themeData;

        public ThemeFiltersData(DateTime _date, List<ThemeData> _themeData)
        {
            date = _date;
            themeData = _themeData;
        }
    }

    /// <summary>
    /// Per-theme tally of days, measured against the date the theme first became available;
    /// CheckThemeChoose fills both lists.
    /// </summary>
    [Serializable]
    public struct ThemeChooseData
    {
        public Level.Theme theme;
        public DateTime initialDate;
        public List<string> possibleDays; //Thems that mustHavePossible are possible
        public List<string> chosenDays; //Thems that have chosenDays

        public ThemeChooseData(Level.Theme _theme)
        {
            theme = _theme;
            initialDate = Level.GetThemeInitialDate(theme);
            possibleDays = new List<string>();
            chosenDays = new List<string>();
        }

        public void AddPossibleDay(string dateStr)
        {
            possibleDays.Add(dateStr);
        }

        public void AddChosenDay(string dateStr)
        {
            chosenDays.Add(dateStr);
        }

        public int GetNumberPossibleDays() => possibleDays.Count;
        public int GetNumberChosenDays() => chosenDays.Count;
    }

    /// <summary>
    /// One requirement of one theme for one element, collecting the chunks that could satisfy it;
    /// requestedAmount is the element's howMany from the filter and is written beside that count.
    /// </summary>
    [Serializable]
    public struct ElementByThemeData
    {
        public enum HaveType
        {
            NONE,
            MUST_HAVE,
            CAN_HAVE
        }

        public string name; //theme-element
        public string elementName;
        public ThemeData themeData;

        public HaveType type;
        public int requestedAmount;
        public List<string> additionalGroupElementNames;
        public List<string> validChunks;

        public ElementByThemeData(string _name, string _elementName, ThemeData _themeData, HaveType _type, int _amount, List<string> _groupElementNames)
        {
            name = _name;
            // Only the element's own name is trimmed; the names used by
            // GetAdditionalGroupElementNames and the forbidden names are used as given.
            elementName = _elementName.Trim();
            themeData = _themeData;
            type = _type;
            requestedAmount = _amount;

            additionalGroupElementNames = _groupElementNames;

            validChunks = new List<string>();
        }

        /// <summary>
        /// Forbidden elements are checked first and override everything: a chunk holding any
        /// forbidden element of the theme is invalid even if it also holds the required element.
        /// Otherwise the chunk is valid if it holds the element itself or any of its group
        /// alternates, all compared case-insensitively. For example, a cactusmed entry accepts a
        /// chunk whose lists contain only cactusbig.
        /// </summary>
        public bool IsChunkValid(ChunkData chunkData)
        {
            //Check forbidden
            for (int i = 0; i < themeData.elements.forbiddenElements.Count; i++)
            {
                if (chunkData.enemies.Contains(themeData.elements.forbiddenElements[i].elementName, StringComparer.OrdinalIgnoreCase)) return false;
                if (chunkData.traps.Contains(themeData.elements.forbiddenElements[i].elementName, StringComparer.OrdinalIgnoreCase)) return false;
            }

            //Check required element
            if (chunkData.enemies.Contains(elementName, StringComparer.OrdinalIgnoreCase)) return true;
            if (chunkData.traps.Contains(elementName, StringComparer.OrdinalIgnoreCase)) return true;


            //Check additional
            for (int i = 0; i < additionalGroupElementNames.Count; i++)
            {
                if (chunkData.enemies.Contains(additionalGroupElementNames[i], StringComparer.OrdinalIgnoreCase) || chunkData.traps.Contains(additionalGroupElementNames[i], StringComparer.OrdinalIgnoreCase)) 
                    return true;
            }

            return false;
        }
        public void AddValidChunk(string chunk)
        {
            validChunks.Add(chunk);
        }

        public int GetNumberOfValidChunks() => validChunks.Count;
    }

    /// <summary>
    /// Parsed chunks and dated filter sets that the checks below read; the next three lists collect
    /// per-day, per-theme and per-element results.
    /// </summary>
    private List<ChunkData> chunks = new List<ChunkData>();
    private List<ThemeFiltersData> themeFilters = new List<ThemeFiltersData>();

    private List<DayData> days = new List<DayData>();
    private List<ThemeChooseData> themeChooseData = new List<ThemeChooseData>();
    private List<ElementByThemeData> elementsByTheme = new List<ElementByThemeData>();

    /// <summary>
    /// Maps a path fragment to the date from which chunks found under it are available;
    /// GetInitialDate returns the value of the first key contained in the chunk path.
    /// </summary>
    private Dictionary<string, DateTime> UPDATE_DATES = new Dictionary<string, DateTime>()
    {
        {"/v100/", Globals.FIRST_DAY},
        {"/v101/", Globals.UPDATE2_DATE},
        {"/v104/", Globals.UPDATE4_DATE},
        {"/v105/", Globals.UPDATE5_DATE},
        {"/v106/", Globals.UPDATE6_DATE},
        {"/v108/", Globals.UPDATE8_CHRISTMAS_DATE},
        {"/v109/", Globals.VALENTINES_DAY_DATE},
        {"/v110/", Globals.UPDATE10_DATE},
        {"/v111/", Globals.UPDATE11_DATE},
        {"/v112/", Globals.UPDATE13_DATE},
        {"/v113/", Globals.UPDATE13_DATE},
        {"/v114/", Globals.UPDATE14_DATE},
        {"/v115/", Globals.UPDATE15_DATE},
    };

    /// <summary>
    /// Gives the theme for each position of a filter set's themeFilters array. LoadThemeElements
    /// reads themeFilters[i] for every index here, so each set needs at least this many filters, in
    /// this order.
    /// </summary>
    private Level.Theme[] themesFilterOrder = new Level.Theme[]
    {
        Level.Theme.Electricity,
        Level.Theme.Desert,
        Level.Theme.City,
        Level.Theme.Castle,
        Level.Theme.Waterfall,
        Level.Theme.Totem,
        Level.Theme.Tropical,
        Level.Theme.Windy,
        Level.Theme.SpaceTheme,
        Level.Theme.Spooky,
        Level.Theme.Forest,
        Level.Theme.Magma,
        Level.Theme.Clockwork,
        Level.Theme.Beach,
        Level.Theme.Icetemple,
        Level.Theme.Snow,
        Level.Theme.Newyear,
        Level.Theme.Casino,
        Level.Theme.Swamp,
        Level.Theme.Toxic,
    };

    private List<string[]> rowData = new List<string[]>();

    private static Dictionary<string, int> amk = new Dictionary<string, int>();
    #endregion

    #region Basic Stuff
    /// <summary>
    /// Walks the dated sets from newest to oldest and returns the first whose date is on or before
    /// the given date, which assumes themeFilters is sorted by ascending date. A date earlier than
    /// every set falls back to the first set; an empty themeFilters throws.
    /// </summary>
    private List<ThemeData> GetThemeDataByDate(DateTime date)
    {
        for (int i = themeFilters.Count - 1; i >= 0; i--)
        {
            if (date >= themeFilters[i].date)
            {
                return themeFilters[i].themeData;
            }
        }

        return themeFilters[0].themeData;
    }
    /// <summary>
    /// Order matters: LoadAllElementsByTheme reads themeFilters, which LoadThemeElements fills
    /// first.
    /// </summary>
    private void Start()
    {
        LoadThemeElements();
        LoadAllElementsByTheme();
        LoadAllChunks();
    }

    private void LoadThemeElements()
    {
        for (int x = 0; x < themeFilterWithDates.Count; x++)
        {
            List<ThemeData> tds = new List<ThemeData>();

            var filterWithDate = themeFilterWithDates[x];

            for (int i = 0; i < themesFilterOrder.Length; i++)
            {
                var theme = themesFilterOrder[i];
                // Positional pairing: filter i belongs to themesFilterOrder[i]; a shorter
                // themeFilters array throws IndexOutOfRangeException.
                Level.ELEMENT_NEEDED_SET set = filterWithDate.themeFilters[i].whatWeWantSet;

                tds.Add(new ThemeData(theme, set));
            }

            var tfds = new ThemeFiltersData(themeFilterWithDates[x].GetDateTime(), tds);

            themeFilters.Add(tfds);
        }
    }

    private void LoadThemeChoose()
    {
        // Creates one entry for each integer 0 through 19 cast to Level.Theme, independent of
        // themesFilterOrder.
        for (int i = 0; i < 20; i++)
        {
            Level.Theme theme = (Level.Theme)i;

            themeChooseData.Add(new ThemeChooseData(theme));
        }
    }

    private void LoadAllChunks()
    {
    }

    private void LoadAllDays()
    {
        // Each old level definition becomes a DayData and is checked against every chunk; the days
        // are not added to the days list here.
        for (int i = 0; i < Level.instance.oldLevelDefs.Count; i++)
        {
            DayData dayData = new DayData(Level.instance.oldLevelDefs[i]);
            CheckChunkDays(dayData);
        }
    }

    private void CheckChunkDays(DayData dayData)
    {
        for (int i = 0; i < chunks.Count; i++)
        {
            // A chunk dated after the level's day is left out of that day's counts; a chunk dated
            // on the same day is still checked.
            if (chunks[i].date > dayData.levelDate) continue;

            chunks[i].CheckDay(dayData);
        }
    }

    private void CheckThemeChoose(DayData dayData)
    {
        for (int i = 0; i < themeChooseData.Count; i++)
        {
            // A day counts as chosen for the theme it was given, and as possible for every theme
            // whose initial date is strictly earlier, so a day on the initial date itself is not
            // counted as possible.
            if (dayData.theme.Equals(themeChooseData[i].theme))
            {
                themeChooseData[i].AddChosenDay(dayData.level.date);
            }

            if (dayData.levelDate > themeChooseData[i].initialDate)
            {
                themeChooseData[i].AddPossibleDay(dayData.level.date);
            }
        }
    }

    private void LoadAllElementsByTheme()
    {
        // Uses only the first dated set, whatever the current date.
        ThemeFiltersData filterData = GetCurrentThemeFilterData();

        for (int i = 0; i < filterData.themeData.Count; i++)
        {
            ThemeData td = filterData.themeData[i];
            //Must be valid
            for (int j = 0; j < td.elements.mustHaveElements.Count; j++)
            {
                var element = td.elements.mustHaveElements[j];
                // Names join theme and element; for example, theme Desert with element cactusmed
                // gives Desert-cactusmed.
                string etName = td.theme.ToString() + "-" + element.elementName;

                ElementByThemeData eData = new ElementByThemeData(etName, element.elementName, td, ElementByThemeData.HaveType.MUST_HAVE, element.howMany, GetAdditionalGroupElementNames(element.elementName));

                elementsByTheme.Add(eData);
            }
            //CanBeValid
            for (int j = 0; j < td.elements.enemyElements.Count; j++)
            {
                // Enemy and trap elements both become CAN_HAVE entries, so an element listed both
                // as must-have and as can-have yields two entries with the same name.
                var element = td.elements.enemyElements[j];
                string etName = td.theme.ToString() + "-" + element.elementName;

                ElementByThemeData eData = new ElementByThemeData(etName, element.elementName, td, ElementByThemeData.HaveType.CAN_HAVE, element.howMany, GetAdditionalGroupElementNames(element.elementName));

                elementsByTheme.Add(eData);
            }
            for (int j = 0; j < td.elements.trapElements.Count; j++)
            {
                var element = td.elements.trapElements[j];
                string etName = td.theme.ToString() + "-" + element.elementName;

                ElementByThemeData eData = new ElementByThemeData(etName, element.elementName, td, ElementByThemeData.HaveType.CAN_HAVE, element.howMany, GetAdditionalGroupElementNames(element.elementName));

                elementsByTheme.Add(eData);
            }
        }
    }
    /// <summary>
    /// Appends the chunk's name to every element entry it satisfies; the entry is a struct copy,
    /// but validChunks is a shared list, so the count written by SaveElementByThemeFile still
    /// rises.
    /// </summary>
    private void CheckElementsByTheme(ChunkData chunkData)
    {
        for (int i = 0; i < elementsByTheme.Count; i++)
        {
            ElementByThemeData data = elementsByTheme[i];

            if (data.IsChunkValid(chunkData))
            {
                data.AddValidChunk(chunkData.name);
            }
        }
    }

    /// <summary>
    /// rowData is a shared field, so each Save method clears it before adding its own rows.
    /// </summary>
    private void SaveChunkFile()
    {
        //Fill the data for the csv file

        //Header = Chunks
        rowData.Clear();
        // Five columns per row: the name, then the three day counts, then the element count.
        string[] chunkRow = new string[5];
        chunkRow[0] = "Chunk Name";
        chunkRow[1] = "Potential Days Must";
        chunkRow[2] = "Potential Days Could";
        chunkRow[3] = "Chosen";
        chunkRow[4] = "Number of Elements";
        rowData.Add(chunkRow);

        //Data
        for (int i = 0; i < chunks.Count; i++)
        {
            chunkRow = new string[5];
            chunkRow[0] = chunks[i].name;
            chunkRow[1] = chunks[i].GetNumberMustHaveDays().ToString();
            chunkRow[2] = chunks[i].GetNumberCanHaveDays().ToString();
            chunkRow[3] = chunks[i].GetNumberSelectedDays().ToString();
            chunkRow[4] = chunks[i].GetNumberOfElements().ToString();

            rowData.Add(chunkRow);
        }


        //------------------------------------Saving Csv---------------------------------

        string[][] output = new string[rowData.Count][];

        // Copies the row references into a jagged array; GetLength(0) on it is the row count,
        // header included.
        for (int i = 0; i < output.Length; i++)
        {
            output[i] = rowData[i];
        }

        int length = output.GetLength(0);
        string delimiter = ",";

        StringBuilder sb = new StringBuilder();

        for (int index = 0; index < length; index++)
            sb.AppendLine(string.Join(delimiter, output[index]));
        // Written to a CSV subfolder under the project's data folder, which must already exist;
        // CreateText replaces any earlier file.
        string filePath = Application.dataPath + "/CSV/ChunkDataWithElements.csv";
        StreamWriter outStream = System.IO.File.CreateText(filePath);
        // WriteLine after the final AppendLine leaves an empty last line in the file.
        outStream.WriteLine(sb);
        outStream.Close();
    }

    private void SaveThemeChooseFile()
    {
        //Fill the data for the csv file

        rowData.Clear();
        // Three columns: theme name, possible-day count and chosen-day count, in themeChooseData
        // order.
        string[] themeRow = new string[3];
        themeRow[0] = "Theme";
        themeRow[1] = "Possible Days";
        themeRow[2] = "Chosen Days";
        rowData.Add(themeRow);

        //Data
        for (int i = 0; i < themeChooseData.Count; i++)
        {
            themeRow = new string[3];
            themeRow[0] = themeChooseData[i].theme.ToString();
            themeRow[1] = themeChooseData[i].GetNumberPossibleDays().ToString();
            themeRow[2] = themeChooseData[i].GetNumberChosenDays().ToString();

            rowData.Add(themeRow);
        }


        //------------------------------------Saving Csv---------------------------------

        string[][] output = new string[rowData.Count][];

        for (int i = 0; i < output.Length; i++)
        {
            output[i] = rowData[i];
        }

        int length = output.GetLength(0);
        string delimiter = ",";

        StringBuilder sb = new StringBuilder();

        for (int index = 0; index < length; index++)
            sb.AppendLine(string.Join(delimiter, output[index]));

        string filePath = Application.dataPath + "/CSV/ThemeChooseData.csv";

        StreamWriter outStream = System.IO.File.CreateText(filePath);
        outStream.WriteLine(sb);
        outStream.Close();
    }

    private void SaveElementByThemeFile()
    {
        //Fill the data for the csv file

        rowData.Clear();
        // Four columns for each element entry; requestedAmount, the filter's howMany, sits beside
        // the number of chunks that IsChunkValid accepted.
        string[] elementRow = new string[4];
        elementRow[0] = "Element-Theme name";
        elementRow[1] = "Requirement Type";
        elementRow[2] = "Number of Required Chunks";
        elementRow[3] = "Potentially Valid Chunks";
        rowData.Add(elementRow);

        //Data
        for (int i = 0; i < elementsByTheme.Count; i++)
        {
            elementRow = new string[4];
            elementRow[0] = elementsByTheme[i].name;
            elementRow[1] = elementsByTheme[i].type.ToString();
            elementRow[2] = elementsByTheme[i].requestedAmount.ToString();
            elementRow[3] = elementsByTheme[i].GetNumberOfValidChunks().ToString();

            rowData.Add(elementRow);
        }


        //------------------------------------Saving Csv---------------------------------

        string[][] output = new string[rowData.Count][];

        for (int i = 0; i < output.Length; i++)
        {
            output[i] = rowData[i];
        }

        int length = output.GetLength(0);
        string delimiter = ",";

        StringBuilder sb = new StringBuilder();

        for (int index = 0; index < length; index++)
            sb.AppendLine(string.Join(delimiter, output[index]));

        string filePath = Application.dataPath + "/CSV/ChunksPerElementTheme.csv";

        StreamWriter outStream = System.IO.File.CreateText(filePath);
        outStream.WriteLine(sb);
        outStream.Close();
    }

    /// <summary>
    /// Returns the value of the first UPDATE_DATES key found anywhere in the path, so a path
    /// containing /v105/ gives Globals.UPDATE5_DATE; a path with none of the keys gets
    /// Globals.FIRST_DAY.
    /// </summary>
    private DateTime GetInitialDate(string path)
    {
        foreach (var UPDATE_DATE in UPDATE_DATES)
        {
            if (path.Contains(UPDATE_DATE.Key))
            {
                return UPDATE_DATE.Value;
            }
        }

        return Globals.FIRST_DAY;
    }
    private string[] GetChunkEnemies(string data)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // With XmlResolver set to null, external references in the XML are not fetched while
        // loading.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(data);

        // Only the first enemy element under a root level element is read; a document whose root
        // is not level finds nothing and yields an empty array.
        XmlNode enemiesNode = xmlDoc.DocumentElement.SelectSingleNode("/level/enemy");

        if (enemiesNode != null)
        {
            // Names are separated by #, so a properties value of a#b gives two names; a missing
            // properties attribute throws NullReferenceException.
            string enemiesData = enemiesNode.Attributes["properties"].Value;
            return enemiesData.Split('#');

        }

        return new string[0];
    }
    private string[] GetChunkTraps(string data)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(data);

        // Same parsing as GetChunkEnemies, but from the first traps element.
        XmlNode trapsNode = xmlDoc.DocumentElement.SelectSingleNode("/level/traps");

        if (trapsNode != null)
        {
            string trapsData = trapsNode.Attributes["properties"].Value;
            return trapsData.Split('#');

        }

        return new string[0];
    }
    /// <summary>
    /// Returns the first set in themeFilters order and throws if none were loaded.
    /// </summary>
    private ThemeFiltersData GetCurrentThemeFilterData()
    {
        return themeFilters[0];
    }

    /// <summary>
    /// Lists other element names that count as the same element when chunks are checked, such as
    /// wallplantR for wallplantL. The match here is exact and case-sensitive, unlike the
    /// case-insensitive chunk checks, and any unlisted name gets an empty list.
    /// </summary>
    private List<string> GetAdditionalGroupElementNames(string elementName)
    {
        switch (elementName)
        {
            case "wallplantL": return new List<string>() { "wallplantR" };
            case "cactusmed": return new List<string>() { "cactussmall", "cactusbig" };
            case "ghostL": return new List<string>() { "ghostR" };
            case "woolyTrunky": return new List<string>() { "woolyTrunkySr" };
            case "tonguePlantL": return new List<string>() { "tonguePlantR" };
            case "homingcannonDown": return new List<string>() { "homingcannonLeft", "homingcannonRight", "homingcannonUp" };
            case "candleSoldier": return new List<string>() { "candleSoldierOff", "balloonWithSoldier" };
            case "fruitMimic": return new List<string>() { "fruitMimicNoStop" };
            case "GhostPotLeft": return new List<string>() { "GhostPotRight", "GhostPotUp", "GhostPotLeftBig", "GhostPotRightBig", "GhostPotUpBig" };
            case "eelVertFirst": return new List<string>() { "eelHoriFirst", "eelTopLeftFirst", "eelBtmRightFirst", "eelTopRightFirst", "eelBtmLeftFirst" };
            case "ABBlueBot": return new List<string>() { "ABRedBot" };
        }

        //No additionals
        return new List<string>();
    }

    #endregion

}
