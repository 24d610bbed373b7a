/*
 * Holds the program-wide state that the forms share: database managers, the chosen hub, date and
 * event, the output engines and the lists loaded from the database. It also holds small lookups
 * and conversions over that state. Most helpers are plain mappings between rundown tab indexes,
 * output scene types and stored counts. Pairs such as CandPageShowTypeFromChoiceCount and
 * GetMaxChoiceCount invert each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ElectionsPlayer {
  public static partial class Globals {
    #region Data state
    public static bool IsClosing = false;
    public static DbPoolMgr DbMgr = null;
    public static DbInstMgr DbInstMgr = null;

    /// <summary>
    /// Only HubSelectedName, not this object, carries the Preference attribute.
    /// </summary>
    public static HubInfo HubSelected = null;
    [Preference] public static string HubSelectedName = string.Empty;
    [Preference] public static string CurrentDate = string.Empty; // yyyy-MM-dd of the events shown, "" for all
    [Preference] public static EventInfo CurrentEvent = null;
    public static string FlowVersionCurrent = string.Empty; // as Flow reports it; empty to read it from the database
    public static string FlowTheme = string.Empty;
    /// <summary>
    /// These are checked against reported versions through IsFlowVersionValid.
    /// </summary>
    public const string Flow_Version = "7.0"; // oldest Flow this player works with
    public const string Flow_Db_Version = "7.0"; // oldest Flow database schema
    #endregion

    #region Output state
    public static List<WebCG> LstCGMgrs = new List<WebCG>(); // one per output (Output1-5), null where not used
    public static WebCG CGMgr = null;
    public static XPrCmdEngine XPrCmdEng = new XPrCmdEngine(); // showing and hiding on the outputs
    public static XPrCmdEngine XPr2CmdEng = new XPrCmdEngine(); // live thumbnails
    public static XPrCmdEngine XPr3CmdEng = new XPrCmdEngine(); // cueing: filling scene data before a take
    public static bool EnablePreview = false;
    public const int RdnGridImplLayoutVersion = 1; // rundown grid layout files of another version are not loaded
    public static Keys PlaylistTakeBaseHotKey = Keys.None;
    public static Keys PlaylistHideBaseHotKey = Keys.None;
    public static Keys PlaylistCueBaseHotKey = Keys.None;
    public static bool PlaylistTakeKeyUseControl = false;
    public static bool PlaylistHideKeyUseControl = false;
    public static bool PlaylistCueKeyUseControl = false;
    /// <summary>
    /// Holds one usage record per output type, made on the first request; every access goes through
    /// the lock in GetNewsUsageInfoForOutType.
    /// </summary>
    private static Dictionary<OutputSceneType, NewsUsageInfo> ms_dctNewsUsage = new Dictionary<OutputSceneType, NewsUsageInfo>();
    #endregion

    #region Lists
    public static List<HubInfo> LstHubs = new List<HubInfo>();
    /// <summary>
    /// FormDates falls back on this list when the database cannot be reached, leaving out IDs of 0
    /// or below.
    /// </summary>
    public static List<EventInfo> LstEvents = new List<EventInfo>();
    public static List<Office> LstOffices = new List<Office>();
    public static List<District> LstDistricts = new List<District>();
    public static List<Party> LstParties = new List<Party>();
    public static List<DbSceneType> LstDbSceneTypes = new List<DbSceneType>();
    public static List<ResultsSortTypeInfo> LstResultsSortTypes = new List<ResultsSortTypeInfo>();
    public static List<ContestPlaylist> LstContestPlaylists = new List<ContestPlaylist>();
    public static List<PlaylistBin> LstPlaylistBins = new List<PlaylistBin>();
    public static List<Playlist> LstPlaylists = new List<Playlist>();
    /// <summary>
    /// This list is null, not empty, until it is set.
    /// </summary>
    public static List<ContestInfo> LstAllEventsContests = null;

    public static List<Board> LstBoards = new List<Board>();
    public static List<Board> LstUnloadedBoards = new List<Board>();
    public static List<Board> LstBackgrounds = new List<Board>();
    public static List<Board> LstSceneBoards = new List<Board>();
    public static List<Board> LstOtherBoards = new List<Board>();
    public static List<Board> LstPartyBoards = new List<Board>();
    public static List<Board> LstDistrictBoards = new List<Board>();
    public static List<Board> LstSponsorBoards = new List<Board>();
    public static List<Board> LstBugBoards = new List<Board>();
    public static List<Board> LstTickerBoards = new List<Board>();
    public static List<Board> LstTimerBoards = new List<Board>();
    #endregion

    #region Lookups
    /// <summary>
    /// An ID of 0 or below always returns null, so the "&lt;All Events&gt;" entry with ID 0 never
    /// matches.
    /// </summary>
    public static EventInfo GetEvent(int nEventID) { return LstEvents.FirstOrDefault(e => e.ID == nEventID && nEventID > 0); }
    public static Party GetPartyFromID(int nPartyID) { return LstParties.FirstOrDefault(p => p.ID == nPartyID); }
    public static PlaylistBin FindPlaylistBin(List<PlaylistBin> lstBins, int nBinID) { return lstBins.FirstOrDefault(b => b.ID == nBinID); }

    /// <summary>Splits a scene name "Project/Scene" into its project and scene parts</summary>
    public static string[] GetProjectAndSceneNames(string strName) {
      // Splits at the last slash: "A/B/C" gives "A/B" and "C". With no slash it gives an empty
      // project and the whole name; null gives two empty strings.
      int nSep = (strName ?? string.Empty).LastIndexOf('/');
      if (nSep < 0)
        return new string[] { string.Empty, strName ?? string.Empty };
      return new string[] { strName.Substring(0, nSep), strName.Substring(nSep + 1) };
    }

    /// <summary>Sort type of the given name; the results default when not found and bDefault is set.
    /// A sort type that does not suit the board (party or contest) is not used.</summary>
    public static ResultsSortTypeInfo GetResultSortTypeFromString(string strName, bool bDefault, Board objBoard = null) {
      ResultsSortTypeInfo objType = LstResultsSortTypes.FirstOrDefault(t => t.IsType(strName ?? string.Empty));
      // A type that is found but does not suit the board's kind is dropped. With bDefault set, it
      // then falls back to ResultsDesc, as an unknown name does.
      if (objType != null && objBoard != null && !(Board.IsTypeParty(objBoard) ? objType.ForParty : objType.ForContest))
        objType = null;
      return (objType == null && bDefault) ? ResultsSortTypeInfo.ResultsDesc : objType;
    }

    /// <summary>Max choice count of a playlist item: below 0 all, 0 as many as the board shows, else that many</summary>
    public static CandPageShowType CandPageShowTypeFromChoiceCount(int nMaxChoiceCount) {
      // For stored counts, any negative value means All, 0 means Board and a positive count means
      // TopCount.
      if (nMaxChoiceCount < 0)
        return CandPageShowType.All;
      return nMaxChoiceCount == 0 ? CandPageShowType.Board : CandPageShowType.TopCount;
    }
    public static int GetMaxChoiceCount(CandPageShowType eShowType, int nMaxChoiceCount) {
      if (eShowType == CandPageShowType.All)
        return -1;
      // Inverse of the above: All gives -1, Board gives 0 and TopCount gives the count itself,
      // such as 5. A TopCount of 0 would read back as Board.
      return eShowType == CandPageShowType.Board ? 0 : nMaxChoiceCount;
    }

    /// <summary>
    /// The comparison ignores case, so "xpression" in the settings also counts.
    /// </summary>
    public static bool IsSceneFmtXPression { get { return SceneFormat.Equals("XPression", StringComparison.OrdinalIgnoreCase); } }
    public static bool IsFlowVersionValid(string strVersion, string strRequired) {
      Version verFlow;
      // Version.TryParse needs at least a major and a minor part, so "7" or an empty string fails
      // and counts as invalid. "7.2" checked against "7.0" passes.
      return Version.TryParse(strVersion, out verFlow) && verFlow >= Version.Parse(strRequired);
    }

    /// <summary>
    /// Relies on Rundown1 to Rundown4 being consecutive enum values, so tab index 2 gives Rundown3.
    /// </summary>
    public static OutputSceneType GetPlsSceneType(int nPlsTabNdx) { return OutputSceneType.Rundown1 + nPlsTabNdx; }
    public static int GetPlsTabNdxFromSceneType(OutputSceneType eScnType) {
      // The inverse mapping; any other scene type gives -1.
      return (eScnType >= OutputSceneType.Rundown1 && eScnType <= OutputSceneType.Rundown4) ? eScnType - OutputSceneType.Rundown1 : -1;
    }
    public static void GetPlsOnTakeVars(int nPlsTabNdx, ref bool bOnTake) { GetOnTakeVars(GetPlsSceneType(nPlsTabNdx), ref bOnTake); }
    /// <summary>
    /// Only indexes 0 to 3 are valid; any other index throws IndexOutOfRangeException.
    /// </summary>
    public static bool IsPlsTabVisible(int nPlsTabNdx) { return new[] { TabRdn1Visible, TabRdn2Visible, TabRdn3Visible, TabRdn4Visible }[nPlsTabNdx]; }
    public static string MakePlsLiveThumbnailFile(int nPlsTabNdx, PlaylistItem objItem) {
      // Tab index 0 with item 42 gives Rundown1_42.jpg in the live thumbnails folder.
      return Path.Combine(LiveThumbFolder, string.Format("Rundown{0}_{1}.jpg", nPlsTabNdx + 1, objItem.ID));
    }

    public static string GetDisplayBoardName(Board objBoard) { return objBoard.name; }
    public static string GetProjectNameFromBoardName(string strName) { return GetProjectAndSceneNames(strName)[0]; }
    public static string GetEnumDescription(Enum eValue) {
      // Reads the Description attribute on the enum value's field; without one, the value's name
      // is used.
      DescriptionAttribute attrDesc = (DescriptionAttribute)Attribute.GetCustomAttribute(eValue.GetType().GetField(eValue.ToString()), typeof(DescriptionAttribute));
      return attrDesc != null ? attrDesc.Description : eValue.ToString();
    }

    /// <summary>Fills a combo with the sort types for parties or contests and selects the given one (else results)</summary>
    public static void FillResultSortTypeCombo(RadDropDownList cboSortTypes, ResultsSortTypeInfo objSelected, bool bForParty) {
      cboSortTypes.Items.Clear();
      foreach (ResultsSortTypeInfo objType in LstResultsSortTypes.Where(t => bForParty ? t.ForParty : t.ForContest)) {
        cboSortTypes.Items.Add(new RadListDataItem(objType.DisplayName) { Tag = objType });
        // With no type given, ResultsDesc is selected. Each matching type moves the selection, so
        // the last match stays selected.
        if ((objSelected ?? ResultsSortTypeInfo.ResultsDesc) != null && objType.IsType((objSelected ?? ResultsSortTypeInfo.ResultsDesc).Name))
          cboSortTypes.SelectedIndex = cboSortTypes.Items.Count - 1;
      }
    }

    /// <summary>The enabled news sources of the news or the breaking news ticker</summary>
    public static List<NewsSourceInfo> GetNewsSourceListForOutType(OutputSceneType eOutType) {
      // Breaking-news sources feed only TckBrkNews; every other output type gets the enabled
      // non-breaking sources.
      return LstNewsSources.Where(src => src.Enabled && src.IsBreakingNews == (eOutType == OutputSceneType.TckBrkNews)).ToList();
    }
    public static NewsUsageInfo GetNewsUsageInfoForOutType(OutputSceneType eOutType) {
      // The check and the insert run under one lock, so two callers cannot each create a record
      // for the same type.
      lock (ms_dctNewsUsage) {
        if (!ms_dctNewsUsage.ContainsKey(eOutType))
          ms_dctNewsUsage[eOutType] = new NewsUsageInfo();
        return ms_dctNewsUsage[eOutType];
      }
    }

    public static string GetFlowUrl(string strUrl) {
      if (string.IsNullOrEmpty(strUrl))
        strUrl = FlowURL;
      if (!strUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
        strUrl = "http://" + strUrl;
      return strUrl.EndsWith("/") ? strUrl : strUrl + "/";
    }
    #endregion

    #region Files and images
    public static string AppendPathSepChar(string strPath) {
      // Adds the platform's separator only when it is missing, so calling this twice changes
      // nothing more.
      return strPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? strPath : strPath + Path.DirectorySeparatorChar;
    }
    /// <summary>Image read from a file, which stays free to be written again</summary>
    public static Image ImageFromFile(string strFile) { return Image.FromStream(new MemoryStream(File.ReadAllBytes(strFile))); }
    /// <summary>Image of the given height and width; a 0 keeps the aspect ratio</summary>
    public static Image ResizeImage(Image imgSource, int nHeight, int nWidth) {
      // A width of 0 follows the height: a 400x300 image at height 150 gives 400 * 150 / 300 = 200
      // wide. Max(1, ...) keeps sizes and divisors above zero, so with both at 0 the width becomes
      // 1 and the height 300 * 1 / 400 = 0, raised to 1.
      if (nWidth <= 0)
        nWidth = Math.Max(1, imgSource.Width * nHeight / Math.Max(1, imgSource.Height));
      if (nHeight <= 0)
        nHeight = Math.Max(1, imgSource.Height * nWidth / Math.Max(1, imgSource.Width));
      return new Bitmap(imgSource, nWidth, nHeight);
    }
    #endregion

    #region Conversions
    /// <summary>
    /// Null and DBNull give 0, false or an empty string. Other values go through Convert, which
    /// throws on values it cannot convert, such as the text "yes" for a bool.
    /// </summary>
    public static int ConvToInt(object objValue) { return (objValue == null || objValue is DBNull) ? 0 : Convert.ToInt32(objValue); }
    public static uint ConvToUInt(object objValue) { return (objValue == null || objValue is DBNull) ? 0 : Convert.ToUInt32(objValue); }
    public static bool ConvToBool(object objValue) { return objValue != null && !(objValue is DBNull) && Convert.ToBoolean(objValue); }
    public static string ConvToString(object objValue) { return (objValue == null || objValue is DBNull) ? string.Empty : objValue.ToString(); }
    #endregion
  }
}
