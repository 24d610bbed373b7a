/*
 * Keeps the program's settings as public static fields of Globals marked with PreferenceAttribute,
 * and saves and loads them by reflection in one XML file whose root holds one element per field,
 * named after it. ReadPreferences and WritePreferences both get the fields from preferenceFields,
 * then turn each value to and from text with prefToString and prefFromString, so marked fields in
 * every part of the partial class are covered, the Flow sign-in ones included. News sources are
 * kept apart, in a second XML file, by LoadNewsSourceList and SaveNewsSourceList. Reading,
 * writing, loading and saving log their failures to ErrorLog rather than throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BLSoft;
using ReaderUtils;

namespace ElectionsPlayer {
  /// <summary>Marks a Globals field that is kept in the settings file</summary>
  [AttributeUsage(AttributeTargets.Field)]
  public class PreferenceAttribute : Attribute { }

  public static partial class Globals {
    #region Preferences
    // Database
    [Preference] public static string MySQLServer = "127.0.0.1";
    [Preference] public static string MySQLPort = "3306";
    [Preference] public static string MySQLUserid = "elections";
    [Preference] public static string MySQLPassword = string.Empty;
    [Preference] public static string DatabaseName = "elections";
    [Preference] public static string MySQLParams = string.Empty;
    /// <summary>
    /// Read back with Convert.ChangeType and the invariant culture, so "15" becomes 15; text that
    /// is not a whole number throws, ReadPreferences logs it and the field keeps its value.
    /// </summary>
    [Preference] public static int MySQLTimeout = 15;

    // Flow
    [Preference] public static string FlowURL = "127.0.0.1:8090";
    [Preference] public static string FlowApiKey = string.Empty;

    // Render engines (Chameleon outputs 1-5) and what plays where
    [Preference] public static string SceneFormat = "Chameleon";
    [Preference] public static string ChameleonServer = "127.0.0.1";
    [Preference] public static int ChameleonPort = 8000;
    [Preference] public static string ChameleonServer2 = "127.0.0.1";
    [Preference] public static int ChameleonPort2 = 8001;
    [Preference] public static bool UseChameleonServer2 = false;
    [Preference] public static string ChameleonServer3 = "127.0.0.1";
    [Preference] public static int ChameleonPort3 = 8002;
    [Preference] public static bool UseChameleonServer3 = false;
    [Preference] public static string ChameleonServer4 = "127.0.0.1";
    [Preference] public static int ChameleonPort4 = 8003;
    [Preference] public static bool UseChameleonServer4 = false;
    [Preference] public static string ChameleonServer5 = "127.0.0.1";
    [Preference] public static int ChameleonPort5 = 8004;
    [Preference] public static bool UseChameleonServer5 = false;
    [Preference] public static string ProjectsPath = string.Empty;
    /// <summary>
    /// Enum preferences are stored by name, such as "Output1", or "None" for -1, and read with
    /// Enum.Parse, which is case-sensitive here and also accepts a number like "-1".
    /// </summary>
    [Preference] public static WebOutputType OutTypeRundown1 = WebOutputType.Output1;
    [Preference] public static WebOutputType OutTypeRundown2 = WebOutputType.Output1;
    [Preference] public static WebOutputType OutTypeRundown3 = WebOutputType.Output1;
    [Preference] public static WebOutputType OutTypeRundown4 = WebOutputType.Output1;
    [Preference] public static WebOutputType OutTypeScene = WebOutputType.Output1;
    [Preference] public static WebOutputType OutTypeMainBkg = WebOutputType.Output1;
    [Preference] public static WebOutputType OutTypeTicker = WebOutputType.Output1;
    [Preference] public static WebOutputType OutTypePreview = WebOutputType.None;
    [Preference] public static WebOutputType OutTypeLiveThumbnail = WebOutputType.None;
    [Preference] public static bool EnableLiveThumbnails = false;
    /// <summary>
    /// The default is built from the temp folder once, when the class is first used; after the
    /// first WritePreferences the file holds that full path, and reading it back keeps it even if
    /// the temp folder later moves.
    /// </summary>
    [Preference] public static string LiveThumbFolder = Path.Combine(Path.GetTempPath(), "ElectionsPlayerThumbs");
    [Preference] public static int LiveThumbnailMins = 5;
    [Preference] public static int MaxXPrCmdThreads = 4;

    // Data shown
    [Preference] public static string HeadshotsExt = "png";
    /// <summary>
    /// As with LiveThumbFolder, the stored full path wins over the computed default once it is in
    /// the settings file.
    /// </summary>
    [Preference] public static string HeadshotsFolder = Path.Combine(Path.GetTempPath(), "ElectionsPlayerHeadshots");
    [Preference] public static bool IncumbentFirstIfNoResults = false;
    [Preference] public static bool CandDisplayShowID = false;
    [Preference] public static bool AreaIgnoreSummaries = true;
    [Preference] public static bool AreaShowCandPages = false;
    [Preference] public static bool ContestNamesIDFirst = false;
    [Preference] public static bool ContestHideCandsWithNoSeats = false;
    [Preference] public static bool ContestHideCandsWithNoVotes = false;
    [Preference] public static int MaxCrawlUpdateItems = 20;
    [Preference] public static int MinCrawlItems = 5;

    // Logging and operation
    [Preference] public static bool DebugLog = false;
    [Preference] public static bool DebugLogTimers = false;
    [Preference] public static bool VerboseLog = false;
    [Preference] public static bool DDListsAllowKeyEntry = true;
    [Preference] public static bool TimersAllowDecimals = false;
    [Preference] public static bool ShowHotkeyLabels = true;
    [Preference] public static string PlaylistTakeHotKey = "Numpad+"; // [Ctrl-]Numpad+ - * / . as FormMain.getBaseHotKey reads them
    [Preference] public static string PlaylistHideHotKey = "Numpad-";
    [Preference] public static string PlaylistCueHotKey = "Numpad*";

    // IP commands
    [Preference] public static bool EnableIPCmds = false;
    [Preference] public static string IPCmdServer = "127.0.0.1";
    [Preference] public static int IPCmdPort = 9100;
    [Preference] public static string IPCmdDelimiter = ";";
    [Preference] public static string IPCmdClearAll = "clear-all";
    [Preference] public static string IPCmdPvwClear = "clear-pvw";

    // Tabs
    [Preference] public static bool TabRdn1Visible = true;
    [Preference] public static bool TabRdn2Visible = true;
    [Preference] public static bool TabRdn3Visible = true;
    [Preference] public static bool TabRdn4Visible = true;
    [Preference] public static bool TabScnVisible = true;
    [Preference] public static bool TabTckVisible = true;
    [Preference] public static string TabRdn1TabLabel = "Rundown 1";
    [Preference] public static string TabRdn2TabLabel = "Rundown 2";
    [Preference] public static string TabRdn3TabLabel = "Rundown 3";
    [Preference] public static string TabRdn4TabLabel = "Rundown 4";
    [Preference] public static string TabScnTabLabel = "Scenes";
    [Preference] public static string TabTckTabLabel = "Tickers";
    [Preference] public static bool RdnShowInfoTab = true;
    [Preference] public static int RdnGridLayoutVersion = 0;

    // Rundowns
    [Preference] public static string Rdn1BinName = string.Empty;
    [Preference] public static string Rdn2BinName = string.Empty;
    [Preference] public static string Rdn3BinName = string.Empty;
    [Preference] public static string Rdn4BinName = string.Empty;
    [Preference] public static string Rdn1ListName = string.Empty;
    [Preference] public static string Rdn2ListName = string.Empty;
    [Preference] public static string Rdn3ListName = string.Empty;
    [Preference] public static string Rdn4ListName = string.Empty;
    /// <summary>
    /// Doubles go through the invariant culture both ways, so 2.5 is written as "2.5" on any locale
    /// and a comma-decimal machine still reads it as 2.5.
    /// </summary>
    [Preference] public static double Rdn1Timer = 10;
    [Preference] public static double Rdn2Timer = 10;
    [Preference] public static double Rdn3Timer = 10;
    [Preference] public static double Rdn4Timer = 10;
    [Preference] public static double Rdn1AutoUpdList = 5;
    [Preference] public static double Rdn2AutoUpdList = 5;
    [Preference] public static double Rdn3AutoUpdList = 5;
    [Preference] public static double Rdn4AutoUpdList = 5;
    [Preference] public static bool Rdn1UseAutoUpdList = false;
    [Preference] public static bool Rdn2UseAutoUpdList = false;
    [Preference] public static bool Rdn3UseAutoUpdList = false;
    [Preference] public static bool Rdn4UseAutoUpdList = false;
    [Preference] public static bool Rdn1CueBeforeTake = true;
    [Preference] public static bool Rdn2CueBeforeTake = true;
    [Preference] public static bool Rdn3CueBeforeTake = true;
    [Preference] public static bool Rdn4CueBeforeTake = true;
    [Preference] public static string Rdn1RowSize = "Small";
    [Preference] public static string Rdn2RowSize = "Small";
    [Preference] public static string Rdn3RowSize = "Small";
    [Preference] public static string Rdn4RowSize = "Small";
    [Preference] public static int BoardHeight = 40;
    [Preference] public static bool OutputUseUpdateRundown1 = false;
    [Preference] public static bool OutputUseUpdateRundown2 = false;
    [Preference] public static bool OutputUseUpdateRundown3 = false;
    [Preference] public static bool OutputUseUpdateRundown4 = false;

    // Scenes and main background
    [Preference] public static string ScnSceneNameFore = string.Empty;
    [Preference] public static string ScnSceneNameBack = string.Empty;
    [Preference] public static string ScnSceneNameMainBack = string.Empty;
    [Preference] public static int ScnScenePlaylistOrEvent = 0;
    [Preference] public static string ScnSceneCurPlaylist = string.Empty;
    /// <summary>
    /// Only the event's ID is kept: reading gives a new EventInfo with just ID set, and null is
    /// written as empty text and read back as null.
    /// </summary>
    [Preference] public static EventInfo ScnSceneCurEvent = null;
    [Preference] public static string ScnSceneCurContest = string.Empty;
    [Preference] public static double ScnAllContestTimer = 10;
    [Preference] public static double ScnAutoUpdateTimer = 30;
    [Preference] public static ElectionSortOrder ScnAllContestsSortOrder = ElectionSortOrder.ALPHA;
    [Preference] public static CandPageShowType ScnCandsShowType = CandPageShowType.Board;
    [Preference] public static int ScnCandsShowMaxCand = 5;
    /// <summary>
    /// Kept by Name alone: reading builds a new ResultsSortTypeInfo with only Name set, not any
    /// instance held elsewhere; null round-trips as empty text.
    /// </summary>
    [Preference] public static ResultsSortTypeInfo ScnResultsSortType = null;
    [Preference] public static bool OutputUseUpdateScene = false;
    [Preference] public static bool MainBkgAutoShow = false;

    // Tickers
    [Preference] public static string TckBkgScene = string.Empty;
    [Preference] public static string TckTtlPartyScene = string.Empty;
    [Preference] public static string TckUtlPartyScene = string.Empty;
    [Preference] public static string TckRdgResultsScene = string.Empty;
    [Preference] public static string TckBrkNewsScene = string.Empty;
    [Preference] public static string TckNewsScene = string.Empty;
    [Preference] public static string TckBugScene = string.Empty;
    [Preference] public static string TckSponsorScene = string.Empty;
    [Preference] public static string TckTimerScene = string.Empty;
    [Preference] public static bool TckBkgAutoShow = false;
    [Preference] public static double TckTtlPartyTimer = 10;
    [Preference] public static double TckUtlPartyTimer = 10;
    [Preference] public static double TckRdgResultsTimer = 10;
    [Preference] public static double TckBrkNewsTimer = 10;
    [Preference] public static double TckNewsTimer = 10;
    [Preference] public static CandPageShowType TckTtlPartyShowPartiesType = CandPageShowType.Board;
    [Preference] public static int TckTtlPartyShowMaxParty = 5;
    [Preference] public static CandPageShowType TckUtlPartyShowPartiesType = CandPageShowType.Board;
    [Preference] public static int TckUtlPartyShowMaxParty = 5;
    [Preference] public static CandPageShowType TckRdgResultsCandsShowType = CandPageShowType.Board;
    [Preference] public static int TckRdgResultsCandsShowMaxCand = 5;
    [Preference] public static ElectionSortOrder TckRdgResultsContestSortOrder = ElectionSortOrder.ALPHA;
    [Preference] public static ResultsSortTypeInfo TckTtlPartyResultsSortType = null;
    [Preference] public static ResultsSortTypeInfo TckUtlPartyResultsSortType = null;
    [Preference] public static ResultsSortTypeInfo TckRdgResultsResultsSortType = null;
    [Preference] public static bool OutputUseUpdateTckTtlParty = false;
    [Preference] public static bool OutputUseUpdateTckUtlParty = false;
    [Preference] public static bool OutputUseUpdateTckRdgResults = false;
    [Preference] public static bool OutputUseUpdateTckBrkNews = false;
    [Preference] public static bool OutputUseUpdateTckNews = false;
    [Preference] public static bool TabTckBugVisible = true;
    [Preference] public static bool TabTckBackgroundVisible = true;
    [Preference] public static bool TabTckTtlPartyVisible = true;
    [Preference] public static bool TabTckRdgResultsVisible = true;
    [Preference] public static bool TabTckBrkNewsVisible = true;
    [Preference] public static bool TabTckNewsVisible = true;
    [Preference] public static bool TabTckUtlPartyVisible = true;
    [Preference] public static bool TabTckSponsorVisible = true;
    [Preference] public static bool TabTckWidgetVisible = false; // the Widget group has nothing to play
    [Preference] public static bool TabTckTimerVisible = true;
    [Preference] public static string TckBugGrpLabel = "Bug";
    [Preference] public static string TckBackgroundGrpLabel = "Background";
    [Preference] public static string TckTtlPartyGrpLabel = "Total Party";
    [Preference] public static string TckRdgResultsGrpLabel = "Riding Results";
    [Preference] public static string TckBrkNewsGrpLabel = "Breaking News";
    [Preference] public static string TckNewsGrpLabel = "News";
    [Preference] public static string TckUtlPartyGrpLabel = "Utility Party";
    [Preference] public static string TckSponsorGrpLabel = "Sponsor";
    [Preference] public static string TckWidgetGrpLabel = "Widget";
    [Preference] public static string TckTimerGrpLabel = "Timer";
    [Preference] public static int GrpPosTckBug = 1; // positions 1-10 down the Tickers tab, as setupAllTabs places them
    [Preference] public static int GrpPosTckBackground = 2;
    [Preference] public static int GrpPosTckTtlParty = 3;
    [Preference] public static int GrpPosTckRdgResults = 4;
    [Preference] public static int GrpPosTckBrkNews = 5;
    [Preference] public static int GrpPosTckNews = 6;
    [Preference] public static int GrpPosTckUtlParty = 7;
    [Preference] public static int GrpPosTckSponsor = 8;
    [Preference] public static int GrpPosTckWidget = 9;
    [Preference] public static int GrpPosTckTimer = 10;
    [Preference] public static bool GrpSelTckBug = false;
    [Preference] public static bool GrpSelTckBkg = false;
    [Preference] public static bool GrpSelTckTtlParty = false;
    [Preference] public static bool GrpSelTckRdgResults = false;
    [Preference] public static bool GrpSelTckBrkNews = false;
    [Preference] public static bool GrpSelTckNews = false;
    [Preference] public static bool GrpSelTckUtlParty = false;
    [Preference] public static bool GrpSelTckSponsor = false;
    [Preference] public static bool GrpSelTckWidget = false;
    [Preference] public static bool GrpSelTckTimer = false;
    /// <summary>
    /// Stored with ToSetting, which keeps the timer's settings but not its run state, so
    /// CurrentStartTime, CurrentStopTime and IsPaused come back at their defaults; a setting with
    /// too few parts or a bad value throws in FromSetting, and the initial clock-time timer stays.
    /// </summary>
    [Preference] public static TimerInfo TckTimerInfo = new TimerInfo(TimerType.ClockTime);
    #endregion

    #region News sources
    /// <summary>
    /// Has no Preference attribute, so ReadPreferences and WritePreferences skip it; news sources
    /// are saved in their own file instead.
    /// </summary>
    public static List<NewsSourceInfo> LstNewsSources = new List<NewsSourceInfo>();
    #endregion

    #region Settings file
    /// <summary>
    /// Not a preference itself; ReadPreferences, WritePreferences and SettingsFileExists all read
    /// this field at call time, so changing it before those calls points them at another file.
    /// </summary>
    public static string SettingsFile = Path.Combine(Utilities.BaseCommonAppPath(), "ElectionsPlayer.settings.xml");
    /// <summary>
    /// LoadNewsSourceList and SaveNewsSourceList take their file as an argument rather than reading
    /// this field.
    /// </summary>
    public static string NewsSourceInfoFile = Path.Combine(Utilities.BaseCommonAppPath(), "NewsSources.xml");

    public static bool SettingsFileExists() { return File.Exists(SettingsFile); }

    /// <summary>Reads every preference from the settings file; those it does not hold, or holds spoilt, keep their value</summary>
    public static void ReadPreferences() {
      // With no settings file every preference keeps its initializer value and nothing is logged.
      if (!SettingsFileExists())
        return;
      XElement xRoot;
      try {
        // Malformed XML or a read error is logged and leaves every preference unchanged; no field
        // is half-read from a bad file.
        xRoot = XDocument.Load(SettingsFile).Root;
      } catch (Exception exc) {
        ErrorLog.LogError("Globals::ReadPreferences() failed. Reason: " + exc.Message);
        return;
      }
      foreach (FieldInfo fiPref in preferenceFields()) {
        // Elements are matched by field name, so renaming a field drops its saved value: the old
        // element is ignored on read, the field starts at its default, and the next write no
        // longer contains the old name.
        XElement xPref = xRoot.Element(fiPref.Name);
        try {
          // A field with no element in the file is skipped without a log entry, so a newly marked
          // field keeps its default until the next write adds it.
          if (xPref != null)
            fiPref.SetValue(null, prefFromString(fiPref.FieldType, xPref.Value));
        } catch (Exception exc) {
          // Each field has its own try, so one bad value, for example "abc" for an int, is logged
          // and only that field keeps its value while the rest still load.
          ErrorLog.LogError("Globals::ReadPreferences(): '" + fiPref.Name + "' not read. Reason: " + exc.Message);
        }
      }
    }

    public static void WritePreferences() {
      try {
        // XDocument.Save does not create folders, so the settings folder is made first; this does
        // nothing when it already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
        // The file is rebuilt from the current field values each time, so any element not matching
        // a marked field is dropped, and a value that failed to read is replaced by what the field
        // now holds.
        new XDocument(new XElement("Preferences",
          preferenceFields().Select(fi => new XElement(fi.Name, prefToString(fi.GetValue(null)))))).Save(SettingsFile);
      } catch (Exception exc) {
        ErrorLog.LogError("Globals::WritePreferences() failed. Reason: " + exc.Message);
      }
    }
    /// <summary>
    /// Both wrappers write every preference, not just the scene or ticker-group ones.
    /// </summary>
    public static void WriteSceneSelectionPreferences() { WritePreferences(); }
    public static void WriteTckGroupSelectionPreferences() { WritePreferences(); }

    /// <summary>The news sources kept in the given file; none when it is missing or unreadable</summary>
    public static List<NewsSourceInfo> LoadNewsSourceList(string strFile) {
      List<NewsSourceInfo> lstSources = new List<NewsSourceInfo>();
      // A missing file gives an empty list, not null, and nothing is logged.
      if (!File.Exists(strFile))
        return lstSources;
      try {
        // Each Source element gives one entry: its text is the URL, Enabled and BreakingNews
        // default to false and Type to Story when the attribute is absent, and a Type name that is
        // not a NewsRssContentType member makes Enum.Parse throw.
        foreach (XElement xSrc in XDocument.Load(strFile).Root.Elements("Source"))
          lstSources.Add(new NewsSourceInfo {
            URL = xSrc.Value,
            Enabled = (bool?)xSrc.Attribute("Enabled") ?? false,
            Type = (NewsRssContentType)Enum.Parse(typeof(NewsRssContentType), (string)xSrc.Attribute("Type") ?? "Story"),
            IsBreakingNews = (bool?)xSrc.Attribute("BreakingNews") ?? false
          });
      } catch (Exception exc) {
        // The list is still returned after a failure, holding the sources read before the bad
        // element, for example the first two of three when the third has an unknown Type.
        ErrorLog.LogError("Globals::LoadNewsSourceList('" + strFile + "') failed. Reason: " + exc.Message);
      }
      return lstSources;
    }

    public static void SaveNewsSourceList(string strFile, List<NewsSourceInfo> lstSources) {
      try {
        Directory.CreateDirectory(Path.GetDirectoryName(strFile));
        // A null list writes an empty NewsSources root. Bools are written as "true"/"false" and
        // the Type by its name, the forms LoadNewsSourceList reads back, so a save then load
        // returns the same URLs and flags.
        new XDocument(new XElement("NewsSources", (lstSources ?? new List<NewsSourceInfo>()).Select(src => new XElement("Source",
          new XAttribute("Enabled", src.Enabled), new XAttribute("Type", src.Type), new XAttribute("BreakingNews", src.IsBreakingNews),
          src.URL)))).Save(strFile);
      } catch (Exception exc) {
        ErrorLog.LogError("Globals::SaveNewsSourceList('" + strFile + "') failed. Reason: " + exc.Message);
      }
    }

    /// <summary>
    /// Found by reflection on each call, covering marked public static fields in every part of the
    /// partial class; GetFields has no set order, so element order in the file can vary, which is
    /// harmless because reading looks elements up by name.
    /// </summary>
    private static FieldInfo[] preferenceFields() {
      return typeof(Globals).GetFields(BindingFlags.Public | BindingFlags.Static).Where(fi => fi.IsDefined(typeof(PreferenceAttribute), false)).ToArray();
    }
    // A sort type is kept by its name, an event by its ID, a timer by its settings
    private static string prefToString(object objValue) {
      // The three class types get their own text form here, matched by the same three branches in
      // prefFromString.
      if (objValue is ResultsSortTypeInfo)
        return ((ResultsSortTypeInfo)objValue).Name;
      if (objValue is EventInfo)
        return ((EventInfo)objValue).ID.ToString();
      if (objValue is TimerInfo)
        return ((TimerInfo)objValue).ToSetting();
      // Everything else goes through the invariant culture, for example true becomes "True" and
      // 10.0 becomes "10"; a null value, such as an unset ResultsSortTypeInfo or EventInfo,
      // becomes empty text.
      return Convert.ToString(objValue, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
    }
    private static object prefFromString(Type type, string strValue) {
      // Branches match the field's declared type exactly and mirror prefToString.
      if (type == typeof(ResultsSortTypeInfo))
        return strValue.Length > 0 ? new ResultsSortTypeInfo { Name = strValue } : null;
      if (type == typeof(EventInfo))
        return strValue.Length > 0 ? new EventInfo { ID = int.Parse(strValue) } : null;
      if (type == typeof(TimerInfo))
        return TimerInfo.FromSetting(strValue);
      if (type.IsEnum)
        return Enum.Parse(type, strValue);
      // Handles string, int, double and bool fields: "True" becomes true, "15" becomes 15, "2.5"
      // becomes 2.5; unparseable text throws FormatException for the caller to log.
      return Convert.ChangeType(strValue, type, System.Globalization.CultureInfo.InvariantCulture);
    }
    #endregion
  }
}
