using System;
using System.Collections.Generic;
using System.Linq;

namespace ElectionsPlayer {
  public static partial class Globals {
    #region Data state
    public static bool IsClosing = false;
    public static DbPoolMgr DbMgr = null;
    public static DbInstMgr DbInstMgr = null;

    public static HubInfo HubSelected = null;
    public static string HubSelectedName = string.Empty;
    public static string CurrentDate = string.Empty; // yyyy-MM-dd of the events shown, "" for all
    public static EventInfo CurrentEvent = null;
    #endregion

    #region Lists
    public static List<HubInfo> LstHubs = new List<HubInfo>();
    public static List<EventInfo> LstEvents = new List<EventInfo>();
    public static List<Office> LstOffices = new List<Office>();
    public static List<District> LstDistricts = new List<District>();
    public static List<Party> LstParties = new List<Party>();
    public static List<DbSceneType> LstDbSceneTypes = new List<DbSceneType>();
    public static List<ResultsSortTypeInfo> LstResultsSortTypes = new List<ResultsSortTypeInfo>();
    public static List<ContestPlaylist> LstContestPlaylists = new List<ContestPlaylist>();
    public static List<PlaylistBin> LstPlaylistBins = new List<PlaylistBin>();
    public static List<Playlist> LstPlaylists = new List<Playlist>();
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
    public static EventInfo GetEvent(int nEventID) { return LstEvents.FirstOrDefault(e => e.ID == nEventID && nEventID > 0); }
    public static Party GetPartyFromID(int nPartyID) { return LstParties.FirstOrDefault(p => p.ID == nPartyID); }
    public static PlaylistBin FindPlaylistBin(List<PlaylistBin> lstBins, int nBinID) { return lstBins.FirstOrDefault(b => b.ID == nBinID); }

    /// <summary>Splits a scene name "Project/Scene" into its project and scene parts</summary>
    public static string[] GetProjectAndSceneNames(string strName) {
      int nSep = (strName ?? string.Empty).LastIndexOf('/');
      if (nSep < 0)
        return new string[] { string.Empty, strName ?? string.Empty };
      return new string[] { strName.Substring(0, nSep), strName.Substring(nSep + 1) };
    }

    /// <summary>Sort type of the given name; the results default when not found and bDefault is set.
    /// A sort type that does not suit the board (party or contest) is not used.</summary>
    public static ResultsSortTypeInfo GetResultSortTypeFromString(string strName, bool bDefault, Board objBoard = null) {
      ResultsSortTypeInfo objType = LstResultsSortTypes.FirstOrDefault(t => t.IsType(strName ?? string.Empty));
      if (objType != null && objBoard != null && !(Board.IsTypeParty(objBoard) ? objType.ForParty : objType.ForContest))
        objType = null;
      return (objType == null && bDefault) ? ResultsSortTypeInfo.ResultsDesc : objType;
    }

    /// <summary>Max choice count of a playlist item: below 0 all, 0 as many as the board shows, else that many</summary>
    public static CandPageShowType CandPageShowTypeFromChoiceCount(int nMaxChoiceCount) {
      if (nMaxChoiceCount < 0)
        return CandPageShowType.All;
      return nMaxChoiceCount == 0 ? CandPageShowType.Board : CandPageShowType.TopCount;
    }
    public static int GetMaxChoiceCount(CandPageShowType eShowType, int nMaxChoiceCount) {
      if (eShowType == CandPageShowType.All)
        return -1;
      return eShowType == CandPageShowType.Board ? 0 : nMaxChoiceCount;
    }

    public static string GetFlowUrl(string strUrl) {
      if (string.IsNullOrEmpty(strUrl))
        strUrl = FlowURL;
      if (!strUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
        strUrl = "http://" + strUrl;
      return strUrl.EndsWith("/") ? strUrl : strUrl + "/";
    }
    #endregion

    #region Conversions
    public static int ConvToInt(object objValue) { return (objValue == null || objValue is DBNull) ? 0 : Convert.ToInt32(objValue); }
    public static uint ConvToUInt(object objValue) { return (objValue == null || objValue is DBNull) ? 0 : Convert.ToUInt32(objValue); }
    public static bool ConvToBool(object objValue) { return objValue != null && !(objValue is DBNull) && Convert.ToBoolean(objValue); }
    public static string ConvToString(object objValue) { return (objValue == null || objValue is DBNull) ? string.Empty : objValue.ToString(); }
    #endregion
  }
}
