/*
 * Defines the shared data holders for an elections player, along with comparers and a queued
 * database-command system. The data holders cover offices, districts, candidates, parties, playout
 * and party state, and news and ticker items, and several of them have static helpers that build
 * display names. The comparers give a natural "text then number" string order and a custom contest
 * or story ID order. Callers queue a DbCmd on a DbCmdEngine and get back a DbCmdInfo handle. An
 * executing loop takes commands with GetNextCmd, posts output with SetResults and calls CmdDone.
 * Waiters poll for that output through DbCmdInfo and remove it when they read it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI.Docking;

using ReaderUtils;
using BLSoft;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Linq;
using Chameleon.API;

namespace ElectionsPlayer {
  #region Structures and Classes
  public class Office {
    public Office() { }
    public Office(string strName) { name = strName; }
    public Office(string strName, int nID) { name = strName; ID = nID; }
    /// <summary>
    /// Copies every field of the source office, so the copy starts as an exact duplicate.
    /// </summary>
    public Office(Office objOffice) {
      ID = objOffice.ID;
      name = objOffice.name;
      nameShort = objOffice.nameShort;
      notes = objOffice.notes;
      positions = objOffice.positions;
    }

    public int ID = 0;
    public string name = string.Empty;
    public string nameShort = string.Empty;
    public string notes = string.Empty;
    public int positions = 1;
  }

  public class District {
    /// <summary>
    /// Lose is 0 and Win is 1 by implicit numbering, and None (-1) marks a district with no decided
    /// status.
    /// </summary>
    public enum WinStatus {
      None = -1,
      Lose = 0,
      Win
    }
    
    public District() { }

    /// <summary>
    /// Copies all fields except datafeedChar and datafeedId, which keep their defaults.
    /// electedParty is a reference, so the copy and the source share the same Party object.
    /// </summary>
    public District(District objDistrict) {
      ID = objDistrict.ID;
      contestID = objDistrict.contestID;
      pollsTotal = objDistrict.pollsTotal;
      pollsReported = objDistrict.pollsReported;
      DistrictNum = objDistrict.DistrictNum;
      name = objDistrict.name;
      nameShort = objDistrict.nameShort;
      notes = objDistrict.notes;
      electedParty = objDistrict.electedParty;
      hasExtraNameInfo = objDistrict.hasExtraNameInfo;
      broadcastName = objDistrict.broadcastName;
      lineName1 = objDistrict.lineName1;
      lineName2 = objDistrict.lineName2;
      winStatus = objDistrict.winStatus;
    }

    /// <summary>Returns what to show for the name of the district
    /// Uses name and optional number or if no name returns number (optional)</summary>
    /// <param name="objDistrict">District object to display.  Can be NULL.</param>
    /// <param name="bShowDistrictNum">Show district number where appropriate (name is set)?</param>
    /// <returns>Name to show</returns>
    public static string MakeDisplayName(District objDistrict, bool bShowDistrictNum = true) {
      // Falls through to the empty string for a null district, or when both name and number are
      // empty. For example, name "North" with number "12" gives "North [12]", or just "North" when
      // bShowDistrictNum is false. An empty name with number "12" gives "12".
      string strName = string.Empty;
      if (objDistrict != null) {
        if (!string.IsNullOrEmpty(objDistrict.name)) {
          if (bShowDistrictNum && !string.IsNullOrEmpty(objDistrict.DistrictNum))
            strName = objDistrict.name + " [" + objDistrict.DistrictNum + "]";
          else strName = objDistrict.name;
        } else if (!string.IsNullOrEmpty(objDistrict.DistrictNum))
          strName = objDistrict.DistrictNum;
      }

      return strName;
    }

    /// <summary>What to display in lists (pick lists, district view etc)
    /// Shows short name too as opposed to name AND number for simplicity</summary>
    /// <param name="objDistrict">District to format. Can be NULL.</param>
    /// <returns>Name to show</returns>
    public static string MakePlsDisplayName(District objDistrict) {
      string strName = "";
      if (objDistrict != null) {
        // The short name is appended in brackets with no separating space, so "North" plus short
        // name "N" gives "North[N]". An empty name still yields "[N]".
        strName = objDistrict.name;
        if (!string.IsNullOrEmpty(objDistrict.nameShort))
          strName += "[" + objDistrict.nameShort + "]";
      }
      return strName;
    }

    /// <summary>
    /// Database identity; DistrictNum is kept separately as a string so that it can be shown or
    /// left empty.
    /// </summary>
    public int ID = 0;
    public string DistrictNum = string.Empty;
    public string name = string.Empty;
    public string nameShort = string.Empty;
    public string notes = string.Empty;
    /// <summary>
    /// Poll counts are unsigned, so subtracting reported from total can wrap instead of going
    /// negative.
    /// </summary>
    public uint pollsTotal = 0;
    public uint pollsReported = 0;
    public int contestID = 0;
    public Party electedParty = null;
    public bool hasExtraNameInfo = false;
    public string broadcastName = string.Empty;
    public string lineName1 = string.Empty;
    public string lineName2 = string.Empty;
    public string datafeedChar = string.Empty;
    public int datafeedId = 0;
    public WinStatus winStatus = WinStatus.None;
  }

  public class Candidate {
    /// <summary>Create display string for Candidate information
    /// Partycode and candidate ID shown in brackets where appropriate (see Globals.CandDisplayShowID)</summary>
    /// <param name="objCand">Candidate object to display. Can be NULL.</param>
    /// <returns>Display name for given candidate or "" if none</returns>
    public static string MakeDisplayName(Candidate objCand) {
      // Always starts as "lastname, firstname", so a candidate with empty names still shows ", ".
      string strName = string.Empty;
      if (objCand != null) {
        strName = objCand.lastname + ", " + objCand.firstname;
        // && binds tighter than ||, so a bracket is added when there is a party code, or when IDs
        // are shown and the ID is positive. For example, party code "PC", ID 42 and ID display on
        // gives "lastname, firstname [PC:42]". The same candidate with ID display off gives
        // "[PC]", and no party code with ID display on gives "[42]".
        if (!string.IsNullOrEmpty(objCand.partyCode) || Globals.CandDisplayShowID && objCand.ID > 0) {
          strName += " [";

          if (!string.IsNullOrEmpty(objCand.partyCode) && Globals.CandDisplayShowID && objCand.ID > 0)
            strName += objCand.partyCode + ":" + objCand.ID.ToString();
          else if (!string.IsNullOrEmpty(objCand.partyCode))
            strName += objCand.partyCode;
          else if (Globals.CandDisplayShowID && objCand.ID > 0)
            strName += objCand.ID.ToString();
          strName += "]";
        }
      }
      return strName;
    }
    public Candidate() { }
    public Candidate(int nID) { ID = nID; }
    public Candidate(int nID, int nContestID) { ID = nID; contestID = nContestID; }

    /// <summary>
    /// Vote counts and percentages are held for the current and previous result, each for a first
    /// and a second vote set (votes and votes2).
    /// </summary>
    public int ID = 0;
    public int partyID = 0;
    public bool incumbent = false;
    public bool elected = false;
    public bool acclaimed = false;
    public int votes = 0;
    public int votesPrevious = 0;
    public int votes2 = 0;
    public int votes2Previous = 0;
    public double votePct = 0;
    public double vote2Pct = 0;
    public double votePreviousPct = 0;
    public double vote2PreviousPct = 0;
    public double popVotePct = 0;
    public double popVotePreviousPct = 0;
    public string lastname = string.Empty;
    public string firstname = string.Empty;
    public string partyCode = string.Empty;
    public string info = string.Empty;
    public int areaID = 0;
    public int contestID = 0;
    public int choiceID = 0;
    public int headshotMediaID = 0;
    public int eventID = 0;
    /// <summary>
    /// district, contest and party are object links that sit beside the numeric IDs, and they stay
    /// null until something fills them in.
    /// </summary>
    public bool ignore = false;
    public District district = null;
    public ContestInfo contest = null;
    public Party party = null;
  }

  public class Party {
    public static string MakeDisplayName(Party objParty) {
      // Produces "partyLong [party]", or just partyLong when there is no short code. A null party
      // gives the empty string.
      string strName = string.Empty;
      if (objParty != null) {
        strName = objParty.partyLong;
        if (!string.IsNullOrEmpty(objParty.party))
          strName += " [" + objParty.party + "]";
      }
      return strName;
    }
    public Party() { }
    /// <summary>
    /// Copies identity, naming, colour, ordering and current counts. notes, the datafeed fields and
    /// the three previous-result lists are not copied, so the copy starts with fresh empty lists.
    /// </summary>
    public Party(Party objParty) {
      ID = objParty.ID;
      party = objParty.party;
      partyLong = objParty.partyLong;
      partyAlt = objParty.partyAlt;
      colour = objParty.colour;
      partyOrder = objParty.partyOrder;
      partyMain = objParty.partyMain;
      leading = objParty.leading;
      elected = objParty.elected;
      acclaimed = objParty.acclaimed;
      pollsReported = objParty.pollsReported;
      pollsTotal = objParty.pollsTotal;
      votes = objParty.votes;
      votePercentage = objParty.votePercentage;
    }

    /// <summary>
    /// ID defaults to -1, unlike the 0 default of the other classes.
    /// </summary>
    public int ID = -1;
    public string party = string.Empty;
    public string partyLong = string.Empty;
    public string partyAlt = string.Empty;
    public string colour = string.Empty;
    public int partyOrder = 0;
    public int partyMain = 0;
    public string notes = "";
    public string datafeedChar = "";
    public int datafeedId = 0;
    public int leading = 0;
    public int elected = 0;
    public int acclaimed = 0;
    /// <summary>
    /// Previous-result history is held as parallel lists: electedPrev, votesPrev and
    /// votePercentagePrev.
    /// </summary>
    public List<int> electedPrev = new List<int>();
    public uint pollsReported = 0;
    public uint pollsTotal = 0;
    public int votes = 0;
    public List<int> votesPrev = new List<int>();
    public double votePercentage = 0;
    public List<double> votePercentagePrev = new List<double>();
  }

  public class PlayoutInfo {
    public PlayoutInfo() {}

    public PlayoutInfo(PlayoutInfo objInfo) {
      // A null source leaves every field at its default. Otherwise all fields are assigned
      // directly, so the lists, board and contest objects are shared with the source and are not
      // duplicated.
      if (objInfo != null)
      {
        Event = objInfo.Event;
        District = objInfo.District;
        Candidates = objInfo.Candidates;
        CandidatesVisible = objInfo.CandidatesVisible;
        Contest = objInfo.Contest;
        Board = objInfo.Board;
        ItemID = objInfo.ItemID;
        MaxChoiceCount = objInfo.MaxChoiceCount;
        ChoiceIndex = objInfo.ChoiceIndex;
        MaxChoiceIndex = objInfo.MaxChoiceIndex;
        ResSortType = objInfo.ResSortType;
        Contests = objInfo.Contests;
        ContestPlaylist = objInfo.ContestPlaylist;
        Parties = objInfo.Parties;
        MaxPartyTags = objInfo.MaxPartyTags;
        TotalVotes = objInfo.TotalVotes;
        Updated = objInfo.Updated;
        HasDBData = objInfo.HasDBData;
      }
    }

    /// <summary> Max choice count (results items) to display for current board, contest
    /// Looks to sources of playout info in current state to determine max needed</summary>
    public int MaxChoiceLimit {
      // The party branch is chosen when a board is set and reports itself as a party board.
      // Otherwise candidate lists are used.
      get {
        bool bBoardIsParty = (Board != null) && Board.IsTypeParty(Board);
        // A MaxChoiceCount of 0 means no fixed limit has been chosen, so the board's own capacity
        // is returned. That capacity is MaxPartyTags for party boards and the board's candidate
        // count otherwise, or 0 when there is no board.
        if (MaxChoiceCount == 0) {
          if (bBoardIsParty)
            return MaxPartyTags;
          else if (Board != null)
            return Board.candidates; // lightweight and get straight from database
          else return 0;
        }

        int nMax = 0;
        if (bBoardIsParty)
          nMax = Parties != null ? Parties.Count : 0;
        else {
          // Prefers the visible candidate subset when it exists, and falls back to the full
          // candidate list.
          List<Candidate> lstCandInUse = CandidatesVisible != null ? CandidatesVisible : Candidates;
          nMax = lstCandInUse != null ? lstCandInUse.Count : 0;
        }
        // If current results available (eg Parties) AND smaller than fixed max choice - use that otherwise
        if (MaxChoiceCount >= 0 && nMax >= MaxChoiceCount)
          return MaxChoiceCount;
        else
          return nMax;
      }
    }

    public EventInfo Event = null;
    public District District = null;
    public List<Candidate> Candidates = null; // includes ALL candidates present
    public List<Candidate> CandidatesVisible = null;
    public ContestInfo Contest = null;
    public Board Board = null;
    public int ItemID = 0;
    public int MaxChoiceCount = 0;
    public int ChoiceIndex = 0;
    public int MaxChoiceIndex = 0;
    /// <summary>
    /// Every new instance starts with the descending-results sort type.
    /// </summary>
    public ResultsSortTypeInfo ResSortType = Globals.GetResultSortTypeFromString("ResultsDesc", false);
    public List<ContestInfo> Contests = null;
    public ContestPlaylist ContestPlaylist = null;
    public List<Party> Parties = null; // includes ALL parties and their numbers present
    public int MaxPartyTags = 0;
    public uint TotalVotes = 0;
    public bool Updated = false;
    public bool HasDBData = false;
  }

  public class DistrictCands {
    public DistrictCands() { }

    public District District = null;
    public List<Candidate> Candidates = null;
    public ContestInfo Contest = null;
  }

  public class NewsSourceInfo {
    public NewsSourceInfo() { }
    public bool Enabled = false;
    public string URL = "";
    public NewsRssContentType Type = NewsRssContentType.Story;
    public bool IsBreakingNews = false;
  }

  public class NewsInfo {
    public NewsInfo() { }
    public NewsInfo(string strID, string strNews, string strSrcURL) { StringID = strID; News = strNews; SrcURL = strSrcURL; }
    public NewsInfo(string strID, string strTitle, string strContent, string strSrcURL) { StringID = strID; News = strContent; Title = strTitle; SrcURL = strSrcURL; }

    public string StringID = "";
    public string Title = "";
    public string News = ""; // actual content
    public string SrcURL = ""; // url of source this was generated from
  }

  public class NewsUsageInfo {
    public NewsSourceInfo CurNewsSrc = null;
    public int CurNewsItemNdx = -1;
    public List<NewsInfo> LstNewsInfo = new List<NewsInfo>();
  }

  public class TickerItem {
    /// <summary>
    /// A separator gets the negated next ID, so separators are negative and text items are
    /// positive.
    /// </summary>
    public TickerItem() { ID = -getNextID(); IsSeparator = true; }
    public TickerItem(string strItem) { ID = getNextID(); Text = strItem; }
    /// <summary>
    /// SrcID falls back to the news text when the item has no string ID. Two items with the same
    /// text then share a SrcID and can be matched as the same source.
    /// </summary>
    public TickerItem(NewsInfo objItem) { ID = getNextID(); Text = objItem.News; SrcID = string.IsNullOrEmpty(objItem.StringID) ? objItem.News : objItem.StringID; InfoItem = objItem; }

    // Returns new unique ID every call
    private int getNextID() {
      // The shared counter runs 1 to 10000 and then wraps back to 1, so IDs are unique only within
      // a window of 10000 creations.
      int nID = 0;
      lock (m_objLock) {
        s_nCurID++;
        if (s_nCurID > 10000) // keep it simple and low
          s_nCurID = 1;
        nID = s_nCurID;
      }
      return nID;
    }

    public int ID = -1; // unified ID of item in ticker (separators are negative)
    public string Text = string.Empty;
    public bool IsSeparator = false;
    /// <summary>
    /// Matched against other items to recognise news that came from the same source.
    /// </summary>
    public string SrcID = ""; // id or generated ID that can be used to refer to same source for news items
    public bool Used = false;
    public NewsInfo InfoItem = null;
    private static int s_nCurID = 0; // unique ID gen used when initially creating an item
    private object m_objLock = new object();
  }

  public class PartyInfo {
    public PartyInfo() { }
    public int MaxPartyTagNdx = 0;
    public Region Region = null;
    public ContestInfo Contest = null;
    public List<District> Districts = null;
    public List<ContestInfo> LstContests = null;
    public List<Party> partiesLeading = null;
    public List<Party> partiesVotes = null;
    public bool UsePartyVotes = false;
    public bool UsePartyLeading = false;
    public bool UsePartyElected = false;
    public bool UsePartyBarPrevData = false;
    public int MaxDistricts = 0;
    public int MaxDistrictNum = 0;
    public int PartyIndex = 0;
    public int MaxPartyCount = 0;

    public int MaxPartyLimit {
      get {
        // A zero count means no fixed limit, so the highest tag index is turned into a count:
        // index 4 gives 5.
        if (MaxPartyCount == 0)
          return MaxPartyTagNdx + 1;
        else {
          // Counts the leading list when it is present and the votes list otherwise. Then it
          // applies the same capping as PlayoutInfo.MaxChoiceLimit: MaxPartyCount 6 with 10
          // parties gives 6, with 4 parties gives 4, and a negative count returns all of them.
          int nMax = partiesLeading != null ? partiesLeading.Count : partiesVotes != null ? partiesVotes.Count : 0;
          if (MaxPartyCount >= 0 && nMax >= MaxPartyCount)
            return MaxPartyCount;
          else
            return nMax;
        }
      }
    }
  }

  public class SceneInfo {
    public SceneInfo() { }
    public bool IsPreview = false;
    public OutputSceneType SceneType = OutputSceneType.None;
    public string SceneTag = string.Empty;
    /// <summary>
    /// Each scene starts with the descending-results sort type, the same default that PlayoutInfo
    /// uses.
    /// </summary>
    public ResultsSortTypeInfo ResSortType = Globals.GetResultSortTypeFromString("ResultsDesc", false);
  }

  /// <summary>
  /// Natural sort order: strings are split into runs of digits and runs of non-digits, and the
  /// matching runs are compared pair by pair.
  /// </summary>
  public class AlphanumComparator: IComparer<string> {
    private enum ChunkType {Alphanumeric, Numeric};
    /// <summary>
    /// Returns true when ch is the same kind as the chunk's first character, digit or non-digit, so
    /// the current run can keep growing.
    /// </summary>
    private bool InChunk(char ch, char otherCh) {
      ChunkType type = ChunkType.Alphanumeric;

      if (char.IsDigit(otherCh))
        type = ChunkType.Numeric;

      if ((type == ChunkType.Alphanumeric && char.IsDigit(ch)) ||
        (type == ChunkType.Numeric && !char.IsDigit(ch)))
        return false;

      return true;
    }

    public int Compare(string x, string y) {
      string s1 = x;
      string s2 = y;
      int nLen1 = 0;
      int nLen2 = 0;
      int nCompResult = 0;
      // A null on either side compares as equal.
      if (s1 == null || s2 == null)
        return 0;

      int nMarker1 = 0;
      int nMarker2 = 0;
      while ((nMarker1 < s1.Length) || (nMarker2 < s2.Length)) {
        // Running out of characters first means the shorter string sorts earlier. For example, "A"
        // comes before "A1".
        if (nMarker1 >= s1.Length)
          return -1;
        if (nMarker2 >= s2.Length)
          return 1;
        char c1 = s1[nMarker1];
        char c2 = s2[nMarker2];

        StringBuilder sb1 = new StringBuilder();
        StringBuilder sb2 = new StringBuilder();

        // Collects the longest run of one kind from each string, starting at its marker. For
        // "item10", the first run is "item" and the next is "10".
        while ((nMarker1 < s1.Length) && (sb1.Length == 0 || InChunk(c1, sb1[0]))) {
          sb1.Append(c1);
          nMarker1++;

          if (nMarker1 < s1.Length)
            c1 = s1[nMarker1];
        }

        while ((nMarker2 < s2.Length) && (sb2.Length == 0 || InChunk(c2, sb2[0]))) {
          sb2.Append(c2);
          nMarker2++;

          if (nMarker2 < s2.Length)
            c2 = s2[nMarker2];
        }

        // Two digit runs compare by numeric value, so "item9" comes before "item10": "item" equals
        // "item", then 9 is less than 10. Any other pair of runs uses string CompareTo.
        if (char.IsDigit(sb1[0]) && char.IsDigit(sb2[0])) {
          nLen1 = Convert.ToInt32(sb1.ToString());
          nLen2 = Convert.ToInt32(sb2.ToString());
          if (nLen1 < nLen2) nCompResult = -1;
          if (nLen1 > nLen2) nCompResult = 1;
        } else {
          nCompResult = sb1.ToString().CompareTo(sb2.ToString());
        }

        if (nCompResult != 0)
          return nCompResult;
      }
      return 0;
    }
  }

  public class ContestIDComparator : IComparer<ContestInfo> {
    public ContestIDComparator() { }
    /// <summary>
    /// The order list is used only when it is non-null and non-empty. Otherwise contests are
    /// ordered by raw ID.
    /// </summary>
    public ContestIDComparator(List<int> lstIDOrder) { m_lstIDOrder = lstIDOrder; m_bUseIDList = lstIDOrder != null && lstIDOrder.Count > 0; }
    int IComparer<ContestInfo>.Compare(ContestInfo a, ContestInfo b) {
      // With a list, each contest's key is its position in the list. For order [7,3], contest 7
      // has key 0 and sorts before contest 3, which has key 1. A contest missing from the list has
      // key -1 and sorts before every listed one.
      int nIDA = m_bUseIDList ? m_lstIDOrder.IndexOf(a.ID) : a.ID;
      int nIDB = m_bUseIDList ? m_lstIDOrder.IndexOf(b.ID) : b.ID;
      // Support custom order trying contest id number of not included in list - assume as equal and try ID instead
      if (m_bUseIDList && nIDA < 0 && nIDB < 0) {
        nIDA = a.ID;
        nIDB = b.ID;
      }

      if (nIDA > nIDB) return 1;
      if (nIDA < nIDB) return -1;
      return 0;
    }

    private List<int> m_lstIDOrder;
    private bool m_bUseIDList;
  }

  public class StoryIDComparator : IComparer<Story> {
    public StoryIDComparator() { }
    public StoryIDComparator(List<int> lstIDOrder) { m_lstIDOrder = lstIDOrder; m_bUseIDList = lstIDOrder != null && lstIDOrder.Count > 0; }
    int IComparer<Story>.Compare(Story a, Story b) {
      // Works like ContestIDComparator: the key is the position in the custom list, an unlisted
      // story gets -1 and sorts first, and two unlisted stories fall back to raw ID.
      int nIDA = m_bUseIDList ? m_lstIDOrder.IndexOf(a.ID) : a.ID;
      int nIDB = m_bUseIDList ? m_lstIDOrder.IndexOf(b.ID) : b.ID;
      // Support custom order trying story id number of not included in list - assume as equal and try ID instead
      if (m_bUseIDList && nIDA < 0 && nIDB < 0) {
        nIDA = a.ID;
        nIDB = b.ID;
      }

      if (nIDA > nIDB) return 1;
      if (nIDA < nIDB) return -1;
      return 0;
    }

    private List<int> m_lstIDOrder;
    private bool m_bUseIDList;
  }

  #region Database Commands
  /// <summary>
  /// Represents command given to database engine
  /// </summary>
  public class DbCmd {
    /// <summary>
    /// ID comes from a shared counter that Interlocked increments, so commands created on different
    /// threads get distinct values.
    /// </summary>
    public DbCmd(DbCmdType type) { Type = type; Args = new ArrayList(); ID = Interlocked.Increment(ref s_nCmdID); if (ID > 10000000) ID = 1; }
    /// <summary>
    /// Copies the params values into Args in the order given.
    /// </summary>
    public DbCmd(DbCmdType type, params Object[] args) {
      Type = type;
      Args = new ArrayList();
      for (int nIdx = 0; nIdx < args.Length; nIdx++)
        Args.Add(args[nIdx]);
      ID = Interlocked.Increment(ref s_nCmdID);
      if (ID > 10000000) // restart
        ID = 1;
    }

    public int ID = -1;
    public DbCmdType Type;
    public ArrayList Args;
    /// <summary>
    /// Set by the engine's ...WithExecuteTime methods to the current tick count plus an offset.
    /// Zero means the command is not delayed.
    /// </summary>
    public long ExecuteAtTime; // If set (DateTime ticks), will be delayed to occur close to that time; used to schedule later actions or allow some delay before showing results
    private static int s_nCmdID = 0; // assigned ID
  }

  public class DbCmdResult {
    public DbCmdResult(int nCmdID, int nEngID, object objRes) { m_nCmdID = nCmdID; m_nEngID = nEngID; m_objRes = objRes; }
    public int CmdID { get { return m_nCmdID; } }
    public int EngineID { get { return m_nEngID; } }
    public object Result { get { return m_objRes; } }

    private object m_objRes;
    private int m_nCmdID = -1;
    private int m_nEngID = -1;
  }

  public class DbCmdInfo {
    /// <summary>
    /// Blocks the calling thread until the engine has output for this command, then returns it. A
    /// null handle returns null at once.
    /// </summary>
    public static Object GetDbCmdEngResultsWait(DbCmdInfo objCmdInfo) { return objCmdInfo != null ? waitForDbCmdEngResults(objCmdInfo) : (Object)null; }

    /// <summary>
    /// Pairs a command ID with the engine it was queued on; both values are needed to find its
    /// output. The other properties are free-form labels that the caller sets.
    /// </summary>
    public DbCmdInfo(int nCmdID, int nEngID) { m_nCmdID = nCmdID; m_nEngID = nEngID; }
    public int CmdID { get { return m_nCmdID; } }
    public int EngineID { get { return m_nEngID; } }
    public int ItemID { get { return m_nItemID; } set { m_nItemID = value; } }
    public int CandidateID { get { return m_nCandID; } set { m_nCandID = value; } }
    public SceneType SceneType { get { return m_eScnType; } set { m_eScnType = value; } }
    public DbCmdType CmdType { get { return m_eCmdType; } set { m_eCmdType = value; } }

    private DbCmdType m_eCmdType;
    private int m_nCmdID = -1;
    private int m_nEngID = -1;
    private int m_nItemID = -1;
    private int m_nCandID = -1;
    private SceneType m_eScnType = new SceneType();

    #region Internals
    private static Object waitForDbCmdEngResults(DbCmdInfo objCmdInfo) {
      // The engine is looked up by ID on each wait. An unknown engine returns null without
      // waiting.
      DbCmdEngine objCmdEngine = Globals.DbMgr.GetCmdEngine(objCmdInfo.EngineID);
      if (objCmdEngine != null) {
        // Polls every 500 ms. Leaves the loop with null once Globals.IsClosing is set, so a waiter
        // can stop waiting at shutdown even if no output arrives.
        while (!Globals.IsClosing) {
          if (objCmdEngine.HasResults(objCmdInfo)) {
            // GetResults removes the entry it returns, so only the first waiter on a given command
            // receives the output.
            object objRes2 = objCmdEngine.GetResults(objCmdInfo);
            if (objCmdEngine.LogVerbose) {
              string strResTypeName = objRes2 != null ? objRes2.GetType().ToString() : "<NULL>";
              ErrorLog.Log(string.Format("DbCmdEng{0}: Returning results of [{1}] for CmdID={2}", objCmdInfo.EngineID, strResTypeName, objCmdInfo.CmdID));
            }
            return objRes2;
          } else Thread.Sleep(500);
        }
      }
      return null; // something bad happened
    }
    #endregion
  }

  /// <summary>
  /// Holds a command queue guarded by the ArrayList's SyncRoot and a list of outputs guarded by
  /// m_objLock. Producers call the Send and Insert methods, and the executing loop calls
  /// GetNextCmd, SetResults and CmdDone.
  /// </summary>
  public class DbCmdEngine {
    public DbCmdEngine() {}
    public DbCmdEngine(int nEngID) { m_nEngID = nEngID; }
    public int EngineID { get { return m_nEngID; } set { m_nEngID = value; } }
    public bool LogVerbose { get; set; }
    public string DisplayName { get { return string.Format("DbCmdEng{0}", m_nEngID); } }

    public DbCmdInfo SendDbCmd(DbCmd dbCmd) {
      if (dbCmd == null) return null;
      // m_nCmdCount is refreshed inside the lock on every change, so CmdCount can be read without
      // taking the lock.
      lock (m_alsCmds.SyncRoot) {
        m_alsCmds.Add(dbCmd);
        m_nCmdCount = m_alsCmds.Count;
      }
      // The returned handle is what a caller passes to HasResults, GetResults or
      // GetDbCmdEngResultsWait.
      return new DbCmdInfo(dbCmd.ID, m_nEngID);
    }
    public DbCmdInfo SendDbCmd(DbCmdType cmdType) {
      DbCmd cmdDb = new DbCmd(cmdType);
      return SendDbCmd(cmdDb);
    }
    public DbCmdInfo SendDbCmd(DbCmdType cmdType, params Object[] args) {
      DbCmd cmdDb = new DbCmd(cmdType);
      for (int nArg = 0; nArg < args.Length; nArg++)
        cmdDb.Args.Add(args[nArg]);
      return SendDbCmd(cmdDb);
    }
    /// <summary>
    /// nExecTicks is an offset from now in DateTime ticks (10000 per millisecond), so 5 seconds is
    /// 50000000.
    /// </summary>
    public DbCmdInfo SendDbCmdWithExecuteTime(long nExecTicks, DbCmdType cmdType, params Object[] args) {
      DbCmd cmdDb = new DbCmd(cmdType);
      cmdDb.ExecuteAtTime = DateTime.Now.Ticks + nExecTicks;
      for (int nArg = 0; nArg < args.Length; nArg++)
        cmdDb.Args.Add(args[nArg]);
      return SendDbCmd(cmdDb);
    }
    public DbCmdInfo InsertDbCmd(DbCmd dbCmd) {
      if (dbCmd == null) return null;
      lock (m_alsCmds.SyncRoot) {
        // Inserting at index 0 lets this command be picked ahead of commands already queued.
        m_alsCmds.Insert(0, dbCmd);
        m_nCmdCount = m_alsCmds.Count;
      }
      if (LogVerbose) {
        string strLog = DisplayName + ": InsertDbCmd";
        if (dbCmd.ExecuteAtTime > 0) {
          DateTime dt = new DateTime(dbCmd.ExecuteAtTime);
          strLog += " exec@" + dt.ToString("HH:mm:ss.fff");
        }
        strLog += " - " + dbCmd.Type.ToString();
        if (dbCmd.Args != null && dbCmd.Args.Count > 0)
          for (int nArg = 0; nArg < dbCmd.Args.Count; nArg++)
            strLog += " " + dbCmd.Args[nArg].ToString();
        ErrorLog.Log(strLog);
      }
      return new DbCmdInfo(dbCmd.ID, m_nEngID);
    }
    public DbCmdInfo InsertDbCmd(DbCmdType cmdType, params Object[] args) {
      DbCmd cmdDb = new DbCmd(cmdType);
      for (int nArg = 0; nArg < args.Length; nArg++)
        cmdDb.Args.Add(args[nArg]);
      return InsertDbCmd(cmdDb);
    }
    public DbCmdInfo InsertDbCmdWithExecuteTime(long nExecTicks, DbCmdType cmdType, params Object[] args) {
      DbCmd cmdDb = new DbCmd(cmdType);
      cmdDb.ExecuteAtTime = DateTime.Now.Ticks + nExecTicks;
      for (int nArg = 0; nArg < args.Length; nArg++)
        cmdDb.Args.Add(args[nArg]);
      return InsertDbCmd(cmdDb);
    }
    // These should only be called by executor (DbCmdMgr)
    public void SetResults(Object objRes, bool bRes, int nCmdID) {
      // Output is appended under m_objLock and stays there until a GetResults call with a matching
      // command and engine ID removes it.
      DbCmdResult objCmdRes = new DbCmdResult(nCmdID, m_nEngID, objRes);
      lock (m_objLock) { // guarding
        m_lstResults.Add(objCmdRes);
      }
      if (LogVerbose) {
        string strResTypeName = objRes != null ? objRes.GetType().ToString() : "<NULL>";
        ErrorLog.Log(DisplayName + string.Format(": SetResults for CmdID={0} to [{1}]", nCmdID, strResTypeName));
      }
    }
    /// <summary>
    /// A linear scan that only checks for a match and leaves the entry in place.
    /// </summary>
    public bool HasResults(int nCmdID, int nEngID) {
      // Scan through list
      lock (m_objLock) {
        for (int nIdx = 0; nIdx < m_lstResults.Count; nIdx++) {
          DbCmdResult objRes = m_lstResults[nIdx];
          if (objRes != null && objRes.CmdID == nCmdID && objRes.EngineID == nEngID)
            return true;
        }
      }
      return false;
    }
    public bool HasResults(DbCmdInfo objCmdInfo) { return objCmdInfo != null && HasResults(objCmdInfo.CmdID, objCmdInfo.EngineID); }
    public object GetResults(int nCmdID, int nEngID) {
      Object objRes = null;
      lock (m_objLock) { // guarding
        for (int nIdx = 0; nIdx < m_lstResults.Count; nIdx++) {
          DbCmdResult objDbRes = m_lstResults[nIdx];
          // Only the first matching entry is taken and removed. If nothing matches, the result is
          // null, the same value as stored null output.
          if (objDbRes.CmdID == nCmdID && objDbRes.EngineID == nEngID) {
            objRes = m_lstResults[nIdx].Result;
            m_lstResults.RemoveAt(nIdx);
            break;
          }
        }
      }
      return objRes;
    }
    public object GetResults(DbCmdInfo objCmdInfo) { return objCmdInfo != null ? GetResults(objCmdInfo.CmdID, objCmdInfo.EngineID) : null; }

    /// <summary>
    /// Also stays true while a command handed out by GetNextCmd is still being run, until CmdDone
    /// is called.
    /// </summary>
    public bool IsBusy { get { return CmdCount > 0 || m_bHasCurCmd; } }
    public int CmdCount { get { return m_nCmdCount; } }
    public void CmdDone() { m_bHasCurCmd = false; }
    /// <summary>
    /// bSleepUntil and nWakeUpTick carry the caller's sleep state across calls. They are cleared
    /// here once the wake tick has been reached. Returns null when nothing is eligible yet.
    /// </summary>
    public DbCmd GetNextCmd(ref bool bSleepUntil, ref long nWakeUpTick) {
      DbCmd objCmd = null;
      lock (m_alsCmds.SyncRoot) {
        if (m_alsCmds.Count > 0) { // shouldn't need this check but just in case
          long nTickNow = DateTime.Now.Ticks;

          // Check timeLockOut - for when animation comes in to compensate for clock
          if (m_nCmdLockOutTimeEnd > 0) {
            if (nTickNow < m_nCmdLockOutTimeEnd) {
              for (int nCmd = m_alsCmds.Count - 1; nCmd > 0; nCmd--) {
                DbCmd objDbCmd = (DbCmd)m_alsCmds[nCmd];
                if (!allowedTimeLockedCmds(objDbCmd)) {
                  if (LogVerbose) ErrorLog.Log(DisplayName + ": CmdLock: Discarded " + objDbCmd.Type.ToString());
                  m_alsCmds.RemoveAt(nCmd);
                  m_nCmdCount = m_alsCmds.Count;
                }
              }
            } else { // time lock over
              if (LogVerbose) ErrorLog.Log(DisplayName + ": CmdLock ended");
              m_nCmdLockOutTimeEnd = 0;
            }
          }
          if (bSleepUntil && nTickNow >= nWakeUpTick) {
            bSleepUntil = false;
            nWakeUpTick = 0;
          }
          // Check execute time and return if none are up yet
          int nNearestCmdNdx = -1;
          long nNearDurTicks = long.MaxValue;
          for (int nCmd = 0; nCmd < m_alsCmds.Count; nCmd++) {
            DbCmd objDbCmd = (DbCmd)m_alsCmds[nCmd];
            if (objDbCmd.ExecuteAtTime > 0) {
              long nCmdDurTicks = objDbCmd.ExecuteAtTime - nTickNow;
              if (nCmdDurTicks < nNearDurTicks) {
                nNearDurTicks = nCmdDurTicks;
                nNearestCmdNdx = nCmd;
              }
            }
          }
          if (objCmd == null) {
            // If even the nearest timed command is not due yet, no timed command is eligible on
            // this call.
            if (nNearestCmdNdx >= 0 && nNearDurTicks > 0) // Cool down time for nearest before allowing this cmd
              nNearestCmdNdx = -1;
            int nUseCmdNdx = -1;
            // Takes the first command in queue order that is untimed or is the due nearest one.
            // For a queue of [timed +2 s, untimed A], the timed entry is skipped and A is
            // returned, so a pending delay does not hold back untimed work behind it.
            for (int nCmd = 0; nCmd < m_alsCmds.Count; nCmd++) {
              if (((DbCmd)m_alsCmds[nCmd]).ExecuteAtTime > 0) {
                if (nNearestCmdNdx != nCmd)
                  continue;
                else {
                  nUseCmdNdx = nCmd;
                  break;
                }
              } else {
                nUseCmdNdx = nCmd;
                break;
              }
            }
            if (nUseCmdNdx >= 0) {
              objCmd = (DbCmd)m_alsCmds[nUseCmdNdx];
              // do sleepUntil test
              bool bIsCmdSleepUntil = isCmdWaitType(objCmd);
              // While the caller is sleeping, a SleepUntil command is left queued and null is
              // returned, so a second wait cannot start before the first one ends.
              if (bSleepUntil && bIsCmdSleepUntil) {
                objCmd = null;
              } else {
                m_alsCmds.RemoveAt(nUseCmdNdx);
                m_nCmdCount = m_alsCmds.Count;
              }
            }
          }
        }
      }
      if (LogVerbose && objCmd != null && objCmd.Type != DbCmdType.None) dbgLogCmd(objCmd);
      // Records whether a command is now in progress; IsBusy reads this until CmdDone clears it.
      m_bHasCurCmd = objCmd != null;
      return objCmd;
    }

    #region Internals
    /// <summary>
    /// DateTime tick count until which queued commands are discarded; 0 means no lockout.
    /// </summary>
    private long m_nCmdLockOutTimeEnd = 0;
    private bool m_bHasCurCmd = false;
    private ArrayList m_alsCmds = new ArrayList(); // thread safe
    private List<DbCmdResult> m_lstResults = new List<DbCmdResult>();
    private int m_nCmdCount = 0;
    private bool m_bHasResults = false;
    private int m_nEngID = -1;
    private object m_objLock = new object();

    /// <summary>
    /// nDuration is counted in units of 33.333 ms, with 0.4 added before truncation. For example, 3
    /// gives (int)(99.999 + 0.4) = 100 ms. Zero or negative values do not sleep.
    /// </summary>
    private void sleepDuration(int nDuration) { if (nDuration > 0)  Thread.Sleep((int)(nDuration * 33.333 + 0.4)); }
    /// <param name="nMinDurMillisecs">Minimum sleep time in milliseconds</param>
    private void sleepDuration(int nDuration, int nMinDurMillisecs) {
      // Same conversion as above, raised to at least nMinDurMillisecs. Duration 1 with a minimum
      // of 50 sleeps 50 ms instead of 33 ms.
      int nSleepDur = (int)(nDuration * 33.333 + 0.4);
      if (nSleepDur < nMinDurMillisecs)
        nSleepDur = nMinDurMillisecs;
      if (nSleepDur > 0)  Thread.Sleep(nSleepDur);
    }
    private long getSleepDurationInTicks(int nDuration) {
      // Converts to DateTime ticks (10000 per ms): 3 units give 3 × 33.333 × 10000 + 0.4, which is
      // 999990 ticks.
      if (nDuration > 0) return (long)(nDuration * 33.333 * TimeSpan.TicksPerMillisecond + 0.4);
      return 0;
    }
    private bool allowedTimeLockedCmds(DbCmd objCmd) {
      return false; // discard all commands while time locked
    }
    private bool isCmdWaitType(DbCmd objCmd) { return objCmd.Type == DbCmdType.SleepUntil; }
    private long getCmdSleepToTick(ArrayList alsArgs) {
      long nSleepToTick = 0;
      if (alsArgs != null && alsArgs.Count > 0) {  // actual tick delay
        // The first argument is read as a long tick offset from now. With no arguments the result
        // is 0.
        nSleepToTick = DateTime.Now.Ticks + (long)alsArgs[0];
      }
      return nSleepToTick;
    }
    private void dbgLogCmd(DbCmd cmd) {
      string strArgs = cmd.Type.ToString();
      if (cmd.Args != null && cmd.Args.Count > 0) {
        for (int nArg = 0; nArg < cmd.Args.Count; nArg++) {
          // A long argument on a SleepUntil command is an offset, so it is logged as the clock
          // time it resolves to.
          if (cmd.Type == DbCmdType.SleepUntil) {
            if (cmd.Args[nArg].GetType() == typeof(long)) {
              DateTime dt = new DateTime(DateTime.Now.Ticks + (long)cmd.Args[nArg]);
              strArgs += " sleep@" + dt.ToString("HH:mm:ss.fff");
            } else
              strArgs += " " + cmd.Args[nArg].ToString();
          } else {
            if (cmd.Args[nArg] == null) strArgs += " <null>"; // case where empty event to reset reports
            else strArgs += " " + cmd.Args[nArg].ToString();
          }
        }
      }
      ErrorLog.Log(DisplayName + string.Format(": NextCmd - CmdID={0} ", cmd.ID) + strArgs);
    }
    #endregion
  }

  public class DbPoolInst {
    /// <summary>
    /// Each instance gets the next number from a shared Interlocked counter, so numbers start at 1
    /// and are distinct across threads.
    /// </summary>
    public DbPoolInst(DbSupport objDb) { Db = objDb; InstNum = Interlocked.Increment(ref s_nInstNum); }
    public DbSupport Db;
    public int InstNum; // Real instance number
    private static int s_nInstNum;
  }
  #endregion
  #endregion
}
